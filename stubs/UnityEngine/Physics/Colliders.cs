// Stand-in for the Unity engine (UnityEngine.Collider and its kinds, Collision, ContactPoint): world shapes from the transform, written for this project's callers.
using System;

namespace UnityEngine
{
    // A collider's world shape: a sphere (R) or an oriented box (axes X/Y/Z, half extents H).
    internal struct PhysShape
    {
        public bool Sphere;
        public Vector3 C, X, Y, Z, H;
        public float R;

        public Vector3 Axis(int i) { return i == 0 ? X : i == 1 ? Y : Z; }
        public float Half(int i) { return i == 0 ? H.x : i == 1 ? H.y : H.z; }

        public Bounds Bounds
        {
            get
            {
                if (Sphere)
                    return new Bounds(C, new Vector3(R, R, R) * 2f);
                Vector3 e = new Vector3(
                    Math.Abs(X.x) * H.x + Math.Abs(Y.x) * H.y + Math.Abs(Z.x) * H.z,
                    Math.Abs(X.y) * H.x + Math.Abs(Y.y) * H.y + Math.Abs(Z.y) * H.z,
                    Math.Abs(X.z) * H.x + Math.Abs(Y.z) * H.y + Math.Abs(Z.z) * H.z);
                return new Bounds(C, e * 2f);
            }
        }

        // Closest point of this shape to p (p itself when inside).
        public Vector3 Closest(Vector3 p)
        {
            if (Sphere)
            {
                Vector3 d = p - C;
                return d.magnitude <= R ? p : C + d.normalized * R;
            }
            Vector3 q = C, v = p - C;
            for (int i = 0; i < 3; i++)
                q += Axis(i) * Mathf.Clamp(Vector3.Dot(v, Axis(i)), -Half(i), Half(i));
            return q;
        }

        public static PhysShape Box(Transform t, Vector3 center, Vector3 size)
        {
            PhysShape s = new PhysShape();
            s.C = t.TransformPoint(center);
            Vector3 h = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
            Quaternion r = t.rotation;
            s.X = Edge(t, s.C, center, Vector3.right, r, ref h.x);
            s.Y = Edge(t, s.C, center, Vector3.up, r, ref h.y);
            s.Z = Edge(t, s.C, center, Vector3.forward, r, ref h.z);
            s.H = h;
            return s;
        }

        static Vector3 Edge(Transform t, Vector3 c, Vector3 center, Vector3 dir, Quaternion r, ref float half)
        {
            Vector3 e = t.TransformPoint(center + dir) - c;
            float scale = e.magnitude;
            half *= scale;
            return scale > 1e-6f ? e / scale : r * dir;
        }

        public static PhysShape Ball(Transform t, Vector3 center, float radius)
        {
            PhysShape s = new PhysShape();
            s.Sphere = true;
            s.C = t.TransformPoint(center);
            float scale = Math.Max((t.TransformPoint(center + Vector3.right) - s.C).magnitude,
                Math.Max((t.TransformPoint(center + Vector3.up) - s.C).magnitude, (t.TransformPoint(center + Vector3.forward) - s.C).magnitude));
            s.R = Math.Abs(radius) * scale;
            return s;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        protected Collider() { Physics.Hook(); }

        internal abstract PhysShape Shape { get; }

        public Bounds bounds { get { return Shape.Bounds; } }

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        public Vector3 ClosestPoint(Vector3 position) { return Shape.Closest(position); }

        internal bool Live { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override PhysShape Shape { get { return PhysShape.Box(transform, center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override PhysShape Shape { get { return PhysShape.Ball(transform, center, radius); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        // Taken as the box around the capsule.
        internal override PhysShape Shape
        {
            get
            {
                Vector3 size = new Vector3(radius, radius, radius) * 2f;
                float len = Math.Max(height, radius * 2f);
                if (direction == 0) size.x = len; else if (direction == 2) size.z = len; else size.y = len;
                return PhysShape.Box(transform, center, size);
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;

        // Taken as the box around the mesh (a unit box when it has none).
        internal override PhysShape Shape
        {
            get
            {
                Bounds b = sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                return PhysShape.Box(transform, b.center, b.size);
            }
        }
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point;
        internal Collider m_This;

        public Vector3 point { get { return m_Point; } }
        public Collider thisCollider { get { return m_This; } }
    }

    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Body;
        /// <summary>
        /// At most one contact point is ever given here, and none on exit; Unity may report several
        /// points for one collision.
        /// </summary>
        internal ContactPoint[] m_Contacts = new ContactPoint[0];

        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Body; } }
        public Transform transform { get { return m_Body != null ? m_Body.transform : m_Collider != null ? m_Collider.transform : null; } }
        public GameObject gameObject { get { return m_Body != null ? m_Body.gameObject : m_Collider != null ? m_Collider.gameObject : null; } }
        public ContactPoint[] contacts { get { return m_Contacts; } }
    }
}
