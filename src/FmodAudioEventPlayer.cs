/*
 * Pooled behaviour that plays one event at a time through its StudioEventEmitter and answers stop,
 * pause and is-playing queries by event GUID.
 */
using System.Collections;
using FMODUnity;
using Sirenix.Utilities;
using UnityEngine;

namespace SelvoRo.Audio
{
	internal class FmodAudioEventPlayer : MonoBehaviour, IPoolable, IAudioEventPlayer
	{
		[SerializeField]
		private StudioEventEmitter _emitter;
		
		public IEnumerator PlayRoutine(SAudioContext context)
		{
			if (!context.IsValid(out var eventReference))
				yield break;

			_emitter.Params.Clear();

			// The previous instance is released and its handle cleared so that Lookup and Play
			// build a new instance for the new event; SetUp then positions it and applies
			// parameters after it has started.
			_emitter.EventInstance.release();
			_emitter.EventInstance.clearHandle();
			
			_emitter.EventReference = eventReference;
			_emitter.Lookup();
			_emitter.Play();
			_emitter.EventInstance.SetUp(context);

			while (!_emitter.SafeIsUnityNull() && _emitter.IsPlaying())
				yield return null;
		}

		public bool IsPlaying(AudioEvent audioEvent)
		{
			if (audioEvent.IsNull() || _emitter.IsNull() || !_emitter.IsPlaying())
				return false;

			return _emitter.EventReference.Guid == audioEvent.Event.Event.Guid;
		}

		public void Stop()
		{
			_emitter.Stop();
		}

		public void Pause()
		{
			_emitter.EventInstance.setPaused(true);
		}

		public void Resume()
		{
			_emitter.EventInstance.setPaused(false);
		}
		
		public void Prepare() {}

		public void ResetElement()
		{
			if (_emitter.IsPlaying())
				_emitter.Stop();
		}
	}
}
