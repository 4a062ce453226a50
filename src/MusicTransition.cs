/*
 * A state-machine transition that swaps music: it stops one track, optionally clears audio
 * instances, then starts a track chosen by the provider or a fixed fallback, and ends at once
 * because the routine yields nothing.
 */
using System.Collections;
using UnityEngine;

namespace SelvoRo.Audio
{
    internal class MusicTransition : FSM.TransitionView
    {
        [SerializeField] private AudioPlayer _audioPlayer;

        [SerializeField] private AudioEvent _musicToStop;
        [SerializeField] private AudioEventProvider _provider;
        [SerializeField] private AudioEvent _musicToStart;

        [SerializeField] private bool _clearInstances = true;

        protected override IEnumerator GetRun()
        {
            _audioPlayer.PlayMusic(_musicToStop, false);
            if (_clearInstances)
            {
                _audioPlayer.ClearAudioInstances();
            }

            AudioEvent music = _musicToStart;
            // IsNotNull skips an unassigned provider, and if the provider returns no event,
            // _musicToStart is kept.
            if (_provider.IsNotNull() && _provider.TryGetEvent(out AudioEvent providedMusic))
            {
                music = providedMusic;
            }
            _audioPlayer.PlayMusic(music, true);
            yield break;
        }
    }
}
