/*
 * Carries the task priority string from the JSON "priority" key, which TaskModel inherits.
 */
using Newtonsoft.Json;

namespace GarteVel.Models
{
    public class BaseModel
    {
        [JsonProperty("priority")]
        public string Priority { get; set; }
    }
}
