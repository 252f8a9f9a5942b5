// Stand-in for the Unity engine (UnityEngine.Random): seedable, written for this project's callers.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static int _seed = Environment.TickCount;
        static System.Random _rng = new System.Random(_seed);

        /// <summary>
        /// Values come from System.Random, so a given seed gives a different sequence here than in
        /// Unity, and results recorded under Unity will not repeat.
        /// </summary>
        public static void InitState(int seed)
        {
            _seed = seed;
            _rng = new System.Random(seed);
        }

        public static int seed
        {
            get { return _seed; }
            set { InitState(value); }
        }

        // [0,1] inclusive, as in Unity
        public static float value => (float)(_rng.Next(0, 16777217) / 16777216.0);

        public static float Range(float min, float max) => min + (max - min) * value;

        // max exclusive; min returned when equal
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return min + (int)(_rng.NextDouble() * ((long)max - min));
            return max + 1 + (int)(_rng.NextDouble() * ((long)min - max));
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = _rng.NextDouble() * 2.0 - 1.0, t = _rng.NextDouble() * Math.PI * 2.0, r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * Math.Cos(t)), (float)(r * Math.Sin(t)), (float)z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(_rng.NextDouble(), 1.0 / 3.0);

        public static Vector2 insideUnitCircle
        {
            get
            {
                double t = _rng.NextDouble() * Math.PI * 2.0, r = Math.Sqrt(_rng.NextDouble());
                return new Vector2((float)(r * Math.Cos(t)), (float)(r * Math.Sin(t)));
            }
        }

        public static Quaternion rotation
        {
            get
            {
                double u1 = _rng.NextDouble(), u2 = _rng.NextDouble() * Math.PI * 2.0, u3 = _rng.NextDouble() * Math.PI * 2.0;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
