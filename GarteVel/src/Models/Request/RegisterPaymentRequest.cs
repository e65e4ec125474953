/*
 * Holds the fields sent to register a payment, each written under its JsonProperty key; ids are
 * plain ints, so an unset one serializes as 0, and invoice_ids is written as whatever tokens the
 * caller put in the JArray.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace GarteVel.Models.Request
{
	public class RegisterPaymentRequest
	{
		[JsonProperty("payment_type")]
		public string PaymentType { get; set; }

		[JsonProperty("partner_type")]
		public string PartnerType { get; set; }

		[JsonProperty("partner_id")]
		public int PartnerId { get; set; }

		/// <summary>
		/// Amount is a double, so it serializes as a JSON number carrying binary floating-point
		/// precision.
		/// </summary>
		[JsonProperty("amount")]
		public double Amount { get; set; }

		[JsonProperty("currency_id")]
		public int CurrencyId { get; set; }

		[JsonProperty("payment_date")]
		public string PaymentDate { get; set; }

		[JsonProperty("communication")]
		public string Memo { get; set; }

		[JsonProperty("payment_difference_handling")]
		public string PaymentDifferenceHandling { get; set; }

		[JsonProperty("writeoff_label")]
		public string WriteoffLabel { get; set; }

		[JsonProperty("journal_id")]
		public int JournalId { get; set; }

	  	[JsonProperty("payment_method_id")]
		public int PaymentMethodId { get; set; }

		[JsonProperty("payment_token_id")]
		public int PaymentTokenId { get; set; }

		[JsonProperty("writeoff_account_id")]
		public int WriteoffAccountId { get; set; }

		[JsonProperty("invoice_ids")]
		public JArray invoice_ids { get; set; }

	}
}
