// Stand-in for Android Native Plugin (SA.Common.Pattern.Singleton): one plain instance per type, dropped on Engine.Reset.
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> where T : Singleton<T>, new()
    {
        private static T instance;

        static Singleton()
        {
            Engine.OnReset += () => instance = null;
        }

        public static T Instance
        {
            get { return instance ?? (instance = new T()); }
        }
    }
}
