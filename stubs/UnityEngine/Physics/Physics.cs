// Stand-in for the Unity engine (UnityEngine.Physics, RaycastHit, QueryTriggerInteraction): rigidbody steps, queries against collider shapes, trigger and collision messages (GameObject.SendMessage); written for this project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        Vector3 m_Point, m_Normal;
        float m_Distance;

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                return body != null ? body.transform : m_Collider != null ? m_Collider.transform : null;
            }
        }

        internal RaycastHit(Collider c, Vector3 p, Vector3 n, float d) { m_Collider = c; m_Point = p; m_Normal = n; m_Distance = d; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;

        static readonly int[] ignoreMask = new int[32];
        static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();
        static bool hooked;

        sealed class Contact
        {
            public Collider A, B;
            public Rigidbody RA, RB;
            public bool Trigger;
            public Vector3 Point;
        }

        internal static void Hook()
        {
            if (hooked)
                return;
            hooked = true;
            Engine.OnFixedStep += Step;
            Engine.OnReset += Reset;
            LoadSettings();
        }

        // The project's physics settings (Unity keeps them in ProjectSettings): Assets/Settings/Physics.json,
        // {"IgnoreLayerCollision": {"Layer": ["Other", ...], ...}} -- the layer pairs that never meet.
        static void LoadSettings()
        {
            string path = Path.Combine(Application.dataPath, "Settings", "Physics.json");
            if (!File.Exists(path))
                return;
            JObject pairs = JObject.Parse(File.ReadAllText(path))["IgnoreLayerCollision"] as JObject;
            if (pairs == null)
                return;
            foreach (JProperty layer in pairs.Properties())
                foreach (JToken other in (JArray)layer.Value)
                {
                    int a = LayerMask.NameToLayer(layer.Name), b = LayerMask.NameToLayer((string)other);
                    if (a < 0 || b < 0)
                        Debug.LogWarning("Physics settings: unknown layer in " + layer.Name + "/" + other);
                    else
                        IgnoreLayerCollision(a, b);
                }
        }

        static void Reset()
        {
            contacts.Clear();
            Array.Clear(ignoreMask, 0, 32);
            LoadSettings();
            gravity = new Vector3(0f, -9.81f, 0f);
            queriesHitTriggers = true;
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                ignoreMask[layer1] |= 1 << layer2;
                ignoreMask[layer2] |= 1 << layer1;
            }
            else
            {
                ignoreMask[layer1] &= ~(1 << layer2);
                ignoreMask[layer2] &= ~(1 << layer1);
            }
        }

        // ---- queries ----

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Cast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction, out hit);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        static bool HitsTriggers(QueryTriggerInteraction q)
        {
            return q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
        }

        static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            if (direction.sqrMagnitude == 0f)
                return false;
            Vector3 d = direction.normalized;
            bool triggers = HitsTriggers(q), any = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers))
                    continue;
                float t;
                Vector3 n;
                if (!RayShape(c.Shape, origin, d, maxDistance, out t, out n))
                    continue;
                if (!any || t < hitInfo.distance)
                    hitInfo = new RaycastHit(c, origin + d * t, n, t);
                any = true;
            }
            return any;
        }

        // Entry of a ray (unit direction) into a shape within max; a ray starting inside does not hit.
        internal static bool RayShape(PhysShape s, Vector3 o, Vector3 d, float max, out float dist, out Vector3 normal)
        {
            dist = 0f;
            normal = Vector3.zero;
            if (s.Sphere)
            {
                Vector3 m = o - s.C;
                float b = Vector3.Dot(m, d), c = m.sqrMagnitude - s.R * s.R;
                if (c <= 0f || b > 0f || b * b - c < 0f)
                    return false;
                dist = -b - Mathf.Sqrt(b * b - c);
                if (dist > max)
                    return false;
                normal = (o + d * dist - s.C).normalized;
                return true;
            }
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            Vector3 n = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = s.Axis(i);
                float h = s.Half(i), lo = Vector3.Dot(o - s.C, axis), ld = Vector3.Dot(d, axis);
                if (Math.Abs(ld) < 1e-9f)
                {
                    if (Math.Abs(lo) > h)
                        return false;
                    continue;
                }
                float t1 = (-h - lo) / ld, t2 = (h - lo) / ld;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > enter) { enter = t1; n = ld > 0f ? -axis : axis; }
                if (t2 < exit) exit = t2;
            }
            if (enter > exit || enter < 0f || enter > max)
                return false;
            dist = enter;
            normal = n;
            return true;
        }

        internal static bool Overlap(PhysShape a, PhysShape b, out Vector3 point)
        {
            point = Vector3.zero;
            if (a.Sphere && b.Sphere)
            {
                Vector3 d = b.C - a.C;
                float len = d.magnitude;
                if (len > a.R + b.R)
                    return false;
                Vector3 dn = len > 0f ? d / len : Vector3.up;
                point = (a.C + dn * a.R + b.C - dn * b.R) * 0.5f;
                return true;
            }
            if (a.Sphere || b.Sphere)
            {
                PhysShape s = a.Sphere ? a : b, box = a.Sphere ? b : a;
                point = box.Closest(s.C);
                return (point - s.C).sqrMagnitude <= s.R * s.R;
            }
            if (!BoxBox(a, b))
                return false;
            point = (a.Closest(b.C) + b.Closest(a.C)) * 0.5f;
            return true;
        }

        // Separating-axis test of two oriented boxes (15 axes).
        static bool BoxBox(PhysShape a, PhysShape b)
        {
            float[,] r = new float[3, 3], ar = new float[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    r[i, j] = Vector3.Dot(a.Axis(i), b.Axis(j));
                    ar[i, j] = Math.Abs(r[i, j]) + 1e-6f;
                }
            Vector3 tv = b.C - a.C;
            float[] t = { Vector3.Dot(tv, a.X), Vector3.Dot(tv, a.Y), Vector3.Dot(tv, a.Z) };
            for (int i = 0; i < 3; i++)
                if (Math.Abs(t[i]) > a.Half(i) + b.H.x * ar[i, 0] + b.H.y * ar[i, 1] + b.H.z * ar[i, 2])
                    return false;
            for (int j = 0; j < 3; j++)
                if (Math.Abs(t[0] * r[0, j] + t[1] * r[1, j] + t[2] * r[2, j]) > a.H.x * ar[0, j] + a.H.y * ar[1, j] + a.H.z * ar[2, j] + b.Half(j))
                    return false;
            for (int i = 0; i < 3; i++)
            {
                int i1 = (i + 1) % 3, i2 = (i + 2) % 3;
                for (int j = 0; j < 3; j++)
                {
                    int j1 = (j + 1) % 3, j2 = (j + 2) % 3;
                    float ra = a.Half(i1) * ar[i2, j] + a.Half(i2) * ar[i1, j];
                    float rb = b.Half(j1) * ar[i, j2] + b.Half(j2) * ar[i, j1];
                    if (Math.Abs(t[i2] * r[i1, j] - t[i1] * r[i2, j]) > ra + rb)
                        return false;
                }
            }
            return true;
        }

        // ---- the fixed step ----

        // 0: no events, 1: trigger events, 2: collision events (Unity's pairing rules).
        static int PairKind(Collider a, Rigidbody ra, Collider b, Rigidbody rb)
        {
            if ((object)ra == null && (object)rb == null)
                return 0;
            if ((object)ra == (object)rb)
                return 0;
            if ((ignoreMask[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0)
                return 0;
            if (a.isTrigger || b.isTrigger)
                return 1;
            return ((object)ra != null && !ra.isKinematic) || ((object)rb != null && !rb.isKinematic) ? 2 : 0;
        }

        /// <summary>
        /// Bodies are moved and their contacts reported, but nothing in this step pushes bodies
        /// apart or bounces them; Unity's solver resolves the overlap of colliding bodies.
        /// </summary>
        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            Dictionary<Rigidbody, Vector3> moved = new Dictionary<Rigidbody, Vector3>();
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.gameObject == null || !body.gameObject.activeInHierarchy)
                    continue;
                Vector3 p0 = body.transform.position;
                body.Integrate(dt);
                Vector3 disp = body.transform.position - p0;
                if (!body.isKinematic && disp.sqrMagnitude > 0f)
                    moved[body] = disp;
            }

            List<Collider> cols = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.Live)
                    cols.Add(c);
            int n = cols.Count;
            PhysShape[] shapes = new PhysShape[n];
            Bounds[] bounds = new Bounds[n];
            Rigidbody[] bodies = new Rigidbody[n];
            int[] ids = new int[n];
            for (int i = 0; i < n; i++)
            {
                shapes[i] = cols[i].Shape;
                bounds[i] = shapes[i].Bounds;
                Rigidbody rb = cols[i].attachedRigidbody;
                bodies[i] = rb != null ? rb : null;
                ids[i] = cols[i].GetInstanceID();
            }

            Dictionary<long, Contact> now = new Dictionary<long, Contact>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    if (((object)bodies[i] == null && (object)bodies[j] == null) || !bounds[i].Intersects(bounds[j]))
                        continue;
                    int kind = PairKind(cols[i], bodies[i], cols[j], bodies[j]);
                    Vector3 p;
                    if (kind != 0 && Overlap(shapes[i], shapes[j], out p))
                        AddContact(now, cols, bodies, ids, i, j, kind, p);
                }

            // Sweep fast bodies along their step so thin or small colliders are not passed through.
            for (int i = 0; i < n; i++)
            {
                Vector3 disp;
                if ((object)bodies[i] == null || !moved.TryGetValue(bodies[i], out disp))
                    continue;
                PhysShape s = shapes[i];
                float len = disp.magnitude, size = s.Sphere ? s.R : Math.Min(s.H.x, Math.Min(s.H.y, s.H.z));
                if (len <= size)
                    continue;
                Vector3 dir = disp / len, from = s.C - disp;
                for (int j = 0; j < n; j++)
                {
                    if (j == i || now.ContainsKey(Key(ids[i], ids[j])))
                        continue;
                    int kind = PairKind(cols[i], bodies[i], cols[j], bodies[j]);
                    float t;
                    Vector3 nrm;
                    if (kind != 0 && RayShape(shapes[j], from, dir, len, out t, out nrm))
                        AddContact(now, cols, bodies, ids, i, j, kind, from + dir * t);
                }
            }

            Dictionary<long, Contact> prev = contacts;
            contacts = now;
            foreach (KeyValuePair<long, Contact> kv in now)
            {
                Contact old;
                bool stay = prev.TryGetValue(kv.Key, out old) && old.Trigger == kv.Value.Trigger;
                Fire(kv.Value, stay ? "Stay" : "Enter");
            }
            foreach (KeyValuePair<long, Contact> kv in prev)
            {
                Contact c = kv.Value;
                // Unity sends no exit for a collider that was disabled, deactivated or destroyed.
                if (!now.ContainsKey(kv.Key) && c.A != null && c.B != null && c.A.Live && c.B.Live)
                    Fire(c, "Exit");
            }
        }

        // One key per unordered pair of instance ids (also used by Physics2D).
        internal static long Key(int a, int b)
        {
            return a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
        }

        static void AddContact(Dictionary<long, Contact> now, List<Collider> cols, Rigidbody[] bodies, int[] ids, int i, int j, int kind, Vector3 p)
        {
            now[Key(ids[i], ids[j])] = new Contact { A = cols[i], B = cols[j], RA = bodies[i], RB = bodies[j], Trigger = kind == 1, Point = p };
        }

        static void Fire(Contact c, string phase)
        {
            if (c.Trigger)
            {
                Send(c.A, c.RA, "OnTrigger" + phase, c.B);
                Send(c.B, c.RB, "OnTrigger" + phase, c.A);
            }
            else
            {
                bool exit = phase == "Exit";
                Send(c.A, c.RA, "OnCollision" + phase, MakeCollision(c.A, c.B, c.RB, c.Point, exit));
                Send(c.B, c.RB, "OnCollision" + phase, MakeCollision(c.B, c.A, c.RA, c.Point, exit));
            }
        }

        static Collision MakeCollision(Collider self, Collider other, Rigidbody otherBody, Vector3 point, bool exit)
        {
            Collision col = new Collision { m_Collider = other, m_Body = otherBody };
            if (!exit && self != null && other != null)
                col.m_Contacts = new[] { new ContactPoint { m_Point = point, m_This = self } };
            return col;
        }

        // A message to the collider's object and, when different, to its rigidbody's object.
        static void Send(Collider self, Rigidbody body, string name, object arg)
        {
            if (self == null)
                return;
            GameObject go = self.gameObject;
            go.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != go)
                body.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
