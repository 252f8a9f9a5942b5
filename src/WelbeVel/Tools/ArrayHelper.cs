/*
 * Extension helpers for arrays: picking a random element, and resolving string arrays of type
 * names through Type.GetType.
 */
using System;
using UnityEngine;

namespace WelbeVel.Tools
{
    public static class ArrayHelper
    {
        public static T GetRandom<T>(this T[] array)
        {
            if (array == null || array.Length == 0)
            {
                return default(T);
            }
            else
            {
                // The int overload of Range excludes its maximum, so the index runs from 0 to
                // Length - 1.
                return array[UnityEngine.Random.Range(0, array.Length)];
            }
        }

        public static Type[] GetSupportedTypes(this string[] array)
        {
            Type[] types = new Type[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                // Type.GetType returns null for names it cannot resolve, so such entries are null
                // here and would match a null type in ContainsType.
                types[i] = Type.GetType(array[i]);
            }

            return types;
        }

        public static bool ContainsType(this string[] array, Type type)
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (Type.GetType(array[i]) == type)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
