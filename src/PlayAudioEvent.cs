/*
 * Plays a sound effect on the Unity lifecycle messages selected in a flags field, optionally
 * positioned at this object's transform.
 */
using UnityEngine;

namespace SelvoRo.Audio
{
    public class PlayAudioEvent : MonoBehaviour
    {
        [SerializeField] private AudioPlayer _audioPlayer;
        [SerializeField] private AudioEvent _sfx;
        [SerializeField] private bool _spatialize;
        [SerializeField] private EMessage _messages;

        private void Awake() => Play(EMessage.Awake);
        private void Start() => Play(EMessage.Start);
        private void OnEnable() => Play(EMessage.OnEnable);
        private void OnDisable() => Play(EMessage.OnDisable);
        private void OnDestroy() => Play(EMessage.OnDestroy);

        private void Play(EMessage message)
        {
            // HasFlag tests a bit, so a value of 5 (Awake|OnEnable) plays on Awake and OnEnable
            // and on no other message.
            if (_messages.HasFlag(message))
            {
                // OnDestroy always passes null, so the sound is not tied to a transform that is
                // being destroyed.
                Transform target = _spatialize && message != EMessage.OnDestroy ? transform : null;
                _audioPlayer.SafePlay(_sfx, target);
            }
        }

        [System.Flags]
        private enum EMessage
        {
            None = 0,
            Awake = 1,
            Start = 2,
            OnEnable = 4,
            OnDisable = 8,
            OnDestroy = 16
        }
    }
}
