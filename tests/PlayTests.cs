/*
 * Tests how AudioPlayer starts sounds: at a point or at a transform, after a delay, through a
 * pooled prefab emitter or an instance player, after stopping another event first, inside
 * transitions that may block the flow, with pause and resume, and under its lock. Each frame from
 * Scene.Frames lasts 0.1 s, so a 0.3 s event is over after a few frames and a 0.5 s delay passes
 * after five. The usePrefab theories run both player kinds.
 */
using System.Collections.Generic;
using FMODUnity;
using SelvoRo.Audio;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PlayTests
	{
		[Fact]
		public void PlayAtAPointStartsTheEventThroughAPooledEmitterWithTheParametersItDefines()
		{
			using var scene = new Scene();
			var jump = Scene.Event("sfx/jump", 0.3f, "Height");

			// Unknown is not a parameter of the event, so only Height reaches the sound.
			var parameters = new Dictionary<string, float> { ["Height"] = 2f, ["Unknown"] = 1f };
			// Play returns the player at once; the sound itself starts on the next frame.
			Assert.IsType<FmodAudioEventPlayer>(scene.Player.Play(jump, null, new Vector3(2, 3, 0), 0f, parameters));
			Scene.Frames();

			var sound = Assert.Single(StandInBank.Played);
			Assert.Equal("sfx/jump", sound.Path);
			// The point was given at z = 0, but the expected z is -10, the camera's depth.
			Assert.Equal(new Vector3(2, 3, -10), sound.Position);
			Assert.Equal(new Dictionary<string, float> { ["Height"] = 2f }, sound.Parameters);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void PlayersGoBackToTheirPoolWhenTheEventEnds(bool usePrefab)
		{
			using var scene = new Scene(usePrefab);

			var first = scene.Player.Play(Scene.Event("sfx/a"));
			// Six 0.1 s frames outlast the 0.3 s event, so its player goes back to the pool and is
			// reused for the next play.
			Scene.Frames(6);
			var second = scene.Player.Play(Scene.Event("sfx/b"));

			Assert.Same(first, second);
			// usePrefab picks the player kind: the prefab gives an FmodAudioEventPlayer, otherwise
			// an FmodAudioInstancePlayer is used.
			Assert.IsType(usePrefab ? typeof(FmodAudioEventPlayer) : typeof(FmodAudioInstancePlayer), first);
		}

		[Fact]
		public void PlayAtATransformAfterADelayWaitsThenPlaysThere()
		{
			using var scene = new Scene();
			var target = new GameObject("Target").transform;
			target.position = new Vector3(1, 2, 0);

			scene.Player.Play(Scene.Event("sfx/late"), target, 0.5f);
			// After four frames, 0.4 s, the 0.5 s delay has not passed; three more frames bring
			// the time to 0.7 s.
			Scene.Frames(4);
			Assert.Empty(StandInBank.Played);
			Scene.Frames(3);

			Assert.Equal(new Vector3(1, 2, -10), Assert.Single(StandInBank.Played).Position);
		}

		[Fact]
		public void InstancePlayersFollowTheirTransform()
		{
			using var scene = new Scene(usePrefab: false);
			var target = new GameObject("Target").transform;

			scene.Player.Play(Scene.Event("sfx/loop", 0f), target);
			Scene.Frames();
			// The target moves after the sound has started, and the played position follows it on
			// the next frame.
			target.position = new Vector3(5, 0, 0);
			Scene.Frames();

			Assert.Equal(new Vector3(5, 0, -10), Assert.Single(StandInBank.Played).Position);
		}

		[Fact]
		public void PlayStopsTheEventToStopFirst()
		{
			using var scene = new Scene();
			var loop = Scene.Event("sfx/loop", 0f);
			// quiet names loop in _toStop, so playing quiet must stop loop first.
			var quiet = Scene.With(Scene.Event("sfx/quiet"), ("_toStop", loop));

			scene.Player.Play(loop);
			Scene.Frames();
			scene.Player.Play(quiet);
			Scene.Frames();

			Assert.Empty(Scene.Playing("sfx/loop"));
			Assert.Single(Scene.Playing("sfx/quiet"));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void AudioEventTransitionWaitsForItsSoundOnlyWhenItBlocksTheFlow(bool blockFlow)
		{
			using var scene = new Scene();
			// A 0.5 s door sound still plays after two frames, and ended is already true then only
			// if the transition does not block the flow.
			var transition = Scene.Add<AudioEventTransition>(("_audioPlayer", scene.Player), ("_event", Scene.Event("sfx/door", 0.5f)), ("_blockFlow", blockFlow));

			var ended = Scene.Run(transition);
			Scene.Frames(2);
			Assert.Equal(!blockFlow, ended());
			Assert.Single(Scene.Playing("sfx/door"));

			// Six more frames reach 0.8 s, past the sound's end, so even a blocking transition has
			// ended by now.
			Scene.Frames(6);
			Assert.True(ended());
			Assert.Empty(Scene.Playing("sfx/door"));
		}

		[Fact]
		public void PlayAudioProviderTransitionWaitsForTheProvidersEvent()
		{
			using var scene = new Scene();
			var loop = Scene.Event("sfx/loop", 0f);
			// chest stops loop before it plays; with two loop instances playing, only one of them
			// ends.
			var chest = Scene.With(Scene.Event("sfx/chest"), ("_toStop", loop));
			var provider = Scene.Asset<Provider>(("Events", new[] { chest }));
			var transition = Scene.Add<PlayAudioProviderTransition>(("_audioPlayer", scene.Player), ("_provider", provider), ("_blockFlow", true));
			scene.Player.Play(loop);
			scene.Player.Play(loop);
			Scene.Frames();

			var ended = Scene.Run(transition);
			Scene.Frames(2);
			// After 0.2 s of a 0.3 s event the blocking transition still waits; four more frames
			// let it end.
			Assert.False(ended());
			Assert.Single(Scene.Playing("sfx/chest"));
			Assert.Single(Scene.Playing("sfx/loop"));
			Scene.Frames(4);

			Assert.True(ended());
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void PauseAndResumeTheReturnedPlayer(bool usePrefab)
		{
			using var scene = new Scene(usePrefab);
			var player = scene.Player.Play(Scene.Event("sfx/loop", 0f));
			Scene.Frames();

			// Pause and Resume act on the FMOD instance right away, with no frame between, for
			// both player kinds.
			player.Pause();
			Assert.True(StandInBank.Played[0].Paused);
			player.Resume();
			Assert.False(StandInBank.Played[0].Paused);
		}

		[Fact]
		public void LockedPlayerPlaysNothingNewUntilUnlocked()
		{
			using var scene = new Scene();
			var hit = Scene.Event("sfx/hit");

			scene.Player.Lock();
			// While the player is locked, Play and SafePlay return null instead of a player.
			Assert.Null(scene.Player.Play(hit));
			Assert.Null(scene.Player.SafePlay(hit, 0.2f));
			scene.Player.Unlock();
			scene.Player.Play(hit);
			Scene.Frames();

			Assert.Single(StandInBank.Played);
		}

		[Fact]
		public void LockScopesRestoreAsTheirCommentsSay()
		{
			using var scene = new Scene();
			var hit = Scene.Event("sfx/hit");
			bool Plays() => scene.Player.Play(hit) != null;

			// SafeLock locks for its scope and unlocks again at the end of it.
			using (scene.Player.SafeLock())
				Assert.False(Plays());
			Assert.True(Plays());

			scene.Player.Lock();
			// LockScope restores the earlier locked state, so the player stays locked after an
			// empty scope.
			using (scene.Player.LockScope()) {}
			Assert.False(Plays());
			scene.Player.Unlock();

			// UnlockScope on a player that is already unlocked leaves it unlocked.
			using (scene.Player.UnlockScope()) {}
			Assert.True(Plays());

			scene.Player.Lock();
			// Inside UnlockScope a locked player plays; at the end of the scope the lock returns.
			using (scene.Player.UnlockScope())
				Assert.True(Plays());
			Assert.False(Plays());

			// SafeLock on a null AudioPlayer is expected not to throw.
			using (((AudioPlayer) null).SafeLock()) {}
		}
	}
}
