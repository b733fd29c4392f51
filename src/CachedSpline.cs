/*
 * Samples a spline once into a list of points spaced about SegmentLength apart in world units, and
 * then answers position queries from that list. Each point carries a position, a chord tangent, a
 * normal that twists as little as possible, and the turn angle from the point before. CreateCache
 * walks the spline parameter in tiny steps and calls CalculatePoint in increasing order, so each
 * point's frame comes from the one before. It then re-spaces every point's T evenly over [0, 1).
 * GetPointFromCache maps a query t to the two surrounding entries, blends them, and smooths the
 * position with a four-point cubic.
 */
using System.Collections.Generic;
using UnityEngine;
using Utils.Splines;

/// <summary>
/// Generates a cached list of points from a spline.
/// </summary>
public class CachedSpline : MonoBehaviour
{
    /// <summary>
    /// The spline from SplineWidget
    /// </summary>
    public SplineWidget SplineWidget;

    /// <summary>
    /// This is a time resolution.
    ///
    /// If spline takes too much time to calculate points with
    /// a constant time offset, try to increase the SPLINE_STEP constant.
    /// </summary>
    private const float SPLINE_STEP = 0.00001f;

    /// <summary>
    /// This is the side-effect initialization time value.
    /// </summary>
    private const float NOT_STARTED = -1f;

    /// <summary>
    /// Set by CreateCache; the one-argument GetPointFromSpline reads it, so it is null until a
    /// cache has been built.
    /// </summary>
    private Spline _spline;

    /// <summary>
    /// The cached spline position and tangent
    /// </summary>
    private Vector3 _splineCachedPos;
    /// <summary>
    /// Unit direction of travel at the last accepted point; CalculatePoint rotates the previous
    /// normal from this direction to the new one.
    /// </summary>
    private Vector3 _splineCachedTangent;
    /// <summary>
    /// Normal of the last accepted point, carried forward so that each new normal is a small
    /// rotation of it rather than being rebuilt from a fixed up vector.
    /// </summary>
    private Vector3 _splineCachedNormal;
  
    /// <summary>
    /// Serialized spline length.
    /// </summary>
    [SerializeField, HideInInspector]
    public float Length = 0f;

    /// <summary>
    /// Maximum distance of the next point, in scene coordinates.
    /// </summary>
    public float SegmentLength = 2; 

/// <summary>
    /// Use with care on big splines. 1 is a max valid value.
    /// </summary>
    public float AngleThreshold = 1;

    /// <summary>
    /// Debug drawing toggles.
    /// </summary>
    public bool DebugDistance;
    public bool DebugTangents;
    public bool DebugAngle;

    /// <summary>
    /// Pre-calculated points.
    /// </summary>
    [SerializeField, HideInInspector]
    private List<SplinePoint> _points = new List<SplinePoint>();

    /// <summary>
    /// Last requested point.
    /// </summary>
    private float _lastT = NOT_STARTED;

    /// <summary>
    /// Cached captured points.
    /// </summary>
    private Dictionary<float, SplinePoint>
        _cache = new Dictionary<float, SplinePoint>();

    /// <summary>
    /// Scale of the gray distance rays and the angle rays drawn in OnDrawGizmos.
    /// </summary>
    public float DebugRayLength = 20;

    /// <summary>
    /// Time distance beween points.
    /// </summary>
    public float Step { get { return 1f / _points.Count; } }

    /// <summary>
    /// The list of calculated points.
    /// </summary>
    public List<SplinePoint> Points { get { return _points; } }

    /// <summary>
    /// Check if this spline is created and cached.
    /// </summary>
    public bool IsCreated { get { return _points != null && _points.Count > 0; } } 

