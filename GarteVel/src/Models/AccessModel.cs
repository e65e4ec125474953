/*
 * Maps one access entry to a SQLite row keyed by Key and to JSON with four permission flags. The
 * nested role cannot be a SQLite column, so it is kept as a serialized string in strRole. The Role
 * property converts that string on every get and set, so code should go through Role rather than
 * read strRole directly.
 */
using GarteVel.Helpers;
using Newtonsoft.Json;
using SQLite;

namespace GarteVel.Models
{
    public class AccessModel
    {
        [PrimaryKey]
        public string Key { get; set; }

        [JsonProperty("read")]
        public bool CanRead { get; set; }

        [JsonProperty("write")]
        public bool CanWrite { get; set; }

        [JsonProperty("unlink")]
        public bool CanUnlink { get; set; }

        [JsonProperty("create")]
        public bool CanCreate { get; set; }

        /// <summary>
        /// Hidden from JSON so the role appears only once in the JSON, under "role", through the
        /// Role property.
        /// </summary>
        [JsonIgnore]
        public string strRole { get; set; }

        [Ignore]
        [JsonProperty("role")]
        public Role Role
        {
            get 
            {
                // A blank column gives a null Role instead of an attempt to deserialize nothing.
                if (strRole.StringEmptyOrNull()) return null;
                else return strRole.Deserialize<Role>();
            }
            set { strRole = value.Serialize<Role>(); }
        }
    }

    /// <summary>
    /// Each area's access is a plain string; the last two properties map JSON keys with spaces and
    /// an ampersand, which cannot be C# identifiers.
    /// </summary>
    public class Role
    {
        public string Leaves { get; set; }

        public string Employees { get; set; }

        public string Timesheets { get; set; }

        public string Sales { get; set; }

        public string Project { get; set; }

        public string Manufacturing { get; set; }

        public string Inventory { get; set; }

        public string Website { get; set; }

        [JsonProperty("Extra Rights")]
        public string ExtraRights { get; set; }

        [JsonProperty("Accounting & Finance")]
        public string AccountingFinance { get; set; }
    }
}
