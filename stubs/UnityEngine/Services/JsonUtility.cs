// Stand-in for the Unity engine (UnityEngine.JsonUtility): hands on to Newtonsoft.Json with Unity's field rules (see AssetLoader.cs).
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            Formatting f = prettyPrint ? Formatting.Indented : Formatting.None;
            // Primitives and arrays are written here as bare JSON values; Unity's JsonUtility
            // supports only plain objects at the top level.
            if (!(obj is Object))
            {
                return JsonConvert.SerializeObject(obj, f, AssetLoader.Settings);
            }
            // a component or asset itself is written as its fields, not as a reference
            JObject jo = new JObject();
            JsonObjectContract contract = (JsonObjectContract)AssetLoader.Serializer.ContractResolver.ResolveContract(obj.GetType());
            foreach (JsonProperty p in contract.Properties)
            {
                object v = p.ValueProvider.GetValue(obj);
                jo[p.PropertyName] = v == null ? JValue.CreateNull() : JToken.FromObject(v, AssetLoader.Serializer);
            }
            return jo.ToString(f);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            if (string.IsNullOrWhiteSpace(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            return JsonConvert.DeserializeObject(json, type, AssetLoader.Settings);
        }
    }
}
