/*
 * Contract for playing an audio context as a coroutine, with stop, pause and resume controls.
 */
using System.Collections;

namespace SelvoRo.Audio
{
    public interface IAudioEventPlayer
    {
        IEnumerator PlayRoutine(SAudioContext audioContext);

        void Stop();
        void Pause();
        void Resume();
    }
}
