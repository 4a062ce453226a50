/*
 * Transition that stops every event the provider lists; the pooled list is disposed when the
 * coroutine ends, right after the loop.
 */
using System.Collections;
using SelvoRo.FSM;
using UnityEngine;

namespace SelvoRo.Audio
{
	internal class StopAudioProviderTransition : TransitionView
	{
		[SerializeField]
		private AudioPlayer _audioPlayer;

		[SerializeField]
		private AudioEventProvider _provider;
		
		protected override IEnumerator GetRun()
		{
			using var _ = _provider.PoolAllEvents(out var events);

			foreach (var ev in events)
			{
				_audioPlayer.Stop(ev);
			}

			yield break;
		}
	}
}
