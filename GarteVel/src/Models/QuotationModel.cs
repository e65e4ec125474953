/*
 * Maps a quotation record between the server's JSON, read and written by Newtonsoft, and a SQLite
 * table through SQLite-net attributes. Each reference property keeps the raw value in a private
 * field the database never sees, and its setter fills a pair of Id and Name properties that are
 * stored but left out of JSON. Each id-list property is likewise kept out of the table and reads
 * and writes a string column through the Helpers Serialize and Deserialize extensions. A model
 * filled from JSON therefore has both forms, while one read back from SQLite has only the Id, Name
 * and string columns, and its raw reference objects are null. Tags and PickingPolicyText are
 * computed on each read from the stored tag ids and policy text.
 */
using System;
using GarteVel.Helpers;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SQLite;
using GarteVel.LocalizeStrings;
using System.Collections.Generic;
using System.Linq;

namespace GarteVel.Models
{
    /// <summary>
    /// Quotation record as sent by the server. Each reference field arrives as an [id, name] pair
    /// or false and is split into plain Id and Name columns for SQLite, while the raw object is
    /// kept only in memory ([Ignore]).
    /// </summary>
    public class QuotationModel : BaseModel
    {
        /// <summary>
        /// These hold the value exactly as Newtonsoft hands it to an object-typed property: a
        /// JArray for a pair, or a plain bool for false. JArray.ToString gives JSON text that
        /// JArray.Parse can read again, and false.ToString() gives "False", which bool.TryParse
        /// accepts; this is how each setter tells the two cases apart.
        /// </summary>
        private object _currency;
        private object _partner;
        private object _warehouse;
        private object _branch;
        private object _fiscalPosition;
        private object _company;
        private object _pricelist;
        private object _paymentTermId;
        private object _partnerinvoice;
        private object _partnerShipping;
        private object _salePerson;
        private object _saleChannel;

        /// <summary>
        /// The server's record id is reused as the SQLite primary key, so a quotation and its local
        /// row share one id, and two records with the same id map to one row.
        /// </summary>
        [PrimaryKey]
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("amount_total")]
        public double AmountTotal { get; set; }

        [JsonProperty("round_off_value")]
        public double AmountRoundOff { get; set; }

        [JsonProperty("apply_round_off")]
        public string ApplyRoundOff { get; set; }

