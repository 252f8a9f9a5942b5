// Stand-in for the Unity engine (asset loading behind Resources and JsonUtility): reads the project's JSON data files by Unity's field rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    // Rules: a file Assets/Resources/<path>.json is one asset, loaded once and cached.
    // - fields set by name: public and [SerializeField] instance fields, inherited ones too; no properties,
    //   no readonly, [NonSerialized] or delegate fields; "$type" (full or simple type name) picks a subclass.
    // - a prefab: {"name","active","tag","layer","position","rotation","scale","components":[{"$type":..}],"children":[..]};
    //   built inside Engine.BeginAssetLoad/EndAssetLoad, so it is an asset: no scene, no Awake until instantiated.
    // - a UnityEngine.Object field (or array/list item) holds a Resources path, loaded as the field's type
    //   (a Component type: that prefab's component); "#" / "#Child/Path" names the prefab being built or a
    //   child of it; an inline JSON object builds an unshared asset in place.
    // - an art type (not GameObject/Component/ScriptableObject) with no file loads as a blank object named
    //   after the file; any other missing path loads as null.
    internal static class AssetLoader
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<Object, string> paths = new Dictionary<Object, string>(ReferenceEqualityComparer.Instance);
        static Dictionary<string, Type> fullNames;
        static Dictionary<string, Type> simpleNames;
        static readonly List<ScriptableObject> toWake = new List<ScriptableObject>();
        static int depth;
        [ThreadStatic] static GameObject building;

        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (s, e) =>
            {
                Debug.LogError("Asset data: " + e.ErrorContext.Path + ": " + e.ErrorContext.Error.Message);
                e.ErrorContext.Handled = true;
            }
        };

        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

        static AssetLoader()
        {
            Engine.OnReset += () =>
            {
                cache.Clear();
                paths.Clear();
                toWake.Clear();
                depth = 0;
            };
        }

        internal static string Clean(string path)
        {
            return (path ?? string.Empty).Replace('\\', '/').Trim().Trim('/');
        }

        internal static string PathOf(Object asset)
        {
            string p;
            return (object)asset != null && paths.TryGetValue(asset, out p) ? p : null;
        }

        static bool IsArt(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && !typeof(GameObject).IsAssignableFrom(t)
                && !typeof(Component).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t);
        }

        internal static Object Load(string path, Type type)
        {
            path = Clean(path);
            if (path.Length == 0)
            {
                return null;
            }
            string file = FindFile(Path.Combine(Application.dataPath, "Resources"), path + ".json");
            string key = file ?? "art:" + type.FullName + ":" + path.ToLowerInvariant();
            Object asset;
            if (cache.TryGetValue(key, out asset) && asset != null)
            {
                return Fit(asset, type);
            }
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (file != null)
            {
                JObject jo;
                try
                {
                    jo = JObject.Parse(File.ReadAllText(file));
                }
                catch (Exception e)
                {
                    Debug.LogError("Resources.Load(\"" + path + "\"): " + e.Message);
                    return null;
                }
                return Fit(Build(jo, type, name, key, path), type);
            }
            // With no file, only art types get an object, and it is a new blank one; Unity's
            // Resources.Load gives null for any path that has no asset.
            if (!IsArt(type))
            {
                return null;
            }
            asset = Create(type);
            if ((object)asset != null)
            {
                asset.name = name;
                cache[key] = asset;
                paths[asset] = path;
            }
            return asset;
        }

        // The file under root for a path, matching each part exactly or else ignoring case (as Unity does).
        static string FindFile(string root, string rel)
        {
            string exact = Path.Combine(root, rel);
            if (File.Exists(exact))
            {
                return exact;
            }
            string dir = root;
            string[] parts = rel.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(dir))
                {
                    return null;
                }
                bool last = i == parts.Length - 1;
                IEnumerable<string> entries = last ? Directory.EnumerateFiles(dir) : Directory.EnumerateDirectories(dir);
                string match = entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase));
                if (match == null)
                {
                    return null;
                }
                dir = match;
            }
            return dir;
        }

        static Object Fit(Object asset, Type type)
        {
            if (asset == null)
            {
                return null;
            }
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type))
            {
                Component c = go.GetComponent(type);
                return c != null ? c : null;
            }
            return null;
        }

        internal static Type FindType(string name)
        {
            if (fullNames == null)
            {
                Dictionary<string, Type> full = new Dictionary<string, Type>();
                Dictionary<string, Type> simple = new Dictionary<string, Type>();
                foreach (Type t in typeof(AssetLoader).Assembly.GetTypes())
                {
                    if (!t.FullName.Contains('<'))
                    {
                        full[t.FullName.Replace('+', '.')] = t;
                        // a simple name shared by two types maps to null: the data must give the full name
                        simple[t.Name] = simple.ContainsKey(t.Name) ? null : t;
                    }
                }
                simpleNames = simple;
                fullNames = full;
            }
            Type found;
            name = name.Trim();
            if (fullNames.TryGetValue(name, out found) || simpleNames.TryGetValue(name, out found))
            {
                return found;
            }
            // other assemblies (a host's or a test's own types): by full, then simple name
            Type[] other = AppDomain.CurrentDomain.GetAssemblies().Where(a => a != typeof(AssetLoader).Assembly && !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                .Where(t => t.FullName.Replace('+', '.') == name || t.Name == name).ToArray();
            return other.FirstOrDefault(t => t.FullName.Replace('+', '.') == name) ?? (other.Length == 1 ? other[0] : Type.GetType(name, false));
        }

        // The asset's type: the "$type" named in the data, else the requested one (Fit then checks it against the request).
        static Type TypeOf(JObject jo, Type requested)
        {
            string named = (string)jo["$type"];
            if (string.IsNullOrEmpty(named))
            {
                return requested;
            }
            Type t = FindType(named);
            if (t == null || !typeof(Object).IsAssignableFrom(t))
            {
                Debug.LogError("Asset data: unknown or ambiguous type \"" + named + "\"");
                return requested;
            }
            return t;
        }

        // One load, with the assets it reaches; loaded ScriptableObjects get Awake/OnEnable once the outermost load ends.
        static Object Build(JObject jo, Type requested, string name, string key, string path)
        {
            depth++;
            Engine.BeginAssetLoad();
            try
            {
                return BuildAsset(jo, requested, name, key, path);
            }
            finally
            {
                Engine.EndAssetLoad();
                if (--depth == 0)
                {
                    ScriptableObject[] wake = toWake.ToArray();
                    toWake.Clear();
                    foreach (ScriptableObject so in wake)
                    {
                        Engine.AssetLoaded(so);
                    }
                }
            }
        }

        static Object BuildAsset(JObject jo, Type requested, string name, string key, string path)
        {
            Type t = TypeOf(jo, requested);
            bool prefab = typeof(GameObject).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t)
                || jo["components"] != null || jo["children"] != null;
            if (prefab)
            {
                return BuildPrefab(jo, name, key, path);
            }
            if (t.IsAbstract || t == typeof(Object))
            {
                Debug.LogError("Asset data: \"" + (path ?? name) + "\" needs a \"$type\" to load as " + t.Name);
                return null;
            }
            Object asset = Create(t);
            if ((object)asset == null)
            {
                return null;
            }
            asset.name = name ?? t.Name;
            if (key != null)
            {
                cache[key] = asset;
                paths[asset] = path;
            }
            Populate(jo, asset);
            if (asset is ScriptableObject)
            {
                toWake.Add((ScriptableObject)asset);
            }
            return asset;
        }

        static Object Create(Type t)
        {
            if (t.IsAbstract)
            {
                t = t.Assembly.GetTypes().Where(s => !s.IsAbstract && t.IsAssignableFrom(s)).OrderBy(s => s.FullName).FirstOrDefault();
                if (t == null)
                {
                    return null;
                }
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                return ScriptableObject.CreateInstance(t);
            }
            try
            {
                return (Object)Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return (Object)RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        internal static void Populate(JObject jo, object target)
        {
            using (JsonReader reader = jo.CreateReader())
            {
                Serializer.Populate(reader, target);
            }
            SerializedDefaults.Fill(target);
        }

        static GameObject BuildPrefab(JObject jo, string name, string key, string path)
        {
            List<KeyValuePair<Component, JObject>> fill = new List<KeyValuePair<Component, JObject>>();
            List<GameObject> inactive = new List<GameObject>();
            GameObject root = BuildNode(jo, name, null, fill, inactive);
            if (key != null)
            {
                cache[key] = root;
                paths[root] = path;
            }
            GameObject outer = building;
            building = root;
            try
            {
                foreach (KeyValuePair<Component, JObject> p in fill)
                {
                    Populate(p.Value, p.Key);
                }
            }
            finally
            {
                building = outer;
            }
            foreach (GameObject go in inactive)
            {
                go.SetActive(false);
            }
            return root;
        }

        static GameObject BuildNode(JObject jo, string name, Transform parent, List<KeyValuePair<Component, JObject>> fill, List<GameObject> inactive)
        {
            GameObject go = new GameObject((string)jo["name"] ?? name ?? "GameObject");
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            if (jo["tag"] != null)
            {
                go.tag = (string)jo["tag"];
            }
            if (jo["layer"] != null)
            {
                go.layer = (int)jo["layer"];
            }
            if (jo["active"] != null && !(bool)jo["active"])
            {
                inactive.Add(go);
            }
            PlaceTransform(go.transform, jo);
            JArray components = jo["components"] as JArray;
            if (components != null)
            {
                foreach (JObject c in components.OfType<JObject>())
                {
                    Type t = FindType((string)c["$type"] ?? string.Empty);
                    if (t == null || !typeof(Component).IsAssignableFrom(t))
                    {
                        Debug.LogError("Prefab \"" + go.name + "\": unknown component type \"" + (string)c["$type"] + "\"");
                        continue;
                    }
                    Component comp = go.GetComponent(t);
                    if (typeof(Transform).IsAssignableFrom(t))
                    {
                        if (comp == null)
                        {
                            go.AddComponent(t);
                        }
                        PlaceTransform(go.transform, c);
                        continue;
                    }
                    comp = go.AddComponent(t);
                    if (comp != null)
                    {
                        fill.Add(new KeyValuePair<Component, JObject>(comp, c));
                    }
                }
            }
            JArray children = jo["children"] as JArray;
            if (children != null)
            {
                foreach (JObject child in children.OfType<JObject>())
                {
                    BuildNode(child, "GameObject", go.transform, fill, inactive);
                }
            }
            return go;
        }

        static void PlaceTransform(Transform tr, JObject jo)
        {
            float[] v = Floats(jo["position"]);
            if (v != null)
            {
                tr.localPosition = new Vector3(v[0], v[1], v[2]);
            }
            v = Floats(jo["rotation"]);
            if (v != null)
            {
                tr.localRotation = v.Length > 3 ? new Quaternion(v[0], v[1], v[2], v[3]) : Quaternion.Euler(v[0], v[1], v[2]);
            }
            v = Floats(jo["scale"]);
            if (v != null)
            {
                tr.localScale = new Vector3(v[0], v[1], v[2]);
            }
        }

        // [x, y, z(, w)] or {"x":..,"y":..,"z":..(,"w":..)}; x/y/z default to 0; w only when given.
        static float[] Floats(JToken t)
        {
            if (t is JArray a && a.Count >= 3)
            {
                return a.Take(4).Select(x => (float)x).ToArray();
            }
            JObject o = t as JObject;
            if (o == null)
            {
                return null;
            }
            float[] v = { (float?)o["x"] ?? 0f, (float?)o["y"] ?? 0f, (float?)o["z"] ?? 0f, (float?)o["w"] ?? 0f };
            return o["w"] != null ? v : v.Take(3).ToArray();
        }

        // A reference written in the data: a Resources path, or "#"/"#Child/Path" inside the prefab being built.
        internal static Object Resolve(string reference, Type type)
        {
            if (string.IsNullOrEmpty(reference))
            {
                return null;
            }
            if (reference[0] != '#')
            {
                return Load(reference, type);
            }
            if (building == null)
            {
                return null;
            }
            string sub = reference.Substring(1).Trim('/');
            Transform tr = sub.Length == 0 ? building.transform : building.transform.Find(sub);
            if (tr == null)
            {
                Debug.LogError("Prefab \"" + building.name + "\": no child \"" + sub + "\"");
                return null;
            }
            return Fit(tr.gameObject, type);
        }

        internal static Object Inline(JObject jo, Type type)
        {
            return Fit(Build(jo, type, (string)jo["name"], null, null), type);
        }
    }

    // Unity's serialized fields: public or [SerializeField], not static/readonly/[NonSerialized]/delegates; no properties.
    internal sealed class UnityFieldResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            HashSet<string> names = new HashSet<string>();
            for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Fields are kept whatever their type, so a Dictionary or another type that
                    // Unity's serializer skips is still read here. A base field whose name a
                    // derived class already uses is dropped, whereas Unity logs that the name is
                    // serialized more than once.
                    if (!f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && names.Add(f.Name))
                    {
                        members.Add(f);
                    }
                }
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.Readable = true;
            p.Writable = true;
            p.Ignored = false;
            return p;
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            if (typeof(Object).IsAssignableFrom(objectType))
            {
                JsonObjectContract c = CreateObjectContract(objectType);
                c.Converter = ObjectRefConverter.Instance;
                return c;
            }
            JsonContract contract = base.CreateContract(objectType);
            if (contract is JsonObjectContract && !objectType.IsValueType)
            {
                // as Unity's serializer: null serialized fields of a read object become empty strings/lists/objects
                contract.OnDeserializedCallbacks.Add((o, context) => SerializedDefaults.Fill(o));
            }
            return contract;
        }
    }

    // A UnityEngine.Object value inside data: read as a reference (see AssetLoader.Resolve), written as its path.
    internal sealed class ObjectRefConverter : JsonConverter
    {
        internal static readonly ObjectRefConverter Instance = new ObjectRefConverter();

        public override bool CanConvert(Type objectType)
        {
            return typeof(Object).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.String)
            {
                return AssetLoader.Resolve((string)reader.Value, objectType);
            }
            JToken t = JToken.Load(reader);
            JObject jo = t as JObject;
            // An {"instanceID":..} object, the form Unity's JsonUtility writes for such a field,
            // reads as null here.
            return jo == null || jo["instanceID"] != null ? null : AssetLoader.Inline(jo, objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A reference is written as the Resources path that Load recorded, or as null for an
            // object with no recorded path; Unity's JsonUtility writes an object holding the
            // instanceID instead.
            writer.WriteValue(AssetLoader.PathOf(value as Object));
        }
    }
}
