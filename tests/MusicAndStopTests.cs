/*
 * Tests the music and stop side of AudioPlayer: PlayMusic keeps one track at a time,
 * MusicTransition swaps tracks from a provider or falls back to its own event, and SafeStop and
 * the stop transitions end instances that are playing. Most events here have a length of 0, so
 * they loop and stay in a non-stopped state until something stops them. That makes any remaining
 * entry in Scene.Playing proof that nothing stopped it.
 */
using SelvoRo.Audio;
using FMODUnity;
using Xunit;

namespace Tests
{
	public class MusicAndStopTests
	{
		[Fact]
		public void PlayMusicKeepsTheSameTrackReplacesAnotherAndStopsOnNullOrToggleOff()
		{
			using var scene = new Scene();
			var town = Scene.Event("music/town", 0f);
			var forest = Scene.Event("music/forest", 0f);

			scene.Player.PlayMusic(town, true);
			Scene.Frames();
			// Asking for the same track again starts no second instance, so the played list keeps
			// one entry.
			scene.Player.PlayMusic(town, true);
			Scene.Frames();
			Assert.Single(StandInBank.Played);
			Assert.Single(Scene.Playing("music/town"));

			scene.Player.PlayMusic(forest, true);
			Scene.Frames();
			Assert.Empty(Scene.Playing("music/town"));
			Assert.Single(Scene.Playing("music/forest"));

			// A null track stops the current music without needing a frame.
			scene.Player.PlayMusic(null, true);
			Assert.Empty(Scene.Playing("music/forest"));

			scene.Player.PlayMusic(forest, true);
			Scene.Frames();
			// Passing false stops the track even though it names the event that is playing.
			scene.Player.PlayMusic(forest, false);
			Assert.Empty(Scene.Playing("music/forest"));
		}

		[Fact]
		public void MusicTransitionStopsClearsAndStartsTheProvidersEventOrItsOwn()
		{
			using var scene = new Scene();
			var town = Scene.Event("music/town", 0f);
			var cave = Scene.Event("music/cave", 0f);
			// The provider hands out its first event, forest; cave is only the transition's
			// fallback.
			var provider = Scene.Asset<Provider>(("Events", new[] { Scene.Event("music/forest", 0f) }));
			scene.Player.PlayMusic(town, true);
			var emitter = scene.Player.Play(Scene.Event("sfx/wind", 0f));
			Scene.Frames();

			var transition = Scene.Add<MusicTransition>(("_audioPlayer", scene.Player), ("_musicToStop", town), ("_provider", provider), ("_musicToStart", cave));
			Scene.Run(transition);
			Scene.Frames();

			Assert.Empty(Scene.Playing("music/town"));
			Assert.Single(Scene.Playing("music/forest"));
			// The cast makes the check use Unity's equality, which is true for a destroyed object;
			// the transition is expected to end the wind's player as well.
			Assert.True((UnityEngine.Object) emitter == null);

			provider.Events = new AudioEvent[0];
			// With no events, TryGetEvent returns false and cave starts instead; forest still
			// stops because cave replaces the current music.
			Scene.Run(transition);
			Scene.Frames();
			Assert.Empty(Scene.Playing("music/forest"));
			Assert.Single(Scene.Playing("music/cave"));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void StopEndsTheFirstInstanceOfTheEventOrTheGivenPlayer(bool usePrefab)
		{
			using var scene = new Scene(usePrefab);
			var loop = Scene.Event("sfx/loop", 0f);
			var other = Scene.Event("sfx/other", 0f);
			scene.Player.Play(loop);
			scene.Player.Play(loop);
			var player = scene.Player.Play(other);
			Scene.Frames();

			// Stopping by event ends only one of the two loop instances.
			scene.Player.SafeStop(loop);
			Assert.Single(Scene.Playing("sfx/loop"));

			// Stopping by the returned player ends exactly that instance.
			scene.Player.SafeStop(player);
			Assert.Empty(Scene.Playing("sfx/other"));

			// After one 0.1 s frame the 0.5 s delay is still running, yet the next immediate play
			// must not be handed this same player from the pool.
			var late = scene.Player.Play(other, 0.5f);
			Scene.Frames();
			Assert.NotSame(late, scene.Player.Play(other));
		}

		[Fact]
		public void StopTransitionsStopTheirEvent()
		{
			using var scene = new Scene();
			var wind = Scene.Event("sfx/wind", 0f);
			var rain = Scene.Event("sfx/rain", 0f);
			var fire = Scene.Event("sfx/fire", 0f);
			foreach (var audioEvent in new[] { wind, rain, fire })
				scene.Player.Play(audioEvent);
			Scene.Frames();

			Scene.Run(Scene.Add<StopAudioEventTransition>(("_audioPlayer", scene.Player), ("_event", wind)));
			// Both rain and fire must stop, so the provider transition stops every event of the
			// provider, not just the first.
			Scene.Run(Scene.Add<StopAudioProviderTransition>(("_audioPlayer", scene.Player), ("_provider", Scene.Asset<Provider>(("Events", new[] { rain, fire })))));

			Assert.Empty(Scene.Playing("sfx/wind"));
			Assert.Empty(Scene.Playing("sfx/rain"));
			Assert.Empty(Scene.Playing("sfx/fire"));
		}
	}
}
