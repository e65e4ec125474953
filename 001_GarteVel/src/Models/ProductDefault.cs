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
        private object accountid { get; set; }
        [JsonProperty("account_id")]
        public int AccountId
        {
            // Converted on each read through ToEmptyInt, so a value that is not an int can still
            // be read.
            get => accountid.ToEmptyInt();
            set => accountid = value;
        }
        [JsonProperty("sequence")]
        public int Sequence { get; set; }
        [JsonProperty("quantity")]
        public double Quantity { get; set; }
    }
}
