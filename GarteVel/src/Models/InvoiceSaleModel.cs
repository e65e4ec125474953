/*
 * Maps one sales invoice between JSON and a SQLite table keyed by Id, with the same shape as the
 * purchase invoice model. Linked records come in as objects whose setters split JSON array text of
 * a numeric id and a display name into separate id and name properties. [Ignore] keeps those raw
 * objects out of the table, while JsonIgnore keeps the derived properties out of JSON. Date
 * setters produce a month-and-year label in a companion string field. Every parsing setter calls
 * ToString on the assigned value, so each needs a non-null value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using SQLite;
using GarteVel.LocalizeStrings;
using GarteVel.Helpers;

namespace GarteVel.Models
{
    public class InvoiceSaleModel
    {
        /// <summary>
        /// Primary key of the SQLite table, taken from the JSON id.
        /// </summary>
        [PrimaryKey]
        [JsonProperty("id")]
        public int Id { get; set; }

        private string invoicenumber { get; set; }

        [JsonProperty("number")]
        public string number { get { return invoicenumber.ToEmptyString(); } set { invoicenumber = value; } }

        [JsonProperty("type")]
        public string type { get; set; }

        private Object _journal;

        [Ignore]
        [JsonProperty("journal_id")]
        public Object journalObject { get { return _journal; } set { _journal = value; JournaName = string.Empty;
                // A boolean text such as false skips parsing. With no else branch, JournaName
                // stays empty and JournaId keeps whatever it held before.
                bool myValue; bool re = bool.TryParse(_journal.ToString(), out myValue);
                if (!re)
                {
                    // For the text [2,"Sales"], JournaId becomes 2 and JournaName becomes Sales.
                    // Text that is neither a boolean nor a JSON array makes JArray.Parse throw.
                    JArray jsonval = JArray.Parse(_journal.ToString());
                    if (jsonval?.Count > 0)
                    {
                        // Convert.ToInt32 throws a FormatException if the first element's text is
                        // not a number.
                        JournaId = Convert.ToInt32(jsonval[0].ToString());
                        if (jsonval?.Count > 1)
                            JournaName = jsonval[1].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Set only by the journalObject setter, never read from JSON directly.
        /// </summary>
        [JsonIgnore]
        public int JournaId { get; set; }

        [JsonIgnore]
        public string JournaName { get; set; }

        private string origin { get; set; }

        [JsonProperty("origin")]
        public string Origin { get { return origin.ToEmptyString(); } set { origin = value; } }

        private Object _currency;

        [Ignore]
        [JsonProperty("currency_id")]
        public Object currency_id { get { return _currency; } set { _currency = value; currencyName = string.Empty;
                // Pair parsing into currencyid and currencyName; a boolean leaves currencyName
                // empty and currencyid unchanged.
                bool myValue; bool re = bool.TryParse(_currency.ToString(), out myValue);
                if (!re)
                {
                    JArray jsonval = JArray.Parse(_currency.ToString());
                    if (jsonval?.Count > 0)
                    {
                        currencyid = Convert.ToInt32(jsonval[0].ToString());
                        if (jsonval?.Count > 1)
                            currencyName = jsonval[1].ToString();
                    }
                }
            }
        }

        [JsonIgnore]
        public int currencyid { get; set; }

        [JsonIgnore]
        public string currencyName { get; set; }

        private Object _user;

        [Ignore]
        [JsonProperty("user_id")]
        public Object userObject { get { return _user; } set { _user = value; userName = string.Empty;
                // A boolean value sets userName to the localized Undefined text, unlike the
                // journal, currency, company and company currency setters, which leave their name
                // empty.
                bool myValue; bool re = bool.TryParse(_user.ToString(), out myValue);
                if (!re)
                {
                    JArray jsonval = JArray.Parse(_user.ToString());
                    if (jsonval?.Count > 0)
                    {
                        userId = Convert.ToInt32(jsonval[0].ToString());
                        if (jsonval?.Count > 1)
                            userName = jsonval[1].ToString();
                    }
                }
                else
                    userName = LocalizationResources.Undefined;
            }
        }

        [JsonIgnore]
        public int userId { get; set; }

        [JsonIgnore]
        public string userName { get; set; }

        private Object _team;

        [Ignore]
        [JsonProperty("team_id")]
        public Object teamObject { get { return _team; } set { _team = value; teamName = string.Empty;
                // Same as userObject: [6,"West"] yields teamId 6 and teamName West, and a boolean
                // yields the localized Undefined text.
                bool myValue; bool re = bool.TryParse(_team.ToString(), out myValue);
                if (!re)
                {
                    JArray jsonval = JArray.Parse(_team.ToString());
                    if (jsonval?.Count > 0)
                    {
                        teamId = Convert.ToInt32(jsonval[0].ToString());
                        if (jsonval?.Count > 1)
                            teamName = jsonval[1].ToString();
                    }
                }
                else
                    teamName = LocalizationResources.Undefined;
            }
        }

        [JsonIgnore]
        public int teamId { get; set; }

        [JsonIgnore]
        public string teamName { get; set; }

        private string reference { get; set; }

        [JsonProperty("reference")]
        public string Reference { get { return reference.ToEmptyString(); } set { reference = value; } }

        private Object _Company;

        [Ignore]
        [JsonProperty("company_id")]
        public Object companyobject { get { return _Company; } set { _Company = value; companyName = string.Empty;
                // No else branch: a boolean company value leaves companyName empty and companyid
                // as before.
                bool myValue; bool re = bool.TryParse(_Company.ToString(), out myValue);
                if (!re)
                {
                    JArray jsonval = JArray.Parse(_Company.ToString());
                    if (jsonval?.Count > 0)
                    {
                        companyid = Convert.ToInt32(jsonval[0].ToString());
                        if (jsonval?.Count > 1)
                            companyName = jsonval[1].ToString();
                    }
                }
            }
        }

        [JsonIgnore]
        public int companyid { get; set; }

        [JsonIgnore]
        public string companyName { get; set; }

        [JsonProperty("amount_total_signed")]
        public double amount_total_signed { get; set; }

        private Object _date_invoice { get; set; }

        [Ignore]
        [JsonProperty("date_invoice")]
        public Object DateInvoice { get { return _date_invoice; } set { _date_invoice = value;
                // Keeps the raw value in _date_invoice and clears both text fields. Only
                // date_invoice1 is filled afterward; date_invoice stays empty within this class.
                date_invoice1 = string.Empty;
                date_invoice = string.Empty;
                bool myValue; bool re = bool.TryParse(_date_invoice.ToString(), out myValue);
                // Non-boolean values pass through Convert.ToDateTime, which throws on unreadable
                // text. MMMMM yyyy yields the full month name in the current culture, a space, and
                // the four-digit year.
                if (!re)
                    date_invoice1 = Convert.ToDateTime(value).ToString("MMMMM yyyy");
                else
                    date_invoice1 = LocalizationResources.Undefined;
            }
        }

        [JsonIgnore]
        public string date_invoice;

        [JsonIgnore]
        public string date_invoice1;

        [JsonProperty("state")]
        public string state { get; set; }

        private string name { get; set; }

        /// <summary>
        /// Unlike the purchase model, the name goes through the private name property and
        /// ToEmptyString.
        /// </summary>
        [JsonProperty("name")]
        public string Nmae { get { return name.ToEmptyString(); } set { name = value; } }

        [JsonProperty("residual_signed")]
        public double residual_signed { get; set; }

        private Object _datedue { get; set; }

        [Ignore]
        [JsonProperty("date_due")]
        public Object duedate { get { return _datedue; } set { _datedue = value;
                // Mirrors DateInvoice: DueDate1 holds the month-and-year label or the localized
                // Undefined text, while DueDate is only cleared.
                DueDate1 = string.Empty;
                DueDate = string.Empty;
                bool myValue; bool re = bool.TryParse(_datedue.ToString(), out myValue);
                if (!re)
                    DueDate1 = Convert.ToDateTime(value).ToString("MMMMM yyyy");
                else
                    DueDate1 = LocalizationResources.Undefined;
            }
        }

        [JsonIgnore]
        public string DueDate;

        [JsonIgnore]
        public string DueDate1;

        private Object _partner;
        [Ignore]
        [JsonProperty("partner_id")]
        public Object partnerobject { get { return _partner; } set { _partner = value; PartnerName = string.Empty;
                // Pair parsing into PartnerId and PartnerName; a boolean gives the localized
                // Undefined name and leaves PartnerId unchanged.
                bool myValue; bool re = bool.TryParse(_partner.ToString(), out myValue);
                if (!re)
                {
                    JArray jsonval = JArray.Parse(_partner.ToString());
                    if (jsonval?.Count > 0)
                    {
                        PartnerId = Convert.ToInt32(jsonval[0].ToString());
                        if (jsonval?.Count > 1)
                            PartnerName = jsonval[1].ToString();
                    }
                }
                else
                    PartnerName = LocalizationResources.Undefined;
            }
        }

        [JsonIgnore]
        public int PartnerId { get; set; }

        [JsonIgnore]
        public string PartnerName { get; set; }

        private Object _commercial_partner_id;

        [Ignore]
        [JsonProperty("commercial_partner_id")]
        public Object commercialpartnerObject { get { return _commercial_partner_id; } set { _commercial_partner_id = value; commercialpartnerName = string.Empty;
                // Handled like partnerobject, filling commercialpartnerId and
                // commercialpartnerName, with Undefined for a boolean.
                bool myValue; bool re = bool.TryParse(_commercial_partner_id.ToString(), out myValue);
                if (!re)
                {
                    JArray jsonval = JArray.Parse(_commercial_partner_id.ToString());
                    if (jsonval?.Count > 0)
                    {
                        commercialpartnerId = Convert.ToInt32(jsonval[0].ToString());
                        if (jsonval?.Count > 1)
                            commercialpartnerName = jsonval[1].ToString();
                    }
                }
                else
                    commercialpartnerName = LocalizationResources.Undefined;
            }
        }

        [JsonIgnore]
        public int commercialpartnerId { get; set; }

        [JsonIgnore]
        public string commercialpartnerName { get; set; }

        private Object _company_currency_id;

        [Ignore]
        [JsonProperty("company_currency_id")]
        public Object company_currency_id { get { return _company_currency_id; } set { _company_currency_id = value; companycurrencyName = string.Empty;
                // No else branch: a boolean leaves companycurrencyName empty and companycurrencyId
                // at its earlier value.
                bool myValue; bool re = bool.TryParse(_company_currency_id.ToString(), out myValue);
                if (!re)
                {
                    JArray jsonval = JArray.Parse(_company_currency_id.ToString());
                    if (jsonval?.Count > 0)
                    {
                        companycurrencyId = Convert.ToInt32(jsonval[0].ToString());
                        if (jsonval?.Count > 1)
                            companycurrencyName = jsonval[1].ToString();
                    }
                }
            }
        }

        [JsonIgnore]
        public int companycurrencyId { get; set; }

        [JsonIgnore]
        public string companycurrencyName { get; set; }
    }
}
