/*
 * Drives the scene components and assets that play audio through an AudioPlayer: play-on-message,
 * state and black-screen hooks, reference and bool-target listeners, an FSM-driven player and a
 * sprite-animation table. Their private fields are filled by reflection before the GameObject
 * activates, the way the inspector sets them. Scene.Frames advances time so that pooled emitters
 * actually start. The assertions read the bank's list of played sounds, whose positions carry the
 * camera's z of -10.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using FMODUnity;
using SelvoRo;
using SelvoRo.Audio;
using SelvoRo.GUI;
using SelvoRo.References;
using SelvoRo.ValueTarget;
using UnityEngine;
using Values;
using Xunit;

namespace Tests
{
	public class ComponentTests
	{
		[Fact]
		public void PlayAudioEventPlaysOnItsChosenMessagesAtItsTransformButNeverOnDestroy()
		{
			using var scene = new Scene();
			// EMessage is a private nested enum, so its flags value is built from raw bits with
			// Enum.ToObject; the test expects exactly two plays from these flags.
			var messages = Enum.ToObject(typeof(PlayAudioEvent).GetNestedType("EMessage", BindingFlags.NonPublic), 2 | 16);
			var component = Scene.Add<PlayAudioEvent>(("_audioPlayer", scene.Player), ("_sfx", Scene.Event("sfx/spawn")), ("_spatialize", true), ("_messages", messages));
			// With _spatialize set, the sound is played at this transform's position.
			component.transform.position = new Vector3(1, 1, 0);

			Scene.Frames();
			UnityEngine.Object.Destroy(component.gameObject);
			Scene.Frames();

			// The two plays are expected in order: one at the component's position and one at the
			// origin, both at the camera's depth.
			Assert.Equal(new[] { new Vector3(1, 1, -10), new Vector3(0, 0, -10) }, StandInBank.Played.ConvertAll(s => s.Position));
		}

		[Fact]
		public void StateAudioEventPlaysOnEachEntry()
		{
			using var scene = new Scene();
			var state = Scene.Add<StateAudioEvent>(("_player", scene.Player), ("_event", Scene.Event("sfx/open")));

			// Three calls enter the true state twice, and two sounds are expected, so leaving the
			// state plays nothing.
			state.SetState(true);
			state.SetState(false);
			state.SetState(true);
			Scene.Frames();

			Assert.Equal(2, Scene.Playing("sfx/open").Length);
		}

		[Fact]
		public void BlackScreenAudioPlaysWhileTheBlackScreenShows()
		{
			using var scene = new Scene();
			Scene.Add<BlackScreenAudio>(("_audioPlayer", scene.Player), ("_sfx", Scene.Event("sfx/whoosh", 0f)));

			// Calling onLoad with true has to start the looping whoosh.
			BlackScreen.onLoad(true);
			Scene.Frames();
			Assert.Single(Scene.Playing("sfx/whoosh"));

			// No frame runs before this check, so with false the sound has to stop at once.
			BlackScreen.onLoad(false);
			Assert.Empty(Scene.Playing("sfx/whoosh"));
		}

		[Fact]
		public void ReferenceAudioListenerPlaysForAValueOrForNullWithItsParameters()
		{
			using var scene = new Scene();
			var reference = ScriptableObject.CreateInstance<Reference>();
			// PitchedListener adds Pitch = 1.5 through SetupParameters, on top of the event's own
			// default of 0.3.
			Scene.Add<PitchedListener>(("_reference", reference), ("_player", scene.Player), ("_onValueChanged", Scene.Event("sfx/set", 0.3f, "Pitch")), ("_onValueNull", Scene.Event("sfx/unset")));

			// One change to a value and one to null should play the two events in that order.
			reference.SetValue(new object());
			reference.SetValue(null);
			Scene.Frames();

			Assert.Equal(new[] { "sfx/set", "sfx/unset" }, StandInBank.Played.ConvertAll(s => s.Path));
			// The dictionary filled by SetupParameters reaches the played sound.
			Assert.Equal(1.5f, StandInBank.Played[0].Parameters["Pitch"]);
		}

		[Fact]
		public void BoolTargetAudioEventPlaysOneEventAndStopsTheOther()
		{
			using var scene = new Scene();
			var target = Scene.Add<BoolTargetAudioEvent>(("_audioPlayer", scene.Player), ("_onTrue", Scene.Event("sfx/on", 0f)), ("_onFalse", Scene.Event("sfx/off", 0f)));

			// Both events loop, so the on sound would survive unless the switch to false stops it.
			target.SetValue(true);
			Scene.Frames();
			target.SetValue(false);
			Scene.Frames();

			Assert.Empty(Scene.Playing("sfx/on"));
			Assert.Single(Scene.Playing("sfx/off"));
		}

		[Fact]
		public void BoolTargetAudioPlayerPlaysEachGettersEventsUntilDestroyed()
		{
			using var scene = new Scene();
			var getter = new GameObject("Getter").AddComponent<BoolTargetGetter>();
			// The entry types are private nested types, so they are created by reflection and the
			// list is made with the pair type, matching the private field it fills.
			var audioType = typeof(BoolTargetAudioPlayer).GetNestedType("BoolTargetAudio", BindingFlags.NonPublic);
			var audio = Scene.With(Activator.CreateInstance(audioType), ("onTrue", Scene.Event("sfx/on")), ("onFalse", Scene.Event("sfx/off")));
			var pairType = typeof(BoolTargetAudioPlayer).GetNestedType("AudioGetterPair", BindingFlags.NonPublic);
			var pairs = (IList) Activator.CreateInstance(typeof(List<>).MakeGenericType(pairType));
			pairs.Add(Scene.With(Activator.CreateInstance(pairType), ("_key", getter), ("_value", audio)));
			// The dotted path sets _pairs inside the _entries field.
			var component = Scene.Add<BoolTargetAudioPlayer>(("_player", scene.Player), ("_entries._pairs", pairs));

			getter.SetValue(true);
			getter.SetValue(false);
			UnityEngine.Object.Destroy(component);
			// This change comes after Destroy and is expected to play nothing, so only on and off
			// appear.
			getter.SetValue(true);
			Scene.Frames();

			Assert.Equal(new[] { "sfx/on", "sfx/off" }, StandInBank.Played.ConvertAll(s => s.Path));
		}

		[Fact]
		public void FsmAudioEventPlayerPlaysTheEventTheFsmHandsIt()
		{
			using var scene = new Scene();

			// The event arrives through OnValueChanged, just as the FSM hands it over; no FSM is
			// built.
			Scene.Asset<FsmAudioEventPlayer>(("_player", scene.Player)).OnValueChanged(Scene.Event("sfx/alarm"));
			Scene.Frames();

			Assert.Single(Scene.Playing("sfx/alarm"));
		}

		[Fact]
		public void PlayAnimSpriteAudioPlaysTheEventMappedToTheSpritesOnly()
		{
			using var scene = new Scene();
			Sprite first = new Sprite(), second = new Sprite();
			var walk = Scene.Asset<SpriteListValue>(("_value", new List<Sprite> { first, second }));
			// The table maps the sprite list walk, first then second, to sfx/step.
			var pair = Scene.With(new Pair<SpriteListValue, AudioEvent>(), ("_key", walk), ("_value", Scene.Event("sfx/step")));
			var table = Scene.Asset<SpriteSheetAudioTable>(("_entries._pairs", new List<Pair<SpriteListValue, AudioEvent>> { pair }));
			var animation = Scene.Add<PlayAnimSpriteAudio>(("_audioPlayer", scene.Player), ("_table", table), ("_spatialize", true));
			animation.transform.position = new Vector3(4, 0, 0);

			// The reversed list, the empty list and the exact list are all set, and only one play
			// in total is expected, at the transform's position.
			animation.SetValue(new List<Sprite> { second, first });
			animation.SetValue(new List<Sprite>());
			animation.SetValue(new List<Sprite> { first, second });
			Scene.Frames();

			Assert.Equal(new Vector3(4, 0, -10), Assert.Single(StandInBank.Played).Position);
			Assert.True(table.TryGet(walk, out var mapped) && mapped.ToString() == "sfx/step");
			// A null key returns false from TryGet instead of throwing.
			Assert.False(table.TryGet((SpriteListValue) null, out _));
		}

		private class PitchedListener : ReferenceAudioListener
		{
			/// <summary>
			/// Fills the parameter dictionary passed along with each play.
			/// </summary>
			protected override void SetupParameters(Dictionary<string, float> sfxParams) => sfxParams["Pitch"] = 1.5f;
		}
	}
}
