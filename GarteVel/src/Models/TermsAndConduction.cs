/*
 * Terms records read from a records list; SQLite.Ignore on name, description and records leaves id
 * and IsSelected as the only mappable columns.
 */
using System.Collections.Generic;
using SQLite;
namespace GarteVel.Models
{
    public class TermsAndConductionModel
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public int id { get; set; }

        [SQLite.Ignore]
        [Newtonsoft.Json.JsonProperty("name")]
        public string name { get; set; }

        [SQLite.Ignore]
        [Newtonsoft.Json.JsonProperty("description")]
        public string description { get; set; }

        /// <summary>
        /// Never read from JSON, so it starts false and only code sets it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsSelected { get; set; }
    }

    public class TermsAndConductionRecordModel
    {
        [SQLite.Ignore]
        [Newtonsoft.Json.JsonProperty("records")]
        public List<TermsAndConductionModel> records { get; set; }
    }
}
