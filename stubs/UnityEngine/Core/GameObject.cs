// Stand-in for the Unity engine (UnityEngine.GameObject, Component, Behaviour, MonoBehaviour): plain, written for this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform _transform;
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true, _isAsset, _activating;
        internal string _tag = "Untagged";
        internal int _layer;
        internal SceneData _scene;
        public bool isStatic;

        internal GameObject(bool raw) { }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            _name = name;
            _isAsset = Engine.assetDepth > 0;
            _transform = new Transform();
            _transform._go = this;
            _components.Add(_transform);
            if (!_isAsset)
            {
                Engine.objects.Add(this);
                _scene = SceneManager.TargetScene;
                _scene.roots.Add(this);
            }
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        public GameObject gameObject => this;
        public Transform transform => _transform;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = _transform; (object)t != null; t = t._parent)
                {
                    if (!t._go._activeSelf) return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Any string, even one that is not a defined tag, is stored here and later matched by
        /// CompareTag as plain text, while Unity throws when setting a tag that is not defined and
        /// logs an error when CompareTag is given one; null becomes "Untagged" here.
        /// </summary>
        public string tag { get => _tag; set => _tag = value ?? "Untagged"; }
        /// <summary>
        /// Any int is stored as the layer in this stub, while Unity accepts only layers in the
        /// range 0 to 31 and logs an error for others.
        /// </summary>
        public int layer { get => _layer; set => _layer = value; }
        public Scene scene => new Scene(_transform.root._go._scene);
        public bool CompareTag(string tag) => _tag == tag;

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            if (_activating)
            {
                Engine.LogError("GameObject is already being activated or deactivated.");
                return;
            }
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            _activating = true;
            if (now) Engine.Activate(this);
            else Engine.Deactivate(this);
            _activating = false;
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(_transform)) return _transform;
                var nt = (Transform)Activator.CreateInstance(type, true);
                var old = _transform;
                nt._go = this;
                nt.CopyLocal(old);
                nt._parent = old._parent;
                if ((object)old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = nt;
                nt._children = old._children;
                foreach (var ch in nt._children) ch._parent = nt;
                old._children = new List<Transform>();
                old._destroyed = true;
                _components[_components.IndexOf(old)] = nt;
                _transform = nt;
                return nt;
            }
            // This stub adds the RequireComponent types but never reads DisallowMultipleComponent,
            // so a second copy of such a component is added, while Unity refuses it, logs an error
            // and returns null.
            if (Engine.assetDepth == 0) AddRequired(type);
            var c = (Component)Activator.CreateInstance(type, true);
            SerializedDefaults.Fill(c);
            c._go = this;
            _components.Add(c);
            if (c is MonoBehaviour mb && !_isAsset)
            {
                Engine.behaviours.Add(mb);
                if (activeInHierarchy) Engine.Wake(mb);
            }
            return c;
        }

        static readonly Dictionary<Type, Type[]> required = new Dictionary<Type, Type[]>();

        void AddRequired(Type type)
        {
            if (!required.TryGetValue(type, out var req))
            {
                var list = new List<Type>();
                foreach (var a in type.GetCustomAttributes(true))
                {
                    var at = a.GetType();
                    if (at.Name != "RequireComponent" && at.Name != "RequireComponentAttribute") continue;
                    foreach (var f in at.GetFields())
                    {
                        if (f.FieldType == typeof(Type) && f.GetValue(a) is Type rt && typeof(Component).IsAssignableFrom(rt)) list.Add(rt);
                    }
                }
                req = required[type] = list.ToArray();
            }
            foreach (var rt in req)
            {
                if ((object)GetComponent(rt) == null && !rt.IsAbstract) AddComponent(rt);
            }
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components)
            {
                if (c is T t && !c._destroyed) return t;
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (var c in _components)
            {
                if ((c.GetType().Name == type || c.GetType().FullName == type) && !c._destroyed) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            Collect(l, false, false);
            return l.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            var l = new List<Component>();
            foreach (var c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._destroyed) l.Add(c);
            }
            return l.ToArray();
        }

        void Collect<T>(List<T> l, bool children, bool inactive)
        {
            foreach (var c in _components)
            {
                if (c is T t && !c._destroyed) l.Add(t);
            }
            if (!children) return;
            foreach (var ch in _transform._children)
            {
                if (!ch._go._destroyed && (inactive || ch._go._activeSelf)) ch._go.Collect(l, true, inactive);
            }
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            return FirstInChildren<T>(includeInactive);
        }

        T FirstInChildren<T>(bool inactive)
        {
            var mine = GetComponent<T>();
            if (mine != null) return mine;
            foreach (var ch in _transform._children)
            {
                if (ch._go._destroyed || !(inactive || ch._go._activeSelf)) continue;
                var r = ch._go.FirstInChildren<T>(inactive);
                if (r != null) return r;
            }
            return default;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            var a = GetComponentsInChildren(type, includeInactive);
            return a.Length > 0 ? a[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(l, true, includeInactive);
            return l.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var l = new List<Component>();
            foreach (var c in GetComponentsInChildren<Component>(includeInactive))
            {
                if (type.IsInstanceOfType(c)) l.Add(c);
            }
            return l.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = _transform; (object)t != null; t = t._parent)
            {
                if (!includeInactive && !t._go.activeInHierarchy) continue;
                var r = t._go.GetComponent<T>();
                if (r != null) return r;
            }
            return default;
        }

        // ---- messages ----
        public void SendMessage(string methodName) => Message(methodName, null, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => Message(methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Message(methodName, value, true, options);
        public void SendMessage(string methodName, SendMessageOptions options) => Message(methodName, null, false, options);

        void Message(string name, object arg, bool hasArg, SendMessageOptions options)
        {
            if (!Deliver(this, name, arg, hasArg) && options == SendMessageOptions.RequireReceiver)
                Engine.LogError("SendMessage " + name + " has no receiver!");
        }

        static bool Deliver(GameObject g, string name, object arg, bool hasArg)
        {
            if (g._destroyed || !g.activeInHierarchy) return false;
            bool found = false;
            foreach (var c in g._components.ToArray())
            {
                if (!(c is MonoBehaviour) || c._destroyed) continue;
                MethodInfo pick = null;
                object[] args = null;
                foreach (var m in ScriptInfo.Methods(c.GetType(), name))
                {
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
                    {
                        pick = m;
                        args = new[] { arg };
                        break;
                    }
                    if (ps.Length == 0 && pick == null) pick = m;
                    if (ps.Length == 1 && !hasArg && pick == null)
                    {
                        pick = m;
                        args = new[] { ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null };
                    }
                }
                if (pick == null) continue;
                found = true;
                Engine.Call(c, pick, pick.GetParameters().Length == 0 ? null : args);
            }
            return found;
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (var g in Engine.objects)
                {
                    if (!g._destroyed && g._name == name && g.activeInHierarchy) return g;
                }
                return null;
            }
            bool rootOnly = name.StartsWith("/");
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var g in Engine.objects)
            {
                if (g._destroyed || g._name != parts[0] || !g.activeInHierarchy) continue;
                if (rootOnly && (object)g._transform._parent != null) continue;
                var t = parts.Length > 1 ? g._transform.Find(parts[1]) : g._transform;
                if ((object)t != null && t._go.activeInHierarchy) return t._go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var g in Engine.objects)
            {
                if (!g._destroyed && g._tag == tag && g.activeInHierarchy) return g;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (var g in Engine.objects)
            {
                if (!g._destroyed && g._tag == tag && g.activeInHierarchy) l.Add(g);
            }
            return l.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject _go;

        public GameObject gameObject => _go;
        public Transform transform => _go?._transform;
        public string tag { get => _go.tag; set => _go.tag = value; }
        public bool CompareTag(string tag) => _go._tag == tag;

        public T GetComponent<T>() => _go.GetComponent<T>();
        public Component GetComponent(Type type) => _go.GetComponent(type);
        public Component GetComponent(string type) => _go.GetComponent(type);
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public Component[] GetComponents(Type type) => _go.GetComponents(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => _go.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => _go.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => _go.GetComponentInParent<T>(includeInactive);

        public void SendMessage(string methodName) => _go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => _go.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => _go.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => _go.SendMessage(methodName, options);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && (object)_go != null && !_go._isAsset && !_destroyed && _go.activeInHierarchy)
                {
                    if (value) Engine.Wake(mb);
                    else Engine.Disable(mb);
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && (object)_go != null && _go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started, _enabledState;
        ScriptInfo _info;
        internal ScriptInfo Info => _info ?? (_info = ScriptInfo.Of(GetType()));

        public Coroutine StartCoroutine(IEnumerator routine) => Run(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            foreach (var m in ScriptInfo.Methods(GetType(), methodName))
            {
                int n = m.GetParameters().Length;
                if (!typeof(IEnumerator).IsAssignableFrom(m.ReturnType) || n > 1) continue;
                if (!CanRun()) return null;
                var e = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, n == 1 ? new[] { value } : null, null);
                return Run(e, methodName);
            }
            Engine.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        bool CanRun()
        {
            if (!_destroyed && (object)_go != null && !_go._isAsset && _go.activeInHierarchy) return true;
            Engine.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            return false;
        }

        Coroutine Run(IEnumerator routine, string methodName)
        {
            if (routine == null || !CanRun()) return null;
            var co = new Coroutine { owner = this, root = routine, methodName = methodName };
            co.stack.Push(routine);
            Engine.coroutines.Add(co);
            Engine.Resume(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in Engine.coroutines)
            {
                if (co.owner == this && co.root == routine) co.done = true;
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var co in Engine.coroutines)
            {
                if (co.owner == this && co.methodName == methodName) co.done = true;
            }
        }

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        public void Invoke(string methodName, float time) => AddInvoke(methodName, time, 0f);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // A repeat rate of zero or below is raised to 0.0001 seconds here, so the method keeps
            // repeating, while Unity throws for a repeat rate that small instead of scheduling it.
            AddInvoke(methodName, time, repeatRate > 0f ? repeatRate : 0.0001f);
        }

        void AddInvoke(string methodName, float time, float repeat)
        {
            MethodInfo pick = null;
            foreach (var m in ScriptInfo.Methods(GetType(), methodName))
            {
                if (m.GetParameters().Length == 0) { pick = m; break; }
            }
            if (pick == null)
            {
                Engine.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            Engine.invokes.Add(new InvokeEntry { owner = this, name = methodName, method = pick, at = Time._time + Math.Max(0f, time), repeat = repeat });
        }

        public void CancelInvoke() => Engine.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvokes(this, methodName);

        public bool IsInvoking() => IsInvoking(null);

        public bool IsInvoking(string methodName)
        {
            foreach (var e in Engine.invokes)
            {
                if (!e.dead && e.owner == this && (methodName == null || e.name == methodName)) return true;
            }
            return false;
        }
    }
}
