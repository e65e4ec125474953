/*
 * Turns one grouped invoice result from JSON into a single StateId and StateName pair. The
 * user_id, team_id and commercial_partner_id fields arrive as a JSON array of an id and a label.
 * The state, date_invoice and date_due fields arrive as plain text. A value that reads as a
 * boolean gives "Undefined". Every setter first clears StateName, so the field assigned last
 * decides the final StateName. The four object-typed properties also share one backing field.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace GarteVel.Models
{
    public class InvoiceSaleGroupByStagesModel
    {
        /// <summary>
        /// Keeps the "__domain" entry from the JSON as a list of raw objects; nothing in this class
        /// reads it.
        /// </summary>
        [JsonProperty("__domain")]
        public List<object> domain { get; set; }

        /// <summary>
        /// One backing field serves user, team, CommercialPartner and State, so each of their
        /// getters returns whatever was last assigned to any of the four.
        /// </summary>
        object _state;
        string objinvoicedate;
        string objduedate;

        /// <summary>
        /// [Ignore] keeps this JSON-bound property out of the SQLite table mapping; the same holds
        /// for each property marked this way below.
        /// </summary>
        [Ignore]
        [JsonProperty("user_id")]
        public object user
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                StateName = string.Empty;

                bool b;

                // A value whose text parses as a boolean, such as a JSON false whose text is
                // "False", counts as no value and gives "Undefined"; any other text goes to
                // JArray.Parse.
                if (!Boolean.TryParse(_state.ToString(), out b))
                {
                    // Example: the text [7, "Sales"] gives StateId 7 and StateName "Sales". An
                    // empty array leaves StateName empty and StateId as it was. Text that is not a
                    // JSON array makes JArray.Parse throw.
                    JArray s = JArray.Parse(_state.ToString());
                    if (s?.Count > 0)
                    {
                        StateId = Convert.ToInt32(s[0].ToString());

                        // A one-element array such as [7] sets only StateId, and StateName stays
                        // the empty string set at the start of the setter.
                        if (s?.Count > 1)
                        {
                            StateName = s[1].ToString();
                        }
                    }
                }
                else
                {
                    StateName = "Undefined";
                }
            }
        }

        [Ignore]
        [JsonProperty("team_id")]
        public object team
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                StateName = string.Empty;

                bool b;

                if (!Boolean.TryParse(_state.ToString(), out b))
                {
                    JArray s = JArray.Parse(_state.ToString());
                    if (s?.Count > 0)
                    {
                        StateId = Convert.ToInt32(s[0].ToString());

                        if (s?.Count > 1)
                        {
                            StateName = s[1].ToString();
                        }
                    }
                }
                else
                {
                    StateName = "Undefined";
                }
            }
        }

        [Ignore]
        [JsonProperty("commercial_partner_id")]
        public object CommercialPartner
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                StateName = string.Empty;

                bool b;

                if (!Boolean.TryParse(_state.ToString(), out b))
                {
                    JArray s = JArray.Parse(_state.ToString());
                    if (s?.Count > 0)
                    {
                        StateId = Convert.ToInt32(s[0].ToString());

                        if (s?.Count > 1)
                        {
                            StateName = s[1].ToString();
                        }
                    }
                }
                else
                {
                    StateName = "Undefined";
                }
            }
        }

        [Ignore]
        [JsonProperty("state")]
        public object State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                StateName = string.Empty;

                bool b;

                // The state text is copied straight into StateName with no array parsing, so
                // StateId keeps whatever an earlier setter stored.
                if (!Boolean.TryParse(_state.ToString(), out b))
                {
                    StateName = value.ToString();
                }
                else
                {
                    StateName = "Undefined";
                }
            }
        }

        [Ignore]
        [JsonProperty("date_invoice")]
        public string Invoice_date
        {
            get
            {
                return objinvoicedate;
            }
            set
            {
                objinvoicedate = value;
                StateName = string.Empty;

                bool b;

                // The date string itself becomes StateName unless it parses as a boolean, in which
                // case StateName is "Undefined".
                if (!Boolean.TryParse(objinvoicedate.ToString(), out b))
                {
                    StateName = objinvoicedate.ToString();
                }
                else
                {
                    StateName = "Undefined";
                }
            }
        }

        [Ignore]
        [JsonProperty("date_due")]
        public string due_date
        {
            get
            {
                return objduedate;
            }
            set
            {
                objduedate = value;
                StateName = string.Empty;

                bool b;

                if (!Boolean.TryParse(objduedate.ToString(), out b))
                {
                    StateName = objduedate.ToString();
                }
                else
                {
                    StateName = "Undefined";
                }
            }
        }

        /// <summary>
        /// Only the array-valued setters write this; JsonIgnore means it is never read from or
        /// written to JSON.
        /// </summary>
        [JsonIgnore]
        public int StateId { get; set; }

        /// <summary>
        /// Every setter overwrites this, so its final value comes from whichever JSON field was
        /// assigned last.
        /// </summary>
        [JsonIgnore]
        public string StateName { get; set; }
    }
}
