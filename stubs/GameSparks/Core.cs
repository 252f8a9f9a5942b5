// Stand-in for the GameSparks SDK (GameSparks.Core): the game server is not here; this local stand-in signs the player in and refuses everything else.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GS
    {
        const string DeviceIdKey = "GameSparksStandIn_DeviceId";

        static GS()
        {
            Engine.OnReset += () =>
            {
                GameSparksAvailable = null;
                displayName = null;
            };
        }

        /// <summary>
        /// Here only SetAvailable calls this, and an Engine reset clears it, while the GameSparks
        /// SDK calls it itself as its server connection opens and closes.
        /// </summary>
        public static Action<bool> GameSparksAvailable;

        /// <summary>
        /// The display name is kept only in memory here, so an Engine reset forgets it; GameSparks
        /// keeps it on the server with the account.
        /// </summary>
        static string displayName;

        internal static void SetAvailable(bool available)
        {
            if (GameSparksAvailable != null)
                GameSparksAvailable(available);
        }

        /// <summary>A stable id for this install, kept in PlayerPrefs.</summary>
        internal static string DeviceId
        {
            get
            {
                string id = PlayerPrefs.GetString(DeviceIdKey, string.Empty);
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString(DeviceIdKey, id);
                }
                return id;
            }
        }

        /// <summary>
        /// Every account signed in on one install gets this same id here, "local-" followed by the
        /// 32 hex digits of the stored Guid, while GameSparks gives each account its own id.
        /// </summary>
        internal static string PlayerId { get { return "local-" + DeviceId; } }

        /// <summary>The display name last given at sign-in or registration.</summary>
        internal static string DisplayName(string given, string fallback)
        {
            if (!string.IsNullOrEmpty(given))
                displayName = given;
            return displayName ?? fallback;
        }
    }

    public class GSData
    {
        public GSData() : this(new Dictionary<string, object>()) { }

        public GSData(IDictionary<string, object> data)
        {
            BaseData = data;
        }

        public IDictionary<string, object> BaseData { get; }

        public string JSON { get { return GSJson.To(this); } }

        public bool ContainsKey(string key) { return BaseData.ContainsKey(key); }

        public string GetString(string key)
        {
            object v = Value(key);
            return v == null ? null : v as string ?? Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public GSData GetGSData(string key) { return Wrap(Value(key)); }

        public List<GSData> GetGSDataList(string key)
        {
            IEnumerable items = Value(key) as IEnumerable;
            if (items == null || items is string)
                return null;
            List<GSData> list = new List<GSData>();
            foreach (object item in items)
                list.Add(Wrap(item));
            return list;
        }

        public int? GetInt(string key) { return Get(key, v => Convert.ToInt32(v, CultureInfo.InvariantCulture)); }
        public long? GetNumber(string key) { return Get(key, v => Convert.ToInt64(v, CultureInfo.InvariantCulture)); }
        public float? GetFloat(string key) { return Get(key, v => Convert.ToSingle(v, CultureInfo.InvariantCulture)); }
        public bool? GetBoolean(string key) { return Get(key, v => Convert.ToBoolean(v, CultureInfo.InvariantCulture)); }
        public DateTime? GetDate(string key) { return Get(key, v => Convert.ToDateTime(v, CultureInfo.InvariantCulture)); }

        public override string ToString() { return JSON; }

        object Value(string key)
        {
            object v;
            return key != null && BaseData.TryGetValue(key, out v) ? v : null;
        }

        T? Get<T>(string key, Func<object, T> convert) where T : struct
        {
            object v = Value(key);
            if (v == null)
                return null;
            try
            {
                return convert(v);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return null;
            }
        }

        static GSData Wrap(object v)
        {
            GSData data = v as GSData;
            if (data != null)
                return data;
            IDictionary<string, object> dict = v as IDictionary<string, object>;
            return dict == null ? null : new GSData(dict);
        }
    }

    public class GSEnumerable<T> : IEnumerable<T>
    {
        readonly IEnumerable<T> items;

        internal GSEnumerable(IEnumerable<T> items) { this.items = items; }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>JSON both ways: objects read back as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;.</summary>
    public static class GSJson
    {
        static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string To(object value)
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, value);
            return sb.ToString();
        }

        public static object From(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            using (JsonDocument doc = JsonDocument.Parse(json))
                return Read(doc.RootElement);
        }

        static void Write(StringBuilder sb, object value)
        {
            if (value is GSData)
                value = ((GSData)value).BaseData;
            if (value == null)
                sb.Append("null");
            else if (value is DateTime)
                sb.Append(Quote(((DateTime)value).ToString("o", CultureInfo.InvariantCulture)));
            else if (value is string || value is char || value is Guid)
                sb.Append(Quote(Convert.ToString(value, CultureInfo.InvariantCulture)));
            else if (value is bool)
                sb.Append((bool)value ? "true" : "false");
            else if (value is IDictionary<string, object> || value is IDictionary)
            {
                sb.Append('{');
                bool first = true;
                foreach (KeyValuePair<string, object> entry in Entries(value))
                {
                    if (!first)
                        sb.Append(',');
                    first = false;
                    sb.Append(Quote(entry.Key)).Append(':');
                    Write(sb, entry.Value);
                }
                sb.Append('}');
            }
            else if (value is IEnumerable)
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                        sb.Append(',');
                    first = false;
                    Write(sb, item);
                }
                sb.Append(']');
            }
            else if (value is Enum)
                sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            else if (value is float || value is double)
                sb.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
            else
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        static string Quote(string s) { return JsonSerializer.Serialize(s, Plain); }

        static IEnumerable<KeyValuePair<string, object>> Entries(object value)
        {
            IDictionary<string, object> typed = value as IDictionary<string, object>;
            if (typed != null)
                return typed;
            List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();
            foreach (DictionaryEntry entry in (IDictionary)value)
                entries.Add(new KeyValuePair<string, object>(Convert.ToString(entry.Key, CultureInfo.InvariantCulture), entry.Value));
            return entries;
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                        dict[p.Name] = Read(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                        list.Add(Read(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