    /// <summary>
    /// Renders debug line on the spline in edit mode.
    /// </summary>
    private void OnDrawGizmos() {
        // Nothing is drawn unless a toggle is on; the stored points are shown as cached, so spline
        // edits appear only after CreateCache runs again.
        if ((DebugDistance || DebugAngle || DebugTangents)
            && _points != null) {
            SplinePoint prev = null;
            foreach (var p in _points) {
                if (DebugTangents) {
                    Gizmos.color = Color.blue;
                    Gizmos.DrawRay(p.position, p.tangent);

                    Gizmos.color = Color.green;
                    Gizmos.DrawRay(p.position, p.normal);

                    Gizmos.color = Color.red;
                    // The red polyline joins each point to the one before it; the first point has
                    // none, so it draws only its rays.
                    if (prev != null) {
                        Gizmos.DrawLine(p.position, prev.position);
                    }  
                }
                if (DebugDistance) {
                    float dist = 0;
                    if (prev != null) {
                        dist = Vector3.Distance(prev.position, p.position);
                    }

                    Gizmos.color = Color.gray;
                    float size = 1f; // length between points
                    // The gray ray grows with the gap to the previous point: with DebugRayLength
                    // 20, points 2 units apart give a ray 20 times the normal, and the first point
                    // gets none.
                    Gizmos.DrawLine(p.position,
                        p.position + (dist / size) * DebugRayLength / 2f * p.normal);
                }
                if (DebugAngle) {
                    // Red marks a turn of at least AngleThreshold degrees from the previous point
                    // and green a flatter stretch; the ray length is the angle times
                    // DebugRayLength.
                    if (!IsFlatPart(p.Angle)) {
                        Gizmos.color = Color.red;
                    } else {
                        Gizmos.color = Color.green;
                    }
                    Gizmos.DrawLine(p.position,
                        p.position + p.Angle * DebugRayLength * p.normal);
                }
                prev = p;
            }
        }
    }

    /// <summary>
    /// Blend between p0 and p1 using m0 and m1 as tangents.
    /// </summary>
    /// <param name="t">
    /// position
    /// </param>
    /// <param name="m0">
    /// tan
    /// </param>
    /// <param name="m1">
    /// tan
    /// </param>
    /// <param name="p0">
    /// position
    /// </param>
    /// <param name="p1">
    /// position
    /// </param>
    /// <returns></returns>
    /// <remarks>
    /// http://en.wikipedia.org/wiki/Cubic_Hermite_spline
    /// </remarks>
    private Vector3 CalculateHermitePosition(float t,
            Vector3 m0,
            Vector3 p0, Vector3 p1,
            Vector3 m1) {

        float t2 = t*t;
        float t3 = t2*t;

        // r is the tangent at p0, taken as half the span from the point before p0 (passed as m0)
        // to p1; r2 is likewise half the span from p0 to the point after p1 (passed as m1).
        Vector3 r = 0.5f*(p1 - m0);
        Vector3 r2 = 0.5f*(m1 - p0);

        Vector3 hermite0 = 2*(p0 - p1) + r + r2;
        Vector3 hermite1 = -3*(p0 - p1) - 2*(r + 0.5f*r2);
        Vector3 hermite2 = r;
        Vector3 hermite3 = p0;

        // The cubic gives p0 at t = 0, and because the four coefficients sum to p1 it gives p1 at
        // t = 1, so neighbouring segments meet exactly at the cached points.
        return hermite0* t3  + hermite1 * t2 
            + hermite2 * t + hermite3;
    }

    /// <summary>
    /// Get a point from a cached list of interpolated points.
    /// </summary>
    /// <param name="t">
    /// Time to query the position
    /// </param>
    /// <returns>
    /// The point
    /// </returns>
    public SplinePoint GetPointFromCache(float t)
    {
        // Requires IsCreated. Indexes are in units of Step: with 100 points, t = 0.255 gives about
        // 25.5, so points 25 and 26 are blended at s of about 0.5.
        float fIndex = t/Step;
        int previousIndex = Mathf.FloorToInt(fIndex);
        int nextIndex = Mathf.CeilToInt(fIndex);

        // Clamping keeps out-of-range t usable: t = 1 with 100 points puts both indexes on 99 and
        // returns the last point.
        previousIndex = Mathf.Clamp(previousIndex, 0, _points.Count - 1);
        nextIndex = Mathf.Clamp(nextIndex, 0, _points.Count - 1);

        // neighbour points, clamped to the list bounds.
        int beforePreviousIndex = Mathf.Clamp(previousIndex - 1, 0, _points.Count - 1);
        int afterNextIndex = Mathf.Clamp(nextIndex + 1, 0, _points.Count - 1);

        SplinePoint newPoint = null;

        // An exact hit returns the list's own SplinePoint object, so changing the result changes
        // the cache.
        if (previousIndex == nextIndex)
        {
            newPoint = _points[previousIndex];
        }
        else
        {
            SplinePoint prePrev = _points[beforePreviousIndex];
            SplinePoint afterNext = _points[afterNextIndex];

            SplinePoint prev = _points[previousIndex];
            SplinePoint next = _points[nextIndex];
            
            float step = 1f/_points.Count;

            // s is the fraction of the way from prev to next, the same as fIndex minus
            // previousIndex.
            float s = (t - (previousIndex)*step)/step;

            // Lerp supplies tangent and normal; only the position is then replaced by the cubic,
            // which also uses the two outer neighbours, repeated at the list ends.
            newPoint = SplinePoint.Lerp(prev, next, s);

            newPoint.position = CalculateHermitePosition(s,
                                prePrev.position,
                                prev.position, next.position,
                                afterNext.position
                                );
        }
        return newPoint;
    }

