/*
 * Checks the audio assets against FMOD's studio system as Scene sets it up: the prefixed,
 * case-blind id lookup of AudioEventList, volume and mute on bus and VCA handles, stopping a bus,
 * global parameters and their labels, and how a StudioEventEmitter reacts when it is handed a new
 * or changed event. Each test builds a fresh Scene and disposes it, so the bank and its played
 * list start empty every time.
 */
using System.Collections.Generic;
using FMODUnity;
using SelvoRo.Audio;
using Xunit;

namespace Tests
{
	public class AssetTests
	{
		[Fact]
		public void TryGetByIdStripsPrefixAndSuffixIgnoresCaseAndTakesTheLaterOfEqualIds()
		{
			using var scene = new Scene();
			AudioEvent click = Scene.Event("Ui_Click"), back = Scene.Event("Ui_Back"), laterBack = Scene.Event("Back");
			// The list strips "Ui_" from names before matching, so "Ui_Back" and plain "Back" both
			// get the id Back.
			var list = Scene.Asset<AudioEventList>(("_prefix", "Ui_"), ("_logIfNotFound", true));

			// The null entry is only logged; the lookups below still have to work past it.
			var log = Scene.Log(() => list.SetValue(new List<AudioEvent> { click, back, null, laterBack }));
			Assert.Contains("has a null entry", log);

			Assert.True(list.TryGetById("CLICK", out var found));
			Assert.Same(click, found);
			// Two entries share the id back, and the later one in the list, laterBack, is the one
			// expected.
			Assert.True(list.TryGetById("back", out found));
			Assert.Same(laterBack, found);
			// A miss returns false and, with _logIfNotFound set, logs the id exactly as the caller
			// passed it.
			Assert.Contains("no entry for Missing", Scene.Log(() => Assert.False(list.TryGetById("Missing", out _))));
			// ToString drops the .audioEvent suffix that Scene.Event adds to the asset name but
			// keeps the prefix.
			Assert.Equal("Ui_Click", click.ToString());
		}

		[Fact]
		public void BusAndVcaHandlesApplyAndReadVolumeAndMute()
		{
			using var scene = new Scene();
			// Only the VCA is registered here, because the Scene constructor already registers
			// bus:/SFX.
			StandInBank.VCA("vca:/Master");
			var bus = new FmodAudioBusHandle { Path = "bus:/SFX" };
			var vca = new FmodAudioVCAHandle { Path = "vca:/Master" };

			bus.ApplyVolume(false, 0.5f);
			vca.ApplyVolume(false, 0.7f);
			Assert.Equal((0.5f, false, 0.7f, false), (bus.GetVolume(), bus.GetMute(), vca.GetVolume(), vca.GetMute()));

			// With mute on, both handles read back a volume of 0 rather than the 0.5 and 0.7 that
			// were passed.
			bus.ApplyVolume(true, 0.5f);
			vca.ApplyVolume(true, 0.7f);
			Assert.Equal((0f, true, 0f, true), (bus.GetVolume(), bus.GetMute(), vca.GetVolume(), vca.GetMute()));
		}

		[Fact]
		public void BusStopAllStopsTheEventsOnThatBus()
		{
			using var scene = new Scene();
			// A length of 0 makes the event loop, so without StopAll it would still be playing at
			// the check; Scene.Event puts every event on bus:/SFX.
			scene.Player.Play(Scene.Event("sfx/wind", 0f));
			// One frame lets the pooled emitter start the sound before the bus stops it.
			Scene.Frames();

			new FmodAudioBusHandle { Path = "bus:/SFX" }.StopAll();

			Assert.Empty(Scene.Playing("sfx/wind"));
		}

		[Fact]
		public void GlobalParameterHandleSetsFmodsParameterAndLogsAnUnknownName()
		{
			using var scene = new Scene();
			StandInBank.Global("Area");

			new FmodAudioGlobalParametersHandle { Param = "Area", Value = 2f }.ApplyParameter();
			// The value is read straight from the FMOD studio system, not through the handle.
			RuntimeManager.StudioSystem.getParameterByName("Area", out var value);
			Assert.Equal(2f, value);

			var log = Scene.Log(() => new FmodAudioGlobalParametersHandle { Param = "Nowhere", Value = 1f }.ApplyParameter());
			Assert.Contains("Error: [FMOD] StudioGlobalParameterTrigger failed to set parameter Nowhere", log);
		}

		[Fact]
		public void AudioParameterReadsTheLabelsOfFmodsGlobalParameter()
		{
			using var scene = new Scene();
			// Registers Area with three labels, which take the values 0, 1 and 2 in that order.
			StandInBank.Global("Area", "Town", "Forest", "Cave");

			var area = Scene.Asset<AudioParameter>(("_name", "Area"));

			Assert.Equal(new[] { "Town", "Forest", "Cave" }, area.Labels());
			// Cave is the third label, so its value is its index, 2.
			Assert.Equal(2f, area.GetValue("Cave"));
			// A name that FMOD does not know gives null labels rather than an empty array.
			Assert.Null(Scene.Asset<AudioParameter>(("_name", "Nowhere")).Labels());
		}

		[Fact]
		public void SetHandleRestartsAPlayingEmitterForAnotherEventAndUpdatesTheSameOneLive()
		{
			using var scene = new Scene();
			AudioEvent rain = Scene.Event("sfx/rain", 0f, "Strength"), wind = Scene.Event("sfx/wind", 0f, "Strength");
			var emitter = new UnityEngine.GameObject("Emitter").AddComponent<StudioEventEmitter>();
			emitter.SetHandle(rain.Event).Play();
			Scene.Frames();

			// The emitter is already playing rain, so this SetHandle has to switch it to a
			// different event.
			wind.Event.Params = new[] { new ParamRef { Name = "Strength", Value = 1f } };
			emitter.SetHandle(wind.Event);
			Scene.Frames();
			// Changing a value and handing over the same event again is expected to update the
			// running instance: Strength reads 3, and wind appears only once in the played list.
			wind.Event.Params[0].Value = 3f;
			emitter.SetHandle(wind.Event);
			Scene.Frames();

			Assert.Empty(Scene.Playing("sfx/rain"));
			Assert.Equal(3f, Assert.Single(Scene.Playing("sfx/wind")).Parameters["Strength"]);
			Assert.Single(StandInBank.Played, s => s.Path == "sfx/wind");
			// A fresh AudioEvent with no FMOD event behind it counts as null or empty.
			Assert.False(rain.IsNullOrEmpty());
			Assert.True(UnityEngine.ScriptableObject.CreateInstance<AudioEvent>().IsNullOrEmpty());
		}
	}
}
