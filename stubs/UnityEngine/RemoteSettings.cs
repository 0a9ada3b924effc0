// Stand-in for Unity Remote Settings (the remote dashboard): values come from a local JSON object
// file, named by env var GAME_REMOTE_SETTINGS, else <persistentDataPath>/remote-settings.json.
// No file or no key: the caller's default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Values() reads the file again only after EngineHost.OnReset or when the GAME_REMOTE_SETTINGS
    /// path changes, so edits to the same file during a run are not seen; Unity's RemoteSettings
    /// instead changes its values when a fetch from the server completes.
    /// </summary>
    public static class RemoteSettings
    {
        private static Dictionary<string, JsonElement> _values;
        private static string _loadedFrom;

        static RemoteSettings()
        {
            EngineHost.OnReset += () => _values = null;
        }

        public static bool HasKey(string key)
        {
            return Values().ContainsKey(key);
        }

        // Strings as they are; numbers and arrays as their JSON text.
        public static string GetString(string key, string defaultValue = "")
        {
            JsonElement value;
            if (!Values().TryGetValue(key, out value) || value.ValueKind == JsonValueKind.Null)
            {
                return defaultValue;
            }
            return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            double number;
            return TryGetNumber(key, out number) ? (int)number : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            double number;
            return TryGetNumber(key, out number) ? (float)number : defaultValue;
        }

        private static bool TryGetNumber(string key, out double number)
        {
            JsonElement value;
            number = 0;
            if (!Values().TryGetValue(key, out value))
            {
                return false;
            }
            if (value.ValueKind == JsonValueKind.Number)
            {
                number = value.GetDouble();
                return true;
            }
            return value.ValueKind == JsonValueKind.String
                && double.TryParse(value.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        private static Dictionary<string, JsonElement> Values()
        {
            string path = Environment.GetEnvironmentVariable("GAME_REMOTE_SETTINGS");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Application.persistentDataPath, "remote-settings.json");
            }
            if (_values == null || path != _loadedFrom)
            {
                _loadedFrom = path;
                _values = new Dictionary<string, JsonElement>();
                if (File.Exists(path))
                {
                    using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
                    {
                        foreach (JsonProperty property in document.RootElement.EnumerateObject())
                        {
                            _values[property.Name] = property.Value.Clone();
                        }
                    }
                }
            }
            return _values;
        }
    }
}
