/*
 * Places an object on the inner wall of a tube. T picks a point along the pipe's cached path and
 * Angle picks a direction around it. The object moves out from the centre line by the pipe radius
 * and faces along the path. Time is stored on a 0–1000 scale for the Inspector slider and exposed
 * as T in [0, 1]. In play mode UpdateTransform reuses the spline point while T and the spline are
 * unchanged, and group subclasses override it to drive their children. Start finds a pipe if none
 * is set, places the object, then raises Started, which PipeCircle waits for.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Unity.Components.Scene;

namespace Utils.Splines.Pipes
{
    [ExecuteInEditMode]
    public class PipeObject : MonoBehaviour
    {
        /// <summary>
        /// Scales a [0; 1] segment to [0; 1000] f for a nicer max
        /// on a slider
        /// </summary>
        public const float T_SCALE = 1000f;

        /// <summary>
        /// Rotation speed of circle.
        /// </summary>
        public float RotationSpeed;

        /// <summary>
        /// Position of object.
        /// </summary>
        [Range(0f, T_SCALE)]
        public float Time;

        /// <summary>
        /// Angle;
        /// </summary>
        public float Angle;

        /// <summary>
        /// The cached rotation. Where should it point?
        /// </summary>
        private Quaternion _rotation;

        /// <summary>
        /// Position in scene.
        /// </summary>
        private Vector3 _position;

        /// <summary>
        /// The Pipe this object is inside.
        /// </summary>
        public Pipe Pipe;

        private List<PipeObject> _children;

        /// <summary>
        /// The cached spline oint;
        /// </summary>
        private SplinePoint _cachedPoint;

        public bool Started { get { return _started; } }

        /// <summary>
        /// Because of optimisations, first transform refresh happens after this
        /// is set to true.
        /// </summary>
        private bool _started;

        /// <summary>
        /// Time mapped from [0; 1000] to [0; 1] on the spline.
        /// </summary>
        public float T
        {
            get { return Time / T_SCALE; }
            // The setter clamps: T = 1.2 stores Time = 1000, and T = -0.1 stores 0.
            set { Time = Mathf.Clamp01(value) * T_SCALE; }
        }

        /// <summary>
        /// Multiplies the pipe radius; 0 puts the object on the centre line.
        /// </summary>
        public byte RadiusMultiplier = 1;

        /// <summary>
        /// To avoid recalculating those values.
        /// </summary>
        private float _cachedT = float.MinValue;

        /// <summary>
        /// The spline the cached point was taken from.
        /// </summary>
        private CachedSpline _cachedSpline;

        /// <summary>
        /// The first placement runs before _started is set, so Started means the object has been
        /// placed once.
        /// </summary>
        protected void Start()
        {
            if (Pipe == null) {
                Pipe = Scene.Find<Pipe>();
            }

            UpdateTransform();
            _started = true;
        }


        /// <summary>
        /// Gets all children objects of PipeObject
        /// </summary>
        /// <param name="obj">
        /// Parent object
        /// </param>
        /// <returns>
        /// Child list
        /// </returns>
        public static List<PipeObject> GetChildObjects(PipeObject obj) {
            var res = new List<PipeObject>();
            // GetComponentsInChildren also returns the object itself and every deeper descendant,
            // so only the direct children are kept; a nested group places its own children.
            res.AddRange(obj.transform.GetComponentsInChildren<PipeObject>());
            res.RemoveAll(child => child.transform.parent != obj.transform);
            return res;
        }

        protected List<PipeObject> Children {
            get {
                // Built on first use in play mode; in the editor it is read again each time, so
                // children added or deleted there are seen.
                if (_children == null || !Application.isPlaying) {
                    _children = GetChildObjects(this);
                }
                return _children;
            }
        }

        /// <summary>
        /// Recalculates position and rotation values.
        /// </summary>
        public virtual void UpdateTransform()
        {
            // Requires Pipe, its Spline and a built cache.
            CalculateTransformCached(Pipe.Spline, T, Angle, RadiusMultiplier * Pipe.Radius, out _position, out _rotation);

            transform.rotation = _rotation; 
            transform.position = _position;
        }

        /// <summary>
        /// Cache last point
        /// </summary>
        public void CalculateTransformCached(CachedSpline spline, float t, float angle, 
            float radius, out Vector3 position, out Quaternion rotation) {
            // The stored point is keyed on t and the spline, and in the editor, where the spline
            // may be baked again, it is looked up each time; float.MinValue as the start value
            // forces the first lookup.
            if (_cachedPoint == null || _cachedT != t || _cachedSpline != spline || !Application.isPlaying) {
                _cachedT = t;
                _cachedSpline = spline;
                _cachedPoint = GetSplinePoint(spline, t);
            }
            UpdateTR(_cachedPoint, angle, radius, out position, out rotation);
        }

        /// <summary>
        /// Recalculates position and rotation values. Those values are assigned to 
        /// transform in UpdateTransform method because PipeObject initialization may takes
        /// a few [Update()] loops.
        /// </summary>
        public static void CalculateTransform(CachedSpline spline, float t, float angle,
            float radius, out Vector3 position, out Quaternion rotation)
        {
            UpdateTR(GetSplinePoint(spline, t), angle, radius, out position, out rotation);
        }

        public static SplinePoint GetSplinePoint(CachedSpline spline, float t)
        {
            return spline.GetPointFromCache(t);
        }

        public static void UpdateTR(SplinePoint p, float angle, float radius,
            out Vector3 position, out Quaternion rotation)
        {
            // Rotating the path normal by -90 minus Angle degrees about the tangent gives the
            // direction from the centre line to the wall; changing Angle moves the object around
            // the tube.
            Vector3 newNormal = Quaternion.AngleAxis(-90-angle, p.tangent) * p.normal;

            // The object faces along the tangent, with its up axis pointing from the centre line
            // toward its own position.
            rotation = Quaternion.LookRotation(p.tangent, newNormal);
            // The offset is radius times the normal's length, which the rotation leaves unchanged.
            position = p.position + newNormal*radius;
        }

        /// <summary>
        /// Copies non-position data, for example - static settings, from other PipeObject.
        /// </summary>
        /// <param name="other">
        /// The other pipe object.
        /// </param>
        /// NOTE: Inheritors also should override this method and copy new members if they exist.
        public virtual void CopySettings(PipeObject other)
        {
            if (other != null) {
                // Angle, Time and RotationSpeed are copied; Pipe and RadiusMultiplier are not.
                Angle = other.Angle;
                Time = other.Time;
                RotationSpeed = other.RotationSpeed;
            }
        }

        /// <summary>
        /// Enforce an immediate update of all transforms in scene.
        /// </summary>
        public static void SnapAllPipeObjects()
        {
            // Each object is placed from its own current fields; children of groups may also be
            // moved by their group's call.
            PipeObject[] objects = FindObjectsOfType<PipeObject>();
            foreach (PipeObject obj in objects) {
                obj.UpdateTransform();
            }
        }

    }
}
