// Stand-in for the engine's audio: silent sources that count play time, so isPlaying ends when the clip would.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip(float length) { this.length = length; }

        public float length { get; private set; }
    }

    public class AudioSource : Behaviour, Playback.ITicking
    {
        [NonSerialized] float _time;
        [NonSerialized] bool _playing, _paused;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;

        /// <summary>The play position in seconds.</summary>
        public float time { get { return _time; } set { _time = value; } }

        public bool isPlaying { get { return _playing && !_paused; } }

        public void Play()
        {
            if (clip == null) return;
            if (_time >= clip.length) _time = 0f;
            _playing = true;
            _paused = false;
            Playback.Add(this);
        }

        public void Pause() { _paused = true; }
        public void UnPause() { _paused = false; }
        public void Stop() { _playing = false; _paused = false; _time = 0f; }

        void OnDisable() { Stop(); }

        /// <summary>Sound is not slowed by the time scale: the position moves on real time, at the pitch.</summary>
        bool Playback.ITicking.Tick()
        {
            if (IsDestroyed || !_playing) return false;
            if (_paused || !isActiveAndEnabled) return true;
            if (clip == null) { Stop(); return false; }
            _time += Time.unscaledDeltaTime * Math.Abs(pitch);
            if (_time < clip.length) return true;
            if (loop) { _time = clip.length > 0f ? _time % clip.length : 0f; return true; }
            Stop();
            return false;
        }
    }
}
