/*
 * Deserializes quotation defaults and grouped quotation rows from JSON. QuotationDefaultModel
 * reads scalar ids and the order date directly and extracts a list of term ids from the nested
 * terms_conditions value. In QuotationGroupByStagesModel the user_id, partner_id and date_order
 * setters all write StateName, so whichever is assigned last decides it, and user and Customer
 * share _state, so both getters return the same stored value.
 */
using System;
using System.Collections.Generic;
using SQLite;
namespace GarteVel.Models
{
    public class QuotationDefaultModel
    {
        private object accTearmsAndConduction_idStr;

        [Newtonsoft.Json.JsonProperty("state")]
        public string State { get; set; }

        [Newtonsoft.Json.JsonProperty("picking_policy")]
        public string PickingPolicy { get; set; }

        [Newtonsoft.Json.JsonProperty("team_id")]
        public int SalesChannel { get; set; }

        [Newtonsoft.Json.JsonProperty("note")]
        public string Note { get; set; }

        [Newtonsoft.Json.JsonProperty("warehouse_id")]
        public int WareHouseId { get; set; }

        [Newtonsoft.Json.JsonProperty("branch_id")]
        public int BranchId { get; set; }

        [Newtonsoft.Json.JsonProperty("user_id")]
        public int SalesPersonId { get; set; }

        [Newtonsoft.Json.JsonProperty("date_order")]
        public DateTime DateOrder { get; set; }

        [Newtonsoft.Json.JsonProperty("partner_id")]
        public int Partner_id { get; set; }

        [Newtonsoft.Json.JsonProperty("terms_conditions")]
        [Ignore]
        public object TearmsAndConduction_id
        {
            get { return accTearmsAndConduction_idStr; }
            // Expects an array whose first item is itself an array of at least three entries, the
            // third being a list of ints: [[a, b, [3, 4]]] yields TermsAndConductionID [3, 4]. A
            // boolean value, an empty array or a shorter inner array leaves TermsAndConductionID
            // untouched, which is null on a fresh object.
            set
            {
                accTearmsAndConduction_idStr = value;
                if (!(bool.TryParse(accTearmsAndConduction_idStr.ToString(), out bool isStatus)))
                {
                    var jarray = Newtonsoft.Json.Linq.JArray.Parse(accTearmsAndConduction_idStr.ToString());
                    if (jarray?.Count > 0)
                    {
                        if (jarray?.Count>0)
                        {
                            var JarrayConduction = Newtonsoft.Json.Linq.JArray.Parse(jarray[0].ToString());
                            if (JarrayConduction?.Count >=3)
                            {
                                if (JarrayConduction[2]!=null)
                                {
                                    // Created afresh on each assignment, so ids never accumulate
                                    // across assignments; a non-integer item makes the (int) cast
                                    // throw.
                                    TermsAndConductionID = new List<int>();
                                    foreach (var x in JarrayConduction[2])
                                        TermsAndConductionID.Add((int)x);
                                }
                            }
                        }
                    }
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public List<int> TermsAndConductionID { get; set; }
    }

    public class QuotationGroupByStagesModel
    {
        private object _state;
        private string objcreatedate;

        [Newtonsoft.Json.JsonProperty("__domain")]
        public List<object> domain { get; set; }

        [Newtonsoft.Json.JsonProperty("user_id")]
        [Ignore]
        public object user
        {
            get { return _state; }
            // A boolean value sets StateName to "Undefined" and keeps StateId as it was; otherwise
            // an array such as [4, "North"] sets StateId 4 and StateName "North", and a one-item
            // array leaves StateName empty.
            set
            {
                _state = value;
                StateName = string.Empty;
                if (!(bool.TryParse(_state.ToString(), out bool isStatus)))
                {
                    var jarray = Newtonsoft.Json.Linq.JArray.Parse(_state.ToString());
                    if (jarray?.Count > 0)
                    {
                        StateId = Convert.ToInt32(jarray[0].ToString());
                        if (jarray?.Count > 1)
                            StateName = jarray[1].ToString();
                    }
                }
                else
                    StateName = "Undefined";
            }
        }

        [Newtonsoft.Json.JsonProperty("partner_id")]
        [Ignore]
        public object Customer
        {
            get { return _state; }
            // Same parsing as user, writing the same _state, StateId and StateName, so once this
            // runs, reading user returns the partner_id value.
            set
            {
                _state = value;
                StateName = string.Empty;
                if (!(bool.TryParse(_state.ToString(), out bool isStatus)))
                {
                    var jarray = Newtonsoft.Json.Linq.JArray.Parse(_state.ToString());
                    if (jarray?.Count > 0)
                    {
                        StateId = Convert.ToInt32(jarray[0].ToString());
                        if (jarray?.Count > 1)
                            StateName = jarray[1].ToString();
                    }
                }
                else
                    StateName = "Undefined";
            }
        }

        [Newtonsoft.Json.JsonProperty("date_order")]
        [Ignore]
        public string create_date
        {
            get { return objcreatedate; }
            // Copies the date text straight into StateName unless it parses as a boolean, which
            // gives "Undefined"; objcreatedate keeps the raw string for the getter.
            set
            {
                objcreatedate = value;
                StateName = string.Empty;
                if (!(bool.TryParse(objcreatedate.ToString(), out bool isStatus)))
                    StateName = objcreatedate.ToString();
                else
                    StateName = "Undefined";
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public int StateId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string StateName { get; set; }
    }
}
