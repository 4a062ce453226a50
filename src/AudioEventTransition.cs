/*
 * Plays one configured audio event when the state-machine transition runs, either waiting until
 * playback ends or returning at once.
 */
using System.Collections;
using SelvoRo.FSM;
using UnityEngine;

namespace SelvoRo.Audio
{
	internal class AudioEventTransition : TransitionView
	{
		[SerializeField]
		private AudioPlayer _audioPlayer;

		[SerializeField]
		private AudioEvent _event;

		[SerializeField]
		private bool _blockFlow;

		protected override IEnumerator GetRun()
		{
			if (_blockFlow)
				yield return _audioPlayer.PlayRoutine(_event, null);
			else
				_audioPlayer.Play(_event);
		}
	}
}
