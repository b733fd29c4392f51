/*
 * Evaluates and samples a quadratic Bezier curve defined by three control points held in fields
 * set by the constructor.
 */
using UnityEngine;

namespace Utils.Splines
{
    public class QuadraticBezier
    {
        private Vector3 _p0;
        private Vector3 _p1;
        private Vector3 _p2;
        private int _division = 32;
        
        public QuadraticBezier(Vector3 p0, Vector3 p1, Vector3 p2)
        {
            _p0 = p0;
            _p1 = p1;
            _p2 = p2;
        }
        
        public Vector3 P0 { get { return _p0; } }
        public Vector3 P1 { get { return _p1; } }
        public Vector3 P2 { get { return _p2; } }
        
        public int Division
        {
            get { return _division; }
            set { _division = value; }
        }
        
        /// <summary>
        /// Bernstein form: t = 0 gives P0, t = 1 gives P2, and t = 0.5 gives 0.25·P0 + 0.5·P1 +
        /// 0.25·P2. Values of t outside 0..1 are not clamped.
        /// </summary>
        public Vector3 GetPointAtTime(float t)
        {
            return (1-t)*(1-t) * _p0 + 2 * t * (1-t) * _p1 + t * t * _p2;
        }
        
        /// <summary>
        /// Returns division + 1 points from t = 0 up to about 1. Because t is accumulated, the last
        /// point can miss P2 slightly, and a division of 0 returns only P0.
        /// </summary>
        public Vector3[] GetTesselatedPoints(int division)
        {
            Vector3[] tesselatedPoints = new Vector3[division + 1];
            
            float inc = 1f / division;
            float time = inc;
            
            tesselatedPoints[0] = GetPointAtTime(0);
            for (int i = 1; i < tesselatedPoints.Length; i++)
            {
                tesselatedPoints[i] = GetPointAtTime(time);
                time += inc;
            }
            return tesselatedPoints;
        }
    }
}
