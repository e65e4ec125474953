/*
 * Carries credit-note creation values, which Newtonsoft.Json writes under the snake_case keys
 * given in each JsonProperty attribute.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace GarteVel.Models.Request
{
	public class CreateCreditNotes
	{
		[JsonProperty("filter_refund")]
		public string RefundMethos { get; set; }

		[JsonProperty("description")]
		public string Reason { get; set; }

		[JsonProperty("date_invoice")]
		public string InvoiceDate { get; set; }

		[JsonProperty("date")]
		public bool Date{ get; set; }

	}
}
