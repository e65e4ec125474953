/*
 * Maps a category to SQLite and JSON; the server's integer color code is converted to hex text on
 * each read of Color, which neither the table nor the JSON includes.
 */
using GarteVel.Helpers;
using Newtonsoft.Json;
using SQLite;

namespace GarteVel.Models
{
    public class CategoryModel
    {
        [PrimaryKey]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [Ignore]
        [JsonIgnore]
        public string Color
        {
            get { return ColorCode.GetHexColor(); }
        }

        [JsonProperty("color")]
        public int ColorCode { get; set; }
    }
}
