/*
 * Reacts to a bool value by stopping the audio event for the opposite state and then playing the
 * event for the new value, using SafeStop and SafePlay on the assigned player.
 */
using SelvoRo.ValueTarget;
using UnityEngine;

namespace SelvoRo.Audio
{
    public class BoolTargetAudioEvent : BoolTarget
    {
        [SerializeField] private AudioPlayer _audioPlayer;
        
        [SerializeField] private AudioEvent _onTrue;
        [SerializeField] private AudioEvent _onFalse;
        [SerializeField] private bool _stopEvents;

        protected override void UpdateTarget(bool value)
        {
            AudioEvent play = value ? _onTrue : _onFalse;
            AudioEvent stop = value ? _onFalse : _onTrue;
            
            _audioPlayer.SafeStop(stop);
            _audioPlayer.SafePlay(play);
        }
    }
}
