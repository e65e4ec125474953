/*
 * Turns an account_id JSON value into a numeric id and a name. Assigning AccountObject parses the
 * raw value and fills AccountId and AccountName, which JSON skips; AccountResponse only wraps the
 * model under value.
 */
using System;
using SQLite;

namespace GarteVel.Models
{
    public class AccountIdModel
    {
        private object accountStr;
        [Ignore]
        [Newtonsoft.Json.JsonProperty("account_id")]
        public object AccountObject
        {
            get { return accountStr; }
            // Text that parses as a boolean leaves AccountId unchanged and AccountName empty;
            // otherwise the text must be a JSON array, so [12, "Main"] gives AccountId 12 and
            // AccountName "Main", and a non-numeric first item makes Convert.ToInt32 throw.
            set
            {
                accountStr = value;
                AccountName = "";
                if (!(bool.TryParse(accountStr.ToString(), out bool isStatus)))
                {
                    var jarray = Newtonsoft.Json.Linq.JArray.Parse(accountStr.ToString());
                    if (jarray?.Count > 0)
                    {
                        AccountId = Convert.ToInt32(jarray[0].ToString());
                        if (jarray?.Count > 1)
                            AccountName = jarray[1].ToString();
                    }
                }
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public int AccountId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string AccountName { get; set; }
    }
    public class AccountResponse
    {
        public AccountIdModel value { get; set; }
    }
}
