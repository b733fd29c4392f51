/*
 * A volume ramp on an AudioSource, run by a small component added beside the source. Fading in
 * goes from silence up to the volume of the source's channel (or, for a source that Sound does not
 * own, up to the volume it had); fading out goes from the current volume down to OutVolume, zero
 * unless set, and can stop the source at the end. Time is unscaled, as sound does not slow with
 * the game. A new fade on a source replaces the one running on it. A stopped sound of Sound's is let
 * go by its controller.
 */
using UnityEngine;
using Unity.Components.SoundsManager.Tools;

namespace Unity.Components.SoundsManager.Effects
{
    public class Fade : MonoBehaviour
    {
        private AudioSource _source;
        private FadeType _type;
        private float _duration;
        private bool _stopAtEnd;
        private float _from;
        private float _inVolume;
        private float _time;

        /// <summary>The volume a fade out ends at.</summary>
        public float OutVolume;

        public static Fade Create(AudioSource source, FadeType type, float duration)
        {
            return Create(source, type, duration, false);
        }

        /// <param name="stopAtEnd">stop the source when the ramp is done</param>
        public static Fade Create(AudioSource source, FadeType type, float duration, bool stopAtEnd)
        {
            foreach (var running in source.GetComponents<Fade>())
            {
                if (running._source == source)
                {
                    running.enabled = false;
                    Destroy(running);
                }
            }

            var fade = source.gameObject.AddComponent<Fade>();
            fade._source = source;
            fade._type = type;
            fade._duration = duration;
            fade._stopAtEnd = stopAtEnd;
            fade._from = source.volume;
            fade._inVolume = source.volume > 0 ? source.volume : 1f;

            if (type == FadeType.In)
            {
                source.volume = 0;
            }

            return fade;
        }

        private void Update()
        {
            if (_source == null)
            {
                Destroy(this);
                return;
            }

            _time += Time.unscaledDeltaTime;
            float k = _duration > 0 ? Mathf.Clamp01(_time / _duration) : 1f;

            if (_type == FadeType.In)
            {
                float target;
                if (!Sound.TryGetChannelVolume(_source, out target)) target = _inVolume;
                _source.volume = Mathf.Lerp(0, target, k);
            }
            else
            {
                _source.volume = Mathf.Lerp(_from, OutVolume, k);
            }

            if (k >= 1f)
            {
                if (_stopAtEnd) Stop();
                enabled = false;
                Destroy(this);
            }
        }

        /// <summary>A sound of Sound's is stopped through its controller, which also lets it go.</summary>
        private void Stop()
        {
            var controller = _source.GetComponent<AudioSourceController>();
            if (controller != null && controller.Player == _source)
            {
                controller.Stop();
            }
            else
            {
                _source.Stop();
            }
        }
    }
}
