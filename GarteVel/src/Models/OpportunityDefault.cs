/*
 * Json.NET models for opportunity records, customer assignment payloads, stage group-by rows and
 * partner ledger defaults, mapping server JSON onto typed properties. A recurring pattern takes a
 * raw field that is either a boolean or an array of id and display name and keeps the raw object.
 * Its setter then splits it into a separate id and name. The raw object carries the SQLite Ignore
 * attribute and the split id and name carry JsonIgnore, so the table keeps the split values and
 * the wire form keeps the raw one. Other setters turn selection text into enum values or date text
 * into DateTime, and these derived properties change only when the raw property is assigned.
 */
using Newtonsoft.Json;
using System;
using SQLite;
using Newtonsoft.Json.Linq;
using GarteVel.Helpers;
namespace GarteVel.Models
{
    /// <summary>
    /// Contact and address defaults for an opportunity. Each text property wraps a private backing
    /// property and returns it through ToEmptyString, and the public wrapper carries the
    /// JsonProperty name, so the JSON key decides which field is filled, not the backing name.
    /// </summary>
    public class OpportunityDefault
    {
        string mobile { get; set; }
        [JsonProperty("mobile")]
        public string Mobile
        {
            get { return mobile.ToEmptyString(); }
            set { mobile = value; }
        }

        string contactname { get; set; }
        [JsonProperty("contact_name")]
        public string ContactName
        {
            get { return contactname.ToEmptyString(); }
            set { contactname = value; }
        }

        /// <summary>
        /// The JSON key function is exposed as JobPosition, so renaming this property keeps the
        /// mapping only as long as the attribute stays.
        /// </summary>
        string function { get; set; }
        [JsonProperty("function")]
        public string JobPosition
        {
            get { return function.ToEmptyString(); }
            set { function = value; }
        }

        string website { get; set; }
        /// <summary>
        /// There is no JsonProperty here or on Phone, Street, Street2, Zip and City, so Json.NET
        /// matches these by property name, without regard to case when reading.
        /// </summary>
        public string Website
        {
            get { return website.ToEmptyString(); }
            set { website = value; }
        }

        string partner_name { get; set; }
        [JsonProperty("partner_name")]
        public string PartnerName
        {
            get { return partner_name.ToEmptyString(); }
            set { partner_name = value; }
        }

        string email_from { get; set; }
        [JsonProperty("email_from")]
        public string EmailFrom
        {
            get { return email_from.ToEmptyString(); }
            set { email_from = value; }
        }

        string phone { get; set; }
        public string Phone
        {
            get { return phone.ToEmptyString(); }
            set { phone = value; }
        }

        string street { get; set; }
        public string Street
        {
            get { return street.ToEmptyString(); }
            set { street = value; }
        }

        string street2 { get; set; }
        public string Street2
        {
            get { return street2.ToEmptyString(); }
            set { street2 = value; }
        }

        string zip { get; set; }
        public string Zip
        {
            get { return zip.ToEmptyString(); }
            set { zip = value; }
        }

        string city { get; set; }
        public string City
        {
            get { return city.ToEmptyString(); }
            set { city = value; }
        }

        /// <summary>
        /// Raw country value as received. Ignore keeps this object out of the SQLite mapping,
        /// leaving CountryId and CountryName as the stored form.
        /// </summary>
        private object _country;
        [Ignore]
        [JsonProperty("country_id")]
        public object Country
        {
            get
            { return _country; }
            set
            {
                _country = value;
                bool b;
                // The value's text is tested as a boolean first, so a JSON false or true stops
                // here and leaves CountryId and CountryName as they were. Any other text is parsed
                // as a JSON array: [21, "Belgium"] gives CountryId 21 and CountryName "Belgium",
                // and a one-element array sets only the id.
                if (!Boolean.TryParse(_country.ToString(), out b))
                {
                    var customfieldarray = JArray.Parse(_country.ToString());
                    if (customfieldarray?.Count > 0)
                    {
                        // Convert.ToInt32 reads the first element's text, so the first element has
                        // to be a number in int range.
                        CountryId = Convert.ToInt32(customfieldarray[0].ToString());
                        if (customfieldarray?.Count > 1)
                            CountryName = customfieldarray[1].ToString();
                    }
                }
            }
        }

        [JsonIgnore]
        public int CountryId
        {
            get;
            set;
        }

        [JsonIgnore]
        public string CountryName
        {
            get;
            set;
        }