    /// <summary>
    /// Gets the point from spline.
    /// </summary>
    /// <param name="t">
    /// Time from [0f; 1f]
    /// </param>
    /// <returns>
    /// The point from spline
    /// </returns>
    public SplinePoint GetPointFromSpline(float t) {
        return GetPointFromSpline(t, _spline);
    }

    /// <summary>
    /// Gets the point from spline.
    /// </summary>
    /// <param name="t">
    /// Time from [0f; 1f]
    /// </param>
    /// <param name="spline">
    /// The spline
    /// </param>
    /// <returns>
    /// The point from spline
    /// </returns>
    public SplinePoint GetPointFromSpline(float t, Spline spline)
    {
        // Samples the spline directly, with world up as the normal's reference; the T returned is
        // the raw spline parameter, not the evenly re-spaced T of cached points.
        var position = spline.GetPositionAt(t);
        var tangent = spline.GetTangentAt(t);
        var normal = spline.GetNormalAt(t, Vector3.up);
         
        return new SplinePoint() {
            tangent = tangent,
            normal = normal,
            T = t,
            position = position
        };
    }

    /// <summary>
    /// See: CreateCache(Spline)
    /// </summary>
    /// <param name="splineWidget">Additional scene spline
    /// </param>
    public void CreateCache(SplineWidget splineWidget) {
        CreateCache(splineWidget.Spline);
    }

    /// <summary>
    /// Create pre-calculated points and cache them.
    /// </summary>
    /// <param name="spline">
    /// The spline
    /// </param>
    /// Pre-requisites: Spline variable should be set
    void CreateCache(Spline spline) {
        _spline = spline;

        float startTime = Time.realtimeSinceStartup;


        // Resetting _lastT lets the first CalculatePoint call at t = 0 be accepted and seed the
        // frame; clearing drops the points of a previous build.
        _lastT = NOT_STARTED;
        _points.Clear();

        // The length is kept in the serialized Length field along with the points.
        Length = _spline.Length;

        float step = SegmentLength;
        // With a zero step the inner walk would never advance t, so the method logs and leaves the
        // list empty.
        if (step == 0) {
            Unity.Components.Logs.Log.Error("SegmentLength is zero");
            return;
        }


        float t = 0f;

        // The first point is computed at t = 0, which also seeds the running frame through
        // FillFromZeroPoint.
        SplinePoint prevStaticPoint = CalculatePoint(t, _spline);
        _points.Add(prevStaticPoint);

        // Each pass moves t forward by SPLINE_STEP, summing straight-line distances until about
        // SegmentLength of path is covered; a walk from 0 to 1 takes roughly 100,000 spline
        // samples.
        while (t <= 1f) {
            // Add points on the curvy part
            float d = 0f;
            Vector3 prevPosition = _spline.GetPositionAt(t);
            while (d < step && t <= 1f) {
                t += SPLINE_STEP;

                // Next position on the spline
                Vector3 curPos = _spline.GetPositionAt(t);

                d += Vector3.Distance(prevPosition, curPos);
      
                prevPosition = curPos;
            }

            // Points must be computed in this increasing order, since CalculatePoint builds each
            // normal from the previous call; the last pass can end with t one step above 1.
            var next = CalculatePoint(t, _spline);

            // Angle is the turn in degrees between this point's chord tangent and the previous
            // one.
            next.Angle = GetAngle(prevStaticPoint, next);

            prevStaticPoint = next;
            _points.Add(prevStaticPoint);
        }

        // T values become an even 1/Count spacing that matches Step: 5 points get 0, 0.2, 0.4, 0.6
        // and 0.8, so no point sits at 1 and lookups treat points as equally far apart.
        float dt = 1f / _points.Count;

        for (int i = 0 ; i < _points.Count; i++) {
            _points[i].T = dt * i;
        }                                

        Unity.Components.Logs.Log.Debug("{0} points generated in {1} ms", _points.Count, (Time.realtimeSinceStartup - startTime) * 1000);
    }

