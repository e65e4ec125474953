/*
 * Request model for creating a sales opportunity. Its C# property names differ from the snake_case
 * keys they are written under, for example JobPosition goes out as "function". Properties are
 * mapped to wire keys only through Newtonsoft JsonProperty attributes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace GarteVel.Models.Request
{
    public class CreateOpportunityRequest
    {
        [JsonProperty("partner_id")]
        public int PartnerID { get; set; }
        [JsonProperty("stage_id")]
        public int StageID { get; set; }
        [JsonProperty("function")]
        public string JobPosition { get; set; }
        /// <summary>
        /// Sales team and salesperson are identified by integer ids, sent as team_id and user_id.
        /// </summary>
        [JsonProperty("team_id")]
        public int SaleChannelId { get; set; }
        [JsonProperty("user_id")]
        public int SalePersonId { get; set; }
        [JsonProperty("active")]
        public bool Active { get; set; }
        [JsonProperty("probability")]
        public double Probability { get; set; }
        [JsonProperty("priority")]
        public string Priority { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("planned_revenue")]
        public double PlannedRevenue { get; set; }
        [JsonProperty("email_from")]
        public string Email { get; set; }
        [JsonProperty("phone")]
        public string Phone { get; set; }
        /// <summary>
        /// The closing date travels as a plain string, and nothing here checks its format.
        /// </summary>
        [JsonProperty("date_deadline")]
        public string ClosingDate { get; set; }
        [JsonProperty("partner_name")]
        public string CustomerName { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("street")]
        public string Street { get; set; }
        [JsonProperty("contact_name")]
        public string ContactName { get; set; }
        [JsonProperty("mobile")]
        public string Mobile { get; set; }
        [JsonProperty("website")]
        public string Website { get; set; }
        /// <summary>
        /// JsonIgnore keeps TagIds out of serialized output entirely, so the tag_ids name on the
        /// next line has no effect while it stays.
        /// </summary>
        [JsonIgnore]
        [JsonProperty("tag_ids")]
        public List<int> TagIds { get; set; }
        [JsonProperty("street2")]
        public string Street2 { get; set; }
        [JsonProperty("city")]
        public string City { get; set; }
        /// <summary>
        /// StateId and CountryId are non-nullable ints, so an unset value is 0 rather than absent.
        /// </summary>
        [JsonProperty("state_id")]
        public int StateId { get; set; }
        [JsonProperty("zip")]
        public string ZipCode { get; set; }
        [JsonProperty("country_id")]
        public int CountryId { get; set; }
    }
}