        /// <summary>
        /// Raw state value, in the same boolean-or-array shape as Country.
        /// </summary>
        private object _state;
        [Ignore]
        [JsonProperty("state_id")]
        public object State
        {
            get
            { return _state; }
            set
            {
                _state = value;
                // Unlike the Country setter, this clears the name first. A boolean value therefore
                // ends with an empty StateName while StateId keeps its earlier value.
                StateName = string.Empty;

                bool b;
                if (!Boolean.TryParse(_state.ToString(), out b))
                {
                    var customfieldarray = JArray.Parse(_state.ToString());
                    if (customfieldarray?.Count > 0)
                    {
                        StateId = Convert.ToInt32(customfieldarray[0].ToString());
                        if (customfieldarray?.Count > 1)
                            StateName = customfieldarray[1].ToString();
                    }
                }
            }
        }

        [JsonIgnore]
        public int StateId
        {
            get;
            set;
        }

        [JsonIgnore]
        public string StateName
        {
            get;
            set;
        }

        /// <summary>
        /// Computed address line for display. It is neither stored nor serialized.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string Location
        {
            get
            {
                // Joins Street, Street2, City, StateName and CountryName in that order, skipping
                // empty parts and putting ", " only between parts that are present. Street "Main
                // 1", City "Gent" and CountryName "Belgium" give "Main 1, Gent, Belgium", and when
                // every part is empty the result is an empty string.
                var loc = string.Empty;
                if (!string.IsNullOrEmpty(Street.ToEmptyString()))
                {
                    loc += Street.ToEmptyString();
                }
                if (!string.IsNullOrEmpty(Street2.ToEmptyString()))
                {
                    loc += (loc.Length > 0 ? ", " : string.Empty) + Street2.ToEmptyString();
                }
                if (!string.IsNullOrEmpty(City.ToEmptyString()))
                {
                    loc += (loc.Length > 0 ? ", " : string.Empty) + City.ToEmptyString();
                }
                if (!string.IsNullOrEmpty(StateName.ToEmptyString()))
                {
                    loc += (loc.Length > 0 ? ", " : string.Empty) + StateName.ToEmptyString();
                }
                if (!string.IsNullOrEmpty(CountryName.ToEmptyString()))
                {
                    loc += (loc.Length > 0 ? ", " : string.Empty) + CountryName.ToEmptyString();
                }
                return loc;
            }
        }
    }

    /// <summary>
    /// Payload naming a customer and the opportunities to assign. partner_id is filled only through
    /// partner_idboll, because the server value may be false instead of a number.
    /// </summary>
    public class OpportunityCustomerModel
    {
        [JsonProperty("opportunity_ids")]
        public System.Collections.Generic.List<int> opportunity_ids { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("user_id")]
        public int user_id { get; set; }
        /// <summary>
        /// JsonIgnore leaves the JSON partner_id key to partner_idboll, so this int is only ever
        /// derived from it or set in code.
        /// </summary>
        [JsonIgnore]
        public int partner_id { get; set; }

        private object _partner_idboll;
        [Ignore]
        [JsonProperty("partner_id")]
        public object partner_idboll
        {
            get
            {
                return _partner_idboll;
            }
            set
            {
                // partner_id is reset to 0 on every set, so null or false leaves 0.
                // false.ToString() is "False", which matches a JSON boolean false read as bool.
                // Any other value is read as an unsigned 64-bit number and cast to int, so "42"
                // gives 42.
                _partner_idboll = value;
                partner_id = 0;
                if (value != null)
                {
                    if (value.ToString() != false.ToString())
                    {
                        partner_id = (int)Convert.ToUInt64(value.ToString());
                    }
                }
            }
        }
        [JsonProperty("team_id")]
        public int team_id { get; set; }
        [JsonProperty("action")]
        public string action { get; set; }
    }

    /// <summary>
    /// One row of a group-by-stage result. Each object property from State through source, plus
    /// lostreason, stores into the same _state field and writes the same StateId and StateName.
    /// Whichever of them is assigned last therefore decides what all their getters return and what
    /// StateName holds. create_date and dateDeadline keep their own fields but also overwrite
    /// StateName.
    /// </summary>
    public class OpportunityGroupByStagesModel
    {
        [JsonProperty("planned_revenue")]
        public object planned_revenue { get; set; }
        [Ignore]
        [JsonProperty("stage_id_count")]
        public int stage_id_count { get; set; }

        [JsonProperty("__domain")]
        public System.Collections.Generic.List<object> domain { get; set; }

