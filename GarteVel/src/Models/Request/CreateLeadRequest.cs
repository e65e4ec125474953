/*
 * Request body for creating a lead, as a flat set of properties whose JSON keys come from
 * JsonProperty. Several keys differ from the C# names, such as Email sent as email_from,
 * JobPosition as function, and SaleChannelId as team_id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GarteVel.Models.Request
{
    public class CreateLeadRequest
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("user_id")]
        public int UserId { get; set; }
        [JsonProperty("partner_name")]
        public string PartnerName { get; set; }
        [JsonProperty("street")]
        public string Street { get; set; }
        [JsonProperty("website")]
        public string Website { get; set; }
        [JsonProperty("contact_name")]
        public string ContactName { get; set; }
        [JsonProperty("email_from")]
        public string Email { get; set; }
        [JsonProperty("phone")]
        public string PhoneNumber { get; set; }
        [JsonProperty("priority")]
        public string Priority { get; set; }
        [JsonProperty("function")]
        public string JobPosition { get; set; }
        [JsonProperty("team_id")]
        public int SaleChannelId { get; set; }
        /// <summary>
        /// JsonIgnore makes the serializer skip this list, so no tag_ids key is written despite the
        /// JsonProperty name.
        /// </summary>
        [JsonProperty("tag_ids")]
        [JsonIgnore]
        public List<int> TagIds { get; set; }
        [JsonProperty("street2")]
        public string Street2 { get; set; }
        [JsonProperty("city")]
        public string City { get; set; }
        /// <summary>
        /// Integer ids cannot be null; left unset they hold 0 and, under default serializer
        /// settings, are written as 0.
        /// </summary>
        [JsonProperty("state_id")]
        public int StateId { get; set; }
        [JsonProperty("zip")]
        public string ZipCode { get; set; }
        [JsonProperty("country_id")]
        public int CountryId { get; set; }
        [JsonProperty("mobile")]
        public string Mobile { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        /// <summary>
        /// Sent under the title key as a numeric id, not as text.
        /// </summary>
        [JsonProperty("title")]
        public int TitleId { get; set; }
    }
}
