/*
 * The sound handle that Sound gives out: a component on the sound's own GameObject beside its
 * AudioSource. It remembers the channel the sound plays on and whether it was paused by its owner
 * or by Sound.PauseUI. A sound that is neither looping, playing nor paused has ended, and its
 * GameObject is destroyed, so its Player then equals null.
 */
using UnityEngine;
using Unity.Components.SoundsManager.Effects;

namespace Unity.Components.SoundsManager.Tools
{
    public class AudioSourceController : MonoBehaviour, IAudioSourceController
    {
        private AudioSource _source;

        /// <summary>The channel; its volume is the sound's volume.</summary>
        public SourceType Type { get; private set; }

        /// <summary>Paused through Pause().</summary>
        private bool _paused;

        /// <summary>Paused by Sound.PauseUI, resumed by Sound.UnPauseUI.</summary>
        internal bool PausedByUI;

        public AudioSource Player
        {
            get { return _source; }
        }

        internal static AudioSourceController Create(GameObject go, SourceType type)
        {
            var c = go.AddComponent<AudioSourceController>();
            c._source = go.GetComponent<AudioSource>();
            if (c._source == null) c._source = go.AddComponent<AudioSource>();
            c.Type = type;
            return c;
        }

        public void Pause()
        {
            if (_source == null) return;
            _paused = true;
            _source.Pause();
        }

        public void UnPause()
        {
            if (_source == null) return;
            _paused = false;
            PausedByUI = false;
            _source.UnPause();
        }

        public void Stop()
        {
            if (_source == null) return;
            _source.Stop();
            Release();
        }

        public void Stop(bool immediate, float fade)
        {
            if (immediate || fade <= 0)
            {
                Stop();
                return;
            }

            if (_source == null) return;
            Fade.Create(_source, FadeType.Out, fade, true);
        }

        public void FadeOut(float duration)
        {
            if (_source == null) return;
            Fade.Create(_source, FadeType.Out, duration, true);
        }

        public void FadeOut(float duration, float volume)
        {
            if (_source == null) return;
            Fade.Create(_source, FadeType.Out, duration).OutVolume = volume;
        }

        public void FadeIn(float duration)
        {
            if (_source == null) return;
            Fade.Create(_source, FadeType.In, duration);
        }

        private void Update()
        {
            if (_source == null || _source.loop || _source.isPlaying || _paused || PausedByUI) return;
            Release();
        }

        private void Release()
        {
            Sound.Forget(this);
            Destroy(gameObject);
        }
    }
}
