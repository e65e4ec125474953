/*
 * Model for payment term and price list values returned together. Each arrives as a boolean or as
 * an id and name array, and its setter splits it into separate id and name properties.
 * PriceListAndPaymentResult wraps the model under a value key.
 */
using Newtonsoft.Json;
using GarteVel.Models;

namespace GarteVel.Models
{
    public class PricelistAndPaymentModel
    {
        [SQLite.Ignore]
        [JsonProperty("payment_term_id")]
        public object PaymentTermsIdObject
        {
            get
            {
                return _PaymentTermsId;
            }
            set
            {
                _PaymentTermsId = value;
                // The name is cleared first and the id is kept, so a boolean value leaves
                // PaymentTermsName empty beside the earlier PaymentTermsId. An array such as [4,
                // "30 Days"] gives id 4 and name "30 Days".
                PaymentTermsName = string.Empty;
                bool b;
                if (!bool.TryParse(_PaymentTermsId.ToString(), out b))
                {
                    var customfieldarray = Newtonsoft.Json.Linq.JArray.Parse(_PaymentTermsId.ToString());
                    if (customfieldarray?.Count > 0)
                    {
                        PaymentTermsId = System.Convert.ToInt32(customfieldarray[0].ToString());
                        if (customfieldarray?.Count > 1)
                            PaymentTermsName = customfieldarray[1].ToString();
                    }
                }
            }
        }
        /// <summary>
        /// Raw backing object returned by PaymentTermsIdObject. PaymentTermsId is a separate
        /// auto-property that changes only in that setter.
        /// </summary>
        object _PaymentTermsId;
        [JsonIgnore]
        public int PaymentTermsId
        {
            get;
            set;
        }
        [JsonIgnore]
        public string PaymentTermsName
        {
            get;
            set;
        }
        [SQLite.Ignore]
        [JsonProperty("pricelist_id")]
        public object PriceListObject
        {
            get
            {
                return _PricelistId;
            }
            set
            {
                _PricelistId = value;
                // Same steps for the price list. PriceListName is cleared, then filled from the
                // array's second element when there is one.
                PriceListName = string.Empty;
                bool b;
                if (!bool.TryParse(_PricelistId.ToString(), out b))
                {
                    var customfieldarray = Newtonsoft.Json.Linq.JArray.Parse(_PricelistId.ToString());
                    if (customfieldarray?.Count > 0)
                    {
                        PriceListId = System.Convert.ToInt32(customfieldarray[0].ToString());
                        if (customfieldarray?.Count > 1)
                            PriceListName = customfieldarray[1].ToString();
                    }
                }
            }
        }
        object _PricelistId;
        [JsonIgnore]
        public int PriceListId
        {
            get;
            set;
        }
        [JsonIgnore]
        public string PriceListName
        {
            get;
            set;
        }
    }
    public class PriceListAndPaymentResult
    {
        public PricelistAndPaymentModel value { get; set; }
    }
}
