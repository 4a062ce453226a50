/*
 * Abstract source of audio events: subclasses return a single event through TryGetEvent or fill a
 * caller's list with all of their events.
 */
using System.Collections.Generic;

namespace SelvoRo.Audio
{
    public abstract class AudioEventProvider : RentetorScriptableObject
    {
        public abstract bool TryGetEvent(out AudioEvent audioEvent);
        public abstract void FillAllEvents(List<AudioEvent> audioEvents);

        public PoolableList<AudioEvent> PoolAllEvents(out List<AudioEvent> audioEvents)
        {
            // Rents the list first so that FillAllEvents writes into the pooled list the returned
            // handle refers to.
            PoolableList<AudioEvent> pool = PoolableList<AudioEvent>.Pool(out audioEvents);
            FillAllEvents(audioEvents);
            return pool;
        }
    }
}
