// Replacement for MiniJSON: plain objects (dictionaries, lists, strings, numbers, bools) to JSON
// text, handing the work to System.Text.Json.
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return JsonSerializer.Serialize(obj);
        }
    }
}
