// Stand-in for the engine's animation: Animator states and Animation clips that only keep time, and the per-frame step that advances them and audio.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    /// <summary>Advances what is playing, once a frame before Update.</summary>
    internal static class Playback
    {
        internal interface ITicking { bool Tick(); } // false: nothing more to advance

        static readonly HashSet<ITicking> _items = new HashSet<ITicking>(ReferenceEqualityComparer.Instance);

        internal static void Add(ITicking item) { _items.Add(item); }

#pragma warning disable CA2255 // the stand-in hooks itself into the frame loop when first loaded
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Init() { Engine.BeforeUpdate += Step; }

        static void Step()
        {
            foreach (var item in _items.ToArray())
                if (!item.Tick()) _items.Remove(item);
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; internal set; } = 1f;
    }

    public class Animation : Behaviour, Playback.ITicking
    {
        [NonSerialized] readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
        [NonSerialized] float _time;
        [NonSerialized] bool _playing;

        public AnimationClip clip { get; set; }

        public bool isPlaying { get { return _playing; } }

        public bool Play()
        {
            if (clip == null) return false;
            _time = 0f;
            _playing = true;
            Playback.Add(this);
            return true;
        }

        public void AddClip(AnimationClip clip, string newName) { _clips[newName] = clip; }

        bool Playback.ITicking.Tick()
        {
            if (IsDestroyed || !_playing) return false;
            if (!isActiveAndEnabled) return true;
            _time += Time.deltaTime;
            if (clip != null && _time < clip.length) return true;
            _playing = false;
            return false;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly int _hash;
        readonly float _length, _normalizedTime;

        internal AnimatorStateInfo(int hash, float length, float normalizedTime)
        {
            _hash = hash; _length = length; _normalizedTime = normalizedTime;
        }

        /// <summary>The hash of "Layer.state".</summary>
        public int nameHash { get { return _hash; } }
        public float length { get { return _length; } }
        /// <summary>Time in the state in lengths of it: 1 when it has played once.</summary>
        public float normalizedTime { get { return _normalizedTime; } }
    }

    public class Animator : Behaviour, Playback.ITicking
    {
        /// <summary>What a level says of a state, by its name ("state" or "Layer.state"): its length
        /// in seconds, and the state that follows when it has played once (none: it stays).</summary>
        [Serializable]
        public class StateLength
        {
            public string Name;
            public float Length = 1f;
            public string Next;
        }

        /// <summary>The layers, in order; a level may name more.</summary>
        public List<string> LayerNames = new List<string> { "Base Layer" };

        /// <summary>State lengths set by a level; any other state lasts 1 s.</summary>
        public List<StateLength> StateLengths = new List<StateLength>();

        class State { public string Name; public int Hash; public float Length = 1f; public string Next; public float Time; }

        [NonSerialized] readonly Dictionary<int, State> _layers = new Dictionary<int, State>();

        static readonly Dictionary<int, string> _names = new Dictionary<int, string>();

        public float speed { get; set; } = 1f;

        public int layerCount { get { return LayerNames.Count; } }

        public string GetLayerName(int layerIndex) { return LayerNames[layerIndex]; }

        /// <summary>A stable hash of the string (FNV-1a of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            int h = Hash(name);
            lock (_names) _names[h] = name;
            return h;
        }

        internal static int Hash(string name)
        {
            uint h = 2166136261;
            foreach (var b in Encoding.UTF8.GetBytes(name ?? "")) h = (h ^ b) * 16777619;
            return (int)h;
        }

        /// <summary>Plays "state" on the first layer, or "Layer.state" on that layer, from its start.</summary>
        public void Play(string stateName)
        {
            for (int i = 0; i < LayerNames.Count; i++)
                if (stateName.StartsWith(LayerNames[i] + ".", StringComparison.Ordinal))
                {
                    Enter(i, stateName.Substring(LayerNames[i].Length + 1), 0f);
                    return;
                }
            Enter(0, stateName, 0f);
        }

        /// <summary>Plays the state whose name (or "Layer.state") was hashed by StringToHash.</summary>
        public void Play(int stateNameHash)
        {
            string name;
            lock (_names) _names.TryGetValue(stateNameHash, out name);
            if (name != null) { Play(name); return; }
            _layers[0] = new State { Hash = stateNameHash };
            Playback.Add(this);
        }

        void Enter(int layer, string state, float time)
        {
            string full = LayerNames[layer] + "." + state;
            var set = StateLengths.FirstOrDefault(s => s.Name == full) ?? StateLengths.FirstOrDefault(s => s.Name == state);
            _layers[layer] = new State
            {
                Name = state, Hash = Hash(full), Time = time,
                Length = set != null ? set.Length : 1f, Next = set != null ? set.Next : null
            };
            Playback.Add(this);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            State s;
            if (!_layers.TryGetValue(layerIndex, out s)) return new AnimatorStateInfo(0, 1f, 0f);
            return new AnimatorStateInfo(s.Hash, s.Length, s.Length > 0f ? s.Time / s.Length : 1f);
        }

        bool Playback.ITicking.Tick()
        {
            if (IsDestroyed) return false;
            if (!isActiveAndEnabled) return true;
            foreach (var p in _layers.ToArray())
            {
                var s = p.Value;
                s.Time += Time.deltaTime * speed;
                if (!string.IsNullOrEmpty(s.Next) && s.Time >= s.Length) Enter(p.Key, s.Next, s.Time - s.Length);
            }
            return true;
        }
    }
}
