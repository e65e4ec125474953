/*
 * Describes a sales quotation to create for a branch, mapping customer, partner, date, pricing,
 * sales, warehouse, fiscal, rounding and opportunity fields to snake_case JSON keys. It has the
 * same keys as the no-branch request, plus branch_id.
 */
using Newtonsoft.Json;

namespace GarteVel.Models.Request
{
    public class CreateQuotationRequest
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
        /// JsonIgnore wins over the JsonProperty name, so TagIds never appears in the serialized
        /// JSON.
        /// </summary>
        [JsonIgnore]
        [JsonProperty("tag_ids")]
        public System.Collections.Generic.List<int> TagIds { get; set; }
        [JsonProperty("picking_policy")]
        public string PickingPolicy { get; set; }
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
        /// <summary>
        /// branch_id is the only key this request has that the no-branch quotation request lacks.
        /// </summary>
        [JsonProperty("branch_id")]
        public int BranchId { get; set; }
        [JsonProperty("fiscal_position_id")]
        public int FiscalPositionId { get; set; }
        /// <summary>
        /// apply_round_off is sent as a string, while the amount beside it under round_off_value is
        /// a double.
        /// </summary>
        [JsonProperty("apply_round_off")]
        public string ApplyRoundOff { get; set; }
        [JsonProperty("round_off_value")]
        public double RoundOffAmount { get; set; }
        [JsonProperty("opportunity_id")]
        public int opportunity_id { get; set; }

    }
}