        private object _state;
        [Ignore]
        [JsonProperty("stage_id")]
        public object State
        {
            get
            { return _state; }
            set
            {
                _state = value;
                // StateName is cleared, then taken from the array's second element. When the
                // value's text parses as a boolean it becomes the literal "Undefined" instead, and
                // StateId keeps its earlier value.
                StateName = string.Empty;

                bool b;
                if (!Boolean.TryParse(_state.ToString(), out b))
                {
                    var customfieldarray = JArray.Parse(_state.ToString());
                    if (customfieldarray?.Count > 0)
                    {
                        StateId = Convert.ToInt32(customfieldarray[0].ToString());
                        if (customfieldarray?.Count > 1)
                            StateName = customfieldarray[1].ToString();
                    }
                }
                else
                {
                    StateName = "Undefined";
                }
            }
        }

        /// <summary>
        /// Same handling as State for user_id, including the shared field, so reading user returns
        /// the raw value last stored by any of these setters.
        /// </summary>
        [Ignore]
        [JsonProperty("user_id")]
        public object user
        {
            get
            { return _state; }
            set
            {
                _state = value;
                StateName = string.Empty;

                bool b;
                if (!Boolean.TryParse(_state.ToString(), out b))
                {
                    var customfieldarray = JArray.Parse(_state.ToString());
                    if (customfieldarray?.Count > 0)
                    {
                        StateId = Convert.ToInt32(customfieldarray[0].ToString());
                        if (customfieldarray?.Count > 1)
                            StateName = customfieldarray[1].ToString();
                    }
                }
                else
                {
                    StateName = "Undefined";
                }
            }
        }
        /// <summary>
        /// team, Country, campaign, medium and source repeat the same steps on the shared _state,
        /// StateId and StateName.
        /// </summary>
        [Ignore]
        [JsonProperty("team_id")]
        public object team
        {
            get
            { return _state; }
            set
            {
                _state = value;
                StateName = string.Empty;

                bool b;
                if (!Boolean.TryParse(_state.ToString(), out b))
                {
                    var customfieldarray = JArray.Parse(_state.ToString());
                    if (customfieldarray?.Count > 0)
                    {
                        StateId = Convert.ToInt32(customfieldarray[0].ToString());
                        if (customfieldarray?.Count > 1)
                            StateName = customfieldarray[1].ToString();
                    }
                }
                else
                {
                    StateName = "Undefined";
                }
            }
        }
        [Ignore]
        [JsonProperty("country_id")]
        public object Country
        {
            get
            { return _state; }
            set
            {
                _state = value;
                StateName = string.Empty;

                bool b;
                if (!Boolean.TryParse(_state.ToString(), out b))
                {
                    var customfieldarray = JArray.Parse(_state.ToString());
                    if (customfieldarray?.Count > 0)
                    {
                        StateId = Convert.ToInt32(customfieldarray[0].ToString());
                        if (customfieldarray?.Count > 1)
                            StateName = customfieldarray[1].ToString();
                    }
                }
                else
                {
                    StateName = "Undefined";
                }
            }
        }
        [Ignore]
        [JsonProperty("campaign_id")]
        public object campaign
        {
            get
            { return _state; }
            set
            {
                _state = value;
                StateName = string.Empty;

                bool b;
                if (!Boolean.TryParse(_state.ToString(), out b))
                {
                    var customfieldarray = JArray.Parse(_state.ToString());
                    if (customfieldarray?.Count > 0)
                    {
                        StateId = Convert.ToInt32(customfieldarray[0].ToString());
                        if (customfieldarray?.Count > 1)
                            StateName = customfieldarray[1].ToString();
                    }
                }
                else
                {
                    StateName = "Undefined";
                }
            }
        }
        [Ignore]
        [JsonProperty("medium_id")]
        public object medium
        {
            get
            { return _state; }
            set
            {
                _state = value;
                StateName = string.Empty;

                bool b;
                if (!Boolean.TryParse(_state.ToString(), out b))
                {
                    var customfieldarray = JArray.Parse(_state.ToString());
                    if (customfieldarray?.Count > 0)
                    {
                        StateId = Convert.ToInt32(customfieldarray[0].ToString());
                        if (customfieldarray?.Count > 1)
                            StateName = customfieldarray[1].ToString();
                    }
                }
                else
                {
                    StateName = "Undefined";
                }
            }
        }
        [Ignore]
        [JsonProperty("source_id")]
        public object source
        {
            get
            { return _state; }
            set
            {
                _state = value;
                StateName = string.Empty;

                bool b;
                if (!Boolean.TryParse(_state.ToString(), out b))
                {
                    var customfieldarray = JArray.Parse(_state.ToString());
                    if (customfieldarray?.Count > 0)
                    {
                        StateId = Convert.ToInt32(customfieldarray[0].ToString());
                        if (customfieldarray?.Count > 1)
                            StateName = customfieldarray[1].ToString();
                    }
                }
                else
                {
                    StateName = "Undefined";
                }
            }
        }

