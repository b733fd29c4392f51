/*
 * Turns the linked widget's sampled curve into a road strip by pushing each point sideways by the
 * road width, and redraws it on every gizmo pass.
 */
using UnityEngine;
using System.Collections.Generic;
using Utils.Splines;

public class SplineRoad : MonoBehaviour
{
    [SerializeField]
    private SplineWidget _splineWidget;

    public int i_division = 8;
    public float i_tension = 0.5f;
    public float i_roadWidth = 10;

    private List<Vector3> _cache = new List<Vector3>();

    public List<Vector3> Cache
    {
        get { return _cache; }
    }

    public SplineWidget SplineWidget
    {
        get { return _splineWidget; }
        set { _splineWidget = value; }
    }
    
    public void RebuildRoad()
    {
        // Each curve point adds two entries, the +normal side first and then the -normal side, so
        // a width of 10 puts the edges 20 apart wherever the normal has unit length.
        _cache.Clear();

        for (int i = 0; i < SplineWidget.Spline.Cache.Count; i++)
        {
            Vector3 v1 = SplineWidget.Spline.Cache[i].position + SplineWidget.Spline.Cache[i].normal * i_roadWidth;
            Vector3 v2 = SplineWidget.Spline.Cache[i].position - SplineWidget.Spline.Cache[i].normal * i_roadWidth;

            _cache.Add(v1);
            _cache.Add(v2);
        }
    }

    void OnDrawGizmos()
    {
        // Clamping keeps the per-segment step count between 1 and 64, which avoids a zero division
        // in the curve sampling.
        i_division = Mathf.Clamp(i_division, 1, 64);
        // The new Division takes effect at the curve's next RebuildCurve; this pass uses the cache
        // as it already stands.
        SplineWidget.Spline.Division = i_division;
        SplineWidget.Tension = i_tension;

        RebuildRoad();

        RenderUtility.RenderSplineRoad(this, new Color(0,0,0,0.5f));
    }
}
