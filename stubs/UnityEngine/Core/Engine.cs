// Stand-in for the Unity engine (UnityEngine.Engine host loop, UnityEngine.Time): the frame loop a host drives, written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameStep = 1f / 30f;
        public static float FixedStep = 0.02f;
        public static bool QuitRequested;
        public static event Action OnFixedStep;
        public static event Action OnUpdate;
        public static event Action OnLateUpdate;
        public static event Action OnReset;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        internal static int assetDepth;
        static bool dirty;

        public static int Frame => Time._frames;

        // Prefab/asset loading (the Resources loader): while begun, new GameObjects are assets (no scene, no
        // lifecycle, not found by Find*), AddComponent skips RequireComponent, ScriptableObject.CreateInstance skips Awake/OnEnable.
        public static void BeginAssetLoad() { assetDepth++; }
        public static void EndAssetLoad() { if (assetDepth > 0) assetDepth--; }
        // Sends Awake/OnEnable to a loaded ScriptableObject once its fields are filled.
        public static void AssetLoaded(ScriptableObject so) { if ((object)so != null) so.Wake(); }

        public static void Step()
        {
            // Every clock advances by the fixed FrameStep on each Step, so deltaTime is always
            // FrameStep times timeScale, whereas Unity measures how much time really passed
            // between frames.
            float dt = FrameStep;
            Time._unscaledDelta = dt;
            Time._delta = dt * Time._scale;
            Time._unscaledTime += dt;
            Time._realtime += dt;
            Time._time += Time._delta;
            Time._frames++;

            // Loads asked for during the last end-of-frame pass (a scene's Awake, sceneLoaded) or between frames land
            // before this frame's updates, as Unity's next-frame load does.
            SceneManager.ProcessPending();
            RunStarts();
            int guard = 0;
            while (FixedStep > 0f && Time._fixedTime + FixedStep <= Time._time + 1e-7 && guard++ < 1000)
            {
                Time._fixedTime += FixedStep;
                Time._inFixed = true;
                try
                {
                    Pass(2);
                    Raise(OnFixedStep);
                    ResumeKind(Coroutine.Fixed);
                }
                finally { Time._inFixed = false; }
            }
            RunStarts();
            Pass(1);
            RunCoroutines();
            RunInvokes();
            Raise(OnUpdate);
            Pass(3);
            Raise(OnLateUpdate);
            ResumeKind(Coroutine.EndOfFrame);
            ProcessDestroys();
            SceneManager.ProcessPending();
            if (dirty)
            {
                dirty = false;
                objects.RemoveAll(o => o._destroyed);
                behaviours.RemoveAll(b => b._destroyed);
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Step();
        }

        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Step();
            }
            return done();
        }

        public static void Reset()
        {
            // As at quit: every behaviour gets OnDisable before any gets OnDestroy.
            foreach (var mb in behaviours.ToArray())
            {
                if (!mb._destroyed) Disable(mb);
            }
            foreach (var g in objects.ToArray())
            {
                if (!g._destroyed && (object)g._transform != null && (object)g._transform._parent == null) DestroyGameObject(g);
            }
            foreach (var g in objects) MarkDestroyed(g);
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            foreach (var c in coroutines) c.done = true;
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            assetDepth = 0;
            dirty = false;
            QuitRequested = false;
            Time.ResetClock();
            SceneManager.ResetAll();
            Raise(OnReset);
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb._destroyed || mb._go == null || !mb._go.activeInHierarchy) continue;
                var m = mb.Info.Pause;
                if (m != null) Call(mb, m, m.GetParameters().Length == 1 ? new object[] { paused } : null);
            }
        }

        // ---- lifecycle ----
        static void Pass(int kind)
        {
            if (behaviours.Count == 0) return;
            var arr = behaviours.ToArray();
            for (int i = 0; i < arr.Length; i++)
            {
                var mb = arr[i];
                if (!mb._started || !mb._enabledState || mb._destroyed) continue;
                var info = mb.Info;
                var m = kind == 1 ? info.Update : kind == 2 ? info.FixedUpdate : info.LateUpdate;
                if (m != null) Call(mb, m);
            }
        }

        static void RunStarts()
        {
            if (pendingStart.Count == 0) return;
            var arr = pendingStart.ToArray();
            foreach (var mb in arr)
            {
                if (mb._destroyed) { pendingStart.Remove(mb); continue; }
                if (!mb._enabledState || mb._started) continue;
                pendingStart.Remove(mb);
                mb._started = true;
                var m = mb.Info.Start;
                if (m == null) continue;
                var r = Call(mb, m) as IEnumerator;
                if (r != null && !mb._destroyed) mb.StartCoroutine(r);
            }
        }

        internal static object Call(object target, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                LogException(e);
                return null;
            }
        }

        static void Raise(Action a)
        {
            if (a == null) return;
            foreach (Action d in a.GetInvocationList())
            {
                try { d(); }
                catch (Exception e) { LogException(e); }
            }
        }

        internal static void LogException(Exception e) => Debug.LogException(e);
        internal static void LogError(string msg) => Debug.LogError(msg);

        // ---- coroutines and invokes ----
        internal static void Resume(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator e2) { co.stack.Push(e2); continue; }
                co.frame = Time._frames;
                co.wait = y;
                if (y is WaitForSeconds ws) { co.kind = Coroutine.Seconds; co.until = Time.time + (double)ws._seconds; }
                else if (y is WaitForEndOfFrame) co.kind = Coroutine.EndOfFrame;
                else if (y is WaitForFixedUpdate) co.kind = Coroutine.Fixed;
                else if (y is Coroutine) co.kind = Coroutine.Wait;
                else if (y is AsyncOperation) co.kind = Coroutine.Async;
                else co.kind = Coroutine.Next;
                return;
            }
        }

        static void RunCoroutines()
        {
            if (coroutines.Count == 0) return;
            var arr = coroutines.ToArray();
            foreach (var co in arr)
            {
                if (co.done || co.frame >= Time._frames) continue;
                bool ready;
                switch (co.kind)
                {
                    case Coroutine.Next: ready = true; break;
                    case Coroutine.Seconds: ready = Time._time >= co.until - 1e-7; break;
                    case Coroutine.Wait: ready = ((Coroutine)co.wait).done; break;
                    case Coroutine.Async: ready = ((AsyncOperation)co.wait).isDone; break;
                    default: ready = false; break;
                }
                if (ready) Resume(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void ResumeKind(int kind)
        {
            if (coroutines.Count == 0) return;
            var arr = coroutines.ToArray();
            foreach (var co in arr)
            {
                if (!co.done && co.kind == kind) Resume(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var co in coroutines)
            {
                if (co.owner == mb) co.done = true;
            }
        }

        static void RunInvokes()
        {
            if (invokes.Count == 0) return;
            var arr = invokes.ToArray();
            foreach (var e in arr)
            {
                if (e.dead) continue;
                if (e.owner._destroyed) { e.dead = true; continue; }
                if (Time._time < e.at - 1e-7) continue;
                if (e.repeat > 0f) e.at += e.repeat;
                else e.dead = true;
                Call(e.owner, e.method);
            }
            invokes.RemoveAll(x => x.dead);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object o, float t)
        {
            pendingDestroy.Add(new KeyValuePair<Object, double>(o, Time._time + Math.Max(0f, t)));
        }

        static void ProcessDestroys()
        {
            for (int round = 0; round < 20 && pendingDestroy.Count > 0; round++)
            {
                var ready = new List<Object>();
                for (int i = 0; i < pendingDestroy.Count; i++)
                {
                    if (Time._time >= pendingDestroy[i].Value - 1e-7)
                    {
                        ready.Add(pendingDestroy[i].Key);
                        pendingDestroy.RemoveAt(i--);
                    }
                }
                if (ready.Count == 0) break;
                foreach (var o in ready) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o._destroyed || o._dying) return;
            if (o is GameObject g) DestroyGameObject(g);
            else if (o is Transform) LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c) DestroyComponent(c);
            else if (o is ScriptableObject so)
            {
                so._dying = true;
                var info = ScriptInfo.Of(so.GetType());
                Call(so, info.OnDisable);
                Call(so, info.OnDestroy);
                so._destroyed = true;
            }
            else o._destroyed = true;
        }

        internal static void DestroyGameObject(GameObject g)
        {
            if (g._destroyed || g._dying) return;
            if (!g._isAsset) Teardown(g);
            var t = g._transform;
            if ((object)t._parent != null) t._parent._children.Remove(t);
            else if (g._scene != null) g._scene.roots.Remove(g);
            MarkDestroyed(g);
        }

        static void Teardown(GameObject g)
        {
            g._dying = true;
            foreach (var c in g._components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb._destroyed) Disable(mb);
            }
            foreach (var c in g._components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb._destroyed)
                {
                    StopCoroutines(mb);
                    CancelInvokes(mb, null);
                    if (mb._awoken) Call(mb, mb.Info.OnDestroy);
                }
            }
            foreach (var ch in g._transform._children.ToArray())
            {
                if (!ch._go._destroyed) Teardown(ch._go);
            }
        }

        internal static void MarkDestroyed(GameObject g)
        {
            g._destroyed = true;
            g._dying = true;
            foreach (var c in g._components) c._destroyed = true;
            foreach (var ch in g._transform._children) MarkDestroyed(ch._go);
            dirty = true;
        }

        static void DestroyComponent(Component c)
        {
            c._dying = true;
            if (c is MonoBehaviour mb && !mb._go._isAsset)
            {
                Disable(mb);
                StopCoroutines(mb);
                CancelInvokes(mb, null);
                if (mb._awoken) Call(mb, mb.Info.OnDestroy);
            }
            c._go._components.Remove(c);
            c._destroyed = true;
            dirty = true;
        }

        internal static void CancelInvokes(MonoBehaviour mb, string name)
        {
            foreach (var e in invokes)
            {
                if (e.owner == mb && (name == null || e.name == name)) e.dead = true;
            }
        }

        // ---- activation ----
        internal static void Wake(MonoBehaviour mb)
        {
            if (mb._destroyed || mb._go._isAsset) return;
            if (!mb._awoken)
            {
                mb._awoken = true;
                pendingStart.Add(mb);
                Call(mb, mb.Info.Awake);
            }
            if (mb._enabled && !mb._enabledState && !mb._destroyed && mb._go.activeInHierarchy)
            {
                mb._enabledState = true;
                Call(mb, mb.Info.OnEnable);
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb._enabledState) return;
            mb._enabledState = false;
            Call(mb, mb.Info.OnDisable);
        }

        internal static void Activate(GameObject g)
        {
            if (g._isAsset || g._destroyed) return;
            foreach (var c in g._components.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (c is MonoBehaviour mb) Wake(mb);
            }
            foreach (var ch in g._transform._children.ToArray())
            {
                if (ch._go._activeSelf && g.activeInHierarchy) Activate(ch._go);
            }
        }

        internal static void Deactivate(GameObject g)
        {
            if (g._isAsset || g._destroyed) return;
            foreach (var c in g._components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(mb);
                }
            }
            // also children a parent's OnDisable just switched off: their behaviours still hold OnEnable
            foreach (var ch in g._transform._children.ToArray())
            {
                Deactivate(ch._go);
            }
        }
    }

    internal sealed class InvokeEntry
    {
        public MonoBehaviour owner;
        public string name;
        public MethodInfo method;
        public double at;
        public float repeat;
        public bool dead;
    }

    // Per-type cache of the Unity message methods (any visibility, declared anywhere below the engine base classes).
    internal sealed class ScriptInfo
    {
        public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, Pause;
        static readonly Dictionary<Type, ScriptInfo> cache = new Dictionary<Type, ScriptInfo>();
        static readonly Dictionary<(Type, string), MethodInfo[]> named = new Dictionary<(Type, string), MethodInfo[]>();

        public static ScriptInfo Of(Type t)
        {
            if (cache.TryGetValue(t, out var i)) return i;
            i = new ScriptInfo
            {
                Awake = Find(t, "Awake", false), OnEnable = Find(t, "OnEnable", false), Start = Find(t, "Start", false),
                Update = Find(t, "Update", false), FixedUpdate = Find(t, "FixedUpdate", false), LateUpdate = Find(t, "LateUpdate", false),
                OnDisable = Find(t, "OnDisable", false), OnDestroy = Find(t, "OnDestroy", false),
                Pause = Find(t, "OnApplicationPause", true)
            };
            cache[t] = i;
            return i;
        }

        static bool IsBase(Type c) => c == typeof(MonoBehaviour) || c == typeof(ScriptableObject) || c == typeof(Behaviour)
            || c == typeof(Component) || c == typeof(Object) || c == typeof(object);

        static MethodInfo Find(Type t, string name, bool oneArg)
        {
            foreach (var m in Methods(t, name))
            {
                int n = m.GetParameters().Length;
                if (n == 0 || (oneArg && n == 1)) return m;
            }
            return null;
        }

        // All instance methods of that name, most derived first.
        public static MethodInfo[] Methods(Type t, string name)
        {
            var key = (t, name);
            if (named.TryGetValue(key, out var arr)) return arr;
            var list = new List<MethodInfo>();
            for (var c = t; c != null && !IsBase(c); c = c.BaseType)
            {
                foreach (var m in c.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
                }
            }
            arr = list.ToArray();
            named[key] = arr;
            return arr;
        }
    }

    /// <summary>
    /// This Time lacks several of Unity's members, among them maximumDeltaTime, captureFramerate
    /// and fixedUnscaledTime, so fixed steps are capped only by the loop guard in Step.
    /// </summary>
    public class Time
    {
        internal static double _time, _unscaledTime, _realtime, _fixedTime;
        internal static float _delta = 1f / 30f, _unscaledDelta = 1f / 30f, _scale = 1f;
        internal static int _frames;
        internal static bool _inFixed;

        public static float time => (float)(_inFixed ? _fixedTime : _time);
        public static float deltaTime => _inFixed ? Engine.FixedStep : _delta;
        /// <summary>
        /// Unity smooths this value over recent frames, but this stub returns the current scaled
        /// delta as it is.
        /// </summary>
        public static float smoothDeltaTime => _delta;
        public static float unscaledTime => (float)_unscaledTime;
        public static float unscaledDeltaTime => _unscaledDelta;
        /// <summary>
        /// This counts stepped frame time, not seconds since the process started, so a paused or
        /// stalled host does not advance it.
        /// </summary>
        public static float realtimeSinceStartup => (float)_realtime;
        public static float fixedDeltaTime { get => Engine.FixedStep; set => Engine.FixedStep = value; }
        public static bool inFixedTimeStep => _inFixed;
        public static int frameCount => _frames;
        public static float timeScale
        {
            get => _scale;
            set => _scale = value < 0f ? 0f : value;
        }

        internal static void ResetClock()
        {
            _time = _unscaledTime = _realtime = _fixedTime = 0;
            _delta = _unscaledDelta = Engine.FrameStep;
            _scale = 1f;
            _frames = 0;
            _inFixed = false;
        }
    }
}
