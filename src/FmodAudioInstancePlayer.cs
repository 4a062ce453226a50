/*
 * Plays an FMOD event as a bare instance with no GameObject; it is pooled through StaticPooler and
 * goes back there on Dispose.
 */
using System;
using System.Collections;
using FMOD.Studio;
using FMODUnity;

namespace SelvoRo.Audio
{
	public class FmodAudioInstancePlayer : IPoolable, IDisposable, IAudioEventPlayer
	{
		private EventInstance _fmodEvent;
		private EventReference _eventReference;

		public bool IsPlaying => PlaybackState != PLAYBACK_STATE.STOPPED;

		public EventInstance CurrentEvent => _fmodEvent;

		private PLAYBACK_STATE PlaybackState
		{
			get
			{
				CurrentEvent.getPlaybackState(out var result);
				return result;
			}
		}

		public void PlayEvent(SAudioContext context)
		{
			if (!context.IsValid(out var eventReference))
				return;
			
			_fmodEvent = RuntimeManager.CreateInstance(eventReference);
			_eventReference = eventReference;
			_fmodEvent.SetUp(context);
			_fmodEvent.start();
			// Released right after start, so FMOD destroys the instance once it stops; until then
			// the handle stays usable for state checks and stopping.
			_fmodEvent.release();
		}

		public IEnumerator PlayRoutine(SAudioContext audioContext)
		{
			if (!audioContext.IsValid(out _))
				yield break;

			PlayEvent(audioContext);
			
			while (IsPlaying)
			{
				// The position is refreshed each frame only when a transform was given, so the
				// sound follows a moving object while world positions stay fixed.
				yield return null;
				if (audioContext.transform.IsNotNull())
					_fmodEvent.SetTransform(audioContext);
			}
		}

		public bool IsPlayingEvent(AudioEvent audioEvent)
		{
			return audioEvent.IsNotNull() && IsPlaying && _eventReference.Equals(audioEvent.Event.Event);
		}

		public void Stop()
		{
			if (!_fmodEvent.hasHandle())
				return;
			CurrentEvent.stop(STOP_MODE.ALLOWFADEOUT);
			// Clearing the handle makes any later Stop call return early.
			_fmodEvent.clearHandle();
		}


		public void Pause()
		{
			CurrentEvent.setPaused(true);
			
		}

		public void Resume()
		{
			CurrentEvent.setPaused(false);
		}

		public void Prepare() {}

		public void ResetElement() {}

		public void Dispose()
		{
			StaticPooler.Free(this);
		}
	}
}
