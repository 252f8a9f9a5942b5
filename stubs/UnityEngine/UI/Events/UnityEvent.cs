// Stand-in for the Unity engine (UnityEngine.Events: UnityAction, UnityEvent): persistent calls from the data and runtime listeners, written for this project's callers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        // The editor's wiring, read from the data: a target, a public method of it and an int argument if the method takes one
        [Serializable]
        private sealed class PersistentCall
        {
            public Object m_Target;
            public string m_MethodName;
            public int m_IntArgument;
        }

        [SerializeField]
        private PersistentCall[] m_PersistentCalls;

        // Runtime listeners only; never serialized or copied with a clone (made on first use)
        [NonSerialized]
        private List<Delegate> m_Calls;

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                (m_Calls ??= new List<Delegate>()).Add(call);
            }
        }

        protected void RemoveCall(Delegate call)
        {
            // Unity removes every registration of the same target and method
            m_Calls?.RemoveAll(c => c.Equals(call));
        }

        // A copy, so listeners may add or remove listeners while the event runs
        protected Delegate[] Calls()
        {
            return m_Calls == null ? Array.Empty<Delegate>() : m_Calls.ToArray();
        }

        // Called on Invoke before the listeners; a GameObject target: the first of its components with that method
        protected void InvokePersistentCalls()
        {
            foreach (PersistentCall call in m_PersistentCalls ?? Array.Empty<PersistentCall>())
            {
                GameObject go = call.m_Target as GameObject;
                foreach (Object target in go != null ? go.GetComponents<Component>() : new[] { call.m_Target })
                {
                    MethodInfo m = target == null ? null : Array.Find(target.GetType().GetMethods(), x => x.Name == call.m_MethodName
                        && (x.GetParameters().Length == 0 || (x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType == typeof(int))));
                    if (m != null)
                    {
                        m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new object[] { call.m_IntArgument }, null);
                        break;
                    }
                }
            }
        }

        public void RemoveAllListeners()
        {
            m_Calls?.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            InvokePersistentCalls();
            foreach (Delegate d in Calls())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistentCalls();
            foreach (Delegate d in Calls())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistentCalls();
            foreach (Delegate d in Calls())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            InvokePersistentCalls();
            foreach (Delegate d in Calls())
            {
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
            }
        }
    }
}
