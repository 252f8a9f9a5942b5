// Stand-in for I2 Localization (I2.Loc): languages and texts read from Assets/Localization/terms.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        public static event OnLocalizeCallback OnLocalizeEvent;

        const string PrefKey = "I2 Language";
        static List<string> names, codes;
        static Dictionary<string, Dictionary<string, string>> terms;
        static int current;
        static bool hooked;
        static readonly List<Localize> components = new List<Localize>();

        public static string CurrentLanguage
        {
            get
            {
                Load();
                return names[current];
            }
            set { Select(value); }
        }

        public static string CurrentLanguageCode
        {
            get
            {
                Load();
                return codes[current];
            }
            set { Select(value); }
        }

        // The region part of the language code ("US" of "en-US"); empty when the code has none.
        public static string CurrentRegionCode
        {
            get
            {
                string code = CurrentLanguageCode;
                int i = code.IndexOfAny(new[] { '-', '_' });
                return i < 0 ? string.Empty : code.Substring(i + 1);
            }
        }

        // The text of a term in the current language, else in the first language, else "" (callers test IsNullOrEmpty or chain Replace).
        public static string GetTranslation(string Term)
        {
            Load();
            Dictionary<string, string> texts;
            // A missing term, or one with no text in any language it checks, gives an empty string
            // in this stub, where I2's GetTranslation gives null.
            if (string.IsNullOrEmpty(Term) || !terms.TryGetValue(Term, out texts)) return string.Empty;
            string text;
            if (texts.TryGetValue(codes[current], out text) && !string.IsNullOrEmpty(text)) return text;
            if (texts.TryGetValue(codes[0], out text) && !string.IsNullOrEmpty(text)) return text;
            return string.Empty;
        }

        static void Select(string language)
        {
            Load();
            int i = Find(language);
            if (i < 0 || i == current) return;
            current = i;
            PlayerPrefs.SetString(PrefKey, names[i]);
            LocalizeAll();
        }

        static void LocalizeAll()
        {
            foreach (Localize l in components.ToArray())
            {
                if (l != null) l.OnLocalize(true);
            }
            if (OnLocalizeEvent != null) OnLocalizeEvent();
        }

        internal static void Register(Localize l)
        {
            if (!components.Contains(l)) components.Add(l);
        }

        internal static void Unregister(Localize l)
        {
            components.Remove(l);
        }

        static int Find(string language)
        {
            if (string.IsNullOrEmpty(language)) return -1;
            for (int i = 0; i < names.Count; i++)
            {
                if (string.Equals(names[i], language, StringComparison.OrdinalIgnoreCase) || string.Equals(codes[i], language, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }

        static void Load()
        {
            if (terms != null) return;
            if (!hooked)
            {
                hooked = true;
                Engine.OnReset += Reset;
            }
            names = new List<string>();
            codes = new List<string>();
            terms = new Dictionary<string, Dictionary<string, string>>();
            try
            {
                // This stub reads terms from a JSON file with a "languages" array of name and code
                // entries and a "terms" object mapping each term to texts keyed by language code;
                // I2 reads them from its language source assets.
                string path = Path.Combine(Application.dataPath, "Localization", "terms.json");
                if (File.Exists(path))
                {
                    JObject root = JObject.Parse(File.ReadAllText(path));
                    foreach (JToken lang in (JArray)root["languages"] ?? new JArray())
                    {
                        names.Add((string)lang["name"]);
                        codes.Add((string)lang["code"] ?? string.Empty);
                    }
                    foreach (JProperty term in ((JObject)root["terms"] ?? new JObject()).Properties())
                    {
                        Dictionary<string, string> texts = new Dictionary<string, string>();
                        foreach (JProperty text in ((JObject)term.Value).Properties()) texts[text.Name] = (string)text.Value;
                        terms[term.Name] = texts;
                    }
                }
                else
                {
                    Debug.LogWarning("I2 Localization: no terms file at " + path);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("I2 Localization: could not read the terms file: " + e.Message);
            }
            if (names.Count == 0)
            {
                names.Add("English");
                codes.Add("en");
            }
            current = Find(PlayerPrefs.GetString(PrefKey, string.Empty));
            if (current < 0) current = Find(Application.systemLanguage.ToString());
            if (current < 0) current = 0;
        }

        static void Reset()
        {
            terms = null;
            components.Clear();
            OnLocalizeEvent = null;
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string Term)
        {
            return LocalizationManager.GetTranslation(Term);
        }
    }
}
