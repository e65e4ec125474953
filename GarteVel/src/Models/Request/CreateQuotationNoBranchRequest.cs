/*
 * Describes a sales quotation to create without a branch. It covers the customer, invoice and
 * shipping partners, validity and order dates, pricelist, payment terms, salesperson, sales team,
 * warehouse, fiscal position, rounding and linked opportunity, each mapped to a snake_case JSON
 * key. It has the same keys as the branch-bearing quotation request, except branch_id.
 */
using Newtonsoft.Json;

namespace GarteVel.Models.Request
{
    public class CreateQuotationNoBranchRequest
    {
        [JsonProperty("partner_id")]
        public int PartnerID { get; set; }
        [JsonProperty("partner_invoice_id")]
        public int PartnerInvoiceID { get; set; }
        [JsonProperty("partner_shipping_id")]
        public int PartnerShippingID { get; set; }
        [JsonProperty("validity_date")]
        public string ValidityDate { get; set; }
        [JsonProperty("pricelist_id")]
        public int PricelistID { get; set; }
        [JsonProperty("payment_term_id")]
        public int PaymentTermId { get; set; }
        /// <summary>
        /// JsonIgnore takes precedence over the JsonProperty name, so TagIds is left out of the
        /// serialized JSON whatever it holds.
        /// </summary>
        [JsonIgnore]
        [JsonProperty("tag_ids")]
        public System.Collections.Generic.List<int> TagIds { get; set; }
        [JsonProperty("picking_policy")]
        public string PickingPolicy { get; set; }
        /// <summary>
        /// The C# names differ from the keys: user_id carries the salesperson and team_id the sales
        /// channel.
        /// </summary>
        [JsonProperty("user_id")]
        public int SalePersonId { get; set; }
        [JsonProperty("team_id")]
        public int SaleChannelId { get; set; }
        [JsonProperty("client_order_ref")]
        public string CustomerReference { get; set; }
        [JsonProperty("date_order")]
        public string OrderDate { get; set; }
        [JsonProperty("note")]
        public string Note { get; set; }
        [JsonProperty("warehouse_id")]
        public int WareHouseId { get; set; }
        [JsonProperty("fiscal_position_id")]
        public int FiscalPositionId { get; set; }
        [JsonProperty("apply_round_off")]
        public string ApplyRoundOff { get; set; }
        /// <summary>
        /// Rounding is sent as two keys: apply_round_off as a string and round_off_value as a
        /// double.
        /// </summary>
        [JsonProperty("round_off_value")]
        public double RoundOffAmount { get; set; }
        [JsonProperty("opportunity_id")]
        public int opportunity_id { get; set; }

    }
}
