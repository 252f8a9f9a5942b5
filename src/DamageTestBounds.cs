/*
 * Holds five inspector-assigned points, each pairing a Transform and an in-cone flag with four
 * signed floats whose magnitudes are cached on demand. The cache fills lazily and only Point.Reset
 * clears it, so Reset must run after A to D change and before the Abs getters are read.
 */
using UnityEngine;

public class DamageTestBounds : MonoBehaviour
{
    public Point LeftBot;
    public Point LeftTop;
    public Point RightTop;
    public Point RightBot;
    public Point GhostPoint;

    [System.Serializable]
    public class Point
    {
        public Transform Transform;
        public bool InCone;
        public float A;
        public float B;
        public float C;
        public float D;
        /// <summary>
        /// Backing caches for the Abs getters, where -1 means "not yet computed". A new Point
        /// starts them at 0, so the getters return 0 until Reset has run.
        /// </summary>
        private float absA;
        private float absB;
        private float absC;
        private float absD;
        public float AbsA
        {
            get
            {
                // Only a negative value has its sign flipped, so A = -2.5 caches 2.5. Later reads
                // return that cache even if A changes, until Reset runs again.
                if(absA == -1)
                {
                    absA = A;
                    if (A < 0)
                        absA *= -1;
                }
                return absA;
            }


        }

        public float AbsB
        {
            get
            {
                if (absB == -1)
                {
                    absB = B;
                    if (B < 0)
                        absB *= -1;
                }
                return absB;
            }
        }

        public float AbsC
        {
            get
            {
                if (absC == -1)
                {
                    absC = C;
                    if (C < 0)
                        absC *= -1;
                }
                return absC;
            }
        }



        public float AbsD
        {
            get
            {
                if (absD == -1)
                {
                    absD = D;
                    if (D < 0)
                        absD *= -1;
                }
                return absD;
            }
        }

        public void Reset()
        {
            absA = -1;
            absB = -1;
            absC = -1;
            absD = -1;
        }
    }
}
