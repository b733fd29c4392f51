// Stand-in for the engine's particles: components that hold their settings and emit nothing.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [NonSerialized] bool _playing;

        public bool isPlaying { get { return _playing; } }

        /// <summary>
        /// Play only sets the flag and emits nothing, unlike Unity.
        /// </summary>
        public void Play() { _playing = true; }
        public void Stop() { _playing = false; }
        public void Clear() { }
    }

    public class ParticleEmitter : Component
    {
        public Vector3 localVelocity { get; set; }
        public float minSize { get; set; }
        public float maxSize { get; set; }
    }

    public class ParticleAnimator : Component
    {
        public Vector3 force { get; set; }
        public float sizeGrow { get; set; }
    }

    public class ParticleRenderer : Renderer
    {
        public float lengthScale { get; set; }
        public float velocityScale { get; set; }
    }
}
