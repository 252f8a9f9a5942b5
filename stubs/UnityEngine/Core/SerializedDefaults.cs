// Stand-in for the Unity engine: Unity's serializer gives a new component or asset non-null serialized fields
// (empty strings, lists and arrays, new [Serializable] objects, curves, gradients, UnityEvents); this does the same.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedDefaults
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldsByType = new Dictionary<Type, FieldInfo[]>();

        public static void Fill(object target, int depth = 0)
        {
            if (target == null || depth > 7) return;
            foreach (var f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                var value = Create(f.FieldType);
                if (value == null) continue;
                f.SetValue(target, value);
                if (!(value is string) && !f.FieldType.IsArray && !(value is System.Collections.IList)) Fill(value, depth + 1);
            }
        }

        static object Create(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            // Struct-typed fields are never entered, so a string or list inside a serializable
            // struct stays null here, where Unity's serializer would give it an empty value.
            if (t.IsValueType || t.IsAbstract || t.IsInterface || t.ContainsGenericParameters) return null;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return null;
            if (!t.IsSerializable && t != typeof(AnimationCurve) && t != typeof(Gradient) && !IsUnityEvent(t)) return null;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return null;
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            return Activator.CreateInstance(t, true);
        }

        static bool IsUnityEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.Namespace == "UnityEngine.Events") return true;
            }
            return false;
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fieldsByType.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && (t.Namespace == null || !t.Namespace.StartsWith("UnityEngine")); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    list.Add(f);
                }
            }
            return fieldsByType[type] = list.ToArray();
        }
    }
}
