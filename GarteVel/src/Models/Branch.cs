/*
 * Response shapes whose value and domain members mirror JSON keys. Value has no members, so any
 * fields under value are dropped on deserialization, and domain entries stay as untyped nested
 * lists for callers to read.
 */
using System.Collections.Generic;
using SQLite;

namespace GarteVel.Models
{
    public class BranchResponse
    {
        [Newtonsoft.Json.JsonProperty("value")]
        public Value value { get; set; }
        [Newtonsoft.Json.JsonProperty("domain")]
        public BranchDomain domain { get; set; }
    }
    public class BranchProductResponse
    {
        [Newtonsoft.Json.JsonProperty("value")]
        public Value value { get; set; }
        [Newtonsoft.Json.JsonProperty("domain")]
        public BranchProductDomain domain { get; set; }
    }
    public class BranchProductDomain
    {
        /// <summary>
        /// The JSON key product_id is read into the property named warehouse_id.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("product_id")]
        public List<List<object>> warehouse_id { get; set; }
        [Newtonsoft.Json.JsonProperty("product_uom")]
        public List<object> product_uom { get; set; }
    }
    public class Value
    {
    }

    public class BranchDomain
    {
        /// <summary>
        /// SQLite.Ignore keeps these list properties out of any table built from this type.
        /// </summary>
        [SQLite.Ignore]
        [Newtonsoft.Json.JsonProperty("warehouse_id")]
        public List<List<object>> warehouse_id { get; set; }

        [SQLite.Ignore]
        [Newtonsoft.Json.JsonProperty("branch_id")]
        public List<List<object>> branch_id { get; set; }
    }
}