        [JsonProperty("date_order")]
        public DateTime DateOrder { get; set; }


        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("state")]
        public string State { get; set; }


        /// <summary>
        /// Assigning null makes the setter throw on ToString, so this must only be set from parsed
        /// JSON or a non-null value.
        /// </summary>
        [Ignore]
        [JsonProperty("currency_id")]
        public object Currency
        {
            // Only an instance filled from JSON returns a value here. A row read back from SQLite
            // leaves the field null because the property is [Ignore], while CurrencyId and
            // CurrencyName keep their stored values.
            get { return _currency; }
            set
            {
                _currency = value;
                // The name is cleared before parsing, so a reference without a name element leaves
                // it empty rather than keeping the old one.
                CurrencyName = string.Empty;
                // A JSON false (often sent in place of a missing reference) parses as a bool, so
                // the id stays at its previous value and the name stays empty. Anything else must
                // be a JSON array text, or JArray.Parse throws.
                if (!bool.TryParse(_currency.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_currency.ToString());
                    if (_array?.Count > 0)
                    {
                        // Element 0 is the record id and element 1 its display name; [7, "EUR"]
                        // gives CurrencyId 7 and CurrencyName "EUR". A non-numeric first element
                        // makes Convert.ToInt32 throw.
                        CurrencyId = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            CurrencyName = _array[1].ToString();
                    }
                }
            }

        }

        /// <summary>
        /// Stored in SQLite but left out of JSON, so serializing the model writes only the raw
        /// currency_id value, not this id. It stays 0 on a new instance until a pair with an id
        /// arrives.
        /// </summary>
        [JsonIgnore]
        public int CurrencyId { get; set; }

        [JsonIgnore]
        public string CurrencyName { get; set; }


        [Ignore]
        [JsonProperty("partner_id")]
        public object PartnetObject
        {
            get { return _partner; }
            set
            {
                _partner = value;
                PartnerName = string.Empty;
                // A false partner shows the localized "Undefined" text instead of an empty name;
                // PartnerId is left untouched.
                if (!bool.TryParse(_partner.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_partner.ToString());
                    // An empty array [] skips both assignments, so PartnerId keeps its old value
                    // and PartnerName stays empty; only a false gives the Undefined text.
                    if (_array?.Count > 0)
                    {
                        PartnerId = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            PartnerName = _array[1].ToString();
                    }
                }
                else
                {
                    PartnerName = LocalizationResources.Undefined;
                }
            }

        }

        [JsonIgnore]
        public int PartnerId { get; set; }

        [JsonIgnore]
        public string PartnerName { get; set; }

        /// <summary>
        /// SQLite column backing MessageFollowerIds; the list is stored as serialized text because
        /// SQLite-net cannot store List&lt;int&gt;.
        /// </summary>
        [JsonIgnore]
        public string strMessageFollowerIds { get; set; }


        /// <summary>
        /// Newtonsoft passes the parsed list to the setter, which stores its serialized text, so
        /// the followers survive a reload from SQLite.
        /// </summary>
        [Ignore]
        [JsonProperty("message_follower_ids")]
        public List<int> MessageFollowerIds
        {
            // An empty or null backing string reads as null, not an empty list; each read
            // deserializes a new list, so changing the returned list does not change the stored
            // value.
            get { return Helpers.Extensions.StringEmptyOrNull(strMessageFollowerIds) ? null : strMessageFollowerIds.Deserialize<List<int>>(); }
            // Lists must be assigned as a whole for a change to reach the stored column.
            set { strMessageFollowerIds = value.Serialize(); }
        }


        [Ignore]
        [JsonProperty("warehouse_id")]
        public object WarehouseObject
        {
            get { return _warehouse; }
            set
            {
                _warehouse = value;
                WarehouseName = string.Empty;
                // Unlike the partner and salesperson references, a false warehouse leaves
                // WarehouseName empty instead of showing Undefined.
                if (!bool.TryParse(_warehouse.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_warehouse.ToString());
                    if (_array?.Count > 0)
                    {
                        WarehouseId = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            WarehouseName = _array[1].ToString();
                    }
                }
            }

        }

        [JsonIgnore]
        public int WarehouseId { get; set; }

        [JsonIgnore]
        public string WarehouseName { get; set; }


        [Ignore]
        [JsonProperty("branch_id")]
        public object BranchObject
        {
            get { return _branch; }
            set
            {
                _branch = value;
                BranchName = string.Empty;
                // A pair that carries only an id, such as [3], sets BranchId to 3 and leaves
                // BranchName empty, because the name was cleared above and there is no second
                // element.
                if (!bool.TryParse(_branch.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_branch.ToString());
                    if (_array?.Count > 0)
                    {
                        BranchId = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            BranchName = _array[1].ToString();
                    }
                }
            }

        }

        [JsonIgnore]
        public int BranchId { get; set; }

        [JsonIgnore]
        public string BranchName { get; set; }


        [Ignore]
        [JsonProperty("fiscal_position_id")]
        public object FiscalPositionObject
        {
            get { return _fiscalPosition; }
            set
            {
                _fiscalPosition = value;
                // Only the name is cleared here, so a false value after an earlier [4, "Domestic"]
                // leaves FiscalPositionId at 4 with an empty name. The id alone therefore does not
                // show whether a fiscal position is set.
                FiscalPositionName = string.Empty;
                if (!bool.TryParse(_fiscalPosition.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_fiscalPosition.ToString());
                    if (_array?.Count > 0)
                    {
                        FiscalPositionId = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            FiscalPositionName = _array[1].ToString();
                    }
                }
            }

        }

        [JsonIgnore]
        public int FiscalPositionId { get; set; }

        [JsonIgnore]
        public string FiscalPositionName { get; set; }


        [Ignore]
        [JsonProperty("company_id")]
        public object CompanyObject
        {
            get { return _company; }
            set
            {
                _company = value;
                CompanyName = string.Empty;
                if (!bool.TryParse(_company.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_company.ToString());
                    if (_array?.Count > 0)
                    {
                        // The first element is converted through its text, so 12 gives "12" and
                        // CompanyId 12. A fractional id such as 12.5 gives "12.5", and
                        // Convert.ToInt32 then throws a FormatException.
                        CompanyId = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            CompanyName = _array[1].ToString();
                    }
                }
            }

        }

        [JsonIgnore]
        public int CompanyId { get; set; }

        [JsonIgnore]
        public string CompanyName { get; set; }


        [Ignore]
        [JsonProperty("pricelist_id")]
        public object PricelistObject
        {
            get { return _pricelist; }
            set
            {
                _pricelist = value;
                PricelistName = string.Empty;
                if (!bool.TryParse(_pricelist.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_pricelist.ToString());
                    if (_array?.Count > 0)
                    {
                        // If parsing throws at any point, the raw field has already been replaced
                        // and the name cleared, but PricelistId keeps its previous value.
                        PricelistId = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            PricelistName = _array[1].ToString();
                    }
                }
            }

        }

        [JsonIgnore]
        public int PricelistId { get; set; }

        [JsonIgnore]
        public string PricelistName { get; set; }


        [Ignore]
        [JsonProperty("payment_term_id")]
        public object PaymentTermIdObject
        {
            get { return _paymentTermId; }
            set
            {
                _paymentTermId = value;
                PaymentTermName = string.Empty;
                if (!bool.TryParse(_paymentTermId.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_paymentTermId.ToString());
                    if (_array?.Count > 0)
                    {
                        PaymentTermId = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            PaymentTermName = _array[1].ToString();
                    }
                }
            }

        }

        [JsonIgnore]
        public int PaymentTermId { get; set; }

        [JsonIgnore]
        public string PaymentTermName { get; set; }


        [Ignore]
        [JsonProperty("partner_invoice_id")]
        public object PartnerInvoiceIdObject
        {
            get { return _partnerinvoice; }
            set
            {
                _partnerinvoice = value;
                PartnerInvoiceName = string.Empty;
                // PartnerInvoiceId is parsed on its own, separately from PartnerId, so a false
                // here leaves the invoice name empty and takes nothing from the main partner.
                if (!bool.TryParse(_partnerinvoice.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_partnerinvoice.ToString());
                    if (_array?.Count > 0)
                    {
                        PartnerInvoiceId = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            PartnerInvoiceName = _array[1].ToString();
                    }
                }
            }

        }

        [JsonIgnore]
        public int PartnerInvoiceId { get; set; }

        [JsonIgnore]
        public string PartnerInvoiceName { get; set; }


        [Ignore]
        [JsonProperty("partner_shipping_id")]
        public object PartnerShippingIdObject
        {
            get { return _partnerShipping; }
            set
            {
                _partnerShipping = value;
                PartnerShippingName = string.Empty;
                if (!bool.TryParse(_partnerShipping.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_partnerShipping.ToString());
                    if (_array?.Count > 0)
                    {
                        // The shipping reference is independent of both the partner and the
                        // invoice reference, so all three ids can differ or coincide, exactly as
                        // the server sends them.
                        PartnerShippingId = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            PartnerShippingName = _array[1].ToString();
                    }
                }
            }

        }

        [JsonIgnore]
        public int PartnerShippingId { get; set; }

        [JsonIgnore]
        public string PartnerShippingName { get; set; }


        [JsonProperty("display_name")]
        public string DisplayName { get; set; }

        [JsonIgnore]
        public string strMessageIds { get; set; }

        [Ignore]
        [JsonProperty("message_ids")]
        public List<int> MessageIds
        {
            get { return Helpers.Extensions.StringEmptyOrNull(strMessageIds) ? null : strMessageIds.Deserialize<List<int>>(); }
            set { strMessageIds = value.Serialize(); }
        }

        /// <summary>
        /// Private backing members are not mapped by SQLite-net by default, so the public wrapper
        /// is the stored column; reads turn null into text via ToEmptyString.
        /// </summary>
        string validityDateStr { get; set; }
        /// <summary>
        /// Kept as text, unlike DateOrder, so the value is stored and returned exactly as received,
        /// with no date parsing on either side.
        /// </summary>
        [JsonProperty("validity_date")]
        public string ValidityDate
        {
            get { return validityDateStr.ToEmptyString(); }
            set { validityDateStr = value; }
        }


        string confirmationDateStr { get; set; }
        [JsonProperty("confirmation_date")]
        public string ConfirmationDate
        {
            get { return confirmationDateStr.ToEmptyString(); }
            set { confirmationDateStr = value; }
        }

        /// <summary>
        /// Tags reads TagIds from this column, so a quotation reloaded from SQLite still resolves
        /// its tags against the local tag table.
        /// </summary>
        [JsonIgnore]
        public string strTagIds { get; set; }

        [Ignore]
        [JsonProperty("tag_ids")]
        public List<int> TagIds
        {
            get { return Helpers.Extensions.StringEmptyOrNull(strTagIds) ? null : strTagIds.Deserialize<List<int>>(); }
            set { strTagIds = value.Serialize(); }
        }

        /// <summary>
        /// This is the column behind TermsAndConditionsIds, whose JSON name is terms_conditions.
        /// Queries against the table must use this property name as it is written.
        /// </summary>
        [JsonIgnore]
        public string strTermsAndConductionIds { get; set; }

        [Ignore]
        [JsonProperty("terms_conditions")]
        public List<int> TermsAndConditionsIds
        {
            get { return Helpers.Extensions.StringEmptyOrNull(strTermsAndConductionIds) ? null : strTermsAndConductionIds.Deserialize<List<int>>(); }
            set { strTermsAndConductionIds = value.Serialize(); }
        }

        [JsonIgnore]

        public string strOrderlineIds { get; set; }


        /// <summary>
        /// Holds only the ids of the quotation's lines. The line data itself is in OrderLineModel
        /// records whose Id matches these values.
        /// </summary>
        [Ignore]
        [JsonProperty("order_line")]
        public List<int> OrderLineIds
        {
            get { return Helpers.Extensions.StringEmptyOrNull(strOrderlineIds) ? null : strOrderlineIds.Deserialize<List<int>>(); }
            set { strOrderlineIds = value.Serialize(); }
        }

        /// <summary>
        /// Stored as the server sends it; nothing in this model recomputes AmountTotal from the
        /// untaxed and tax amounts.
        /// </summary>
        [JsonProperty("amount_untaxed")]
        public double AmountUnTax { get; set; }

        [JsonProperty("amount_tax")]
        public double AmountTax { get; set; }

        /// <summary>
        /// Neither stored nor serialized. Every read loads all local tags through DataManager, so
        /// the result reflects the tags stored at that moment.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public List<LeadTagModel> Tags
        {
            get
            {
                // Loads every local tag and keeps those whose Id is in TagIds, so ids with no
                // local tag are silently dropped. Returns null, not an empty list, when no tag ids
                // are stored.
                return TagIds == null ? null : DataManager<LeadTagModel>.Instance.GetAll().Where(x => TagIds.Contains(x.Id)).ToList();
            }
        }

        [JsonProperty("picking_policy")]
        public string PickingPolicy { get; set; }

        [JsonProperty("picking_policy_id")]
        public string PickingPolicyId { get; set; }

        /// <summary>
        /// Computed from PickingPolicy on each read and left out of JSON, so the text follows the
        /// current policy value.
        /// </summary>
        [JsonIgnore]
        public string PickingPolicyText
        {
            get
            {
                var PickingPolicyString = string.Empty;
                // Any non-empty value other than "one" (case ignored) is shown as delivering each
                // product; an empty policy gives an empty string.
                if (!PickingPolicy.IsEmpty())
                {
                    if (PickingPolicy.EqualsIgnoreCase("one"))
                        PickingPolicyString = LocalizationResources.DeliverAllproduct;
                    else
                        PickingPolicyString = LocalizationResources.DeliverEachproduct;
                }

                return PickingPolicyString;
            }
        }


        [Ignore]
        [JsonProperty("user_id")]
        public object SalePersonObject
        {
            get { return _salePerson; }
            set
            {
                _salePerson = value;
                SalePersonName = string.Empty;
                // Same pair parsing as the other references; a false user shows the localized
                // "Undefined" text.
                if (!bool.TryParse(_salePerson.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_salePerson.ToString());
                    if (_array?.Count > 0)
                    {
                        // For [9, "Sales Rep"] this sets SalePersonId to 9 and SalePersonName to
                        // "Sales Rep". A false value afterwards keeps id 9 but shows Undefined as
                        // the name.
                        SalePersonId = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            SalePersonName = _array[1].ToString();
                    }
                }
                else {
                    SalePersonName = LocalizationResources.Undefined;
                }
            }

        }

        [JsonIgnore]
        public int SalePersonId { get; set; }

        [JsonIgnore]
        public string SalePersonName { get; set; }


        [Ignore]
        [JsonProperty("team_id")]
        public object SaleChannelObject
        {
            get { return _saleChannel; }
            set
            {
                _saleChannel = value;
                SaleChannelName = string.Empty;
                // A false team leaves SaleChannelName empty, with no Undefined fallback like the
                // one the salesperson has.
                if (!bool.TryParse(_saleChannel.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_saleChannel.ToString());
                    if (_array?.Count > 0)
                    {
                        SaleChannelId = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            SaleChannelName = _array[1].ToString();
                    }
                }
            }

        }

        [JsonIgnore]
        public int SaleChannelId { get; set; }

        [JsonIgnore]
        public string SaleChannelName { get; set; }

        /// <summary>
        /// Backs CustomerReference in the same way that validityDateStr backs ValidityDate, so a
        /// null reference reads back as the result of ToEmptyString.
        /// </summary>
        string customerReference { get; set; }
        [JsonProperty("client_order_ref")]
        public string CustomerReference { get { return customerReference.ToEmptyString(); } set { customerReference = value; } }

        [JsonProperty("note")]
        public string Note { get; set; }

        /// <summary>
        /// This is the text column behind ActivityIds. A row reloaded from SQLite rebuilds the list
        /// from it on each read.
        /// </summary>
        [JsonIgnore]
        public string strActivityIds { get; set; }

        [Ignore]
        [JsonProperty("activity_ids")]
        public List<int> ActivityIds
        {
            get { return Helpers.Extensions.StringEmptyOrNull(strActivityIds) ? null : strActivityIds.Deserialize<List<int>>(); }
            set { strActivityIds = value.Serialize(); }
        }

        [JsonProperty("invoice_status")]
        public string InvoiceStatus { get; set; }

    }
}
