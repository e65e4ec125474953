/*
 * Holds invoice header values for creation; Json.NET writes each property under its attribute key
 * rather than its C# name (Note becomes comment, SalePersonID becomes user_id), and any unset int
 * id goes out as 0.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
	public class CreateInvoiceRequest
	{
		[JsonProperty("date_invoice")]
		public string DateInvoice { get; set; }

		[JsonProperty("date_due")]
		public string DateDue { get; set; }

		[JsonProperty("comment")]
		public string Note { get; set; }

		[JsonProperty("partner_shipping_id")]
		public int PartnerShippingId { get; set; }

		[JsonProperty("partner_id")]
		public int PartnerID { get; set; }

		[JsonProperty("user_id")]
		public int SalePersonID { get; set; }

		[JsonProperty("team_id")]
		public int SaleChannelId { get; set; }

		[JsonProperty("payment_term_id")]
		public int PaymentTermID { get; set; }
	}
}
