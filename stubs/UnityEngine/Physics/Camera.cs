// Stand-in for the Unity engine (UnityEngine.Camera): a perspective/orthographic projection from the transform and the renderer visibility pass, written for this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public float[] layerCullDistances = new float[32];
        float m_Aspect;

        static bool hooked;
        static Camera cachedMain;
        static int cachedFrame = -1;
        static HashSet<Renderer> visible = new HashSet<Renderer>(ReferenceEqualityComparer.Instance);

        public Camera()
        {
            if (hooked)
                return;
            hooked = true;
            Engine.OnLateUpdate += UpdateVisibility;
            Engine.OnReset += () => { visible.Clear(); cachedMain = null; cachedFrame = -1; };
        }

        bool Usable { get { return this != null && enabled && gameObject.activeInHierarchy; } }

        // The first enabled camera tagged "MainCamera" (looked up once a frame while it stays valid).
        public static Camera main
        {
            get
            {
                if (cachedFrame == Engine.Frame && cachedMain != null && cachedMain.Usable && cachedMain.CompareTag("MainCamera"))
                    return cachedMain;
                cachedMain = null;
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.Usable && c.CompareTag("MainCamera"))
                    {
                        cachedMain = c;
                        break;
                    }
                cachedFrame = Engine.Frame;
                return cachedMain;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> all = new List<Camera>();
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.Usable)
                        all.Add(c);
                all.Sort((a, b) => a.depth.CompareTo(b.depth));
                return all.ToArray();
            }
        }

        /// <summary>
        /// Always the whole screen size in this stub; Unity scales it by the camera's viewport rect
        /// and uses a target texture's size when one is set.
        /// </summary>
        public int pixelWidth { get { return Math.Max(1, Screen.width); } }
        public int pixelHeight { get { return Math.Max(1, Screen.height); } }
        public float aspect { get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; } set { m_Aspect = value; } }

        float HalfHeight(float z) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Quaternion q = transform.rotation;
            Vector3 d = position - transform.position;
            Vector3 l = new Vector3(Vector3.Dot(d, q * Vector3.right), Vector3.Dot(d, q * Vector3.up), Vector3.Dot(d, q * Vector3.forward));
            float hh = HalfHeight(l.z);
            return new Vector3(0.5f + l.x / (2f * hh * aspect), 0.5f + l.y / (2f * hh), l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(position.z);
            Vector3 l = new Vector3((position.x - 0.5f) * 2f * hh * aspect, (position.y - 0.5f) * 2f * hh, position.z);
            return transform.position + transform.rotation * l;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 p = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(p, orthographic ? transform.forward : p - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        // The view frustum's planes (inside where Dot(n, p) + d >= 0); plane 1 is the far plane without its distance.
        void Planes(Vector3[] n, float[] d)
        {
            Vector3 pos = transform.position;
            Quaternion q = transform.rotation;
            Vector3 r = q * Vector3.right, u = q * Vector3.up, f = q * Vector3.forward;
            n[0] = f; d[0] = -Vector3.Dot(f, pos) - nearClipPlane;
            n[1] = -f; d[1] = Vector3.Dot(f, pos);
            if (orthographic)
            {
                float hh = orthographicSize, hw = hh * aspect;
                n[2] = -r; d[2] = Vector3.Dot(r, pos) + hw;
                n[3] = r; d[3] = -Vector3.Dot(r, pos) + hw;
                n[4] = -u; d[4] = Vector3.Dot(u, pos) + hh;
                n[5] = u; d[5] = -Vector3.Dot(u, pos) + hh;
            }
            else
            {
                float tv = HalfHeight(1f), th = tv * aspect;
                n[2] = f * th - r; n[3] = f * th + r; n[4] = f * tv - u; n[5] = f * tv + u;
                for (int i = 2; i < 6; i++)
                    d[i] = -Vector3.Dot(n[i], pos);
            }
        }

        // The far plane's distance for a layer: its cull distance when set and nearer.
        float Far(int layer)
        {
            float far = farClipPlane;
            if (layerCullDistances != null && layer >= 0 && layer < layerCullDistances.Length && layerCullDistances[layer] > 0f)
                far = Math.Min(far, layerCullDistances[layer]);
            return far;
        }

        // Whether a world box lies (partly) inside the planes, plane 1 moved out by far.
        static bool Inside(Vector3[] n, float[] d, float far, Bounds b)
        {
            Vector3 c = b.center, e = b.extents;
            for (int i = 0; i < 6; i++)
            {
                float s = Vector3.Dot(n[i], c) + (i == 1 ? d[i] + far : d[i]);
                float rad = Math.Abs(n[i].x) * e.x + Math.Abs(n[i].y) * e.y + Math.Abs(n[i].z) * e.z;
                if (s + rad < 0f)
                    return false;
            }
            return true;
        }

        // After LateUpdate: renderers inside the main camera's view are visible; changes send OnBecameVisible/OnBecameInvisible.
        static void UpdateVisibility()
        {
            // Only the main camera's frustum decides visibility here; Unity counts a renderer as
            // visible when any camera, the editor's scene view included, renders it.
            Camera cam = main;
            HashSet<Renderer> now = new HashSet<Renderer>(ReferenceEqualityComparer.Instance);
            if (cam != null)
            {
                Vector3[] n = new Vector3[6];
                float[] d = new float[6];
                cam.Planes(n, d);
                foreach (Renderer rend in Object.FindObjectsOfType<Renderer>())
                    if (rend.enabled && rend.gameObject.activeInHierarchy && Inside(n, d, cam.Far(rend.gameObject.layer), rend.bounds))
                        now.Add(rend);
            }
            HashSet<Renderer> before = visible;
            visible = now;
            foreach (Renderer rend in now)
                if (!before.Contains(rend))
                {
                    rend.isVisible = true;
                    rend.gameObject.SendMessage("OnBecameVisible", SendMessageOptions.DontRequireReceiver);
                }
            foreach (Renderer rend in before)
                if (!now.Contains(rend) && rend != null)
                {
                    rend.isVisible = false;
                    rend.gameObject.SendMessage("OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
                }
        }
    }
}
