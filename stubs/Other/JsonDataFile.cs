// Shared by the stand-ins that keep data on the device (SecurePlayerPrefs, TimeManager): a JSON
// object file under Application.persistentDataPath, loaded on first use and again when that path
// points elsewhere or after Forget.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

internal sealed class JsonDataFile<TValue>
{
    private readonly string _fileName;
    private Dictionary<string, TValue> _values;
    private string _loadedFrom;

    internal JsonDataFile(string fileName)
    {
        _fileName = fileName;
    }

    internal bool Loaded => _values != null;

    internal Dictionary<string, TValue> Values
    {
        get
        {
            string path = Path.Combine(Application.persistentDataPath, _fileName);
            if (_values == null || path != _loadedFrom)
            {
                _loadedFrom = path;
                _values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, TValue>>(File.ReadAllText(path))
                    : new Dictionary<string, TValue>();
            }
            return _values;
        }
    }

    internal void Save()
    {
        Dictionary<string, TValue> values = Values;
        Directory.CreateDirectory(Path.GetDirectoryName(_loadedFrom));
        File.WriteAllText(_loadedFrom, JsonSerializer.Serialize(values));
    }

    internal void Forget()
    {
        _values = null;
    }
}
