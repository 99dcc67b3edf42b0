// Stand-in for the Unity engine: JsonUtility writes and reads an object's public fields as JSON.
using System;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) { return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), s_options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_options); }
        public static object FromJson(string json, Type type) { return JsonSerializer.Deserialize(json, type, s_options); }
    }
}
