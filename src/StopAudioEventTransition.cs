/*
 * Transition that stops a playing instance of one event and finishes at once; a missing player or
 * event is skipped.
 */
using System.Collections;
using SelvoRo.FSM;
using UnityEngine;

namespace SelvoRo.Audio
{
	internal class StopAudioEventTransition : TransitionView
	{
		[SerializeField]
		private AudioPlayer _audioPlayer;

		[SerializeField]
		private AudioEvent _event;
		
		protected override IEnumerator GetRun()
		{
			_audioPlayer.SafeStop(_event);
			yield break;
		}
	}
}
