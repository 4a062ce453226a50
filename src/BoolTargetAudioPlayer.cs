/*
 * Plays an audio event whenever a watched boolean target changes; each dictionary entry pairs a
 * target with the events to play for true and for false. Callbacks are registered in Awake and
 * removed in OnDestroy using the same cached delegate.
 */
using System;
using SelvoRo.ValueTarget;
using UnityEngine;

namespace SelvoRo.Audio
{
	public class BoolTargetAudioPlayer : MonoBehaviour
	{
		[SerializeField]
		private AudioPlayer _player;

		[SerializeField]
		private SerializedBoolTargetAudioDictionary _entries;

		
		private void Awake()
		{
			Register(true);
		}

		private void OnDestroy()
		{
			Register(false);
		}
		
		private void Register(bool toggle)
		{
			foreach (var pair in _entries)
			{
				pair.Value.Register(toggle, pair.Key, _player);
			}
		}
		
		[Serializable]
		private class BoolTargetAudio
		{
			public AudioEvent onTrue, onFalse;
			private Action<bool> _callback;
			private Action<bool> Callback => _callback ??= OnCallback;

			private AudioPlayer Player { get; set; }
			
			public void Register(bool toggle, BoolTargetGetter target, AudioPlayer player)
			{
				target.SafeRegister(null, Callback, toggle);
				Player = player;
			}
			
			/// <summary>
			/// The value picks the event; a null onTrue or onFalse still reaches Play, which
			/// returns without playing.
			/// </summary>
			private void OnCallback(bool toggle)
			{
				var ev = toggle ? onTrue : onFalse;
				Player.Play(ev);
			}
		}

		[Serializable]
		private class AudioGetterPair : Pair<BoolTargetGetter, BoolTargetAudio>
		{
		}

		[Serializable]
		private class SerializedBoolTargetAudioDictionary : SerializedDictionary<BoolTargetGetter, BoolTargetAudio, AudioGetterPair>
		{}
	}
}
