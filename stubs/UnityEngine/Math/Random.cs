// Stand-in for the engine's random numbers (UnityEngine.Random), seeded with a fixed value so runs repeat.
using System;

namespace UnityEngine
{
    public static class Random
    {
        const int Seed = 12345;
        static System.Random _random = new System.Random(Seed);

        /// <summary>A fresh start of the player starts the numbers over.</summary>
        internal static void Reset() { _random = new System.Random(Seed); }

        /// <summary>0..1, both ends included.</summary>
        public static float value { get { return (float)(_random.Next(0x1000001) / (double)0x1000000); } }

        /// <summary>min..max, both ends included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>min..max-1; min when max is not above min.</summary>
        public static int Range(int min, int max) { return max > min ? min + _random.Next(max - min) : min; }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                double a = _random.NextDouble() * 2.0 * Math.PI;
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(a), r * (float)Math.Sin(a), z);
            }
        }

        /// <summary>A uniformly distributed rotation.</summary>
        public static Quaternion rotation
        {
            get
            {
                double u1 = _random.NextDouble(), u2 = _random.NextDouble() * 2.0 * Math.PI, u3 = _random.NextDouble() * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)),
                    (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
