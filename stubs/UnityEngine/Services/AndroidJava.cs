// Stand-in for the Unity engine (UnityEngine.AndroidJavaClass): no Java VM; calls go to a handler registered for the class, else answer default.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaClass : IDisposable
    {
        static readonly Dictionary<string, Func<string, object[], object>> plugins = new Dictionary<string, Func<string, object[], object>>();

        readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        // Host hook: a device plugin stand-in answers calls to a Java class. The handler gets the method
        // name and its arguments (args is null for GetStatic, which passes the field name). Null unregisters.
        public static void RegisterAndroidPlugin(string className, Func<string, object[], object> handler)
        {
            lock (plugins)
            {
                if (handler == null)
                {
                    plugins.Remove(className);
                }
                else
                {
                    plugins[className] = handler;
                }
            }
        }

        object Send(string name, object[] args)
        {
            Func<string, object[], object> handler;
            lock (plugins)
            {
                plugins.TryGetValue(className, out handler);
            }
            return handler == null ? null : handler(name, args);
        }

        static T As<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }
            if (value is T)
            {
                return (T)value;
            }
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Send(methodName, args ?? new object[0]);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return As<ReturnType>(Send(methodName, args ?? new object[0]));
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return As<FieldType>(Send(fieldName, null));
        }

        public void Dispose()
        {
        }
    }
}
