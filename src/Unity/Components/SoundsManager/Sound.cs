/*
 * Plays the game's sounds. Clips are loaded by their Resources path; each sound gets a GameObject
 * of its own, with an AudioSource, under one persistent "Sound" object that survives level loads,
 * and the caller gets back an IAudioSourceController for it. Sounds play on channels: music,
 * voice and UI (the game's effects, 2D or placed in the world through the 3D prototype); each
 * channel has a volume, and setting it changes the sounds already playing. A new music fades the
 * old one out and itself in, unless it avoids fades. PauseUI pauses every playing sound but the
 * music until UnPauseUI.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Components.Logs;
using Unity.Components.SoundsManager.Chains;
using Unity.Components.SoundsManager.Core;
using Unity.Components.SoundsManager.Tools;

namespace Unity.Components.SoundsManager
{
    public static class Sound
    {
        /// <summary>Seconds for one music to hand over to the next.</summary>
        private const float MusicChangeDuration = 0.8f;

        private static GameObject _root;
        private static GameObject _3dPrototype;
        private static AudioSourceController _music;
        private static readonly List<AudioSourceController> _sounds = new List<AudioSourceController>();
        private static readonly ICrossMode _musicChange = new CrossFade();

        private static float _musicVolume = 1f;
        private static float _voiceVolume = 1f;
        private static float _uiVolume = 1f;

        public static float MusicVolume
        {
            get { return _musicVolume; }
            set { _musicVolume = value; ApplyVolumes(); }
        }

        public static float VoiceVolume
        {
            get { return _voiceVolume; }
            set { _voiceVolume = value; ApplyVolumes(); }
        }

        public static float UIVolume
        {
            get { return _uiVolume; }
            set { _uiVolume = value; ApplyVolumes(); }
        }

        public static bool IsPaused { get; private set; }

        /// <summary>True when there is no controller or its sound has ended and gone.</summary>
        public static bool IsNull(IAudioSourceController controller)
        {
            return controller == null || controller.Player == null;
        }

        public static IAudioSourceController PlayUI(string path)
        {
            return Play(Load(path), SourceType.UI, ClipPlayMode.None, null);
        }

        public static IAudioSourceController PlayUI(AudioClip clip)
        {
            return Play(clip, SourceType.UI, ClipPlayMode.None, null);
        }

        public static IAudioSourceController PlayUILoop(string path)
        {
            return Play(Load(path), SourceType.UI, ClipPlayMode.Loop, null);
        }

        public static IAudioSourceController PlayUIRandom(string[] paths)
        {
            return PlayUI(paths[UnityEngine.Random.Range(0, paths.Length)]);
        }

        public static IAudioSourceController Play3DUISoundRandom(string[] paths, Vector3 position)
        {
            return Play(Load(paths[UnityEngine.Random.Range(0, paths.Length)]), SourceType.UI, ClipPlayMode.None, position);
        }

        public static IAudioSourceController PlayMusic(string path)
        {
            return Play(Load(path), SourceType.Music, ClipPlayMode.None, null);
        }

        public static IAudioSourceController PlayMusicLoop(string path)
        {
            return Play(Load(path), SourceType.Music, ClipPlayMode.Loop, null);
        }

        /// <summary>Null when the voice clip is missing.</summary>
        public static IAudioSourceController PlayVoice(string path)
        {
            var clip = Load(path);
            if (clip == null) return null;
            return Play(clip, SourceType.Voice, ClipPlayMode.None, null);
        }

        /// <param name="position">where in the world the sound plays; null for a plain 2D sound</param>
        public static IAudioSourceController PlaySoundAtChannel(AudioClip clip, Vector3? position, ClipPlayMode mode, SourceType channel)
        {
            return Play(clip, channel, mode, position);
        }

        /// <summary>The object that sounds placed in the world are copied from.</summary>
        public static void Set3DPrototype(GameObject prototype)
        {
            _3dPrototype = prototype;
        }

        public static void PauseUI()
        {
            IsPaused = true;
            foreach (var s in Live())
            {
                if (!IsMusic(s.Type) && s.Player.isPlaying)
                {
                    s.Player.Pause();
                    s.PausedByUI = true;
                }
            }
        }

        public static void UnPauseUI()
        {
            IsPaused = false;
            foreach (var s in Live())
            {
                if (s.PausedByUI)
                {
                    s.PausedByUI = false;
                    s.Player.UnPause();
                }
            }
        }

        /// <summary>The volume of the channel that source plays on, when Sound owns it.</summary>
        internal static bool TryGetChannelVolume(AudioSource source, out float volume)
        {
            var c = source.GetComponent<AudioSourceController>();
            if (c != null && c.Player == source)
            {
                volume = VolumeOf(c.Type);
                return true;
            }
            volume = 0;
            return false;
        }

        internal static void Forget(AudioSourceController controller)
        {
            _sounds.Remove(controller);
            if (_music == controller) _music = null;
        }

        private static AudioClip Load(string path)
        {
            var clip = UnityEngine.Resources.Load<AudioClip>(path);
            if (clip == null) Log.Warning("sound '{0}' not found", path);
            return clip;
        }

        private static IAudioSourceController Play(AudioClip clip, SourceType channel, ClipPlayMode mode, Vector3? position)
        {
            string name = channel + ": " + (clip != null ? clip.name : "none");
            GameObject go;
            if (position.HasValue && _3dPrototype != null)
            {
                go = Object.Instantiate(_3dPrototype);
                go.name = name;
                go.SetActive(true);
            }
            else
            {
                go = new GameObject(name);
            }

            go.transform.parent = Root.transform;
            if (position.HasValue) go.transform.position = position.Value;

            var c = AudioSourceController.Create(go, channel);
            c.Player.volume = VolumeOf(channel);
            _sounds.Add(c);

            if (clip == null)
            {
                // nothing to play: the source stays silent, and unless it loops or is paused it is
                // gone by the next frame
                c.Player.loop = (mode & ClipPlayMode.Loop) == ClipPlayMode.Loop;
                return c;
            }

            Processor.PlaySound(c.Player, clip, mode);

            if (channel == SourceType.Music)
            {
                var old = _music != null && _music.Player != null ? _music.Player : null;
                _music = c;
                _musicChange.Change(old, c.Player, MusicChangeDuration);
            }

            return c;
        }

        private static GameObject Root
        {
            get
            {
                if (_root == null)
                {
                    _root = new GameObject("Sound");
                    Object.DontDestroyOnLoad(_root);
                    _sounds.Clear();
                    _music = null;
                }
                return _root;
            }
        }

        /// <summary>The sounds still there.</summary>
        private static List<AudioSourceController> Live()
        {
            _sounds.RemoveAll(s => s == null || s.Player == null);
            return new List<AudioSourceController>(_sounds);
        }

        private static bool IsMusic(SourceType type)
        {
            return type == SourceType.Music || type == SourceType.MusicAvoidingFade;
        }

        private static float VolumeOf(SourceType type)
        {
            if (IsMusic(type)) return _musicVolume;
            if (type == SourceType.Voice) return _voiceVolume;
            return _uiVolume;
        }

        private static void ApplyVolumes()
        {
            foreach (var s in Live())
            {
                s.Player.volume = VolumeOf(s.Type);
            }
        }
    }
}
