using UnityEngine;

namespace WelbeVel.Tools
{
    /// <summary>
    /// Scene-bound singleton: the last instance to wake is Instance; nothing is created on demand.
    /// </summary>
    public abstract class DynamicSingleton<T> : MonoBehaviour where T : DynamicSingleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get { return instance; }
        }

        protected virtual void Awake()
        {
            instance = (T)this;
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
