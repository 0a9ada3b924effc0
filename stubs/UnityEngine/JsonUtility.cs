// Stand-in for Unity's JsonUtility: FromJson fills public and [SerializeField] fields (matched by
// exact name), each value handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// Any creatable type is filled here, UnityEngine.Object types included; Unity's FromJson
        /// rejects types derived from UnityEngine.Object, such as MonoBehaviour.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return (T)Activator.CreateInstance(typeof(T), true);
            }
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return (T)Read(document.RootElement, typeof(T));
            }
        }

        private static object Read(JsonElement element, Type type)
        {
            if (element.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsArray && element.ValueKind == JsonValueKind.Array)
            {
                Type itemType = type.GetElementType();
                Array array = Array.CreateInstance(itemType, element.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in element.EnumerateArray())
                {
                    array.SetValue(Read(item, itemType), i++);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
                && element.ValueKind == JsonValueKind.Array)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(Read(item, type.GetGenericArguments()[0]));
                }
                return list;
            }
            if (element.ValueKind != JsonValueKind.Object || type.IsPrimitive || type == typeof(string)
                || type == typeof(decimal) || type.IsEnum)
            {
                return element.Deserialize(type, _options);
            }
            // There is no [Serializable] check on the type here; Unity's JsonUtility skips fields
            // whose custom class lacks that attribute.
            object result = Activator.CreateInstance(type, true);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                JsonElement value;
                bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), true);
                if (serialized && !field.IsDefined(typeof(NonSerializedAttribute), true) && !field.IsInitOnly && element.TryGetProperty(field.Name, out value))
                {
                    field.SetValue(result, Read(value, field.FieldType));
                }
            }
            return result;
        }
    }
}
