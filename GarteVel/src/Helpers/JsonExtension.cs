using Newtonsoft.Json;

namespace GarteVel
{
    public static class JsonExtension
    {
        static readonly JsonSerializerSettings serializeSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        /// <summary>
        /// Writes the object as JSON; null members are left out.
        /// </summary>
        public static string Serialize<T>(this T value) => JsonConvert.SerializeObject(value, serializeSettings);

        /// <summary>
        /// Reads the object from JSON; null members are left out, as Serialize leaves them out.
        /// </summary>
        public static T Deserialize<T>(this string json) => JsonConvert.DeserializeObject<T>(json, serializeSettings);
    }
}
