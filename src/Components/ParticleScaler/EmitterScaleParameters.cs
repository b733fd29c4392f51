/*
 * Keeps a legacy particle emitter's min size, max size and local velocity proportional to its
 * world x scale. The constructor stores per-unit ratios and the original values. UpdateParameters
 * multiplies the ratios by the current scale, and RevertParameters writes the originals back.
 */
using UnityEngine;

namespace Components.ParticleScaler
{
    public class EmitterScaleParameters : IScaleParameters
    {
        private ParticleEmitter _emitter;

        private float _defaultMinSize;
        private float _defaultMaxSize;
        private Vector3 _defaultVelocity;

        private float _kMin;
        private float _kMax;
        private Vector3 _kVelocity;

        public EmitterScaleParameters(ParticleEmitter emitter)
        {
            _emitter = emitter;

            var currentVelocity = _emitter.localVelocity;
            var currentMin = _emitter.minSize;
            var currentMax = _emitter.maxSize;
            var currentScale = _emitter.transform.lossyScale;

            _kMin = currentMin / currentScale.x;
            _kMax = currentMax / currentScale.x;
            // Unlike the animator's force, all three velocity axes are divided by the x scale.
            // Example: velocity (0, 3, 0) at x scale 0.5 gives a ratio of (0, 6, 0), which becomes
            // (0, 12, 0) at x scale 2.
            _kVelocity = new Vector3(currentVelocity.x / currentScale.x, currentVelocity.y / currentScale.x, currentVelocity.z / currentScale.x);

            _defaultMinSize = currentMin;
            _defaultMaxSize = currentMax;
            _defaultVelocity = currentVelocity;
        }

        public void RevertParameters()
        {
            _emitter.minSize = _defaultMinSize;
            _emitter.maxSize = _defaultMaxSize;
            _emitter.localVelocity = _defaultVelocity;
        }

        public void UpdateParameters()
        {
            var currentScale = _emitter.transform.lossyScale;

            // Min and max use the same factor, so their ratio to each other is kept.
            _emitter.minSize = _kMin * currentScale.x;
            _emitter.maxSize = _kMax * currentScale.x;
            _emitter.localVelocity = _kVelocity * currentScale.x;
        }
    }
}
