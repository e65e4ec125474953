using Newtonsoft.Json;

using GarteVel.Helpers;

namespace GarteVel.Models
{
    /// <summary>
    /// Default values for a new line. The account may arrive as a non-integer, such as a boolean,
    /// so it is held as an object.
    /// </summary>
    public class ProductDefault
    {
        [JsonProperty("discount")]
        public double Discount { get; set; }
        [JsonProperty("account_id")]
        private object accountid { get; set; }
        [JsonIgnore]
        public int AccountId
        {
            // Converted on each read, so a value that is not a number, such as false, reads as
            // 0. The JSON reader stores a whole number as a long.
            get => accountid is long id ? (int)id : accountid.ToEmptyInt();
            set => accountid = value;
        }
        [JsonProperty("sequence")]
        public int Sequence { get; set; }
        [JsonProperty("quantity")]
        public double Quantity { get; set; }
    }
}
