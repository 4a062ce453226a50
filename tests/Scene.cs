using System;
using System.Linq;
using FMODUnity;
using SelvoRo.Audio;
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

		public static void Frames(int count = 1)
		{
			for (var i = 0; i < count; i++)
				StandIn.RunFrame(0.1f);
		}

		public static StandInBank.Sound[] Playing(string path) => StandInBank.Played.Where(s => s.Path == path && s.State != FMOD.Studio.PLAYBACK_STATE.STOPPED).ToArray();

		public void Dispose()
		{
			StandIn.Reset();
			StandInBank.Clear();
		}
	}
}
