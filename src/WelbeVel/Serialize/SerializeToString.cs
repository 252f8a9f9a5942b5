/*
 * Converts values to XML or JSON text and back. XmlSerializeToString rewrites a Dictionary<,> as a
 * List of Entry<K,V> pairs, and XmlDeserializeFromString reads such a list back into a new
 * dictionary. Both XML methods share XmlSerializer instances cached by GetXmlSerializer. JSON uses
 * one shared settings object, whose binder checks every "$type" name before that type is created.
 * Both readers return default(T) for null or empty text, and log a warning and return default(T)
 * when parsing throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace WelbeVel.Serialize
{
    /// <summary>
    /// Turns save data into strings for the save store. Reading returns null/default on empty or
    /// unreadable input. JSON keeps the concrete type of objects held as a base type ("$type"), and
    /// honours [DataContract]/[DataMember].
    /// </summary>
    public static class SerializeToString
    {
        /// <summary>
        /// The key is the target type's assembly-qualified name followed by each extra type's,
        /// joined with "|". GetXmlSerializer reads and fills this under a lock.
        /// </summary>
        private static readonly Dictionary<string, XmlSerializer> xmlSerializers = new Dictionary<string, XmlSerializer>();

        /// <summary>
        /// Auto writes "$type" only where the runtime type differs from the declared one. Ignore
        /// skips a reference back to an object still being serialized instead of throwing.
        /// </summary>
        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new GameTypesBinder(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static string XmlSerializeToString<T>(T obj, Type[] extraTypes = null)
        {
            // For object or an interface the runtime type is used, since XmlSerializer needs a
            // concrete type; e.g. T = object holding a Dictionary<string,int> serializes as
            // Dictionary<string,int>.
            Type type = typeof(T) == typeof(object) || typeof(T).IsInterface ? obj.GetType() : typeof(T);
            object data = obj;
            Type entries = EntryListType(type);
            if (entries != null && obj != null)
            {
                IList list = (IList)Activator.CreateInstance(entries);
                Type entry = entries.GetGenericArguments()[0];
                // Each pair becomes an Entry with Key and Value set by reflection; e.g. {"a": 1}
                // is written as a list of one Entry<string,int> with Key "a" and Value 1.
                foreach (DictionaryEntry pair in (IDictionary)obj)
                {
                    object e = Activator.CreateInstance(entry);
                    entry.GetField("Key").SetValue(e, pair.Key);
                    entry.GetField("Value").SetValue(e, pair.Value);
                    list.Add(e);
                }
                data = list;
                type = entries;
            }
            using (StringWriter writer = new StringWriter())
            {
                GetXmlSerializer(type, extraTypes).Serialize(writer, data);
                return writer.ToString();
            }
        }

        /// <summary>
        /// One pair of a dictionary: XmlSerializer cannot write dictionaries, so they are written
        /// as a list of these.
        /// </summary>
        public class Entry<TKey, TValue>
        {
            public TKey Key;
            public TValue Value;
        }

        private static Type EntryListType(Type type)
        {
            // Only Dictionary<,> itself matches. Other IDictionary types and subclasses get null
            // here and go to XmlSerializer unchanged.
            if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(Dictionary<,>))
            {
                return null;
            }
            return typeof(List<>).MakeGenericType(typeof(Entry<,>).MakeGenericType(type.GetGenericArguments()));
        }

        public static T XmlDeserializeFromString<T>(string text, Type[] extraTypes = null)
        {
            if (string.IsNullOrEmpty(text))
            {
                return default(T);
            }

            try
            {
                using (StringReader reader = new StringReader(text))
                {
                    Type entries = EntryListType(typeof(T));
                    if (entries == null)
                    {
                        return (T)GetXmlSerializer(typeof(T), extraTypes).Deserialize(reader);
                    }
                    // T here is a Dictionary<,> built with its parameterless constructor. Entries
                    // with a repeated key keep the last value, because the indexer overwrites.
                    IDictionary dictionary = (IDictionary)Activator.CreateInstance(typeof(T));
                    Type entry = entries.GetGenericArguments()[0];
                    foreach (object e in (IList)GetXmlSerializer(entries, extraTypes).Deserialize(reader))
                    {
                        dictionary[entry.GetField("Key").GetValue(e)] = entry.GetField("Value").GetValue(e);
                    }
                    return (T)dictionary;
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("XmlDeserializeFromString<" + typeof(T).Name + ">: " + e.Message);
                return default(T);
            }
        }

        public static string JsonSerializeToString<T>(T obj)
        {
            // Passing typeof(T) as the declared type lets Auto put "$type" on the root when obj is
            // a subclass of T.
            return JsonConvert.SerializeObject(obj, typeof(T), jsonSettings);
        }

        public static T JsonDeserializeFromString<T>(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return default(T);
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(text, jsonSettings);
            }
            catch (Exception e)
            {
                Debug.LogWarning("JsonDeserializeFromString<" + typeof(T).Name + ">: " + e.Message);
                return default(T);
            }
        }

        // A serializer built with extra types makes a new assembly each time, so each is built once.
        private static XmlSerializer GetXmlSerializer(Type type, Type[] extraTypes)
        {
            // Example: List<int> with extra types A and B gives the key "<List name>|<A name>|<B
            // name>", so the same type with different extras gets its own serializer.
            string key = type.AssemblyQualifiedName;
            if (extraTypes != null)
            {
                foreach (Type t in extraTypes)
                {
                    key += "|" + t.AssemblyQualifiedName;
                }
            }

            lock (xmlSerializers)
            {
                XmlSerializer serializer;
                if (!xmlSerializers.TryGetValue(key, out serializer))
                {
                    serializer = extraTypes == null ? new XmlSerializer(type) : new XmlSerializer(type, extraTypes);
                    xmlSerializers.Add(key, serializer);
                }
                return serializer;
            }
        }

        // "$type" may only name the game's own types and the framework's.
        private class GameTypesBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = base.BindToType(assemblyName, typeName);
                if (!Allowed(type))
                {
                    throw new JsonSerializationException("Type not allowed in save data: " + typeName);
                }
                return type;
            }

            private static bool Allowed(Type type)
            {
                // Arrays are judged by their element type; e.g. Foo[][] reduces to Foo.
                if (type.IsArray)
                {
                    return Allowed(type.GetElementType());
                }

                Assembly a = type.Assembly;
                // Only three assemblies are allowed: the one holding SerializeToString, and those
                // defining object and List<>. Any other type makes BindToType throw, which
                // JsonDeserializeFromString catches and turns into default(T).
                if (a != typeof(SerializeToString).Assembly && a != typeof(object).Assembly && a != typeof(List<>).Assembly)
                {
                    return false;
                }
                // Generic arguments are checked recursively, so Dictionary<string, Foo> also needs
                // Foo allowed. A non-generic type has no arguments and passes.
                return Array.TrueForAll(type.GetGenericArguments(), Allowed);
            }
        }
    }
}
