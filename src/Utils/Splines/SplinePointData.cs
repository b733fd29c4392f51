/*
 * Holds one sampled curve point and flattens a list of such points into plain positions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Utils.Splines
{
    /// <summary>
    /// Class for storing a point data of the spline after it was built. Such data as position, velocity, point normal, tangent.
    /// </summary>
    public struct SplinePointData
    {
        public Vector3 position;
        /// <summary>
        /// Magnitude of the curve's derivative with respect to the local parameter of its segment.
        /// </summary>
        public float velocity;
        public Vector3 normal;
        public Vector3 tangent;

        /// <summary>
        /// Keeps both order and count; passing a null list throws.
        /// </summary>
        public static List<Vector3> ToListOfVector3(List<SplinePointData> data)
        {
            List<Vector3> vecs = new List<Vector3>(data.Count);
            foreach (var v in data)
            {
                vecs.Add(v.position);
            }
            return vecs;
        }
    }
}
