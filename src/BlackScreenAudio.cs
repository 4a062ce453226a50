/*
 * Plays a sound while the black screen is shown and stops it when the screen goes away, by
 * subscribing to BlackScreen.onLoad while this component is enabled.
 */
using System;
using SelvoRo.GUI;
using UnityEngine;

namespace SelvoRo.Audio
{
    internal class BlackScreenAudio : MonoBehaviour
    {
        [SerializeField] private AudioPlayer _audioPlayer;
        [SerializeField] private AudioEvent _sfx;

        private Action<bool> _onLoad;
        /// <summary>
        /// Caching keeps a single delegate instance, which is used both to subscribe and to
        /// unsubscribe.
        /// </summary>
        private Action<bool> OnLoad => _onLoad ??= OnBlackScreen;

        private void Awake() => Register(true);
        private void OnEnable() => Register(true);
        private void OnDisable() => Register(false);
        private void OnDestroy() => Register(false);

        private void Register(bool toggle)
        {
            // Removing first keeps at most one subscription, even though Awake and OnEnable both
            // register.
            BlackScreen.onLoad -= OnLoad;
            if (toggle)
            {
                BlackScreen.onLoad += OnLoad;
            }
        }

        private void OnBlackScreen(bool toggle)
        {
            if (toggle)
            {
                _audioPlayer.SafePlay(_sfx);
            }
            else
            {
                _audioPlayer.SafeStop(_sfx);
            }
        }
    }
}
