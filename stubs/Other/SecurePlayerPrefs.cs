// Stand-in for the SecPlayerPrefs plug-in (encrypted player preferences), a real replacement
// without encryption: values live in a JSON file under Application.persistentDataPath, written on Save.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SecPlayerPrefs
{
    public static class SecurePlayerPrefs
    {
        private static readonly JsonDataFile<string> _file = new JsonDataFile<string>("secure-prefs.json");

        // Quitting (EngineHost.Reset) saves, as player prefs are saved when the app quits; the next
        // use loads them again.
        static SecurePlayerPrefs()
        {
            EngineHost.OnReset += () =>
            {
                if (_file.Loaded)
                {
                    _file.Save();
                    _file.Forget();
                }
            };
        }

        public static bool HasKey(string key)
        {
            return Values().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values().Remove(key);
        }

        public static void DeleteAll()
        {
            Values().Clear();
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            return GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            SetInt(key, value ? 1 : 0);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string text;
            int value;
            return Values().TryGetValue(key, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
                ? value
                : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values()[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string text;
            return Values().TryGetValue(key, out text) ? text : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values()[key] = value ?? string.Empty;
        }

        public static void Save()
        {
            _file.Save();
        }

        private static Dictionary<string, string> Values()
        {
            return _file.Values;
        }
    }
}
