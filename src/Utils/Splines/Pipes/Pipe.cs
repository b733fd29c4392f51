/*
 * Holds the tube radius and cached path that PipeObjects read for placement.
 */
using UnityEngine;
using Unity.Components.Scene;

namespace Utils.Splines.Pipes
{
    public class Pipe : MonoBehaviour
    {
        public float Radius;
        public CachedSpline Spline;
    }
}
