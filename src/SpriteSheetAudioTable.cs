/*
 * Maps sprite-list assets to audio events, with lookup either directly by asset key or by scanning
 * the entries for a sprite list that matches a given one.
 */
using System.Collections.Generic;
using SelvoRo.Generic;
using UnityEngine;
using Values;

namespace SelvoRo.Audio
{
    public class SpriteSheetAudioTable : RentetorScriptableObject
    {
        [SerializeField] private SerializedDictionary<SpriteListValue, AudioEvent> _entries;

        public bool TryGet(SpriteListValue value, out AudioEvent audio)
        {
            // A null key returns false without reaching the dictionary.
            if (value.IsNotNull() && _entries.TryGetValue(value, out audio))
            {
                return true;
            }
            audio = null;
            return false;
        }

        public bool TryGet(List<Sprite> value, out AudioEvent audio)
        {
            audio = null;
            if (value.IsNullOrEmpty())
            {
                return false;
            }
            foreach (var entry in _entries)
            {
                // A linear scan in which the first entry whose sprite list counts as Identical
                // wins, so among duplicates the earlier entries take precedence.
                if (entry.Key.GetValue.Identical(value))
                {
                    audio = entry.Value;
                    return true;
                }
            }
            return false;
        }
    }
}
