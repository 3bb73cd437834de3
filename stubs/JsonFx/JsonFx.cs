// Stand-in for the JsonFx library's JsonFx.Json API as this game calls it, handing on to Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JsonFx.Json
{
    public static class JsonWriter
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Converters = { new StringEnumConverter() },
        };

        public static string Serialize(object value) => JsonConvert.SerializeObject(value, Settings);
    }
}
