/*
 * State-machine listener asset that plays each AudioEvent passed to Perform through the configured
 * AudioPlayer.
 */
using SelvoRo.FSM;
using UnityEngine;

namespace SelvoRo.Audio
{
	[CreateAssetMenu(fileName = "FsmAudioEventPlayer", menuName = "Rentetor/Audio/FsmAudioEventPlayer")]
	internal class FsmAudioEventPlayer : FsmListener<AudioEvent>
	{
		[SerializeField]
		private AudioPlayer _player;

		protected override void Perform(AudioEvent value)
		{
			_player.Play(value);
		}
	}
}
