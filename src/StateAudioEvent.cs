/*
 * Plays one event when the state turns on; turning the state off does not stop that sound.
 */
using SelvoRo.GUI;
using UnityEngine;

namespace SelvoRo.Audio
{
	public class StateAudioEvent : StateComponent
	{
		[SerializeField]
		private AudioPlayer _player;

		[SerializeField]
		private AudioEvent _event;

		protected override void StateInit()
		{
		}

		protected override void StateOn()
		{
			_player.Play(_event);
		}

		protected override void StateOff()
		{
		}
	}
}
