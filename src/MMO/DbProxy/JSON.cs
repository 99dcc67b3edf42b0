using System.Text.Json;

namespace MMO.DbProxy
{
    /// <summary>
    /// Text form of static tables and protocol messages: public fields by name, columns as their
    /// plain values (null for an empty one).
    /// </summary>
    public static class JSON
    {
        private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };

        public static string Serialize(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), s_options);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, s_options);
        }
    }
}
