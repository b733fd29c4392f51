/*
 * Builds a cubic Hermite curve through the child transforms of a parent, as an open path or as a
 * loop back to the first child. UpdateCurve reads the children into the node list in hierarchy
 * order. RebuildCurve samples every segment into a cache of SplinePointData. The position,
 * tangent, normal and velocity queries evaluate the same segment formula straight from the nodes
 * and do not read the cache. Tension and Division feed both paths, so set them before calling
 * RebuildCurve. A deleted child shows up as a null node until the list is read again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Utils.Splines {
    public class Spline : ISpline {
        public const bool MODIFY_BORDER_TANGENTS = false;
    
        private Transform _parent;
        /// <summary>
        /// Filled by RebuildCurve with Division + 1 points per segment; each segment's last point
        /// is repeated as the first point of the next.
        /// </summary>
        private List<SplinePointData> _cache = new List<SplinePointData>();
        /// <summary>
        /// Children of _parent in hierarchy order; this order is the order of points along the
        /// curve.
        /// </summary>
        private List<Transform> _nodes = new List<Transform>();
    
        /// <summary>
        /// Number of steps per segment. It must be at least 1, because 0 makes the step in
        /// CalculateSplineSegment infinite.
        /// </summary>
        private int _division = 16;
        /// <summary>
        /// Scales the difference between a node's neighbours to give that node's tangent. The value
        /// 0.5 gives Catmull-Rom tangents, and 0 makes every tangent zero.
        /// </summary>
        private float _tension = 0.5f;
        /// <summary>
        /// Written only by the open rebuild, as 1 plus the straight distances between neighbouring
        /// nodes. The closed rebuild leaves it unchanged.
        /// </summary>
        private float _length = 1;
        private bool _closed = true;
    
        /// <summary>
        /// Reads the parent's current children immediately but leaves the cache empty until
        /// RebuildCurve runs.
        /// </summary>
        public Spline(Transform parent) {
            _parent = parent;
            UpdateCurve();
        }
    
        #region Getters/Setters
        public List<SplinePointData> Cache { get { return _cache; } }
        public List<Transform> Nodes { get { return _nodes; } }
        public int Division { get { return _division; } set { _division = value; } }
        public float Tension { get { return _tension; } set { _tension = value; } }
        public float Length { get { return _length; } set { _length = value; } }
        public bool Closed { get { return _closed; } set { _closed = value; } }
        #endregion
    
        /// <summary>
        /// Replaces the nodes with points spaced along the current curve. It walks t from 0 to 1 in
        /// steps of step, keeps each sample that is at least distance from the last kept one, adds
        /// an open curve's end (a closed one ends at its start), then destroys the old node objects
        /// and creates one new child per kept point. A step of 0.0001 means about ten thousand
        /// samples. With fewer than two nodes nothing changes.
        /// </summary>
        public void Uniform(float step, float distance) {
            if (_nodes.Count < 2) {
                return;
            }
    
            List<Vector3> positions = new List<Vector3>();
    
            // start
            Vector3 previous = _nodes[0].position;
            positions.Add(previous);
    
            // check points
            for (float t = 0; t <= 1; t += step) {
                Vector3 position = GetPositionAt(t);
                if (Vector3.Distance(position, previous) >= distance) {
                    positions.Add(position);
                    previous = position;
                }
            }
    
            // end
            Vector3 end = GetPositionAt(1);
            if (previous != end && !_closed) { positions.Add(end); }
    
            foreach (Transform node in _nodes) {
                // DestroyImmediate removes the children at once, so the UpdateCurve inside
                // AddPoint no longer finds them among the parent's children.
                UnityEngine.Object.DestroyImmediate(node.gameObject);
            }
    
            _nodes.Clear();
            // With the list empty this only resets _length to 1 and adds nothing to the cache.
            Rebuild();
    
            foreach (Vector3 position in positions) {
                AddPoint(position);
            }
    
            RebuildCurve();
        }
    
        /// <summary>
        /// Adds a new spline point at the end of current curve. More precisely - adds an object as a child of the one
        /// with Spline component, adds SplineNode script to it and shifts it a bit from the last one.
        /// </summary>
        public void AddPoint() {
            // The new child exists before its position is chosen but is not in _nodes yet, so the
            // counts below refer to the old nodes.
            Transform newNodeTransform = CreateSplineNodeTransform();
    
            if (_nodes.Count > 1) {
                // Extrapolates one step past the last node: with the last two nodes at (1,0,0) and
                // (3,0,0), the new node goes to (5,0,0).
                newNodeTransform.position = 2 * _nodes[_nodes.Count - 1].position - _nodes[_nodes.Count - 2].position;
            } else if (_nodes.Count == 1) {
                newNodeTransform.position = new Vector3(-1, 0, 0);
            } else {
                newNodeTransform.position = new Vector3(1, 0, 0);
            }
    
            // Reads the children again so the new child joins the list and gets its index name.
            UpdateCurve();
        }
    
        public void AddPoint(Vector3 position) {
            Transform newNodeTransform = CreateSplineNodeTransform();
            newNodeTransform.position = position;
            UpdateCurve();
        }
    
        /// <summary>
        /// Changes only the list and not the child object; UpdateCurve rebuilds the list from the
        /// children.
        /// </summary>
        public void RemovePoint(int index) {
            _nodes.RemoveAt(index);
        }
    
        /// <summary>
        /// Update node list in the curve. It's called when whole set of nodes changes (after adding or deleting a node).
        /// According to this change, all nodes are being renamed and a SplineNode script is being added to them.
        /// </summary>
        public void UpdateCurve() {
            // Clearing first makes the list mirror the current children, with no stale or
            // destroyed entries left over.
            _nodes.Clear();
            // sometimes a bug with garbage collecting MyDelegate causes to appearance of
            // nodes in GUI at (0,0,0). So we always rebulid the whole nodes and names list - below
    
            int splineNodeIndex = 0;
    
            // Enumerating a Transform yields its direct children in hierarchy order, so each
            // node's name carries its position along the curve.
            foreach (Transform node in _parent) {
                node.name = "Node" + splineNodeIndex;
    
                // Adds SplineNode only when it is missing, so repeated calls never add duplicates.
                if (node.gameObject.GetComponent<SplineNode>() == null) { node.gameObject.AddComponent<SplineNode>(); }
    
                _nodes.Add(node);
    
                splineNodeIndex ++;
            }
        }
    
        public void RebuildCurve() {
            // Reads the children again if any cached node was destroyed, because Unity reports a
            // destroyed Transform as null.
            IsSplineNeedToUpdate();
            _cache.Clear();
    
            // With fewer than two nodes the cache stays empty and the renderers draw nothing.
            if (_nodes.Count < 2) {
                return;
            }
    
            if (_closed) {
                RebuildAsClosed();
            } else {
                Rebuild();
            }
        }
    
        /// <summary>
        /// Returns the derivative of the segment formula at t, always treating the nodes as an open
        /// path even when Closed is set. With two or fewer nodes it returns Vector3.zero.
        /// </summary>
        public Vector3 GetVelocityAt(float t) {
            if (_nodes.Count <= 2 ) { return Vector3.zero; }
    
            // Clamping just inside 0..1 keeps the segment index below the last node; t = 1 would
            // make nextIndex equal to Count and index past the end.
            float passedArg = Mathf.Clamp(t, 0.0001f, 0.9999f);
            // With 5 nodes and t = 0.6, scaledValue is 2.4, so the segment runs from node 2 to node 3
            // with a local parameter of 0.4.
            float scaledValue = (_nodes.Count -1) * passedArg;
            int index = (int)scaledValue;
            scaledValue = scaledValue - index;
    
            int prevIndex = index;
            int nextIndex = index + 1;
    
            int prev2Index = prevIndex;
            int next2Index = nextIndex;
    
            // At either end the outer neighbour falls back to the segment's own endpoint, which
            // shortens the tangent there.
            if (prevIndex > 0) {
                prev2Index = prevIndex - 1;
            }
    
            if (nextIndex < _nodes.Count - 1) {
                next2Index = nextIndex + 1;
            }
    
            SplineSegmentType segmentType = SplineSegmentType.Middle;
    
            if (prevIndex == 0) {
                segmentType = SplineSegmentType.First;
            }
            // A segment that is both first and last, as with exactly two nodes, ends up marked
            // Last.
            if (nextIndex == _nodes.Count - 1) {
                segmentType = SplineSegmentType.Last;
            }
    
            return CalculateVelocity(
                scaledValue,
                _nodes[prev2Index].position,
                _nodes[prevIndex].position,
                _nodes[nextIndex].position,
                _nodes[next2Index].position,
                segmentType
            );
        }
    
        /// <summary>
        /// Fewer than two nodes give Vector3.zero; otherwise the Closed flag chooses between the
        /// looped and the open evaluation.
        /// </summary>
        public Vector3 GetPositionAt(float t) {
            if (_nodes.Count < 2) {
                return Vector3.zero;
            }
    
            return _closed ? GetPositionAtClosed(t) : GetPosition(t);
        }
    
        /// <summary>
        /// Finite difference over 0.001 of t, normalized. At exactly t = 1 a forward step would
        /// land where the open path returns the last node for both samples and the difference would
        /// be zero, so the step goes backward instead.
        /// </summary>
        public Vector3 GetTangentAt(float t)
        {
            if (t == 1f)
            {
                return (GetPositionAt(t) - GetPositionAt(t - 0.001f)).normalized;
            }
    
            return (GetPositionAt(t + 0.001f) - GetPositionAt(t)).normalized;
        }

        /// <summary>
        /// Returns the unit side vector Cross(tangent, worldUp). When the tangent lies within about
        /// 8 degrees of worldUp or its opposite (|dot| &gt; 0.99), that product is nearly zero. In
        /// that case a perpendicular is built from the tangent: the component smallest in absolute
        /// value is zeroed and the other two are swapped, with one of them negated.
        /// </summary>
        public Vector3 GetNormalAt(float t, Vector3 worldUp)
        {
            var tangent = GetTangentAt(t);
            if (Mathf.Abs(Vector3.Dot(tangent, worldUp)) > 0.99f)
            {
                var newUp = new Vector3(
                    Mathf.Abs(tangent.x),
                    Mathf.Abs(tangent.y),
                    Mathf.Abs(tangent.z));

                // Example: the tangent (0,1,0) gives newUp (0,1,0); x is the smallest component,
                // so the result is (0,0,1), which is perpendicular to the tangent.
                if (newUp.x <= newUp.y &&
                    newUp.x <= newUp.z)
                {
                    return new Vector3(0, -tangent.z, tangent.y);
                }

                if (newUp.y <= newUp.x &&
                    newUp.y <= newUp.z)
                {
                    return new Vector3(-tangent.z, 0, tangent.x);
                }

                return new Vector3(-tangent.y, tangent.x, 0);
            }

            return Vector3.Cross(tangent, worldUp).normalized;
        }

        /// <summary>
        /// Creates an empty GameObject under _parent. Its temporary name is replaced when
        /// UpdateCurve renames the children.
        /// </summary>
        private Transform CreateSplineNodeTransform() {
            return new GameObject("Node" + _nodes.Count) {
                    transform = {
                        parent = _parent
                    }
                }.transform;
        }
    
        /// <summary>
        /// Scans the cached nodes and reads the whole list again as soon as it finds the first
        /// destroyed one.
        /// </summary>
        private void IsSplineNeedToUpdate() {
            foreach (Transform t in _nodes) {
                if (t == null) {
                    UpdateCurve();
                    break;
                }
            }
        }
    
        /// <summary>
        /// Samples an open curve into the cache, one segment per pair of neighbouring nodes, with
        /// the outer neighbours clamped to the ends. With 4 nodes count is 3, and segment 2 uses
        /// nodes 1, 2, 3, 3 and is marked Last. It appends to the cache rather than clearing it.
        /// </summary>
        private void Rebuild()
        {
            int count = _nodes.Count - 1;
            _length = 1;
            int index1, index2, index3, index4;

            for (int i = 0; i < count; i ++)
            {
                _length += Vector3.Distance(_nodes[i].position, _nodes[i + 1].position);

                index2 = i;
                index1 = Mathf.Clamp(i - 1, 0, count);
                index3 = i + 1;
                index4 = Mathf.Clamp(i + 2, 0, count);

                SplineSegmentType type = SplineSegmentType.Middle;
                if (index2 == 0)
                {
                    type = SplineSegmentType.First;
                }
                if (index3 == count)
                {
                    type = SplineSegmentType.Last;
                }

                _cache.AddRange(
                    CalculateSplineSegment(
                        _nodes[index1].position,
                        _nodes[index2].position,
                        _nodes[index3].position,
                        _nodes[index4].position,
                        type
                    )
                );
            }
        }
    
        /// <summary>
        /// Samples a looped curve with one segment per node; the last segment runs from the final
        /// node back to node 0, and neighbours wrap through GetCycledIndex. Every segment is
        /// Middle, and _length is not updated.
        /// </summary>
        private void RebuildAsClosed()
        {
            int count = _nodes.Count - 1;
            int index1, index2, index3, index4;
            
            for (int i = 0; i < count + 1; i ++)
            {
                // control points
                index2 = i;
                index1 = GetCycledIndex(i - 1, count);
                index3 = GetCycledIndex(i + 1, count);
                index4 = GetCycledIndex(i + 2, count);
                
                _cache.AddRange(
                    CalculateSplineSegment(
                        _nodes[index1].position,
                        _nodes[index2].position,
                        _nodes[index3].position,
                        _nodes[index4].position,
                        SplineSegmentType.Middle
                    )
                );
            }
        }
    
        /// <summary>
        /// Spreads t over Count segments instead of Count - 1, so the last segment closes the loop.
        /// With 4 nodes and t = 0.6, the scaled value is 2.4: the segment runs from node 2 to node
        /// 3 at 0.4, with neighbours 1 and 0 (wrapped). Both ends of the range return node 0.
        /// </summary>
        private Vector3 GetPositionAtClosed(float t) {
            if (t >= 1 || t <= 0) {
                return _nodes[0].position;
            }
            
            int nodesLength = _nodes.Count - 1;
            float scaledValue = _nodes.Count * t;
            int index = (int) scaledValue;
            scaledValue = scaledValue - index;
            
            int next = index;
            int plus = GetCycledIndex(index + 1, nodesLength);
            int minus = GetCycledIndex(next - 1, nodesLength);
            int plus2 = GetCycledIndex(next + 2, nodesLength);
            
            return CalculateHermitePointData(
                scaledValue, _nodes[minus].position,
                _nodes[next].position,
                _nodes[plus].position,
                _nodes[plus2].position,
                SplineSegmentType.Middle
            ).position;
        }
    
        /// <summary>
        /// Returns curve position at t
        /// </summary>
        private Vector3 GetPosition(float t) {
            // Returns the end nodes for t outside (0,1). Inside that range it splits t the same
            // way as GetVelocityAt and evaluates the Hermite position of that segment.
            if (t >= 1) {
                return _nodes[_nodes.Count - 1].position;
            }
    
            if (t <= 0) {
                return _nodes[0].position;
            }
    
            float scaledValue = (_nodes.Count - 1) * t;
            int index1 = Mathf.FloorToInt(scaledValue);
            scaledValue = scaledValue - index1;
    
            int prevIndex = index1;
            int nextIndex = index1 + 1;
    
            int prev2Index = prevIndex;
            int next2Index = nextIndex;
    
            if (prevIndex > 0) {
                prev2Index = prevIndex - 1;
            }
    
            if (nextIndex < _nodes.Count - 1) {
                next2Index = nextIndex + 1;
            }
    
            SplineSegmentType segmentType = SplineSegmentType.Middle;
    
            if (prevIndex == 0) {
                segmentType = SplineSegmentType.First;
            }
            if (nextIndex == _nodes.Count - 1) {
                segmentType = SplineSegmentType.Last;
            }
    
            return CalculateHermitePointData(
              scaledValue,
              _nodes[prev2Index].position,
              _nodes[prevIndex].position,
              _nodes[nextIndex].position,
              _nodes[next2Index].position,
              segmentType
          ).position;
        }
    
        /// <summary>
        /// Calculates an index when curve closing after chosing the next/previous point routine.
        /// </summary>
        /// <returns>The cycled index.</returns>
        /// <param name="index">Index.</param>
        /// <param name="arrayLength">Array length (nodes.Count - 1, as array in c# begins with 0!).</param>
        private int GetCycledIndex(int index, int arrayLength) {
            // Wraps by one lap only: with 4 nodes (arrayLength 3), -1 becomes 3, 4 becomes 0 and 5
            // becomes 1. Callers pass offsets from -1 to +2 only, which always stay within one
            // lap.
            if (index < 0) { return arrayLength - Mathf.Abs(index) + 1; }
            if (index > arrayLength) { return index - arrayLength - 1; }
            return index;
        }
    
        /// <summary>
        /// Samples one segment at Division + 1 evenly spaced values of t from 0 to 1, so both ends
        /// are included. With Division 16 the step is 0.0625 and the segment gives 17 points.
        /// </summary>
        private SplinePointData[] CalculateSplineSegment(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, SplineSegmentType segmentType) {
            SplinePointData[] segment = new SplinePointData[_division + 1];
    
            float inc = 1f / _division;
    
            float t = 0;
            for (int i = 0; i < segment.Length; i++) {
                segment[i] = CalculateHermitePointData(t, p0, p1, p2, p3, segmentType);
                t += inc;
            }
    
            return segment;
        }
    
        /// <summary>
        /// Gathers position, speed, tangent and normal at t. The tangent is an unnormalized forward
        /// difference over 0.001, about 0.001 times the speed in length; Last segments use a
        /// backward difference instead. The normal is Cross(tangent direction, world up), which has
        /// unit length only when the tangent is horizontal and is zero when the tangent is
        /// vertical.
        /// </summary>
        private SplinePointData CalculateHermitePointData(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, SplineSegmentType segmentType) {
            SplinePointData spData;
            spData = new SplinePointData();
            spData.position = CalculateHermitePosition(t, p0, p1, p2, p3, segmentType);
 
            spData.velocity = CalculateVelocity(t, p0, p1, p2, p3, segmentType).magnitude;
    
            Vector3 pt2 = CalculateHermitePosition(t + 0.001f, p0, p1, p2, p3, segmentType);
            spData.tangent = pt2 - spData.position;

            if(segmentType == SplineSegmentType.Last)
            {
                pt2 = CalculateHermitePosition(t - 0.001f, p0, p1, p2, p3, segmentType);
                spData.tangent = spData.position - pt2;
            }

            spData.normal = Vector3.Cross(spData.tangent.normalized, Vector3.up);

            return spData;
        }

        /// <summary>
        /// Cubic Hermite from p0 to p1, with tangent tension·(p1 - m0) at p0 and tension·(m1 - p0)
        /// at p1, written as A t³ + B t² + C t + D in Horner form. At t = 0 it gives p0, and at t =
        /// 1 it gives A + B + C + D = p1, so neighbouring segments meet at the nodes.
        /// </summary>
        private Vector3 CalculateHermitePosition(float t, Vector3 m0, Vector3 p0, Vector3 p1, Vector3 m1, SplineSegmentType segmentType)
        {
            float t2 = t * t;
            float t3 = t2 * t;
 
            Vector3 mCurrent = _tension * (p1 - m0);
            Vector3 mNext = _tension * (m1 - p0);
 
            Vector3 A = ((2 * p0) - (2 * p1) + mCurrent + mNext);
            Vector3 B = ((-3 * p0) + (3 * p1) - (2 * mCurrent) - mNext);
            Vector3 C = mCurrent;
            Vector3 D = p0;
 
            return (A * t + B) * t * t + C * t + D;
        }

        /// <summary>
        /// Derivative of the same cubic, 3A t² + 2B t + C. At t = 0 it equals tension·(p1 - m0), so
        /// with tension 0.5 and the neighbours 2 units apart the speed there is 1.
        /// </summary>
        private Vector3 CalculateVelocity(float t, Vector3 m0, Vector3 p0, Vector3 p1, Vector3 m1, SplineSegmentType segmentType)
        {
            float t2 = t * t;
            float t3 = t2 * t;
 
            Vector3 mCurrent = _tension * (p1 - m0);
            Vector3 mNext = _tension * (m1 - p0);
 
            Vector3 A = ((2 * p0) - (2 * p1) + mCurrent + mNext);
            Vector3 B = ((-3 * p0) + (3 * p1) - (2 * mCurrent) - mNext);
            Vector3 C = mCurrent;
            

            return 3 * A * t2 + 2 * B * t + C;
        }
    }
}
