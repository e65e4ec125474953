/*
 * Holds one sales opportunity, both as it arrives from the server as JSON and as it is kept in a
 * local SQLite table. Newtonsoft fills the JSON-named properties. The setters of the object-typed
 * pair properties split each [id, name] array into separate id and name properties, and the date
 * setters derive month-year labels. Properties marked Ignore are not table columns, so the stored
 * row holds the derived ids, names and labels plus the serialized id-list strings. A row read back
 * from the database has those filled while the raw object properties stay null, and Tags joins
 * TagIds with the locally stored tag records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace GarteVel.Models
{
    /// <summary>
    /// Maps one sales opportunity record. Server id/name pairs become separate id and name fields,
    /// date strings become month-year display text, and id lists are kept as serialized strings so
    /// they can be stored in SQLite.
    /// </summary>
    public class OpportunityModel:BaseModel
    {
        #region variables
        /// <summary>
        /// Raw server values behind the pair properties, returned unchanged by their getters;
        /// within this class they are assigned only in those setters, and they are not kept in
        /// SQLite because those properties carry Ignore.
        /// </summary>
        object _stageId, _partnerId, _userId, _salesChannel, _state, _country, _campaign, _medium, _source, _lostreason, _branch;
        #endregion
        #region json properties

        /// <summary>
        /// The server's record id doubles as the SQLite primary key, so the table can hold at most
        /// one row per server record.
        /// </summary>
        [PrimaryKey]
        [JsonProperty("id")]
        public int Id { get; set; }
        string activitydeadline { get; set; }
        /// <summary>
        /// Unlike CreateDate and _DateDeadline, this deadline text is kept as received with no
        /// month-year formatting, and since it has no Ignore it is stored as its own column.
        /// </summary>
        [JsonProperty("activity_date_deadline")]
        public string ActivityDeadline
        {
            get { return activitydeadline.ToEmptyString(); }
            set { activitydeadline = value; }
        }
        string createddate { get; set; }
        /// <summary>
        /// This property and CreatedDate read and write the same createddate value; Ignore keeps
        /// this label out of the table, so the JSON create_date enters through this setter and is
        /// stored through CreatedDate.
        /// </summary>
        [Ignore]
        [JsonProperty("create_date")]
        public string CreateDate
        {
            get
            {
                // Text that IsEmpty reports as empty skips parsing and shows the localized
                // Undefined label instead.
                if (!createddate.IsEmpty())
                {
                    // Formats the date as the full month name plus year, e.g. "2021-03-05" gives
                    // "March 2021"; a string that cannot be parsed as a date throws here.
                    return Convert.ToDateTime(createddate).ToString("MMMMM yyyy");
                }
                else
                    return LocalizationResources.Undefined;
            }
            set { createddate = value; }
        }
        /// <summary>
        /// Has no JsonProperty or Ignore attribute, so this is the column that stores the date. It
        /// holds the creation date as the server sent it, from which CreateDate gives the label.
        /// </summary>
        public string CreatedDate
        {
            get { return createddate.ToEmptyString(); }
            // Writes through CreateDate, so both properties share one value. A value equal to the
            // Undefined label becomes null, so CreateDate then shows Undefined rather than trying
            // to parse the label as a date. For example, setting "2021-03-05" stores that text
            // unchanged, and CreateDate then reads "March 2021".
            set { CreateDate = value != LocalizationResources.Undefined ? value : null; }
        }
        [Ignore]
        [JsonProperty("stage_id")]
        public object StageObject
        {
            get
            {
                return _stageId;
            }
            set
            {
                // ToString is called on the new value, so the value must not be null; the same
                // holds in every pair setter below and in _DateDeadline.
                _stageId = value;
                // Reset before parsing, so an empty array or an id-only array such as [3] leaves
                // StageName empty instead of keeping an earlier name; StageId is not reset and
                // keeps its last value when no id arrives.
                StageName = "";
                bool stageIdBool;
                // A boolean here means the server has no stage; only then is the name set to the
                // localized "Undefined" text.
                if (bool.TryParse(_stageId.ToString(), out stageIdBool) != true)
                {
                     // Expects an [id, name] array such as [3, "Qualified"]; anything that is
                     // neither a boolean nor an array throws.
                     JArray param1 = JArray.Parse(_stageId.ToString());
                    // Count is checked before each index, so an empty array changes nothing beyond
                    // the name reset above.
                    if (param1?.Count > 0)
                    {
                        // The id goes through its text, so [3, "Qualified"] gives StageId 3; a
                        // first element whose text is not an integer makes Convert.ToInt32 throw a
                        // FormatException.
                        StageId = Convert.ToInt32(param1[0].ToString());

                        if (param1?.Count > 1)
                        {
                            StageName = param1[1].ToString();
                        }
                    }
                }
                else
                {
                    StageName = LocalizationResources.Undefined;
                }
            }
        }
        /// <summary>
        /// JsonIgnore keeps these out of JSON, but without Ignore they stay SQLite columns, so the
        /// stage id and name survive a reload even though StageObject does not.
        /// </summary>
        [JsonIgnore]
        public int StageId { get; set; }
        [JsonIgnore]
        public string StageName { get; set; }
        [JsonProperty("color")]
        public int Color { get; set; }
        [JsonProperty("sale_amount_total")]
        public double SaleAmountCount { get; set; }
        [Ignore]
        [JsonProperty("partner_id")]
        public object PartnerObject
        {
            get
            {
                return _partnerId;
            }
            set
            {
                _partnerId = value;
                PartnerName = "";
                bool partnerIdBool;
                // Unlike the stage, a boolean leaves PartnerName empty, not "Undefined", so views
                // see an empty string when there is no partner.
                if (bool.TryParse(_partnerId.ToString(), out partnerIdBool) != true)
                {
                     JArray param1 = JArray.Parse(_partnerId.ToString());
                    if (param1?.Count > 0)
                    {
                        // PartnerId changes only when the array has an element; a boolean leaves
                        // the previous id in place.
                        PartnerId = Convert.ToInt32(param1[0].ToString());

                        if (param1?.Count > 1)
                        {
                            PartnerName = param1[1].ToString();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// As with the stage pair, these are the stored form of partner_id.
        /// </summary>
        [JsonIgnore]
        public int PartnerId { get; set; }
        [JsonIgnore]
        public string PartnerName { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Stored column holding the tag ids as serialized text; TagIds reads and writes it, and
        /// JsonIgnore keeps the text out of JSON.
        /// </summary>
        [JsonIgnore]
        public string strTagIds { get; set; }
        [Ignore]
        [JsonProperty("tag_ids")]
        public List<int> TagIds
        {
            get {
                // A null or empty stored string gives null, not an empty list, so callers must
                // check for null.
                if (strTagIds.StringEmptyOrNull()) {
                    return null;
                }
                // The list is rebuilt from the text on each read, so changing the returned list
                // does not change strTagIds; assign a whole list to update it.
                return strTagIds.Deserialize<List<int>>();
            }
            set {
                // Assigning this property is the only way here to replace the stored text.
                strTagIds = value.Serialize();
            }
        }
        [Ignore]
        [JsonIgnore]
        public List<LeadTagModel> Tags
        {
            get {
                // With no tag ids, this returns null rather than an empty list.
                if (null == TagIds) {
                    return null;
                }
                // Loads every stored tag on each read and filters it in memory.
                return DataManager<LeadTagModel>.Instance.GetAll().Where((x) => TagIds.Contains(x.Id)).ToList();
            }
        }
        [Ignore]
        [JsonProperty("user_id")]
        public object UserObject
        {
            get
            {
                return _userId;
            }
            set
            {
                _userId = value;
                // Reset first, so an empty or id-only array leaves UserName empty, while a boolean
                // replaces it with the Undefined label below.
                UserName = "";
                bool userIdBool;
                if (bool.TryParse(_userId.ToString(), out userIdBool) != true)
                {
                     JArray param1 = JArray.Parse(_userId.ToString());
                    if (param1?.Count > 0)
                    {
                        UserId = Convert.ToInt32(param1[0].ToString());

                        if (param1?.Count > 1)
                        {
                            UserName = param1[1].ToString();
                        }
                    }
                }
                else
                {
                    // A boolean value means no salesperson and gives the localized "Undefined"
                    // name; UserId keeps its previous value.
                    UserName = LocalizationResources.Undefined;
                }
            }
        }
        /// <summary>
        /// UserId is also read by SalePersonUrl, so it decides which salesperson image is
        /// requested.
        /// </summary>
        [JsonIgnore]
        public int UserId { get; set; }
        [JsonIgnore]
        public string UserName { get; set; }
        string email { get; set; }
        [JsonProperty("email_from")]
        public string EmailFrom
        {
            get { return email.ToEmptyString(); }
            set { email = value; }
        }
        string phone { get; set; }
        [JsonProperty("phone")]
        public string Phone
        {
            get { return phone.ToEmptyString(); }
            set { phone = value; }
        }
        string mobile { get; set; }
        [JsonProperty("mobile")]
        public string Mobile
        {
            get { return mobile.ToEmptyString(); }
            set { mobile = value; }
        }
        /// <summary>
        /// Follows the stage and user rules: a boolean team_id gives the Undefined label, while an
        /// empty or id-only array leaves an empty name.
        /// </summary>
        [Ignore]
        [JsonProperty("team_id")]
        public object SalesChannel
        {
            get
            {
                return _salesChannel;
            }
            set
            {
                _salesChannel = value;
                SalesChannelName = "";
                bool salesChannelBool;
                if (bool.TryParse(_salesChannel.ToString(), out salesChannelBool) != true)
                {
                     JArray param1 = JArray.Parse(_salesChannel.ToString());
                    if (param1?.Count > 0)
                    {
                        SalesChannelId = Convert.ToInt32(param1[0].ToString());

                        if (param1?.Count > 1)
                        {
                            SalesChannelName = param1[1].ToString();
                        }
                    }
                }
                else
                {
                    SalesChannelName = LocalizationResources.Undefined;
                }
            }
        }
        /// <summary>
        /// Stored columns for team_id, filled only by the SalesChannel setter.
        /// </summary>
        [JsonIgnore]
        public int SalesChannelId { get; set; }
        [JsonIgnore]
        public string SalesChannelName { get; set; }
        /// <summary>
        /// Same stored-text scheme as strTagIds, for the message ids.
        /// </summary>
        [JsonIgnore]
        public string strMessageIds { get; set; }
        [Ignore]
        [JsonProperty("message_ids")]
        public List<int> MessageIds
        {
            get {
                // As with TagIds, null or empty text yields null and any other text is
                // deserialized anew on each read.
                if (strMessageIds.StringEmptyOrNull()) {
                    return null;
                }
                return strMessageIds.Deserialize<List<int>>();
            }
            set {
                strMessageIds = value.Serialize();
            }
        }
        /// <summary>
        /// Same stored-text scheme again, for the follower ids.
        /// </summary>
        [JsonIgnore]
        public string strMessageFollowerIds { get; set; }
        [Ignore]
        [JsonProperty("message_follower_ids")]
        public List<int> MessageFollowerIds
        {
            get {
                // Returns null rather than an empty list when nothing is stored, so callers must
                // check for null.
                if (strMessageFollowerIds.StringEmptyOrNull()) {
                    return null;
                }
                return strMessageFollowerIds.Deserialize<List<int>>();
            }
            set {
                strMessageFollowerIds = value.Serialize();
            }
        }
        /// <summary>
        /// Once set through _DateDeadline, this holds the value's text, not the original object.
        /// </summary>
        object deadlinedate { get; set; }
        [Ignore]
        [JsonProperty("date_deadline")]
        public object _DateDeadline
        {
            get { return deadlinedate; }
            set
            {
                // The raw value is kept as a string, so the getter returns a string even when the
                // server sent a boolean.
                deadlinedate = value.ToString();
                // Keeps the lower-cased raw text, so a missing date is stored as "false" rather
                // than as an empty string.
                date_deadline = value.ToString().ToLower().ToEmptyString();
                string dateDeadlinestring = LocalizationResources.Undefined;
                // Skips parsing for an empty value, for the server's "false", and for text equal
                // to the localized "Undefined"; all of these display "Undefined".
                if (!deadlinedate.ToString().IsEmpty() && deadlinedate.ToString().ToLower() != "false" && deadlinedate.ToString().ToLower() != LocalizationResources.Undefined.ToLower())
                {
                    // Same month-year display as CreateDate; any other text that is not a date
                    // throws.
                    dateDeadlinestring = Convert.ToDateTime(deadlinedate.ToString()).ToString("MMMMM yyyy");
                }
                // Example: assigning the string "2021-03-05" gives date_deadline "2021-03-05" and
                // DateDeadline "March 2021"; assigning false gives date_deadline "false" and the
                // Undefined label.
                DateDeadline = dateDeadlinestring;
            }
        }

        /// <summary>
        /// Stored display label, recomputed only when _DateDeadline is set.
        /// </summary>
        [JsonIgnore]
        public string DateDeadline { get; set; }
        /// <summary>
        /// Also a stored column; nothing here parses it again, and setting it directly does not
        /// update DateDeadline.
        /// </summary>
        [JsonIgnore]
        public string date_deadline { get; set; }
        string _street { get; set; }
        [JsonProperty("street")]
        public string Street
        {
            get { return _street.ToEmptyString(); }
            set { _street = value; }
        }
        string street2 { get; set; }
        [JsonProperty("street2")]
        public string Street2
        {
            get { return street2.ToEmptyString(); }
            set { street2 = value; }
        }
        string city { get; set; }
        [JsonProperty("city")]
        public string City
        {
            get { return city.ToEmptyString(); }
            set { city = value; }
        }
        [Ignore]
        [JsonProperty("state_id")]
        public object State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                // State follows the partner rule: a boolean leaves StateName empty and StateId
                // unchanged, and Location then skips the state.
                StateName = string.Empty;
                bool stateBool;
                if (bool.TryParse(_state.ToString(), out stateBool) != true)
                {
                     JArray param1 = JArray.Parse(_state.ToString());
                    if (param1?.Count > 0)
                    {
                        StateId = Convert.ToInt32(param1[0].ToString());

                        if (param1?.Count > 1)
                        {
                            StateName = param1[1].ToString();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Stored columns for state_id; Location reads StateName rather than the raw State object.
        /// </summary>
        [JsonIgnore]
        public int StateId { get; set; }
        [JsonIgnore]
        public string StateName { get; set; }
        string zip { get; set; }
        /// <summary>
        /// Has no JsonProperty, so this name is matched to the JSON field by Newtonsoft's default
        /// property-name matching.
        /// </summary>
        public string Zip
        {
            get { return zip.ToEmptyString(); }
            set { zip = value; }
        }
        string website { get; set; }
        [JsonProperty("website")]
        public string Website
        {
            get { return website.ToEmptyString(); }
            set { website = value; }
        }
        [Ignore]
        [JsonProperty("country_id")]
        public object Country
        {
            get
            {
                return _country;
            }
            set
            {
                _country = value;
                bool countryBool;
                // The boolean test runs before the name is reset, but the result is the same as in
                // the other pair setters: an empty name when there is no country.
                var tempBool = bool.TryParse(_country.ToString(), out countryBool);
                CountryName = "";
                if (tempBool != true)
                {
                     JArray param1 = JArray.Parse(_country.ToString());
                    if (param1?.Count > 0)
                    {
                        CountryId = Convert.ToInt32(param1[0].ToString());

                        if (param1?.Count > 1)
                        {
                            CountryName = param1[1].ToString();
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Stored columns for country_id, filled only by the Country setter.
        /// </summary>
        [JsonIgnore]
        public int CountryId { get; set; }
        [JsonIgnore]
        public string CountryName { get; set; }
        [JsonIgnore]
        [Ignore]
        public string Location
        {
            // Built from the stored text and name fields rather than the raw State and Country
            // objects, so it also works for rows read back from SQLite.
            get
            {
                string locationString = string.Empty;
                // Each non-empty part is followed by ", " except the country, e.g. "Main St,
                // Springfield, Texas, United States". If the country is empty, the text ends with
                // a trailing ", ".
                if (!string.IsNullOrEmpty(Street.ToEmptyString()))
                {
                    locationString += Street.ToEmptyString() + ", ";
                }
                if (!string.IsNullOrEmpty(Street2.ToEmptyString()))
                {
                    locationString += Street2.ToEmptyString() + ", ";
                }
                if (!string.IsNullOrEmpty(City.ToEmptyString()))
                {
                    locationString += City.ToEmptyString() + ", ";
                }
                if (!string.IsNullOrEmpty(StateName.ToEmptyString()))
                {
                    locationString += StateName.ToEmptyString() + ", ";
                }
                if (!string.IsNullOrEmpty(CountryName.ToEmptyString()))
                {
                    locationString += CountryName.ToEmptyString();
                }
                // When every part is empty this returns an empty string.
                return locationString;
            }
        }
        string contactname { get; set; }
        [JsonProperty("contact_name")]
        public string ContactName
        {
            get { return contactname.ToEmptyString(); }
            set { contactname = value; }
        }

        [Ignore]
        [JsonIgnore]
        public string SalePersonUrl
        {
            get
            {
                // The salesperson image comes from the res.users record with the current UserId;
                // before a user is set, the id is 0.
                return string.Format("{0}?model=res.users&id={1}&field=image_small", Configuration.APIImagePath, UserId).ToSessionApplied();
            }
        }

        [JsonProperty("probability")]
        public double Probability { get; set; }
        [JsonProperty("planned_revenue")]
        public double PlannedRevenue { get; set; }

        string _description { get; set; }
        [JsonProperty("description")]
        public string Description
        {
            get { return _description.ToEmptyString(); }
            set { _description = value; }
        }

        /// <summary>
        /// Same stored-text scheme as strTagIds, for the activity ids.
        /// </summary>
        [JsonIgnore]
        public string strActivityIds { get; set; }
        
        [Ignore]
        [JsonProperty("activity_ids")]
        public List<int> ActivityIds
        {
            get {
                // Null or empty text yields null, and other text is deserialized on each read, so
                // edits to the returned list are not kept.
                if (strActivityIds.StringEmptyOrNull()) {
                    return null;
                }
                return strActivityIds.Deserialize<List<int>>();
            }
            set {
                strActivityIds = value.Serialize();
            }
        }
        [JsonProperty("active")]
        public bool Active { get; set; }
        string customername { get; set; }
        [JsonProperty("partner_name")]
        public string CustomerName
        {
            get { return customername.ToEmptyString(); }
            set { customername = value; }
        }
        string jobposition { get; set; }
        [JsonProperty("function")]
        public string JobPosition
        {
            get { return jobposition.ToEmptyString(); }
            set { jobposition = value; }
        }

        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("meeting_count")]
        public int MeetingCount { get; set; }
        [JsonProperty("sale_number")]
        public int QuotationCount { get; set; }
        [Ignore]
        [JsonProperty("campaign_id")]
        public object campaign
        {
            get
            {
                return _campaign;
            }
            set
            {
                // Neither CampaignName nor the other campaign fields are reset first, so an array
                // with only an id keeps any name from an earlier value. No-value cases use the
                // Opportunity_Undefined text, not Undefined.
                _campaign = value;
                bool campaignBool;
                // A boolean sets only the name, so CampaignId keeps whatever value it had before.
                if (bool.TryParse(_campaign.ToString(), out campaignBool) != true)
                {
                     JArray param1 = JArray.Parse(_campaign.ToString());
                    if (param1?.Count > 0)
                    {
                        // For example, [5, "Newsletter"] sets CampaignId 5 and CampaignName
                        // "Newsletter"; a later [6] changes only the id, leaving "Newsletter" in
                        // place.
                        CampaignId = Convert.ToInt32(param1[0].ToString());

                        if (param1?.Count > 1)
                        {
                            CampaignName = param1[1].ToString();
                        }
                    }
                }
                else
                {
                    CampaignName = LocalizationResources.Opportunity_Undefined;
                }
            }
        }
        [JsonIgnore]
        public int CampaignId { get; set; }
        [JsonIgnore]
        public string CampaignName { get; set; }
        [Ignore]
        [JsonProperty("medium_id")]
        public object medium
        {
            get
            {
                return _medium;
            }
            set
            {
                // Follows the campaign rules: MediumName is not reset, so an empty or id-only
                // array keeps an earlier name, and a boolean gives the Opportunity_Undefined text.
                _medium = value;
                bool mediumBool;
                if (bool.TryParse(_medium.ToString(), out mediumBool) != true)
                {
                     JArray param1 = JArray.Parse(_medium.ToString());
                    if (param1?.Count > 0)
                    {
                        MediumId = Convert.ToInt32(param1[0].ToString());

                        if (param1?.Count > 1)
                        {
                            MediumName = param1[1].ToString();
                        }
                    }
                }
                else
                {
                    MediumName = LocalizationResources.Opportunity_Undefined;
                }
            }
        }
        /// <summary>
        /// Stored columns for medium_id; MediumId changes only when an array with at least one
        /// element arrives.
        /// </summary>
        [JsonIgnore]
        public int MediumId { get; set; }
        [JsonIgnore]
        public string MediumName { get; set; }

        [Ignore]
        [JsonProperty("source_id")]
        public object source
        {
            get
            {
                return _source;
            }
            set
            {
                // As with campaign and medium, SourceName keeps an earlier value when an empty or
                // id-only array arrives, and a boolean gives the Opportunity_Undefined text.
                _source = value;
                bool sourceBool;
                if (bool.TryParse(_source.ToString(), out sourceBool) != true)
                {
                     JArray param1 = JArray.Parse(_source.ToString());
                    if (param1?.Count > 0)
                    {
                        SourceId = Convert.ToInt32(param1[0].ToString());

                        if (param1?.Count > 1)
                        {
                            SourceName = param1[1].ToString();
                        }
                    }
                }
                else
                {
                    SourceName = LocalizationResources.Opportunity_Undefined;
                }
            }
        }
        /// <summary>
        /// Stored columns for source_id, kept in SQLite while the raw source object is not.
        /// </summary>
        [JsonIgnore]
        public int SourceId { get; set; }
        [JsonIgnore]
        public string SourceName { get; set; }

        [Ignore]
        [JsonProperty("lost_reason")]
        public object lostreasonObject
        {
            get
            {
                return _lostreason;
            }
            set
            {
                // LostreasonName is not reset either, so only a boolean or an array with a name
                // element changes it.
                _lostreason = value;
                bool lostReasonBool;
                if (bool.TryParse(_lostreason.ToString(), out lostReasonBool) != true)
                {
                     JArray param1 = JArray.Parse(_lostreason.ToString());
                    if (param1?.Count > 0)
                    {
                        LostreasonId = Convert.ToInt32(param1[0].ToString());

                        if (param1?.Count > 1)
                        {
                            LostreasonName = param1[1].ToString();
                        }
                    }
                }
                else
                {
                    // Here the no-value name is the general Undefined text, unlike campaign,
                    // medium and source.
                    LostreasonName = LocalizationResources.Undefined;
                }
            }
        }
        /// <summary>
        /// Stored columns for lost_reason; LostreasonId keeps its last value when a boolean
        /// arrives.
        /// </summary>
        [JsonIgnore]
        public int LostreasonId { get; set; }
        [JsonIgnore]
        public string LostreasonName { get; set; }
        [Ignore]
        [JsonProperty("branch_id")]
        public object BranchObject
        {
            get
            {
                return _branch;
            }
            set
            {
                _branch = value;
                // A boolean value leaves BranchName empty and BranchId unchanged.
                BranchName = string.Empty;
                bool branchBool;
                if (bool.TryParse(_branch.ToString(), out branchBool) != true)
                {
                     JArray param1 = JArray.Parse(_branch.ToString());
                    if (param1?.Count > 0)
                    {
                        // BranchId changes only when the array has at least one element, so [7,
                        // "North"] sets 7 and "North" while an empty array leaves both the old id
                        // and an empty name.
                        BranchId = Convert.ToInt32(param1[0].ToString());

                        if (param1?.Count > 1)
                        {
                            BranchName = param1[1].ToString();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// BranchId and BranchName are the stored columns for branch_id, as with the other pairs.
        /// </summary>
        [JsonIgnore]
        public int BranchId { get; set; }
        [JsonIgnore]
        public string BranchName { get; set; }
        #endregion

    }
}