        private string objcreatedate;
        [Ignore]
        [JsonProperty("create_date:month")]
        public string create_date
        {
            get
            { return objcreatedate; }
            set
            {
                // create_date:month is a plain string whose text becomes StateName directly,
                // except boolean text, which gives "Undefined". Its getter reads objcreatedate,
                // not _state.
                objcreatedate = value;
                StateName = string.Empty;
                bool b;
                if (!Boolean.TryParse(objcreatedate.ToString(), out b))
                {
                    StateName = objcreatedate.ToString();
                }
                else
                {
                    StateName = "Undefined";
                }
            }
        }
        private object objdateDeadline;
        [Ignore]
        [JsonProperty("date_deadline")]
        public object dateDeadline
        {
            get
            { return objdateDeadline; }
            set
            {
                objdateDeadline = value;
                StateName = string.Empty;
                bool b;
                // Boolean text maps to the localized Undefined resource rather than the literal
                // used by the setters above. Any other text is shown as it is, and the exact text
                // false is also mapped to the localized Undefined.
                if (!Boolean.TryParse(objdateDeadline.ToString(), out b))
                {
                    StateName = objdateDeadline.ToString().Equals("false") ? LocalizeStrings.LocalizationResources.Undefined : objdateDeadline.ToString();
                }
                else
                {
                    StateName = LocalizeStrings.LocalizationResources.Undefined;
                }
            }
        }
        [Ignore]
        [JsonProperty("lost_reason")]
        public object lostreason
        {
            get
            { return _state; }
            set
            {
                _state = value;
                StateName = string.Empty;

                bool b;
                if (!Boolean.TryParse(_state.ToString(), out b))
                {
                    var customfieldarray = JArray.Parse(_state.ToString());
                    if (customfieldarray?.Count > 0)
                    {
                        StateId = Convert.ToInt32(customfieldarray[0].ToString());
                        if (customfieldarray?.Count > 1)
                            StateName = customfieldarray[1].ToString();
                    }
                }
                else
                {
                    // lost_reason uses the Opportunity_Undefined resource for boolean values, a
                    // different text from the other properties.
                    StateName = LocalizeStrings.LocalizationResources.Opportunity_Undefined;
                }
            }
        }
        /// <summary>
        /// Written by the array-valued setters above. If no array is ever assigned it stays 0.
        /// </summary>
        [JsonIgnore]
        public int StateId
        {
            get;
            set;
        }

        [JsonIgnore]
        public string StateName
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Wrapper for a response whose value key holds the opportunity defaults.
    /// </summary>
    public class OpportunityDefaultModel
    {
        public OpportunityDefault value { get; set; }
    }

    public class PartnerLedgerModel
    {
        
    }

