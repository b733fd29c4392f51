/*
 * Swaps two audio sources by fading the old one out and the new one in over the same duration. A
 * null source on either side is skipped.
 */
using UnityEngine;
using Unity.Components.SoundsManager.Effects;

namespace Unity.Components.SoundsManager.Chains
{
    public class CrossFade : ICrossMode
    {
        public void Change(AudioSource ended, AudioSource started, float changeDuration)
        {
            if (ended != null) {
                Fade.Create(ended, FadeType.Out, changeDuration, true);
            }

            if (started != null) {
                Fade.Create(started, FadeType.In, changeDuration);
            }
        }
    }
}
