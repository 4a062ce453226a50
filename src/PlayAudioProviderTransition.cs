/*
 * Transition that asks a provider for one event and plays it; with _blockFlow set it waits for the
 * sound to end, and with no event it ends at once.
 */
using System.Collections;
using SelvoRo.FSM;
using UnityEngine;

namespace SelvoRo.Audio
{
	internal class PlayAudioProviderTransition : TransitionView
	{
		[SerializeField]
		private AudioPlayer _audioPlayer;

		[SerializeField]
		private AudioEventProvider _provider;

		[SerializeField]
		private bool _blockFlow;

		protected override IEnumerator GetRun()
		{
			if (!_provider.TryGetEvent(out var audioEvent))
				yield break;
			
			if (_blockFlow)
				yield return _audioPlayer.PlayRoutine(audioEvent);
			else
				_audioPlayer.Play(audioEvent);
		}
	}
}
