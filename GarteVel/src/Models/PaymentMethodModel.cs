/*
 * Holds payment method records and a second record type that lists inbound payment method ids.
 * PaymentMethodValues splits write_uid and create_uid, each either false or an [id, name] array,
 * into an int id and a name; the raw values are Ignore for SQLite. PaymentMethodModel keeps its id
 * list as a serialized string and rebuilds the list on each read.
 */
using GarteVel.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;

namespace GarteVel.Models
{
    public class PaymentMethodValues
    {
        /// <summary>
        /// Raw user values as received. The getters return them unchanged, so serializing writes
        /// the original shape even after WriteUId or CreatedUId is edited.
        /// </summary>
        private object _writeuId, _createduId;
        [JsonProperty("create_date")]
        public string CreatedDate { get; set; }
        [JsonProperty("__last_update")]
        public string UpdatedDate { get; set; }
        [Ignore]
        [JsonProperty("write_uid")]
        public object WriteUIdObject
        {
            get { return _writeuId; }
            set
            {
                // Example: [5, "Admin"] sets WriteUId 5 and WriteUName "Admin", while false clears
                // the name and keeps the earlier id. The local variable is named partnerArray but
                // holds the user pair.
                _writeuId = value;
                WriteUName = string.Empty;
                if (!bool.TryParse(_writeuId.ToString(), out var isBool))
                {
                    var partnerArray = JArray.Parse(_writeuId.ToString());
                    if (partnerArray?.Count > 0)
                    {
                        WriteUId = Convert.ToInt32(partnerArray[0].ToString());
                        if (partnerArray?.Count > 1)
                        {
                            WriteUName = partnerArray[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int WriteUId { get; set; }
        [JsonIgnore]
        public string WriteUName { get; set; }
        [Ignore]
        [JsonProperty("create_uid")]
        public object CreatedUIdObject
        {
            get { return _createduId; }
            set
            {
                // create_uid is parsed the same way into CreatedUId and CreatedUName; both setters
                // call ToString on the value first and so need it to be non-null.
                _createduId = value;
                CreatedUName = string.Empty;
                if (!bool.TryParse(_createduId.ToString(), out var isBool))
                {
                    var partnerArray = JArray.Parse(_createduId.ToString());
                    if (partnerArray?.Count > 0)
                    {
                        CreatedUId = Convert.ToInt32(partnerArray[0].ToString());
                        if (partnerArray?.Count > 1)
                        {
                            CreatedUName = partnerArray[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int CreatedUId { get; set; }
        [JsonIgnore]
        public string CreatedUName { get; set; }
        [JsonProperty("display_name")]
        public string DisplayName { get; set; }
        [JsonProperty("payment_type")]
        public string PaymentType { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("write_date")]
        public string WriteDate { get; set; }
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("id")]
        public int Id { get; set; }
    }
    public class PaymentMethodModel
    {
        /// <summary>
        /// The lowercase id has no JsonProperty, so Json.NET matches the id key by name.
        /// </summary>
        public int id { get; set; }
        [JsonIgnore]
        public string strPaymentMethod { get; set; }
        [Ignore]
        [JsonProperty("inbound_payment_method_ids")]
        public List<int> PaymentMethodIds
        {
            // When StringEmptyOrNull holds for strPaymentMethod, the property reads as null rather
            // than an empty list; edits to a returned list are kept only after the list is
            // assigned back.
            get => strPaymentMethod.StringEmptyOrNull() ? null : strPaymentMethod.Deserialize<List<int>>();
            set => strPaymentMethod = value.Serialize();
        }
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
