/*
 * Holds the settings for a tube mesh built around a spline: radius, slice spacing and sides, UV
 * tiling, random vertex offset, normal-deviation filtering, material choice, tangent generation
 * and optional PLY export.
 */
using System;
using UnityEngine;

namespace Utils.Splines.Pipes
{
    public class PipeGenerator : MonoBehaviour
    {
        /// <summary>
        /// The radius of the pipe.
        /// </summary>
        [Range(0, 20f)]
        public float Radius = 2f;

        /// <summary>
        /// Distance between the slices.
        /// </summary>
        public float SliceDistance = 0.01f;

        /// <summary>
        /// Number of sides a cross-section has.
        ///
        /// The higher value - the more detailed mesh will be.
        /// </summary>
        public int SliceTesselation = 20;

        /// <summary>
        /// The number of UV tiles.
        /// </summary>
        public float NumTiles = 50;

        /// <summary>
        /// The maximum random distance between spline radius and slice vertex.
        /// </summary>
        public int RandMax = 5;

        /// <summary>
        /// Minimum distance between two successive slice polygon normals. 0f disables filtering. 
        /// </summary>
        public float DeviationThreshold = 0.0025f;

        /// <summary>
        /// Randomize the material for each slice uv tile
        /// </summary>
        public bool RandomMaterials = true;

        /// <summary>
        /// Serialized but hidden from the Inspector, so it cannot be assigned there by hand.
        /// </summary>
        [HideInInspector][SerializeField] public CachedSpline Spline;

        /// <summary>
        /// The spline widget.
        /// </summary>
        public SplineWidget Widget;

        public Material MaterialOverride;

        public bool CreatePLY;

        public bool GenerateTangents = true;

        /// <summary>
        /// The default path is built when the component is created, from the current working
        /// directory, joined with a backslash.
        /// </summary>
        public String PLYpath = System.IO.Directory.GetCurrentDirectory() + "\\pipe.ply";
    }
}
