/*
 * Collects a scale adapter for every legacy particle emitter, animator and renderer under this
 * object and drives them together. Initialize must run first: each adapter records its component's
 * values relative to the current world scale, and the object's local scale is saved.
 * UpdateEmitters then reapplies those ratios after a scale change. Revert restores both the local
 * scale and the original values.
 */
using UnityEngine;
using System.Collections.Generic;
using Components.ParticleScaler;

/// <summary>
/// Scale particles parameters.
/// (Supports legacy particle system only)
/// </summary>
public class ParticleScaler : MonoBehaviour
{
    private List<IScaleParameters> _nodes;
    private Vector3 _defaultScale;

    public void Initialize()
    {
        _nodes = new List<IScaleParameters>();

        var emit = GetComponentsInChildren<ParticleEmitter>();
        foreach (var item in emit) {
            _nodes.Add(new EmitterScaleParameters(item));
        }

        var animator = GetComponentsInChildren<ParticleAnimator>();
        foreach (var item in animator) {
            _nodes.Add(new AnimatorScaleParameters(item));
        }

        var renderer = GetComponentsInChildren<ParticleRenderer>();
        foreach (var item in renderer) {
            _nodes.Add(new RendererScaleParameters(item));
        }

        _defaultScale = transform.localScale;
    }

    public void SetSizeGrowFlag(bool val)
    {
        foreach (var item in _nodes) {
            // Exact type check. Only animator adapters carry the size-grow flag, which starts
            // false, so sizeGrow is left alone until this enables it.
            if (item.GetType() == typeof(AnimatorScaleParameters)) {
                var p = (item as AnimatorScaleParameters);
                p.EnableSizeGrow = val;
            }
        }
    }

    public void UpdateEmitters()
    {
        foreach (var item in _nodes) {
            item.UpdateParameters();
        }
    }

    public void Revert()
    {
        transform.localScale = _defaultScale;

        foreach (var item in _nodes) {
            item.RevertParameters();
        }
    }
}
