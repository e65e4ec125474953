/*
 * Holds one grouped invoice row read from JSON, where linked values arrive either as JSON array
 * text of a numeric id and a display name, or as text that parses as a boolean. The user, team,
 * CommercialPartner and State setters all write one shared backing field, _state, and all set
 * StateName; the first three also set StateId. The two date setters write StateName as well, so
 * whichever of these six setters runs last decides what StateName holds. Each of the six calls
 * ToString on its value, so none accepts null.
 */
using GarteVel.LocalizeStrings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;

namespace GarteVel.Models
{
    public class InvoicePurchaseGroupByStagesModel
    {
        /// <summary>
        /// Raw list deserialized from the __domain key, with its items kept as plain objects.
        /// </summary>
        [JsonProperty("__domain")]
        public List<object> domain { get; set; }

        /// <summary>
        /// Single backing field behind user, team, CommercialPartner and State, so reading any of
        /// them returns the value last assigned to any of them.
        /// </summary>
        private Object _state;

        [Ignore]
        [JsonProperty("user_id")]
        public Object user { get { return _state; } set { _state = value; StateName = string.Empty;
                // Text that parses as a boolean, such as false, skips parsing and gives StateName
                // the literal Undefined. Any other text must be a JSON array, or JArray.Parse
                // throws.
                bool myValue; bool re = bool.TryParse(_state.ToString(), out myValue);
                if (!re)
                {
                    JArray jsonval = JArray.Parse(_state.ToString());
                    if (jsonval?.Count > 0)
                    {
                        // For the text [5,"North"], StateId becomes 5 and StateName becomes North.
                        // An empty array leaves StateName empty and StateId unchanged.
                        StateId = Convert.ToInt32(jsonval[0].ToString());
                        if (jsonval?.Count > 1)
                            StateName = jsonval[1].ToString();
                    }
                }
                else
                    StateName = "Undefined";
            }
        }

        [JsonIgnore]
        public int StateId { get; set; }

        [JsonIgnore]
        public string StateName { get; set; }

        [Ignore]
        [JsonProperty("team_id")]
        public Object team { get { return _state; } set { _state = value; StateName = string.Empty;
                bool myValue; bool re = bool.TryParse(_state.ToString(), out myValue);
                if (!re)
                {
                    // Same parsing as user, writing the same StateId and StateName, so a team
                    // value replaces what the user value produced.
                    JArray jsonval = JArray.Parse(_state.ToString());
                    if (jsonval?.Count > 0)
                    {
                        StateId = Convert.ToInt32(jsonval[0].ToString());
                        if (jsonval?.Count > 1)
                            StateName = jsonval[1].ToString();
                    }
                }
                else
                    StateName = "Undefined";
            }
        }

        [Ignore]
        [JsonProperty("commercial_partner_id")]
        public Object CommercialPartner { get { return _state; } set { _state = value; StateName = string.Empty;
                bool myValue; bool re = bool.TryParse(_state.ToString(), out myValue);
                if (!re)
                {
                    // Overwrites the same StateId and StateName as user and team.
                    JArray jsonval = JArray.Parse(_state.ToString());
                    if (jsonval?.Count > 0)
                    {
                        StateId = Convert.ToInt32(jsonval[0].ToString());
                        if (jsonval?.Count > 1)
                            StateName = jsonval[1].ToString();
                    }
                }
                else
                    StateName = "Undefined";
            }
        }

        [Ignore]
        [JsonProperty("state")]
        public Object State { get { return _state; } set { _state = value; StateName = string.Empty;
                // Unlike the three pair setters, State takes the raw text as StateName without
                // array parsing and leaves StateId as it was.
                bool myValue; bool re = bool.TryParse(_state.ToString(), out myValue);
                if (!re)
                    StateName = value.ToString();
                else
                    StateName = "Undefined";
            }
        }

        private string objinvoicedate;

        [Ignore]
        [JsonProperty("date_invoice")]
        public string Invoice_date { get { return objinvoicedate; } set { objinvoicedate = value; StateName = string.Empty;
                // A date text becomes StateName itself, and a boolean text gives Undefined, so
                // this replaces any name set by the pair setters.
                bool myValue; bool re = bool.TryParse(objinvoicedate.ToString(), out myValue);
                if (!re)
                    StateName = objinvoicedate.ToString();
                else
                    StateName = "Undefined";
            }
        }

        private string objduedate;

        [Ignore]
        [JsonProperty("date_due")]
        public string due_date { get { return objduedate; } set { objduedate = value; StateName = string.Empty;
                // Same as Invoice_date, so whichever of the two date setters runs later leaves its
                // text in StateName.
                bool myValue; bool re = bool.TryParse(objduedate.ToString(), out myValue);
                if (!re)
                    StateName = objduedate.ToString();
                else
                    StateName = "Undefined";
            }
        }
    }
}