    /// <summary>
    /// Angles are in degrees, as GetAngle returns them; the test is strict, so an angle equal to
    /// the threshold is not flat.
    /// </summary>
    public bool IsFlatPart(float angle) {
        return angle < AngleThreshold;
    }

    public float GetAngle(SplinePoint a, SplinePoint b) {
        // A missing point counts as no turn.
        if (a == null || b == null) {
            return 0f;
        }
        return Vector3.Angle(a.tangent, b.tangent);
    }

    /// <summary>
    /// Fills in the spline data from zero point.
    /// </summary>
    /// <param name="spline">
    /// The spline to fill form.
    /// </param>
    public void FillFromZeroPoint(Spline spline) {
        _splineCachedPos = spline.GetPositionAt(0f);
        _splineCachedTangent = spline.GetTangentAt(0f);
        // Placing the cached position a tiny step behind the start makes the first chord in
        // CalculatePoint point along the start tangent instead of having zero length.
        _splineCachedPos += -_splineCachedTangent * 0.001f;
        _splineCachedNormal = spline.GetNormalAt(0, Vector3.up);
    }

    /// <summary>
    /// Calculates the rotation matrix and creates the SplinePoint
    /// </summary>
    /// <param name="t">
    /// Time in spline
    /// </param>
    /// <param name="spline">
    /// The spline used for calculation
    /// </param>
    /// <returns>
    /// Spline point
    /// </returns>
    public SplinePoint CalculatePoint(float t, Spline spline)
    {
        // Tangent of node (ahead, behind) it
        if (t == 0)
        {
            // Only t = 0 resets the running frame; every other call continues from the point
            // accepted last.
            FillFromZeroPoint(spline);
        }
        Vector3 splinePos = spline.GetPositionAt(t);
 
        // The tangent is the chord from the last accepted position, so its length is the distance
        // moved; it is returned unnormalized.
        Vector3 tangentThisStep = splinePos - _splineCachedPos;
        Vector3 normalizedTangent = tangentThisStep.normalized;

        // Axis-angle formula between the primary normal, which is perpendicular
        // to the current tangent and T_prev, and T.
        Vector3 axis = Vector3.Cross(_splineCachedTangent, normalizedTangent);

        // Here a cast coordinates into [-1; 1] interval and acos is called after this.
        float dot = Vector3.Dot(_splineCachedTangent, normalizedTangent);

        // The clamp keeps Acos valid when rounding pushes the dot product just outside [-1, 1];
        // the result is in radians.
        float angle = Mathf.Acos(Mathf.Clamp(dot, -1f, 1f));

        var rotationMatrix = UnityUtils.MatrixFromAxisAngle(axis, angle);

        // Rotate N_prev by the matrix to get the vector
        Vector3 thisNorm = rotationMatrix.MultiplyVector(_splineCachedNormal).normalized;
        // The two cross products rebuild the normal so it is perpendicular to the new tangent,
        // removing drift left by the rotation.
        Vector3 thisDer = Vector3.Cross(normalizedTangent, thisNorm);
        Vector3 thisSec = Vector3.Cross(thisDer, normalizedTangent);

        // Update cached values
        if (t != _lastT) {
            _splineCachedTangent = normalizedTangent;
            _splineCachedNormal = thisSec;

            _splineCachedPos = splinePos;  	
            _lastT = t;

        }

        return new SplinePoint() {
            tangent = tangentThisStep,
            normal = thisSec,
            T = t,
            position = splinePos
        };
    }
}
