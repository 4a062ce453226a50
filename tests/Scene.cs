using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FMODUnity;
using SelvoRo.Audio;
using SelvoRo.FSM;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// What a test plays in, as Unity would load it: the FMOD bank, a main camera at z = -10 and an
	/// AudioPlayer with its emitter prefab. Disposing it empties the scene and the bank.
	/// </summary>
	internal sealed class Scene : IDisposable
	{
		public readonly AudioPlayer Player = ScriptableObject.CreateInstance<AudioPlayer>();

		public Scene(bool usePrefab = true)
		{
			StandInBank.Bus("bus:/SFX");
			new GameObject("Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
			var prefab = new GameObject("Emitter");
			var emitterPlayer = prefab.AddComponent<FmodAudioEventPlayer>();
			StandIn.Set(emitterPlayer, "_emitter", prefab.AddComponent<StudioEventEmitter>());
			StandIn.Set(Player, "_pooler._prefab", emitterPlayer);
			StandIn.Set(Player, "_usePrefab", usePrefab);
		}

		/// <summary>
		/// An AudioEvent asset named "{path}.audioEvent" for a new FMOD event; a length of 0 loops.
		/// </summary>
		public static AudioEvent Event(string path, float length = 0.3f, params string[] parameters)
		{
			var audioEvent = ScriptableObject.CreateInstance<AudioEvent>();
			audioEvent.name = path + ".audioEvent";
			audioEvent.Event.Event = StandInBank.Event(path, length, "bus:/SFX", parameters);
			return audioEvent;
		}

		/// <summary>
		/// A component on a new GameObject, its fields set as the inspector does before Awake.
		/// </summary>
		public static T Add<T>(params (string field, object value)[] fields) where T : Component
		{
			var gameObject = new GameObject(typeof(T).Name);
			gameObject.SetActive(false);
			var component = With(gameObject.AddComponent<T>(), fields);
			gameObject.SetActive(true);
			return component;
		}

		public static T Asset<T>(params (string field, object value)[] fields) where T : ScriptableObject
		{
			return With(ScriptableObject.CreateInstance<T>(), fields);
		}

		public static T With<T>(T target, params (string field, object value)[] fields)
		{
			foreach (var (field, value) in fields)
				StandIn.Set(target, field, value);
			return target;
		}

		public static void Frames(int count = 1)
		{
			for (var i = 0; i < count; i++)
				StandIn.RunFrame(0.1f);
		}

		public static StandInBank.Sound[] Playing(string path)
		{
			return StandInBank.Played.Where(s => s.Path == path && s.State != FMOD.Studio.PLAYBACK_STATE.STOPPED).ToArray();
		}

		/// <summary>
		/// Runs the transition as the FSM does; the result tells whether it has ended.
		/// </summary>
		public static Func<bool> Run(TransitionView transition)
		{
			var ended = false;
			transition.StartCoroutine(Wait());
			return () => ended;

			IEnumerator Wait()
			{
				yield return transition.Run();
				ended = true;
			}
		}

		/// <summary>
		/// What Unity's console shows while the action runs.
		/// </summary>
		public static string Log(Action action)
		{
			var console = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(console);
			}
			return log.ToString();
		}

		public void Dispose()
		{
			StandIn.Reset();
			StandInBank.Clear();
		}
	}

	/// <summary>
	/// The game's provider: it hands out its events in order.
	/// </summary>
	internal sealed class Provider : AudioEventProvider
	{
		public AudioEvent[] Events;

		public override bool TryGetEvent(out AudioEvent audioEvent)
		{
			audioEvent = Events.FirstOrDefault();
			return audioEvent != null;
		}

		public override void FillAllEvents(List<AudioEvent> audioEvents) => audioEvents.AddRange(Events);
	}
}
