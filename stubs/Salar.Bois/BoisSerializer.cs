// Replacement for the Salar.Bois serializer: objects are read from their public fields written as
// UTF-8 JSON, the work handed on to System.Text.Json.
using System.IO;
using System.Text.Json;

namespace Salar.Bois
{
    public class BoisSerializer
    {
        static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };

        public T Deserialize<T>(Stream objectData)
        {
            return JsonSerializer.Deserialize<T>(objectData, s_options);
        }

        public T Deserialize<T>(byte[] objectBuffer, int index, int length)
        {
            return JsonSerializer.Deserialize<T>(new System.ReadOnlySpan<byte>(objectBuffer, index, length), s_options);
        }
    }
}
