/*
 * Holds order totals returned under a value key, with the money figures as doubles and the order
 * lines as untyped nested lists.
 */
using System.Collections.Generic;
using SQLite;
namespace GarteVel.Models
{
    public class OrderlineCountingModel
    {
        [Newtonsoft.Json.JsonProperty("value")]
        public OrderlineCountingModelsub value { get; set; }
    }

    public class OrderlineCountingModelsub
    {
        [Newtonsoft.Json.JsonProperty("amount_untaxed")]
        public double amount_untaxed { get; set; }

        [Newtonsoft.Json.JsonProperty("amount_after_discount")]
        public double amount_after_discount { get; set; }

        [Newtonsoft.Json.JsonProperty("rounded_total")]
        public double rounded_total { get; set; }

        [Newtonsoft.Json.JsonProperty("order_line")]
        public List<List<object>> order_line { get; set; }

        [Newtonsoft.Json.JsonProperty("amount_tax")]
        public double amount_tax { get; set; }

        [Newtonsoft.Json.JsonProperty("amount_total")]
        public double amount_total { get; set; }

        /// <summary>
        /// Read from round_off_value; SQLite.Ignore keeps it out of any table mapped from this
        /// type.
        /// </summary>
        [SQLite.Ignore]
        [Newtonsoft.Json.JsonProperty("round_off_value")]
        public double amountRoundOff { get; set; }

        /// <summary>
        /// JsonIgnore means this is never filled from JSON or written to it, so only code sets it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string applyRoundOff { get; set; }
    }
}
