/*
 * Keeps a legacy particle animator's force and size growth proportional to its world scale. The
 * constructor stores per-unit ratios taken from the values and lossy scale at that moment, and
 * keeps the originals for RevertParameters.
 */
using UnityEngine;

namespace Components.ParticleScaler
{
    public class AnimatorScaleParameters : IScaleParameters
    {
        public bool EnableSizeGrow;

        private ParticleAnimator _animator;

        private float _defaultSizeGrow;
        private Vector3 _defaultForce;
        private float _kSizeGrow;
        private Vector3 _kForce;

        public AnimatorScaleParameters(ParticleAnimator animator)
        {
            _animator = animator;

            var currentForce = _animator.force;
            var currentSize = _animator.sizeGrow;
            var currentScale = _animator.transform.lossyScale;

            // Force is scaled per axis. Example: force (0, 10, 0) at scale (2, 2, 2) gives a ratio
            // of (0, 5, 0), which becomes (0, 20, 0) at scale 4. A zero scale axis makes the ratio
            // infinite or NaN.
            _kForce = new Vector3(currentForce.x / currentScale.x, currentForce.y / currentScale.y, currentForce.z / currentScale.z);
            // Size growth follows only the x scale.
            _kSizeGrow = currentSize / currentScale.x;

            _defaultForce = currentForce;
            _defaultSizeGrow = currentSize;
        }

        public void RevertParameters()
        {
            _animator.force = _defaultForce;
            _animator.sizeGrow = _defaultSizeGrow;
        }

        public void UpdateParameters()
        {
            var currentScale = _animator.transform.lossyScale;

            _animator.force = new Vector3(_kForce.x * currentScale.x, _kForce.y * currentScale.y, _kForce.z * currentScale.z);
            // While the flag is off, sizeGrow keeps whatever value it already has.
            if (EnableSizeGrow) {
                _animator.sizeGrow = _kSizeGrow * currentScale.x;
            }
        }
    }
}
