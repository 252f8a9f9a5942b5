// Stand-in for the Unity engine (UnityEngine.Resources): loads Assets/Resources/<path>.json through the JSON asset loader (AssetLoader.cs).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return AssetLoader.Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return AssetLoader.Load(path, systemTypeInstance ?? typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return AssetLoader.Load(path, typeof(T)) as T;
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        // Every asset file in the folder and its subfolders that loads as the type, in path order.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> found = new List<Object>();
            string root = Path.Combine(Application.dataPath, "Resources");
            string dir = Path.Combine(root, AssetLoader.Clean(path));
            if (Directory.Exists(dir))
            {
                List<string> files = new List<string>(Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
                    Object o = AssetLoader.Load(rel.Substring(0, rel.Length - 5), systemTypeInstance ?? typeof(Object));
                    if (o != null)
                    {
                        found.Add(o);
                    }
                }
            }
            return found.ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++)
            {
                result[i] = (T)all[i];
            }
            return result;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is freed in this stub and the operation comes back already finished, while
            // Unity unloads unreferenced assets and completes later.
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }
}
