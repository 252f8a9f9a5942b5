// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform, RectTransformUtility): a real hierarchy with local/world maths.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        internal Vector3 _lp = Vector3.zero, _ls = Vector3.one;
        internal Quaternion _lr = Quaternion.identity;

        internal virtual void CopyLocal(Transform s)
        {
            _lp = s._lp;
            _lr = s._lr;
            _ls = s._ls;
        }

        // ---- local ----
        public Vector3 localPosition { get => _lp; set => _lp = value; }
        public Quaternion localRotation { get => _lr; set => _lr = value; }
        public Vector3 localScale { get => _ls; set => _ls = value; }
        public Vector3 localEulerAngles { get => _lr.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        // ---- world ----
        public Vector3 position
        {
            get => (object)_parent == null ? _lp : _parent.TransformPoint(_lp);
            set => localPosition = (object)_parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => (object)_parent == null ? _lr : _parent.rotation * _lr;
            set => localRotation = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => (object)_parent == null ? _ls : Vector3.Scale(_parent.lossyScale, _ls);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(_lp, _lr, _ls);
                return (object)_parent == null ? m : _parent.localToWorldMatrix * m;
            }
        }

        static Vector3 Div(Vector3 v, Vector3 s) => new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = _lp + _lr * Vector3.Scale(_ls, p);
            return (object)_parent == null ? q : _parent.TransformPoint(q);
        }

        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = (object)_parent == null ? p : _parent.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(_lr) * (q - _lp), _ls);
        }

        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 InverseTransformDirection(float x, float y, float z) => InverseTransformDirection(new Vector3(x, y, z));

        // ---- movement ----
        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = _lr * q;
            else rotation = q * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = _lr * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var f = worldPosition - position;
            if (f.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(f, worldUp);
        }

        // ---- hierarchy ----
        public Transform parent { get => _parent; set => SetParent(value, true); }

        public Transform root
        {
            get
            {
                var t = this;
                while ((object)t._parent != null) t = t._parent;
                return t;
            }
        }

        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        /// <summary>
        /// This stub enumerates a copy of the child list, so reparenting or destroying children
        /// inside a foreach still visits each original child. Unity's enumerator reads the live
        /// child list by index, where the same loop skips children.
        /// </summary>
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == (object)_parent) return;
            if ((object)p != null && p.IsChildOf(this))
            {
                Engine.LogError("Cannot make a transform a child of itself or of its own child.");
                return;
            }
            var g = _go;
            bool was = g.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            var scene = root._go._scene;
            if ((object)_parent != null) _parent._children.Remove(this);
            else scene?.roots.Remove(g);
            _parent = p;
            if ((object)p != null) p._children.Add(this);
            else
            {
                g._scene = scene;
                scene?.roots.Add(g);
            }
            if (worldPositionStays)
            {
                rotation = wr;
                localScale = (object)p == null ? ws : Div(ws, p.lossyScale);
                position = wp;
            }
            bool now = g.activeInHierarchy;
            if (was != now && !g._destroyed)
            {
                if (now) Engine.Activate(g);
                else Engine.Deactivate(g);
            }
        }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; (object)t != null; t = t._parent)
            {
                if ((object)t == (object)p) return true;
            }
            return false;
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t._children)
                {
                    if (!c._go._destroyed && c._go._name == part) { next = c; break; }
                }
                if ((object)next == null) return null;
                t = next;
            }
            return t;
        }

        IList Siblings()
        {
            if ((object)_parent != null) return _parent._children;
            return _go._scene?.roots;
        }

        public int GetSiblingIndex()
        {
            var s = Siblings();
            if (s == null) return 0;
            return (object)_parent != null ? s.IndexOf(this) : s.IndexOf(_go);
        }

        public void SetSiblingIndex(int index)
        {
            var s = Siblings();
            if (s == null) return;
            object me = (object)_parent != null ? this : (object)_go;
            s.Remove(me);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), me);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    public sealed class RectTransform : Transform
    {
        Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f);
        Vector2 _sizeDelta = new Vector2(100f, 100f);

        internal override void CopyLocal(Transform s)
        {
            base.CopyLocal(s);
            if (s is RectTransform r)
            {
                _anchorMin = r._anchorMin;
                _anchorMax = r._anchorMax;
                _pivot = r._pivot;
                _sizeDelta = r._sizeDelta;
            }
        }

        public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
        public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }

        public Rect rect
        {
            get
            {
                float w = _sizeDelta.x, h = _sizeDelta.y;
                if (_parent is RectTransform pr)
                {
                    var r = pr.rect;
                    w += r.width * (_anchorMax.x - _anchorMin.x);
                    h += r.height * (_anchorMax.y - _anchorMin.y);
                }
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }

        // Where anchoredPosition (0,0) sits in the parent's local space.
        Vector2 AnchorRef()
        {
            if (!(_parent is RectTransform pr)) return Vector2.zero;
            var r = pr.rect;
            float ax = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x;
            float ay = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
            return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
        }

        public Vector2 anchoredPosition
        {
            get { var a = AnchorRef(); return new Vector2(_lp.x - a.x, _lp.y - a.y); }
            set { var a = AnchorRef(); localPosition = new Vector3(value.x + a.x, value.y + a.y, _lp.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, _lp.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); localPosition = new Vector3(_lp.x, _lp.y, value.z); }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }
    }

    public sealed class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if ((object)cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            var s = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }
    }
}
