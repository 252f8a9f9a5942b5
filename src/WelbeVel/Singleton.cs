using UnityEngine;

namespace WelbeVel
{
    /// <summary>
    /// One live instance per type: Instance finds it in the scene or creates it on a new GameObject.
    /// A second instance disables itself and destroys its GameObject. Ini runs once, in Awake.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private static T instance;
        private bool iniDone;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        // AddComponent runs Awake at once, which sets instance and calls Ini.
                        new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// True keeps the instance across scene loads.
        /// </summary>
        protected virtual bool _dontDestroyOnLoad
        {
            get { return true; }
        }

        protected virtual void Awake()
        {
            if (instance != null && instance != this)
            {
                enabled = false;
                Destroy(gameObject);
                return;
            }

            instance = (T)this;
            if (iniDone)
            {
                return;
            }

            iniDone = true;
            if (_dontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }
            Ini();
        }

        protected virtual void Ini()
        {
        }

        public virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
