/*
 * Asset linking one game sound to an FMOD event handle, plus an optional other AudioEvent to stop.
 */
using UnityEngine;
namespace SelvoRo.Audio {
    /// <summary>
    /// Represent a logical game sound in data.
    /// </summary>
    public class AudioEvent : RentetorScriptableObject {
        [SerializeField] private FmodAudioEventHandle _event;
        [SerializeField] private AudioEvent           _toStop;

        internal FmodAudioEventHandle Event   => _event;
        public   AudioEvent           ToStop  => _toStop;
        #region Public
        public override string ToString() {
            // Keeps the asset name before its first dot, so "Jump.audioEvent" gives "Jump".
            return name.Split('.')[0];
        }
        #endregion
    }
}
