/*
 * Scene-view component that owns a curve built from its own children. On every gizmo pass it
 * copies its inspector settings into the curve, rebuilds it, draws it, and draws a probe at
 * parameter T. SplinePoint is a separate serializable record that blends two sampled points.
 */
using UnityEngine;
using Utils.Splines;
using System;

public class SplineWidget : MonoBehaviour
{
    /// <summary>
    /// Inspector mirror of the curve's Length, refreshed on each gizmo pass.
    /// </summary>
    public float Length;

    [Range(0, 1)]
    public float T;

    private Spline _spline;
    public float NodesDistance = 0.5f;
    public float UniformingStep = 0.0001f;

    public bool Closed = false;

    public float Tension = 0.5f;

    private bool _showGUI = true;

    /// <summary>
    /// Created on first access from this transform, so its nodes are this object's children;
    /// settings are copied in and the cache is built once here.
    /// </summary>
    public Spline Spline
    {
        get
        {
            if (_spline == null)
            {
                _spline = new Spline(transform);
                _spline.Closed = Closed;
                _spline.Tension = Tension;
                _spline.RebuildCurve();
            }
            return _spline;
        }
    }

    public bool ShowGUI
    {
        get { return _showGUI; }
        set { _showGUI = value; }
    }

    /// <summary>
    /// Main rendering routine. Renders combination redline, velocity and normals vectors. After that vector's gizmo position
    /// </summary>
    void OnDrawGizmos()
    {
        // Inspector fields are pushed to the curve on every pass, so edits and moved children show
        // up immediately.
        Spline.Closed = Closed;
        Spline.Tension = Tension;
        // Read before RebuildCurve, so it holds the value from the previous open rebuild.
        Length = Spline.Length;
        Spline.RebuildCurve();

        RenderUtility.RenderSpline(Spline, Color.green);

        // With fewer than two nodes the position queries return zero, so the probe is skipped.
        if (Spline.Nodes.Count > 1)
        {
            T = Mathf.Clamp01(T);
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(Spline.GetPositionAt(T), 0.2f);

            Vector3 pos = Spline.GetPositionAt(T);
            Vector3 tan = Spline.GetTangentAt(T);
            Vector3 worldUp = Vector3.up;
            // The red line is the side vector, which stays non-zero even when the tangent points
            // straight up.
            Vector3 norm = Spline.GetNormalAt(T, worldUp);

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(pos, pos + tan);
            Gizmos.color = Color.green;
            Gizmos.DrawLine(pos, pos + worldUp);
            Gizmos.color = Color.red;
            Gizmos.DrawLine(pos, pos + norm);
        }
    }
}

/// <summary>
/// Serializable so that fields of this type appear in the inspector and are saved with their
/// component.
/// </summary>
[System.Serializable]
public class SplinePoint
{
    public float T;
    public Vector3 position;
    public Vector3 normal;
    public Vector3 tangent;
    public float Angle;
    /// <summary>
    /// Blends every field linearly. Vector3.Lerp and Mathf.Lerp clamp t to 0..1, and the blended
    /// normal and tangent are not renormalized.
    /// </summary>
    public static SplinePoint Lerp(SplinePoint p1, SplinePoint p2, float t)
    {
        SplinePoint newSp = new SplinePoint();
        newSp.position = Vector3.Lerp(p1.position, p2.position, t);
        newSp.normal = Vector3.Lerp(p1.normal, p2.normal, t);
        newSp.tangent = Vector3.Lerp(p1.tangent, p2.tangent, t);
        newSp.T = Mathf.Lerp(p1.T, p2.T, t);
        newSp.Angle = Mathf.Lerp(p1.Angle, p2.Angle, t);
        return newSp;
    }
}
