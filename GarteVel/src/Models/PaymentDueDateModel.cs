/*
 * Defines shapes for invoice-related replies: a due date with its payment term, a wrapper whose
 * value key holds that due date, a description with an invoice date, and a record list with its
 * length. The payment term setter splits false or an [id, name] array the same way the invoice
 * models do.
 */
using System;
using System.Collections.Generic;
using GarteVel.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace GarteVel.Models
{
    public class PaymentDueDateModel
    {
        private object _paymentTermId;
        [JsonProperty("date_due")]
        public string DueDate { get; set; }
        [Ignore]
        [JsonProperty("payment_term_id")]
        public object PaymentTermIdObject
        {
            get { return _paymentTermId; }
            set
            {
                // The name is cleared before parsing, so false leaves PaymentTermName empty and
                // PaymentTermId unchanged, while [4, "Net"] gives 4 and "Net".
                _paymentTermId = value;
                PaymentTermName = string.Empty;
                if (!bool.TryParse(_paymentTermId.ToString(), out var isBool))
                {
                    var paymentTermIdArray = JArray.Parse(_paymentTermId.ToString());
                    if (paymentTermIdArray?.Count > 0)
                    {
                        PaymentTermId = Convert.ToInt32(paymentTermIdArray[0].ToString());
                        if (paymentTermIdArray?.Count > 1)
                        {
                            PaymentTermName = paymentTermIdArray[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int PaymentTermId { get; set; }
        [JsonIgnore]
        public string PaymentTermName { get; set; }
    }
    public class PaymentDueDateResponceModel
    {
        /// <summary>
        /// The lowercase name matches the JSON value key directly, and the due date object sits
        /// under it.
        /// </summary>
        public PaymentDueDateModel value { get; set; }
    }

    public class DefaultReasonModel
    {
        private string description { get; set; }
        [JsonProperty("description")]
        public string Description { get => description.ToEmptyString(); set => description = value; }

        [JsonProperty("date_invoice")]
        public string InvoiceDate { get; set; }

    }

    public class InvoiceOpctionModel
    {
        [JsonProperty("records")]
        public List<InvoiceOpctionRecord> records { get; set; }
        [JsonProperty("length")]
        public int length { get; set; }
    }

    public class InvoiceOpctionRecord
    {
        [PrimaryKey]
        [JsonProperty("id")]
        public int id { get; set; }
        [JsonProperty("type")]
        public string type { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("color")]
        public int color { get; set; }
        /// <summary>
        /// IsSection is never read from or written to JSON, so only code sets it.
        /// </summary>
        [JsonIgnore]
        public bool IsSection { get; set; }
    }
}
