/*
 * Maps the value and domain parts of a payment-registration onchange reply. Many-to-one values
 * arrive either as false or as an [id, name] array, so JournalId and PaymentMethodId accept any
 * object and split arrays into separate int and string properties when set.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using SQLite;

namespace GarteVel.Models.Request
{
	public class RegisterPaymentOnchangeValueModel
	{
		private object _journal_id;
		private object _payment_method_id;

		[JsonIgnore]
		[JsonProperty("journal_id")]
		public List<object> journal_id { get; set; }

		/// <summary>
		/// Json.NET fills journal_id through this property, because the List property above carries
		/// JsonIgnore; SQLite's Ignore keeps the raw object out of table mapping.
		/// </summary>
		[Ignore]
		[JsonProperty("journal_id")]
		public object JournalId { 
			get
			{
				return _journal_id;
			}
			// The title resets to empty on every set, but JournalIdValue keeps its old number when
			// the value is false. [7, "Bank"] sets 7 and "Bank"; false parses as a bool and skips
			// both; a null value throws at ToString.
			set
			{
				_journal_id = value;
				JournalTitleValue = "";
				bool result;
				if(!bool.TryParse(_journal_id.ToString(), out result))
				{
					JArray _lstJournalItem = JArray.Parse(_journal_id.ToString());
					if (_lstJournalItem?.Count > 0)
					{
						JournalIdValue = Convert.ToInt32(_lstJournalItem[0].ToString());
						if (_lstJournalItem?.Count > 1)
						{
							JournalTitleValue = _lstJournalItem[1].ToString();
						}
					}
				}

			}
		}

		[JsonIgnore]
		public int JournalIdValue { get; set; }

		[JsonIgnore]
		public string JournalTitleValue { get; set; }


		[JsonIgnore]
		[JsonProperty("hide_payment_method")]
		public bool hide_payment_method { get; set; }

		[JsonIgnore]
		[JsonProperty("payment_method_code")]
		public string payment_method_code { get; set; }

		[Ignore]
		[JsonProperty("payment_method_id")]
		public object PaymentMethodId
		{
			get
			{
				return _payment_method_id;

			}
			// Same parsing as JournalId: [3, "Manual"] gives 3 and "Manual", and a one-element
			// array sets only the id.
			set
			{
				_payment_method_id = value;
				PaymentMethodTitleValue = "";
				bool result;
				if(!bool.TryParse(_payment_method_id.ToString(), out result))
				{
					JArray _lstPaymentItem = JArray.Parse(_payment_method_id.ToString());
					if (_lstPaymentItem?.Count > 0)
					{
						PaymentMethodIdValue = Convert.ToInt32(_lstPaymentItem[0].ToString());
						if (_lstPaymentItem?.Count > 1)
						{
							PaymentMethodTitleValue = _lstPaymentItem[1].ToString();
						}
					}
				}

			}
		}


		[JsonIgnore]
		public int PaymentMethodIdValue { get; set; }

		[JsonIgnore]
		public string PaymentMethodTitleValue { get; set; }
	}

	public class RegisterPaymentOnchangeDomainModel
	{
		[JsonIgnore]
		[JsonProperty("journal_id")]
		public List<List<object>> journal_id { get; set; }

		[JsonIgnore]
		[JsonProperty("payment_method_id")]
		public List<List<object>> payment_method_id { get; set; }

		[JsonIgnore]
		[JsonProperty("partner_id")]
		public List<List<object>> partner_id { get; set; }

		[JsonIgnore]
		[JsonProperty("payment_token_id")]
		public List<List<object>> payment_token_id { get; set; }


	}

	public class RegisterPaymentOnchangeDefaultModel
	{
		[JsonProperty("value")]
		public RegisterPaymentOnchangeValueModel value { get; set; }

		/// <summary>
		/// Without a JsonProperty this maps to the key RegisterPaymentOnchange, not value, so it
		/// stays separate from value.
		/// </summary>
		public RegisterPaymentOnchangeValueModel RegisterPaymentOnchange { get; set; }

		[JsonProperty("domain")]
		public Domain domain { get; set; }
	}
}
