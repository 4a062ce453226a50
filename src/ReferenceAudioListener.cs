/*
 * Plays an audio event whenever a Reference reports a change, picking one sound when the reference
 * has a value and another when it is empty, and lets subclasses add parameters through
 * SetupParameters.
 */
using System;
using System.Collections.Generic;
using SelvoRo.References;
using UnityEngine;

namespace SelvoRo.Audio
{
    public class ReferenceAudioListener : MonoBehaviour
    {
        [SerializeField] protected Reference _reference;
        [SerializeField] private AudioPlayer _player;
        [SerializeField] private AudioEvent _onValueChanged;
        [SerializeField] private AudioEvent _onValueNull;
        
        private Action _callback;
        /// <summary>
        /// Cached so that the same delegate instance reaches Listen for both registering and
        /// unregistering.
        /// </summary>
        private Action Callback => _callback ??= OnValueChanged;

        private void Awake() => Register(true);
        private void OnDestroy() => Register(false);

        private void Register(bool toggle)
        {
            _reference.Listen(this, Callback, toggle);
        }

        private void OnValueChanged()
        {
            AudioEvent audioEvent = _reference.HasValue ? _onValueChanged : _onValueNull;
            // The using block scopes the pooled dictionary to this single Play call.
            using (PoolableDictionary<string, float>.Pool(out Dictionary<string, float> sfxParams))
            {
                SetupParameters(sfxParams);
                _player.Play(audioEvent, parameters: sfxParams);
            }
        }

        /// <summary>
        /// Empty by default, so the base class plays with no parameters.
        /// </summary>
        protected virtual void SetupParameters(Dictionary<string, float> sfxParams)
        {
        }
    }
}
