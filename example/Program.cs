using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using FMODUnity;
using Rentetor.Helpers.Coroutines;
using SelvoRo.Audio;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Does Unity's part for the audio module: loads a small bank and scene, then runs a few seconds
	/// of frames in which the game and its FSM use the module. The FMOD stand-in prints what plays.
	/// </summary>
	internal static class Program
	{
		private static void Main()
		{
			StandInBank.Bus("bus:/SFX");
			StandInBank.VCA("vca:/Master");
			StandInBank.Global("Area", "Town", "Forest", "Cave");
			var hit = Event("sfx/hit", 0.3f, "Intensity");
			var door = Event("sfx/door", 0.5f);
			var step = Event("sfx/step", 0.2f);
			var town = Event("music/town", 0f);
			var forest = Event("music/forest", 0f);

			new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 1, -10);
			var player = ScriptableObject.CreateInstance<AudioPlayer>();
			var prefab = new GameObject("AudioEmitter");
			var emitterPlayer = prefab.AddComponent<FmodAudioEventPlayer>();
			StandIn.Set(emitterPlayer, "_emitter", prefab.AddComponent<StudioEventEmitter>());
			StandIn.Set(player, "_pooler._prefab", emitterPlayer);

			var fsm = new GameObject("FSM");
			fsm.SetActive(false);
			var doorTransition = Add<AudioEventTransition>(fsm, player, ("_event", door), ("_blockFlow", true));
			var toTown = Add<MusicTransition>(fsm, player, ("_musicToStart", town));
			var toForest = Add<MusicTransition>(fsm, player, ("_musicToStop", town), ("_musicToStart", forest));
			var footsteps = Add<BoolTargetAudioEvent>(fsm, player, ("_onTrue", step));
			fsm.SetActive(true);

			var area = ScriptableObject.CreateInstance<AudioParameter>();
			StandIn.Set(area, "_name", "Area");

			CoroutineHelper.Start(Game());
			for (var frame = 0; frame < 40; frame++)
				StandIn.RunFrame(0.1f);

			IEnumerator Game()
			{
				Say("the FSM enters the town");
				yield return toTown.Run();
				yield return new RentetorWaitForSeconds(0.3f);
				Say("the game plays sfx/hit at (2, 3, 0) with Intensity 0.8; the camera is at z = -10");
				player.Play(hit, null, new Vector3(2, 3, 0), 0f, new Dictionary<string, float> { ["Intensity"] = 0.8f });
				yield return new RentetorWaitForSeconds(0.5f);
				Say("the FSM runs the door transition, which waits for its sound");
				yield return doorTransition.Run();
				Say("the door transition has ended");
				footsteps.SetValue(true);
				Say("the player walks: footsteps fed true");
				yield return new RentetorWaitForSeconds(0.5f);
				Say("the FSM enters the forest");
				yield return toForest.Run();
				var sfx = new FmodAudioBusHandle { Path = "bus:/SFX" };
				sfx.ApplyVolume(false, 0.5f);
				Say($"bus:/SFX volume set to {sfx.GetVolume()}, muted: {sfx.GetMute()}");
				var areaHandle = new FmodAudioGlobalParametersHandle { Param = "Area", Value = area.GetValue("Forest") };
				areaHandle.ApplyParameter();
				RuntimeManager.StudioSystem.getParameterByName("Area", out var value);
				Say($"Area labels: {string.Join(", ", area.Labels())}; set to Forest, FMOD holds {value}");
			}
		}

		private static AudioEvent Event(string path, float length, params string[] parameters)
		{
			var audioEvent = ScriptableObject.CreateInstance<AudioEvent>();
			audioEvent.name = path + ".audioEvent";
			audioEvent.Event.Event = StandInBank.Event(path, length, "bus:/SFX", parameters);
			return audioEvent;
		}

		private static T Add<T>(GameObject gameObject, AudioPlayer player, params (string field, object value)[] fields) where T : Component
		{
			var component = gameObject.AddComponent<T>();
			StandIn.Set(component, "_audioPlayer", player);
			foreach (var (field, value) in fields)
				StandIn.Set(component, field, value);
			return component;
		}

		private static void Say(string text)
		{
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[game {0,5:0.00}s] {1}", Time.time, text));
		}
	}
}
