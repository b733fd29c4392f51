/*
 * Keeps a legacy particle renderer's length scale and velocity scale proportional to its world x
 * scale. The constructor stores per-unit ratios and the originals, and UpdateParameters and
 * RevertParameters apply one or the other.
 */
using UnityEngine;

namespace Components.ParticleScaler
{
    public class RendererScaleParameters : IScaleParameters
    {
        private ParticleRenderer _renderer;

        private float _defaultLengthScale;
        private float _defaultVelocityScale;
        private Vector3 _defaultVelocity;

        private float _kLengthScale;
        private float _kVelocityScale;

        public RendererScaleParameters(ParticleRenderer renderer)
        {
            _renderer = renderer;

            var currentLengthScale = _renderer.lengthScale;
            var currentVelocityScale = _renderer.velocityScale;
            var currentScale = _renderer.transform.lossyScale;

            _kLengthScale = currentLengthScale / currentScale.x;
            // Example: velocityScale 0.2 at x scale 1 gives a ratio of 0.2, which becomes 0.6 at x
            // scale 3.
            _kVelocityScale = currentVelocityScale / currentScale.x;

            _defaultLengthScale = currentLengthScale;
            _defaultVelocityScale = currentVelocityScale;
        }

        public void RevertParameters()
        {
            _renderer.lengthScale = _defaultLengthScale;
            _renderer.velocityScale = _defaultVelocityScale;
        }

        public void UpdateParameters()
        {
            var currentScale = _renderer.transform.lossyScale;

            _renderer.lengthScale = _kLengthScale * currentScale.x;
            _renderer.velocityScale = _kVelocityScale * currentScale.x;
        }
    }
}
