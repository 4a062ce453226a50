/*
 * Central asset that starts, stops and gates audio events. Every play request builds an
 * SAudioContext holding the event, position, delay and a pooled parameter dictionary, takes an
 * event player from a pool (the serialized prefab Pooler, or StaticPooler of
 * FmodAudioInstancePlayer when _usePrefab is off), and hands the context to the private
 * PlayRoutine coroutine. That routine waits out the delay, checks the DisableAudio lock again,
 * logs, stops the event's ToStop partner, plays, then returns the player and dictionary to their
 * pools. Music goes through a single lazily pooled instance player instead. The lock flag is
 * shared by all paths and can be scoped with LockScope or UnlockScope.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace SelvoRo.Audio
{
	[SafeInitializeOnLoad]
	[CreateAssetMenu(fileName = "AudioPlayer", menuName = "Rentetor/Audio/AudioPlayer")]
	public class AudioPlayer : ScriptableObject
	{
		[SerializeField]
		private Pooler _pooler;

		[SerializeField]
		private bool _usePrefab = true;

		[Header("Debug")]
		[SerializeField]
		private bool _logStackTrace;

		/// <summary>
		/// Newest entries are inserted at index 0; the 100 is only the initial capacity of the
		/// list.
		/// </summary>
		private List<AudioLog> Logs { get; set; } = new List<AudioLog>(100);

		private FmodAudioInstancePlayer _musicPlayer;

		/// <summary>
		/// Taken from the pool on first access and kept for the life of this asset, so all music
		/// shares one instance player; PlayMusic never frees it.
		/// </summary>
		private FmodAudioInstancePlayer MusicPlayer => _musicPlayer ??= StaticPooler<FmodAudioInstancePlayer>.Get();

		/// <summary>
		/// Cached camera used by GetOffset; replaced by Camera.main whenever it is missing or
		/// disabled.
		/// </summary>
		private Camera CameraInstance { get; set; }
		/// <summary>
		/// Lock flag checked before and again after the delay of every play; setting it does not
		/// stop sounds that are already playing.
		/// </summary>
		private bool DisableAudio { get; set; }

		public IAudioEventPlayer Play(AudioEvent audioEvent)
		{
			return Play(audioEvent, null);
		}
		
		public IAudioEventPlayer Play(AudioEvent audioEvent, float delay)
		{
			return Play(audioEvent, null, delay);
		}

		public IAudioEventPlayer Play(AudioEvent audioEvent, Transform transform)
		{
			return Play(audioEvent, transform, 0f);
		}

		public IAudioEventPlayer Play(AudioEvent audioEvent, Transform transform, float delay)
		{
			return Play(audioEvent, transform, default, delay);
		}

		public IAudioEventPlayer Play(AudioEvent audioEvent, Vector3 world)
		{
			return Play(audioEvent, null, world);
		}

		/// <summary>
		/// Fire-and-forget entry point that every Play overload reaches. Returns null when the
		/// event is null or audio is locked; otherwise it returns the player at once, before any
		/// delay has passed, so callers can Stop it early. A transform, when given, wins over
		/// world, and the camera-depth offset is added to either.
		/// </summary>
		public IAudioEventPlayer Play(AudioEvent audioEvent, Transform transform = null, Vector3 world = default, float delay = 0f, Dictionary<string, float> parameters = null)
		{
			if (audioEvent.IsNull() || DisableAudio)
				return null;

			// Taken now rather than after the delay, so the offset stored in the context reflects
			// the camera at the time of the call.
			var offset = GetOffset();

			var eventPlayer = GetPlayer();
			// Always uses a fresh pooled dictionary, never the caller's: SetUp later reads it and
			// PlayRoutine returns it to the pool.
			var context = new SAudioContext()
			{
				eventPlayer = eventPlayer,
				audioEvent = audioEvent,
				transform = transform,
				worldPosition = world,
				offset = offset,
				delay = delay,
				parameters = PoolableDictionary<string, float>.Pool(),
			};
			
			// Entries are copied into the pooled dictionary; the source is itself a dictionary, so
			// no key is added twice.
			if(!parameters.IsNullOrEmpty())
				foreach (var entry in parameters)
				{
					context.parameters.Dictionary.Add(entry.Key, entry.Value);
				}
			
			// Started and not awaited; the caller gets the player back while playback continues on
			// the coroutine.
			CoroutineHelper.Start(PlayRoutine(context));

			return eventPlayer;
		}

		public IEnumerator PlayRoutine(AudioEvent audioEvent)
		{
			return PlayRoutine(audioEvent, null, 0f);
		}
		
		public IEnumerator PlayRoutine(AudioEvent audioEvent, Vector3 world)
		{
			return PlayRoutine(audioEvent, null, world, 0f);
		}

		public IEnumerator PlayRoutine(AudioEvent audioEvent, Transform transform)
		{
			return PlayRoutine(audioEvent, transform, 0f);
		}

		public IEnumerator PlayRoutine(AudioEvent audioEvent, Transform transform, float delay)
		{
			return PlayRoutine(audioEvent, transform, default, delay);
		}

		/// <summary>
		/// Awaitable variant: the caller's coroutine resumes only after the sound ends. No camera
		/// offset is set, so positions are used unshifted, and no extra parameters can be passed.
		/// </summary>
		public IEnumerator PlayRoutine(AudioEvent audioEvent, Transform transform, Vector3 world, float delay)
		{
			if (audioEvent.IsNull() || DisableAudio)
				yield break;

			IAudioEventPlayer eventPlayer;
			
			if (!_usePrefab)
				eventPlayer = StaticPooler<FmodAudioInstancePlayer>.Get();
			else
				eventPlayer = _pooler.Get();
			
			var context = new SAudioContext()
			{
				audioEvent = audioEvent,
				transform = transform,
				delay = delay,
				eventPlayer = eventPlayer,
				parameters = PoolableDictionary<string, float>.Pool(),
				worldPosition = world
			};

			// Logging and ToStop run inside the private routine, after the delay.
			yield return PlayRoutine(context);
			
		}
		
		/// <summary>
		/// Toggles the single music track. With toggle on and the same event already playing, the
		/// track keeps playing; with toggle on and another event, the current track stops and the
		/// new one starts; with toggle off and an event, the current track stops. A null event with
		/// toggle off returns before anything is stopped. The current track is stopped even while
		/// audio is locked; only the new start is blocked.
		/// </summary>
		public void PlayMusic(AudioEvent music, bool toggle)
		{
			if (music.IsNull() && !toggle)
				return;
			
			if (MusicPlayer.IsPlaying)
			{
				if (toggle && MusicPlayer.IsPlayingEvent(music))
					return;
				
				MusicPlayer.Stop();
			}

			if (DisableAudio)
				return;
			
			if (toggle && music.IsNotNull())
			{
				var context = new SAudioContext()
				{
					audioEvent = music,
					parameters = PoolableDictionary<string, float>.Pool()
				};
				// Started with PlayEvent rather than a coroutine, so the track plays until it ends
				// or a later PlayMusic call stops it.
				MusicPlayer.PlayEvent(context);
				Log(music);
			}
		}

		/// <summary>
		/// Stops the in-use player that FindUsed picks from the pool _usePrefab selects; players in
		/// the other pool are not searched.
		/// </summary>
		public void Stop(AudioEvent audioEvent)
		{
			if (_usePrefab)
			{
				var player = _pooler.FindUsed(p => p.IsNotNull() && p.IsPlaying(audioEvent));
				if (player.IsNotNull())
					player.Stop();
			}
			else
			{
				var player = StaticPooler<FmodAudioInstancePlayer>.FindUsed(p => p.IsPlayingEvent(audioEvent));
				player?.Stop();
			}
		}
		
		public void Stop(IAudioEventPlayer eventPlayer)
		{
			if (eventPlayer != null)
			{
				// The coroutine playing on this player calls Free when its wait loop ends.
				eventPlayer.Stop();
			}
		}

		/// <summary>
		/// Clears only the prefab pool; instance players held by StaticPooler are untouched.
		/// </summary>
		public void ClearAudioInstances()
		{
			_pooler.Clear();
		}
		
		public IDisposable LockScope()
		{
			// Locking is undone only when this call actually changed the state, so an already
			// locked player stays locked afterwards.
			if (DisableAudio)
				return DisposableDummy.Instance;

			DisableAudio = true;
			return new SLock(this);
		}

		/// <summary>
		/// Lock and Unlock set the flag directly and do not nest: one Unlock clears any number of
		/// earlier Locks.
		/// </summary>
		public void Lock()
		{
			DisableAudio = true;
		}

		public void Unlock()
		{
			DisableAudio = false;
		}

		/// <summary>
		/// Mirror of LockScope: lifts the lock for the scope and restores it on Dispose, or returns
		/// a no-op disposable when audio was already unlocked.
		/// </summary>
		public IDisposable UnlockScope()
		{
			if (!DisableAudio)
				return DisposableDummy.Instance;

			DisableAudio = false;
			return new SUnlock(this);
		}

		/// <summary>
		/// Shared play path behind Play and the public PlayRoutine. After the delay it logs, stops
		/// the event named by ToStop, then yields until the player's own routine finishes, that is
		/// until the emitter stops or the instance reaches STOPPED.
		/// </summary>
		private IEnumerator PlayRoutine(SAudioContext context)
		{
			var eventPlayer = context.eventPlayer;
			var audioEvent = context.audioEvent;
			var delay = context.delay;
			if (audioEvent.IsNull() || DisableAudio || eventPlayer == null )
				yield break;

			// The lock is tested again after the delay, so a sound queued before Lock() stays
			// silent; its player and dictionary still go back.
			if (delay > 0f)
				yield return new RentetorWaitForSeconds(delay);

			if (DisableAudio)
			{
				Free(eventPlayer);
				context.parameters.Free();
				yield break;
			}
			
			Log(audioEvent);

			if (audioEvent.ToStop.IsNotNull())
				Stop(audioEvent.ToStop);

			yield return eventPlayer.PlayRoutine(context);

			Free(eventPlayer);
			
			// Freed only here or when locked after the delay. The first yield break above, or a
			// stopped coroutine, leaves both the player and the dictionary unreturned.
			context.parameters.Free();
		}

		/// <summary>
		/// _usePrefab is read on each call, so changing it at runtime switches pools for new sounds
		/// only; Free picks the pool by the player's concrete type, not by this flag.
		/// </summary>
		private IAudioEventPlayer GetPlayer()
		{
			if (_usePrefab)
				return _pooler.Get();

			return StaticPooler<FmodAudioInstancePlayer>.Get();
		}

		/// <summary>
		/// Returns a player to where it came from based on its runtime type: prefab behaviours go
		/// back to _pooler, instance players pool themselves through Dispose, and any other
		/// implementation is left alone.
		/// </summary>
		private void Free(IAudioEventPlayer eventPlayer)
		{
			switch (eventPlayer)
			{
				case FmodAudioEventPlayer playerBehaviour:
					_pooler.Free(playerBehaviour);
					break;
				
				case FmodAudioInstancePlayer playerInstance:
					playerInstance.Dispose();
					break;
				
				default:
					break;
			}
		}

		/// <summary>
		/// Gives a shift along z only, equal to the camera's z. Example: a camera at (4, 2, -10)
		/// and a sound at (1, 1, 0) give an FMOD position of (1, 1, -10), placing the sound in the
		/// camera's plane. Returns zero when no camera is found.
		/// </summary>
		private Vector3 GetOffset()
		{
			
			if (CameraInstance.IsNull() || !CameraInstance.enabled)
				CameraInstance = Camera.main;

			if (CameraInstance.IsNotNull())
			{
				var z = CameraInstance.transform.position.z;
				return new Vector3(0f, 0f, z);
			}

			return default;
		}
		
		private void Log(AudioEvent audioEvent)
		{
			Logs.Insert(0, new AudioLog(audioEvent, LogStackTrace()));
		}

		/// <summary>
		/// Reads the serialized debug toggle; when it is on, each log entry captures a stack trace.
		/// </summary>
		private bool LogStackTrace()
		{
			return _logStackTrace;
		}

		/// <summary>
		/// Serializable closed type of BehaviourPooler for FmodAudioEventPlayer, stored in _pooler.
		/// </summary>
		[Serializable]
		private class Pooler : BehaviourPooler<FmodAudioEventPlayer>
		{
			private Pooler(int count) : base(count)
			{
			}
		}
		
		/// <summary>
		/// Returned by LockScope only when that call set the lock; Dispose unlocks even if
		/// something else locked in between.
		/// </summary>
		private struct SLock : IDisposable
		{
			private AudioPlayer _player;
			public SLock(AudioPlayer player)
			{
				_player = player;
			}

			public void Dispose()
			{
				_player.Unlock();
			}
		}

		/// <summary>
		/// Returned by UnlockScope only when that call cleared the lock; Dispose locks again
		/// unconditionally.
		/// </summary>
		private struct SUnlock : IDisposable
		{
			private AudioPlayer _player;
			public SUnlock(AudioPlayer player)
			{
				_player = player;
			}

			public void Dispose()
			{
				_player.Lock();
			}
		}

		/// <summary>
		/// One Logs entry: wall-clock time as a long time string, the event, and a stack trace only
		/// when _logStackTrace was on; showStackTrace starts false.
		/// </summary>
		private struct AudioLog
		{
			public string date;
			public AudioEvent audioEvent;
			public bool showStackTrace;
			public List<string> stacktrace;

			public AudioLog(AudioEvent ev, bool logStackTrace)
			{
				date = DateTime.Now.ToLongTimeString();
				audioEvent = ev;
				showStackTrace = false;
				if (logStackTrace)
					stacktrace = StackTraceUtility.GetStackTraceStringList();
				else
					stacktrace = null;
			}
		}
		
	}

	/// <summary>
	/// Null-tolerant wrappers: when the AudioPlayer reference is null they do nothing and return
	/// null or a no-op disposable. The Component and GameObject variants pass that object's
	/// transform, or null when Safe() gives null, in which case the sound plays at the world origin
	/// plus the camera offset.
	/// </summary>
	public static class AudioPlayerExtensions
	{
		public static IAudioEventPlayer SafePlay(this AudioPlayer player, AudioEvent audioEvent)
		{
			if (player.IsNotNull())
				return player.Play(audioEvent);

			return null;
		}
		
		public static IAudioEventPlayer SafePlay(this AudioPlayer player, AudioEvent audioEvent, float delay)
		{
			if (player.IsNotNull())
				return player.Play(audioEvent, delay);

			return null;
		}
		
		public static IAudioEventPlayer SafePlay(this AudioPlayer player, AudioEvent audioEvent, Vector3 world)
		{
			if (player.IsNotNull())
				return player.Play(audioEvent, world);

			return null;
		}
		
		public static IAudioEventPlayer SafePlay(this AudioPlayer player, AudioEvent audioEvent, Transform transform)
		{
			if (player.IsNotNull())
				return player.Play(audioEvent, transform);

			return null;
		}
		
		public static IAudioEventPlayer SafePlay(this AudioPlayer player, AudioEvent audioEvent, Component component)
		{
			if (player.IsNotNull())
				return player.Play(audioEvent, component.Safe()?.transform);

			return null;
		}
		
		public static IAudioEventPlayer SafePlay(this AudioPlayer player, AudioEvent audioEvent, Component component, float delay)
		{
			if (player.IsNotNull())
				return player.Play(audioEvent, component.Safe()?.transform, delay);

			return null;
		}

		public static IAudioEventPlayer SafePlay(this AudioPlayer player, AudioEvent audioEvent, GameObject gameObject)
		{
			if (player.IsNotNull())
				return player.Play(audioEvent, gameObject.Safe()?.transform);

			return null;
		}

		public static void SafeStop(this AudioPlayer player, IAudioEventPlayer eventPlayer)
		{
			if (player.IsNotNull())
				player.Stop(eventPlayer);
		}

		/// <summary>
		/// Also skips a null event, unlike the IAudioEventPlayer overload, which forwards null to
		/// Stop where it is ignored.
		/// </summary>
		public static void SafeStop(this AudioPlayer player, AudioEvent audioEvent)
		{
			if (player.IsNotNull() && audioEvent.IsNotNull())
				player.Stop(audioEvent);
		}
		
		public static IDisposable SafeLock(this AudioPlayer player)
		{
			if (player.IsNull())
				return DisposableDummy.Instance;

			return player.LockScope();
		}
	}
}
