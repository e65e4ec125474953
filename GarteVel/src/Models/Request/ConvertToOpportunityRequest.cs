/*
 * Request body for converting a lead to an opportunity; each property is serialized under its
 * JsonProperty key, with SaleChannelId sent as team_id.
 */
using Newtonsoft.Json;
using System;

namespace GarteVel.Models.Request
{
    public class ConvertToOpportunityRequest
    {
        /// <summary>
        /// Read-only and fixed, so the name key is always sent as convert.
        /// </summary>
        [JsonProperty("name")]
        public string Name {
            get {
                return "convert";
            }
        }
        [JsonProperty("user_id")]
        public int UserId { get; set; }
        [JsonProperty("partner_id")]
        public int PartnerId { get; set; }
        [JsonProperty("team_id")]
        public int SaleChannelId { get; set; }
        [JsonProperty("action")]
        public string Action { get; set; }
    }
}
