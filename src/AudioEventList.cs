/*
 * A list of AudioEvent assets found by an id taken from each asset's name. TryGetById rebuilds the
 * id-to-event cache when its size differs from the list, and a value change rebuilds it as well,
 * then scans every key case-insensitively.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace SelvoRo.Audio {
    public class AudioEventList : Values.ListValue<AudioEvent> {
        [SerializeField] private string _prefix;
        [SerializeField] private bool   _logIfNotFound;
        
        private Dictionary<string, AudioEvent> _cache;
        [NonSerialized] private List<string>   _ids;

        private Dictionary<string, AudioEvent> Cache => _cache ?? (_cache = new Dictionary<string, AudioEvent>(Count));
        #region Public
        public bool TryGetById(string id, out AudioEvent entry) {
            // Size is the only staleness check; it also fills the empty cache on the first lookup.
            // Null entries or repeated ids leave the cache smaller than the list, so it is then
            // rebuilt on every lookup.
            if (Cache.Count != Count) {
                SetCache();
            }

            foreach (var pair in Cache) {
                if (id.Equals(pair.Key, StringComparison.OrdinalIgnoreCase)) {
                    entry = pair.Value;
                    return true;
                }
            }

            if (_logIfNotFound) {
                Debug.LogWarning(name + " no entry for " + id, this);
            }
            entry = null;
            return false;
        }

        protected override void CallOnValueChanged() {
            base.CallOnValueChanged();
            SetCache();
        }
        #endregion
        #region Private
        private void SetCache() {
            Cache.Clear();
            _ids = new List<string>(Count);
            
            foreach (var audioEvent in GetValue) {
                if (audioEvent.IsNull()) {
                    Debug.LogError(name + " has a null entry", this);
                    continue;
                }

                // Removes the prefix wherever it occurs, then ".audioEvent": with prefix "Sfx_",
                // "Sfx_Jump.audioEvent" becomes "Jump".
                var id = (string.IsNullOrEmpty(_prefix) ? audioEvent.name : audioEvent.name.Replace(_prefix, string.Empty)).Replace(".audioEvent", string.Empty);
                // A later entry with the same id replaces the earlier one.
                Cache[id] = audioEvent;
                _ids.Add(id);
            }
        }
        #endregion
    }
}
