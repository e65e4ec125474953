/*
 * Carries one invoice header between JSON and a SQLite table. Each reference field, such as
 * partner, currency, company, user, payment term, team or account, comes as false or as an array
 * of id then name. Its setter fills a matching int id and name, and only those are stored because
 * the raw property is Ignore. Lists of related ids are kept as serialized strings and rebuilt into
 * lists on each read. Several text fields sit behind private properties that are read through
 * ToEmptyString, and InvoiceDateTime derives a DateTime from the invoice date text.
 */
using System;
using System.Collections.Generic;
using GarteVel.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace GarteVel.Models
{
    public class InvoiceModel
    {
        /// <summary>
        /// Raw JSON values behind the reference properties. After a row is read from SQLite these
        /// stay null, so code that needs an id or name must use the plain Id and Name properties.
        /// </summary>
        private object _partnerShipping, _partner, _currency, _user, _commercialPartner, _company, _companycurrency, _paymentTermId, _saleChannel, _account;
        [PrimaryKey]
        [JsonProperty("id")]
        public int Id { get; set; }
        /// <summary>
        /// This property is private and has no attribute, so Json.NET does not map it; the public
        /// Name reads it through ToEmptyString.
        /// </summary>
        private string name { get; set; }
        /// <summary>
        /// Name has no JsonProperty, so Json.NET goes by the property name: it reads a "name" key
        /// by case-insensitive match and writes the key as Name.
        /// </summary>
        public string Name
        {
            get => name.ToEmptyString();
            set => name = value;
        }
        [Ignore]
        [JsonProperty("partner_shipping_id")]
        public object PartnerShippingObject
        {
            get { return _partnerShipping; }
            // The setter starts from value.ToString(). JSON false becomes "False", which
            // bool.TryParse accepts, so parsing stops there. Any other text is read as an array:
            // for [3, "Home"], PartnerShippingId becomes 3 and PartnerShippingName becomes "Home".
            // A bare number or string is not an array, so JArray.Parse throws on it.
            set
            {
                // The name is cleared first, so a false value or a one-element array leaves it
                // empty while the id keeps whatever it held before.
                _partnerShipping = value;
                PartnerShippingName = string.Empty;
                if (!bool.TryParse(_partnerShipping.ToString(), out var isBool))
                {
                    // The value is turned into text and parsed again, so the setter behaves the
                    // same whether it gets a JArray or that array's JSON string.
                    var partnerShippingArray = JArray.Parse(_partnerShipping.ToString());
                    if (partnerShippingArray?.Count > 0)
                    {
                        PartnerShippingId = Convert.ToInt32(partnerShippingArray[0].ToString());
                        // Only the first element is required. The name is optional, and an empty
                        // array changes neither the id nor the name beyond the earlier clearing.
                        if (partnerShippingArray?.Count > 1)
                        {
                            PartnerShippingName = partnerShippingArray[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int PartnerShippingId { get; set; }
        [JsonIgnore]
        public string PartnerShippingName { get; set; }
        [Ignore]
        [JsonProperty("partner_id")]
        public object PartnerObject
        {
            get { return _partner; }
            set
            {
                // This uses the same split as the shipping partner: [8, "Main"] sets PartnerId 8
                // and PartnerName "Main".
                _partner = value;
                PartnerName = string.Empty;
                if (!bool.TryParse(_partner.ToString(), out var isBool))
                {
                    var partnerArray = JArray.Parse(_partner.ToString());
                    if (partnerArray?.Count > 0)
                    {
                        PartnerId = Convert.ToInt32(partnerArray[0].ToString());
                        if (partnerArray?.Count > 1)
                        {
                            PartnerName = partnerArray[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int PartnerId { get; set; }
        [JsonIgnore]
        public string PartnerName { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [Ignore]
        [JsonProperty("currency_id")]
        public object CurrencyObject
        {
            get { return _currency; }
            set
            {
                // The id comes from text through Convert.ToInt32, so a first element such as 2.5
                // throws a FormatException instead of being rounded.
                _currency = value;
                CurrencyName = string.Empty;
                if (!bool.TryParse(_currency.ToString(), out var isBool))
                {
                    var currencyArray = JArray.Parse(_currency.ToString());
                    if (currencyArray?.Count > 0)
                    {
                        CurrencyId = Convert.ToInt32(currencyArray[0].ToString());
                        if (currencyArray?.Count > 1)
                        {
                            CurrencyName = currencyArray[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int CurrencyId { get; set; }
        [JsonIgnore]
        public string CurrencyName { get; set; }
        /// <summary>
        /// DueDate, InvoiceNumber and HasOutStanding follow the Name pattern: a private store read
        /// back through ToEmptyString, but with an explicit JSON key on the public property.
        /// </summary>
        private string datedue { get; set; }
        [JsonProperty("date_due")]
        public string DueDate
        {
            get => datedue.ToEmptyString();
            set => datedue = value;
        }
        [Ignore]
        [JsonProperty("user_id")]
        public object UserObject
        {
            get { return _user; }
            set
            {
                // Assigning UserObject also sets UserId and UserName. Assigning UserId alone
                // leaves UserObject, and so the serialized user_id, unchanged.
                _user = value;
                UserName = string.Empty;
                if (!bool.TryParse(_user.ToString(), out var isBool))
                {
                    var userArray = JArray.Parse(_user.ToString());
                    if (userArray?.Count > 0)
                    {
                        UserId = Convert.ToInt32(userArray[0].ToString());
                        if (userArray?.Count > 1)
                        {
                            UserName = userArray[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int UserId { get; set; }
        [JsonIgnore]
        public string UserName { get; set; }
        [Ignore]
        [JsonProperty("commercial_partner_id")]
        public object CommercialPartnerObject
        {
            get { return _commercialPartner; }
            set
            {
                // The commercial partner is parsed separately from partner_id, so the two ids can
                // differ, and neither setter touches the other's fields.
                _commercialPartner = value;
                CommercialPartnerName = string.Empty;
                if (!bool.TryParse(_commercialPartner.ToString(), out var isBool))
                {
                    var commercialPartnerArray = JArray.Parse(_commercialPartner.ToString());
                    if (commercialPartnerArray?.Count > 0)
                    {
                        CommercialPartnerId = Convert.ToInt32(commercialPartnerArray[0].ToString());
                        if (commercialPartnerArray?.Count > 1)
                        {
                            CommercialPartnerName = commercialPartnerArray[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int CommercialPartnerId { get; set; }
        [JsonIgnore]
        public string CommercialPartnerName { get; set; }
        private string invoicenumber { get; set; }
        [JsonProperty("number")]
        public string InvoiceNumber
        {
            get => invoicenumber.ToEmptyString();
            set => invoicenumber = value;
        }
        [Ignore]
        [JsonProperty("company_id")]
        public object CompanyObject
        {
            get { return _company; }
            set
            {
                // Each reference setter resets only its own name, so assigning CompanyObject
                // before or after CompanyCurrencyObject gives the same result.
                _company = value;
                CompanyName = string.Empty;
                if (!bool.TryParse(_company.ToString(), out var isBool))
                {
                    var companyArray = JArray.Parse(_company.ToString());
                    if (companyArray?.Count > 0)
                    {
                        CompanyId = Convert.ToInt32(companyArray[0].ToString());
                        if (companyArray?.Count > 1)
                        {
                            CompanyName = companyArray[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int CompanyId { get; set; }
        [JsonIgnore]
        public string CompanyName { get; set; }
        [Ignore]
        [JsonProperty("company_currency_id")]
        public object CompanyCurrencyObject
        {
            get { return _companycurrency; }
            set
            {
                // With false, CompanyCurrencyName is emptied and CompanyCurrencyId keeps its
                // earlier value, which is 0 on a new object.
                _companycurrency = value;
                CompanyCurrencyName = string.Empty;
                if (!bool.TryParse(_companycurrency.ToString(), out var isBool))
                {
                    var companyCurrencyArray = JArray.Parse(_companycurrency.ToString());
                    if (companyCurrencyArray?.Count > 0)
                    {
                        CompanyCurrencyId = Convert.ToInt32(companyCurrencyArray[0].ToString());
                        if (companyCurrencyArray?.Count > 1)
                        {
                            CompanyCurrencyName = companyCurrencyArray[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int CompanyCurrencyId { get; set; }
        [JsonIgnore]
        public string CompanyCurrencyName { get; set; }
        [JsonProperty("amount_total_signed")]
        public double AmountTotalSigned { get; set; }
        private string dateinvoice { get; set; }
        [JsonProperty("date_invoice")]
        public string InvoiceDate
        {
            get => dateinvoice.ToEmptyString();
            set => dateinvoice = value;
        }
        /// <summary>
        /// The value is computed on each read from InvoiceDate. Empty text gives DateTime.MinValue.
        /// Other text goes through Convert.ToDateTime under the current culture and throws
        /// FormatException if it cannot be read.
        /// </summary>
        public DateTime InvoiceDateTime
        {
            get
            {
                if (!string.IsNullOrEmpty(InvoiceDate))
                    return Convert.ToDateTime(InvoiceDate);
                return DateTime.MinValue;
            }
        }
        [JsonProperty("state")]
        public string State { get; set; }
        [JsonProperty("residual_signed")]
        public double ResidualSigned { get; set; }
        /// <summary>
        /// strInvoicelineIds is the stored column behind InvoiceLineIds. The list is Ignore for
        /// SQLite and the string is JsonIgnore, so each side sees only one form.
        /// </summary>
        [JsonIgnore]
        public string strInvoicelineIds { get; set; }
        [Ignore]
        [JsonProperty("invoice_line_ids")]
        public List<int> InvoiceLineIds
        {
            // Each read builds a new list from the string, so ids added to a returned list reach
            // strInvoicelineIds only when the list is assigned back, which serializes it again.
            get => strInvoicelineIds.StringEmptyOrNull() ? null : strInvoicelineIds.Deserialize<List<int>>();
            set => strInvoicelineIds = value.Serialize();
        }
        [JsonIgnore]
        public string strActivityIds { get; set; }
        [Ignore]
        [JsonProperty("activity_ids")]
        public List<int> ActivityIds
        {
            // This is the same string-backed form as InvoiceLineIds: when StringEmptyOrNull holds
            // for the string, the property reads as null, not as an empty list.
            get => strActivityIds.StringEmptyOrNull() ? null : strActivityIds.Deserialize<List<int>>();
            set => strActivityIds = value.Serialize();
        }
        [JsonIgnore]
        public string strMessageIds { get; set; }
        [Ignore]
        [JsonProperty("message_ids")]
        public List<int> MessageIds
        {
            get => strMessageIds.StringEmptyOrNull() ? null : strMessageIds.Deserialize<List<int>>();
            set => strMessageIds = value.Serialize();
        }
        [JsonIgnore]
        public string strMessageFollowerIds { get; set; }
        [Ignore]
        [JsonProperty("message_follower_ids")]
        public List<int> MessageFollowerIds
        {
            get => strMessageFollowerIds.StringEmptyOrNull() ? null : strMessageFollowerIds.Deserialize<List<int>>();
            set => strMessageFollowerIds = value.Serialize();
        }
        private string hasoutstanding { get; set; }
        [JsonProperty("has_outstanding")]
        public string HasOutStanding
        {
            get => hasoutstanding.ToEmptyString();
            set => hasoutstanding = value;
        }
        [Ignore]
        [JsonProperty("payment_term_id")]
        public object PaymentTermIdObject
        {
            get { return _paymentTermId; }
            // PaymentDueDateModel has an identical setter for the same payment_term_id key.
            set
            {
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
        [Ignore]
        [JsonProperty("team_id")]
        public object SaleChannelObject
        {
            get { return _saleChannel; }
            set
            {
                _saleChannel = value;
                SaleChannelName = string.Empty;
                if (!bool.TryParse(_saleChannel.ToString(), out var isBool))
                {
                    var saleChannelArray = JArray.Parse(_saleChannel.ToString());
                    if (saleChannelArray?.Count > 0)
                    {
                        SaleChannelId = Convert.ToInt32(saleChannelArray[0].ToString());
                        if (saleChannelArray?.Count > 1)
                        {
                            SaleChannelName = saleChannelArray[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int SaleChannelId { get; set; }
        [JsonIgnore]
        public string SaleChannelName { get; set; }
        [JsonProperty("amount_untaxed")]
        public double AmountUnTax { get; set; }
        [JsonProperty("amount_tax")]
        public double AmountTax { get; set; }
        [JsonProperty("amount_total")]
        public double AmountTotal { get; set; }
        [JsonProperty("residual")]
        public double Residual { get; set; }
        [JsonProperty("reconciled")]
        public bool Reconciled { get; set; }
        private string comment { get; set; }
        /// <summary>
        /// Comment has no JsonProperty, so Json.NET reads a "comment" key by case-insensitive name
        /// match and writes the key as Comment.
        /// </summary>
        public string Comment
        {
            get => comment.ToEmptyString();
            set => comment = value;
        }
        [Ignore]
        [JsonProperty("account_id")]
        public object AccountObject
        {
            get { return _account; }
            // Like every reference setter here, this one needs a non-null value: value.ToString()
            // runs before any check, so null throws NullReferenceException.
            set
            {
                _account = value;
                AccountName = string.Empty;
                if (!bool.TryParse(_account.ToString(), out var isBool))
                {
                    var accountArray = JArray.Parse(_account.ToString());
                    if (accountArray?.Count > 0)
                    {
                        AccountId = Convert.ToInt32(accountArray[0].ToString());
                        if (accountArray?.Count > 1)
                        {
                            AccountName = accountArray[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int AccountId { get; set; }
        [JsonIgnore]
        public string AccountName { get; set; }
        [JsonProperty("display_name")]
        public string DisplayName { get; set; }
    }
}
