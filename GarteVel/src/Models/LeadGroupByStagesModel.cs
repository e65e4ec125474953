/*
 * Turns one grouped lead result from JSON into a single StateId and StateName pair. Six relational
 * fields (user_id, team_id, partner_id, campaign_id, medium_id, source_id) each arrive as a JSON
 * array of an id and a label. create_date arrives as plain text. Each setter clears StateName and
 * then fills it from its own value, so the last assignment wins. A value that parses as a boolean
 * yields "Undefined". All six object-typed properties read and write one shared backing field.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace GarteVel.Models
{
    public class LeadGroupByStagesModel
    {
        /// <summary>
        /// Holds the raw "__domain" list from the JSON; no member of this class uses it.
        /// </summary>
        [JsonProperty("__domain")]
        public List<object> domain { get; set; }

        /// <summary>
        /// Shared by user, team, Customer, campaign, medium and source, so reading any of them
        /// returns the value most recently given to any of the six.
        /// </summary>
        object _state;
        string objcreatedate;

        /// <summary>
        /// [Ignore] excludes this property from the SQLite table mapping, as on each other
        /// JSON-bound property here; only domain, StateId and StateName lack it.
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

                // Text that reads as "True" or "False" marks the field as empty and sets StateName
                // to "Undefined"; all other text must be a JSON array.
                if (!Boolean.TryParse(_state.ToString(), out b))
                {
                    // For [12, "Website"], StateId becomes 12 and StateName "Website". For []
                    // neither is set, so StateName stays empty and StateId keeps its old value.
                    // Text that is not array JSON makes the parse throw.
                    JArray s = JArray.Parse(_state.ToString());
                    if (s?.Count > 0)
                    {
                        StateId = Convert.ToInt32(s[0].ToString());

                        // With a single element only the id is taken, so StateName remains the
                        // empty string from the start of the setter.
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

        /// <summary>
        /// The JSON key partner_id maps to the Customer property; it follows the same array rule as
        /// the fields above.
        /// </summary>
        [Ignore]
        [JsonProperty("partner_id")]
        public object Customer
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

        /// <summary>
        /// The campaign, medium and source setters repeat the same id-and-label parsing, each
        /// feeding the same StateId and StateName.
        /// </summary>
        [Ignore]
        [JsonProperty("campaign_id")]
        public object campaign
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
        [JsonProperty("medium_id")]
        public object medium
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
        [JsonProperty("source_id")]
        public object source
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
        [JsonProperty("create_date")]
        public string create_date
        {
            get
            {
                return objcreatedate;
            }
            set
            {
                objcreatedate = value;
                StateName = string.Empty;

                bool b;

                // The creation date text becomes StateName unchanged, and StateId is left
                // untouched. Boolean text instead gives "Undefined".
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

        /// <summary>
        /// Set only from the first element of an array-valued field; JsonIgnore keeps it out of
        /// serialization in both directions.
        /// </summary>
        [JsonIgnore]
        public int StateId { get; set; }

        /// <summary>
        /// Reflects only the last field assigned, because every setter resets it before filling it.
        /// </summary>
        [JsonIgnore]
        public string StateName { get; set; }
    }
}
