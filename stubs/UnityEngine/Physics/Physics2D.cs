// Stand-in for the Unity engine (UnityEngine.Collider2D, BoxCollider2D, Rigidbody2D): 2D trigger messages between overlapping boxes, written for this project's callers (equipment drag and drop).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        protected Collider2D() { Physics2DStep.Hook(); }

        internal abstract Rect WorldRect { get; }

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        // The box's corners through the transform, as an axis-aligned rectangle in x/y.
        internal override Rect WorldRect
        {
            get
            {
                // The box is turned into the axis-aligned rectangle that holds its four corners,
                // so a rotated box counts as overlapping anywhere inside that rectangle, unlike
                // Unity, which tests the turned box itself.
                Vector3 a = transform.TransformPoint(new Vector3(offset.x - size.x * 0.5f, offset.y - size.y * 0.5f, 0f));
                Vector3 b = transform.TransformPoint(new Vector3(offset.x + size.x * 0.5f, offset.y + size.y * 0.5f, 0f));
                Vector3 c = transform.TransformPoint(new Vector3(offset.x - size.x * 0.5f, offset.y + size.y * 0.5f, 0f));
                Vector3 d = transform.TransformPoint(new Vector3(offset.x + size.x * 0.5f, offset.y - size.y * 0.5f, 0f));
                return Rect.MinMaxRect(Math.Min(Math.Min(a.x, b.x), Math.Min(c.x, d.x)), Math.Min(Math.Min(a.y, b.y), Math.Min(c.y, d.y)),
                    Math.Max(Math.Max(a.x, b.x), Math.Max(c.x, d.x)), Math.Max(Math.Max(a.y, b.y), Math.Max(c.y, d.y)));
            }
        }
    }

    /// <summary>
    /// This stub only holds flags: nothing ever moves it and isKinematic is never read, unlike
    /// Unity, where a dynamic Rigidbody2D falls under gravity and is pushed by collisions.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public bool simulated = true;
        public bool isKinematic;
    }

    // Overlaps of 2D colliders each fixed step: OnTriggerEnter2D/Stay2D/Exit2D when one is a trigger and one has a Rigidbody2D.
    internal static class Physics2DStep
    {
        static bool hooked;
        static Dictionary<long, Collider2D[]> contacts = new Dictionary<long, Collider2D[]>();

        internal static void Hook()
        {
            if (hooked)
                return;
            hooked = true;
            Engine.OnFixedStep += Step;
            Engine.OnReset += () => contacts.Clear();
        }

        static bool Live(Collider2D c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        static void Step()
        {
            List<Collider2D> cols = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                if (Live(c))
                    cols.Add(c);
            int n = cols.Count;
            Rect[] rects = new Rect[n];
            Rigidbody2D[] bodies = new Rigidbody2D[n];
            for (int i = 0; i < n; i++)
            {
                rects[i] = cols[i].WorldRect;
                Rigidbody2D rb = cols[i].attachedRigidbody;
                bodies[i] = rb != null && rb.simulated ? rb : null;
            }
            Dictionary<long, Collider2D[]> now = new Dictionary<long, Collider2D[]>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    if ((!cols[i].isTrigger && !cols[j].isTrigger) || ((object)bodies[i] == null && (object)bodies[j] == null) || (object)bodies[i] == (object)bodies[j])
                        continue;
                    if (rects[i].Overlaps(rects[j]))
                        now[Physics.Key(cols[i].GetInstanceID(), cols[j].GetInstanceID())] = new[] { cols[i], cols[j] };
                }
            Dictionary<long, Collider2D[]> prev = contacts;
            contacts = now;
            foreach (KeyValuePair<long, Collider2D[]> kv in now)
                Fire(kv.Value, prev.ContainsKey(kv.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (KeyValuePair<long, Collider2D[]> kv in prev)
                if (!now.ContainsKey(kv.Key) && Live(kv.Value[0]) && Live(kv.Value[1]))
                    Fire(kv.Value, "OnTriggerExit2D");
        }

        static void Fire(Collider2D[] pair, string name)
        {
            for (int k = 0; k < 2; k++)
            {
                Collider2D self = pair[k], other = pair[1 - k];
                if (self == null)
                    continue;
                GameObject go = self.gameObject;
                go.SendMessage(name, other, SendMessageOptions.DontRequireReceiver);
                Rigidbody2D rb = self.attachedRigidbody;
                if (rb != null && rb.gameObject != go)
                    rb.gameObject.SendMessage(name, other, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
