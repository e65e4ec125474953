/*
 * Holds the fields of a quotation invoice request (deposit account, product, tax ids, amount and
 * advance payment method), written under Newtonsoft.Json names.
 */
using GarteVel.Helpers;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GarteVel.Models.Request
{
    public class CreateQuotationInvoiceRequestModel
    {
        string accountId { get; set; }

        [JsonProperty("deposit_account_id")]
        public string IncomeId
        {
            // Reads go through ToEmptyString on the private backing property. Newtonsoft.Json
            // skips that backing property because it is not public, so only the public wrapper is
            // written.
            get { return accountId.ToEmptyString(); }
            set { accountId = value; }
        }

        string productId { get; set; }
        [JsonProperty("product_id")]
        public string ProductId
        {
            get { return productId.ToEmptyString(); }
            set { productId = value; }
        }

        /// <summary>
        /// This property has no JsonProperty attribute, so it is written under its C# name TaxIds.
        /// </summary>
        public List<int> TaxIds { get; set; }
        [JsonProperty("amount")]
        public double Amount { get; set; }
        [JsonProperty("advance_payment_method")]
        public string AdvancePaymentMethod { get; set; }

    }
}
