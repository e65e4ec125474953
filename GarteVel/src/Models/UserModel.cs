/*
 * Holds the signed-in user from the login reply: session id, ids, name and context. TimeZone reads
 * the context's time zone, and ImageUrl builds the avatar address from UId.
 */
using GarteVel.Helpers;
using Newtonsoft.Json;
using SQLite;
using System;

namespace GarteVel.Models
{
    public class UserModel
    {
        UserContext _userContext;

        public string Username { get; set; }


        [JsonProperty("session_id")]
        public string SessionId { get; set; }

        public string Name { get; set; }

        public int UId { get; set; }

        [JsonProperty("partner_id")]
        public int PartnerId { get; set; }

        public string TimeZone {
            get {
                // When no user context was received, the time zone falls back to "Asia/Kolkata".
                // With a context present, its TZ is returned even if that is null.
                if (this.UserContext == null)
                {
                    return "Asia/Kolkata";
                }
                return this.UserContext.TZ;
            }
        }

        /// <summary>
        /// The nested context is marked Ignore, so it is not a column in SQLite storage.
        /// </summary>
        [Ignore]
        [JsonProperty("user_context")]
        public UserContext UserContext
        {
            get { return _userContext; }
            set
            {
                _userContext = value;
            }
        }


        [JsonIgnore]
        public string ImageUrl
        {
            get
            {
                // With UId 9 this gives APIImagePath followed by
                // "?model=res.users&id=9&field=image_small", which is then passed through
                // ToSessionApplied.
                return string.Format("{0}?model=res.users&id={1}&field=image_small", Configuration.APIImagePath, this.UId).ToSessionApplied();
            }
        }
    }
}
