// Stand-in for the Unity engine (UnityEngine.Object, ScriptableObject, Space, SendMessageOptions): plain, written for this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        static int lastId;
        internal int _id = ++lastId;
        internal bool _destroyed, _dying;
        internal string _name = "";

        public string name
        {
            get { var c = this as Component; return (object)c != null && (object)c._go != null ? c._go._name : _name; }
            set { var c = this as Component; if ((object)c != null && (object)c._go != null) c._go._name = value; else _name = value; }
        }

        public int GetInstanceID() => _id;
        public override int GetHashCode() => _id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && _destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => (object)o == null || o._destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        // ---- Instantiate ----
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, true, false, default, default);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, false, default, default);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, false, default, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, true, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        internal Object CloneRaw()
        {
            var o = (Object)MemberwiseClone();
            o._id = ++lastId;
            o._destroyed = o._dying = false;
            return o;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            Engine.QueueDestroy(obj, t);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so assets are destroyed as any other
        /// object, while Unity refuses to destroy an asset and logs an error unless that flag is
        /// true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?._go;
            if (IsNull(g) || g._isAsset) return;
            var root = g._transform.root._go;
            var ddol = SceneManagement.SceneManager.ddol;
            if (root._scene == ddol) return;
            root._scene?.roots.Remove(root);
            root._scene = ddol;
            ddol.roots.Add(root);
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = FindAll(typeof(T), true);
            var arr = new T[found.Count];
            for (int i = 0; i < arr.Length; i++) arr[i] = (T)found[i];
            return arr;
        }

        public static Object FindObjectOfType(Type type)
        {
            var f = FindAll(type, false);
            return f.Count > 0 ? f[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type) => FindAll(type, true).ToArray();

        static List<Object> FindAll(Type type, bool all)
        {
            var res = new List<Object>();
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            foreach (var g in Engine.objects)
            {
                if (g._destroyed || !g.activeInHierarchy) continue;
                if (wantGo) res.Add(g);
                else
                {
                    foreach (var c in g._components)
                    {
                        if (!c._destroyed && type.IsInstanceOfType(c)) res.Add(c);
                    }
                }
                if (!all && res.Count > 0) break;
            }
            return res;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedDefaults.Fill(so);
            if (Engine.assetDepth == 0) so.Wake();
            return so;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var t in typeof(ScriptableObject).Assembly.GetTypes())
            {
                if ((t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            }
            return null;
        }

        internal void Wake()
        {
            var info = ScriptInfo.Of(GetType());
            Engine.Call(this, info.Awake);
            Engine.Call(this, info.OnEnable);
        }
    }

    // Instantiate: copies a GameObject tree (or the tree of a component), a ScriptableObject, or another Object.
    // Component fields are copied; references into the copied tree are remapped (also inside arrays, List<T> and
    // [Serializable] classes, which are copied); delegates are cleared, as Unity does not serialize them.
    internal static class Cloner
    {
        sealed class Ctx
        {
            public readonly Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly MethodInfo mwc = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public static Object Clone(Object original, Transform parent, bool worldStays, bool pose, Vector3 pos, Quaternion rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?._go;
            var ctx = new Ctx();
            if ((object)srcGo == null)
            {
                // MemberwiseClone copies every field here, non-serialized ones included, while
                // Unity copies only serialized fields and leaves the rest of the copy at its
                // initial values.
                var copy = original.CloneRaw();
                copy._name = original._name + "(Clone)";
                ctx.map[original] = copy;
                FixFields(copy, ctx);
                if (copy is ScriptableObject so && Engine.assetDepth == 0) so.Wake();
                return copy;
            }
            var st = srcGo._transform;
            Vector3 wp = st.position;
            Quaternion wr = st.rotation;
            var g = CloneTree(srcGo, ctx);
            g._name = srcGo._name + "(Clone)";
            foreach (var v in new List<object>(ctx.map.Values))
            {
                if (v is Component c && !(c is Transform)) FixFields(c, ctx);
            }
            var t = g._transform;
            bool asset = (object)parent != null && parent._go._isAsset;
            Register(g, asset);
            if ((object)parent != null)
            {
                t._parent = parent;
                parent._children.Add(t);
            }
            else if (!asset)
            {
                g._scene = SceneManagement.SceneManager.TargetScene;
                g._scene.roots.Add(g);
            }
            if (pose)
            {
                t.position = pos;
                t.rotation = rot;
            }
            else if (worldStays)
            {
                t.position = wp;
                t.rotation = wr;
            }
            if (!asset && g.activeInHierarchy) Engine.Activate(g);
            return (Object)ctx.map[original];
        }

        static GameObject CloneTree(GameObject src, Ctx ctx)
        {
            var g = new GameObject(true);
            g._name = src._name;
            g._tag = src._tag;
            g._layer = src._layer;
            g._activeSelf = src._activeSelf;
            g.isStatic = src.isStatic;
            ctx.map[src] = g;
            var st = src._transform;
            var t = (Transform)Activator.CreateInstance(st.GetType(), true);
            t._go = g;
            t.CopyLocal(st);
            g._transform = t;
            g._components.Add(t);
            ctx.map[st] = t;
            foreach (var c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                // Every field of the component is copied, private and NonSerialized ones included,
                // while Unity's Instantiate copies only serialized fields and gives the others
                // their initial values.
                var cc = (Component)c.CloneRaw();
                cc._go = g;
                if (cc is MonoBehaviour mb) mb._awoken = mb._started = mb._enabledState = false;
                g._components.Add(cc);
                ctx.map[c] = cc;
            }
            foreach (var ch in st._children)
            {
                if (ch._go._destroyed) continue;
                var cg = CloneTree(ch._go, ctx);
                cg._transform._parent = t;
                t._children.Add(cg._transform);
            }
            return g;
        }

        static void Register(GameObject g, bool asset)
        {
            g._isAsset = asset;
            if (!asset)
            {
                Engine.objects.Add(g);
                foreach (var c in g._components)
                {
                    if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
                }
            }
            foreach (var ch in g._transform._children) Register(ch._go, asset);
        }

        static bool IsEngineBase(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform);

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var ft = f.FieldType;
                    if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || ft.IsPointer || (ft.IsValueType && !Deep(ft))) continue;
                    list.Add(f);
                }
            }
            fs = list.ToArray();
            fieldCache[type] = fs;
            return fs;
        }

        static void FixFields(object obj, Ctx ctx)
        {
            foreach (var f in Fields(obj.GetType()))
            {
                var v = f.GetValue(obj);
                if (v == null) continue;
                var nv = Fix(v, ctx);
                if (!ReferenceEquals(v, nv) || f.FieldType.IsValueType) f.SetValue(obj, nv); // a struct was fixed in its box
            }
        }

        static readonly Dictionary<Type, bool> deepCache = new Dictionary<Type, bool>();

        // Copied per instance: [Serializable] classes and engine helper classes; structs that hold references.
        static bool Deep(Type t)
        {
            if (deepCache.TryGetValue(t, out var r)) return r;
            string ns = t.Namespace ?? "";
            if (t.IsPrimitive || t.IsEnum || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)
                || ns.StartsWith("System") || ns.StartsWith("Microsoft") || ns.StartsWith("Newtonsoft")) r = false;
            else if (t.IsValueType)
            {
                deepCache[t] = false;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var ft = f.FieldType;
                    if (!(ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || ft.IsPointer) && (!ft.IsValueType || Deep(ft))) r = true;
                }
            }
            else r = ns.StartsWith("UnityEngine") || t.IsDefined(typeof(SerializableAttribute), false);
            deepCache[t] = r;
            return r;
        }

        static object Fix(object v, Ctx ctx)
        {
            if (v == null) return null;
            if (v is Object o) return ctx.map.TryGetValue(o, out var m) ? m : o;
            if (v is Delegate) return null;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (t.IsValueType)
            {
                if (!Deep(t)) return v;
                FixFields(v, ctx);
                return v;
            }
            if (ctx.map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                ctx.map[v] = copy;
                var et = t.GetElementType();
                if (!(et.IsPrimitive || et.IsEnum || et == typeof(string)))
                {
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Fix(a.GetValue(i), ctx), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var list = (IList)Activator.CreateInstance(t, src.Count);
                ctx.map[v] = list;
                foreach (var e in src)
                {
                    if (!(e is Delegate)) list.Add(Fix(e, ctx));
                }
                return list;
            }
            if (!Deep(t)) return v;
            var cl = mwc.Invoke(v, null);
            ctx.map[v] = cl;
            FixFields(cl, ctx);
            return cl;
        }
    }
}