    /// <summary>
    /// Report defaults for a partner ledger. Raw server text for target move and result selection
    /// is turned into enum values, and journal_ids is unpacked into a flat id list. Date text is
    /// exposed as DateTime, with open-ended limits when it is empty.
    /// </summary>
    public class PartnerLedgerDefaults
    {
        string _target_move;
        [Ignore]
        [JsonProperty("target_move")]
        public string target_move
        {
            get
            {
                return _target_move;
            }
            set
            {
                _target_move = value;
                bool b;
                // Null text fails TryParse and is then skipped by the empty check, and boolean
                // text is skipped as well, so TargetMove keeps its previous value. Otherwise the
                // comparison ignores case: "Posted" gives posted, and any other text, unknown
                // values included, gives all.
                if (!Boolean.TryParse(_target_move?.ToString(), out b))
                {
                    if (!string.IsNullOrEmpty(_target_move))
                    {
                        TargetMove = _target_move.ToLower() == patnerLedgerTargetMoves.posted.ToString().ToLower() ? patnerLedgerTargetMoves.posted : patnerLedgerTargetMoves.all;
                    }
                }
            }
        }
        [JsonIgnore]
        public patnerLedgerTargetMoves TargetMove
        {
            get;
            set;
        }
        System.Collections.Generic.List<System.Collections.Generic.List<object>> _journal_id;
        [Ignore]
        [JsonProperty("journal_ids")]
        public System.Collections.Generic.List<System.Collections.Generic.List<object>> journal_ids
        {
            get
            {
                return _journal_id;
            }
            set
            {
                _journal_id = value;
                bool b;
                // Expects a list of lists and reads only the third element of the first inner
                // list, deserializing its text into Journal_Id_List. [[6, 0, [3, 5]]] gives [3,
                // 5]. An empty outer list, a first list with fewer than three elements or a null
                // third element leaves Journal_Id_List unchanged.
                if (!Boolean.TryParse(_journal_id?.ToString(), out b))
                {
                    if (_journal_id?.Count > 0)
                    {
                        if (_journal_id[0]?.Count > 2)
                        {
                            var arrayData = _journal_id[0][2];
                            if (arrayData != null)
                            {
                                var journalidlist = arrayData.ToString().Deserialize<System.Collections.Generic.List<int>>();
                                Journal_Id_List = journalidlist;
                            }
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public System.Collections.Generic.List<int> Journal_Id_List
        {
            get;
            set;
        }
        string _result_selection;
        [Ignore]
        [JsonProperty("result_selection")]
        public string result_selection
        {
            get
            { return _result_selection; }
            set
            {
                _result_selection = value;
                bool b;
                // Null, empty or boolean text leaves ResultSelection unchanged, and the
                // comparisons below ignore case.
                if (!Boolean.TryParse(_result_selection?.ToString(), out b))
                {
                    if (!string.IsNullOrEmpty(_result_selection))
                    {
                        // Falls back to customer_supplier for any text that is neither
                        // customer nor supplier, so an unknown value never throws.
                        ResultSelection = _result_selection.ToLower() == patnerLedgerResultSelection.customer.ToString().ToLower() ? patnerLedgerResultSelection.customer :
                            _result_selection.ToLower() == patnerLedgerResultSelection.supplier.ToString().ToLower() ? patnerLedgerResultSelection.supplier :
                            patnerLedgerResultSelection.customer_supplier;
                    }
                }
            }
        }
        [JsonIgnore]
        public patnerLedgerResultSelection ResultSelection
        {
            get;
            set;
        }
        /// <summary>
        /// Ignore keeps company_id, amount_currency and reconciled out of the SQLite mapping while
        /// Json.NET still reads them.
        /// </summary>
        [Ignore]
        [JsonProperty("company_id")]
        public int company_id { get; set; }
        [Ignore]
        [JsonProperty("amount_currency")]
        public string amount_currency { get; set; }
        [Ignore]
        [JsonProperty("reconciled")]
        public bool reconciled { get; set; }

        /// <summary>
        /// Private backing text for _date_from, so the JSON date_from key reaches it only through
        /// _date_from.
        /// </summary>
        [JsonIgnore]
        string createddate { get; set; }
        [Ignore]
        [JsonProperty("date_from")]
        public string _date_from
        {
            get { return createddate.ToEmptyString(); }
            set { createddate = value; }
        }
        /// <summary>
        /// Parses _date_from with Convert.ToDateTime under the current culture on every read. Empty
        /// text gives DateTime.MinValue, so an unset start places no lower limit. The setter
        /// discards its value, so change the date through _date_from.
        /// </summary>
        [JsonIgnore]
        public DateTime date_from
        {
            get
            {
                if (!string.IsNullOrEmpty(_date_from))
                {
                    return Convert.ToDateTime(_date_from);
                }
                else
                    return DateTime.MinValue;
            }
            set { }
        }

        [JsonIgnore]
        string todate { get; set; }
        [Ignore]
        [JsonProperty("date_to")]
        public string _date_to
        {
            get { return todate.ToEmptyString(); }
            set { todate = value; }
        }
        /// <summary>
        /// Mirrors date_from, except that empty text gives DateTime.MaxValue, so an unset end
        /// places no upper limit. Assignments are likewise discarded.
        /// </summary>
        [JsonIgnore]
        public DateTime date_to
        {
            get
            {
                if (!string.IsNullOrEmpty(_date_to))
                {
                    return Convert.ToDateTime(_date_to);
                }
                else
                    return DateTime.MaxValue;
            }
            set { }
        }
    }

    /// <summary>
    /// Both members are JsonIgnore, so Json.NET neither fills nor writes them and they get their
    /// values only in code.
    /// </summary>
    public class Journal
    {
        [JsonIgnore]
        public int id { get; set; }
        [JsonIgnore]
        public string display_name { get; set; }
    }

}
