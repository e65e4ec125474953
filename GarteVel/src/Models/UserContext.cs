/*
 * Holds the time zone, language and user id from the user_context part of a login reply.
 */
using Newtonsoft.Json;

namespace GarteVel.Models
{
    public class UserContext
    {
        [JsonProperty("tz")]
        public string TZ { get; set; }

        [JsonProperty("lang")]
        public string Lang { get; set; }

        [JsonProperty("uid")]
        public int Uid { get; set; }
    }
}
