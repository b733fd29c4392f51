/*
 * A handle on one playing sound: its AudioSource, pause and resume, a stop that is immediate or
 * faded, and fades of its volume out and back in.
 */
using UnityEngine;

namespace Unity.Components.SoundsManager.Tools
{
    public interface IAudioSourceController
    {
        AudioSource Player { get; }

        void Pause();
        void UnPause();

        void Stop();
        void Stop(bool immediate, float fade);

        /// <summary>Fades the volume out over duration and then stops the sound.</summary>
        void FadeOut(float duration);
        /// <summary>Fades the volume down to volume over duration; the sound keeps playing.</summary>
        void FadeOut(float duration, float volume);
        /// <summary>Fades the volume from zero up to its channel's volume over duration.</summary>
        void FadeIn(float duration);
    }
}
