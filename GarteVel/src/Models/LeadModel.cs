/*
 * Holds one lead as both a Json.NET deserialization target and a SQLite-net table row. Many server
 * fields come as an [id, name] array or as false. Object-typed [Ignore] setters receive those raw
 * tokens and split them into flat JsonIgnore Id and Name properties, which SQLite stores in place
 * of the raw object. Integer lists are kept as serialized text columns and rebuilt on every read.
 * Location, SalePersonUrl, Color and Tags are computed on read from the stored fields, so they
 * follow whatever values were last set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

using GarteVel.Helpers;
using GarteVel.LocalizeStrings;

namespace GarteVel.Models
{
    /// <summary>
    /// Lead record stored in SQLite; [Ignore] object fields take the server's id/name pairs and
    /// split them into flat Id and Name columns that are stored.
    /// </summary>
    public class LeadModel : BaseModel
    {
        #region Sqlite properties

        /// <summary>
        /// Id and Name have no JsonProperty, so Json.NET fills them from the "id" and "name" keys
        /// by its default case-insensitive name matching.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        #region Customer

        [JsonProperty("partner_name")]
        public string PartnerName
        {
            get
            {
                // ToEmptyString keeps a null from the server or the database away from bindings;
                // the private backing property holds the raw value.
                return partnerNameStr.ToEmptyString();
            }
            set
            {
                partnerNameStr = value;
            }
        }

        /// <summary>
        /// Holds the raw value, possibly null; every read goes through PartnerName, which turns
        /// null into an empty string.
        /// </summary>
        string partnerNameStr { get; set; }

        [Ignore]
        [JsonProperty("partner_id")]
        public object Customer
        {
            get
            {
                return _Customer;
            }
            set
            {
                _Customer = value;
                bool b;

                // A boolean value means the server sent no partner; a [id, name] array fills
                // CustomerId and CustomerName instead.
                if (!Boolean.TryParse(_Customer.ToString(), out b))
                {
                    // Json.NET hands an array to an object property as a JArray, whose text is its
                    // JSON again. So [7, "Acme"] parses back here, giving CustomerId 7 and
                    // CustomerName "Acme".
                    JArray s = JArray.Parse(_Customer.ToString());
                    // An empty array leaves both CustomerId and CustomerName as they were.
                    if (s?.Count > 0)
                    {
                        CustomerId = Convert.ToInt32(s[0].ToString());

                        if (s?.Count > 1)
                        {
                            CustomerName = s[1].ToString();
                        }
                    }
                }
                else
                {
                    // Only the name is replaced; CustomerId keeps whatever value it held before.
                    CustomerName = LocalizationResources.Undefined;
                }
            }
        }
        /// <summary>
        /// Keeps the token as received, so the getter returns the JArray or boolean rather than the
        /// parsed parts.
        /// </summary>
        object _Customer;

        /// <summary>
        /// Stored as a column, unlike Customer, so the parsed id survives a round trip through
        /// SQLite.
        /// </summary>
        [JsonIgnore]
        public int CustomerId { get; set; }

        [JsonIgnore]
        public string CustomerName { get; set; }

        #endregion

        #region Description

        /// <summary>
        /// With no JsonProperty, this and City, Type, Street2 and Zip bind to server keys of the
        /// same name, ignoring case.
        /// </summary>
        public string Description
        {
            get
            {
                return description.ToEmptyString();
            }
            set
            {
                description = value;
            }
        }

        string description { get; set; }

        #endregion

        [JsonProperty("contact_name")]
        public string ContactName
        {
            get
            {
                return contactname.ToEmptyString();
            }
            set
            {
                contactname = value;
            }
        }

        string contactname { get; set; }

        [JsonProperty("email_from")]
        public string Email
        {
            get
            {
                return emailFrom.ToEmptyString();
            }
            set
            {
                emailFrom = value;
            }
        }

        string emailFrom { get; set; }

        [JsonProperty("phone")]
        public string PhoneNumber
        {
            get
            {
                return phoneStr.ToEmptyString();
            }
            set
            {
                phoneStr = value;
            }
        }

        string phoneStr { get; set; }

        [JsonProperty("mobile")]
        public string MobileNumber
        {
            get
            {
                return mobileStr.ToEmptyString();
            }
            set
            {
                mobileStr = value;
            }
        }

        string mobileStr { get; set; }

        [JsonProperty("website")]
        public string Website
        {
            get
            {
                return websiteStr.ToEmptyString();
            }
            set
            {
                websiteStr = value;
            }
        }

        string websiteStr { get; set; }

        [Ignore]
        [JsonProperty("title")]
        public object Title
        {
            get
            {
                return titleStr;
            }
            set
            {
                titleStr = value;
                // TitleName is cleared first, so a boolean title leaves it empty and TitleId keeps
                // its earlier value.
                TitleName = "";
                bool b;

                // As with the other pairs, a boolean's text is "True" or "False", which TryParse
                // accepts. That makes false skip the array parse.
                if (!Boolean.TryParse(titleStr.ToString(), out b))
                {
                    JArray s = JArray.Parse(titleStr.ToString());
                    if (s?.Count > 0)
                    {
                        // For ["3", "Mr."] or [3, "Mr."], TitleId becomes 3 and TitleName "Mr.".
                        TitleId = Convert.ToInt32(s[0].ToString());

                        if (s?.Count > 1)
                        {
                            TitleName = s[1].ToString();
                        }
                    }
                }
            }
        }
        object titleStr;

        [JsonIgnore]
        public int TitleId { get; set; }

        [JsonIgnore]
        public string TitleName { get; set; }
				
        [JsonProperty("function")]
        public string JobPosition
        {
            get
            {
                return functionStr.ToEmptyString();
            }
            set
            {
                functionStr = value;
            }
        }

        string functionStr { get; set; }

        /// <summary>
        /// Stored column filled by the UserId setter and read by SalePersonUrl to build the image
        /// address.
        /// </summary>
        [JsonIgnore]
        public int SalePersonId { get; set; }

        [JsonIgnore]
        public string SalePersonName { get; set; }

        [Ignore]
        [JsonIgnore]
        public string SalePersonUrl
        {
            get
            {
                // The image URL is rebuilt from SalePersonId on each read, so it follows the last
                // user_id that was set.
                return string.Format("{0}?model=res.users&id={1}&field=image_small",
                    Configuration.APIImagePath, SalePersonId).ToSessionApplied();
            }
        }

        [Ignore]
        [JsonIgnore]
        public string Location
        {
            get
            {
                // Zip is not part of this text. The order is always street, street 2, city, state
                // and then country, and empty parts are skipped. With no parts set, the result is
                // an empty string.
                string _location = string.Empty;

                // Each non-empty part adds a trailing ", " except the country, so the text ends
                // with a comma when the country is missing, e.g. "Main St, Paris, ".
                if (!string.IsNullOrEmpty(Street.ToEmptyString()))
                {
                    _location += Street.ToEmptyString() + ", ";
                }

                if (!string.IsNullOrEmpty(Street2.ToEmptyString()))
                {
                    _location += Street2.ToEmptyString() + ", ";
                }

                if (!string.IsNullOrEmpty(City.ToEmptyString()))
                {
                    _location += City.ToEmptyString() + ", ";
                }

                if (!string.IsNullOrEmpty(StateName.ToEmptyString()))
                {
                    _location += StateName.ToEmptyString() + ", ";
                }

                if (!string.IsNullOrEmpty(CountryName.ToEmptyString()))
                {
                    _location += CountryName.ToEmptyString();
                }

                return _location;
            }
        }

        /// <summary>
        /// Json.NET converts the date text of create_date into a DateTime, which SQLite-net stores
        /// as an ordinary column.
        /// </summary>
        [JsonProperty("create_date")]
        public DateTime CreateDate { get; set; }

        [Ignore]
        [JsonProperty("date_closed")]
        public object closedate
        {
            get
            {
                return _closedate;
            }
            set
            {
                _closedate = value;

                // A date_closed of false is compared as the text "False" and skipped, so CloseDate
                // keeps its default; any other value must be a date string Convert.ToDateTime
                // accepts.
                if (_closedate.ToString() != false.ToString())
                {
                    CloseDate = Convert.ToDateTime(value.ToString());
                }
            }
        }
        object _closedate;

        /// <summary>
        /// Keeps default(DateTime) until closedate receives a value other than false, and holds its
        /// last value after later false values.
        /// </summary>
        [JsonIgnore]
        public DateTime CloseDate { get; set; }

        /// <summary>
        /// Stored column for MessageIds; the list is kept as serialized text because SQLite-net
        /// cannot store a List&lt;int&gt; directly.
        /// </summary>
        [JsonIgnore]
        public string strMessageIds { get; set; }

        [Ignore]
        [JsonProperty("message_ids")]
        public List<int> MessageIds
        {
            get
            {
                // An empty column reads back as null instead of an empty list, so callers must
                // check for null.
                if (strMessageIds.StringEmptyOrNull()) return null;

                return strMessageIds.Deserialize<List<int>>();
            }
            set
            {
                // Writing the list overwrites the stored text; the getter returns a freshly
                // deserialized list, so changing it in place is not saved.
                strMessageIds = value.Serialize<List<int>>();
            }
        }

        [Ignore]
        [JsonIgnore]
        public string Color
        {
            get
            {
                // Derived from the stored ColorCode on each read and not saved itself.
                return ColorCode.GetHexColor();
            }
        }

        /// <summary>
        /// Integer colour index from the server's "color" key; the stored column that Color formats
        /// as hex.
        /// </summary>
        [JsonProperty("color")]
        public int ColorCode { get; set; }

        [Ignore]
        [JsonProperty("user_id")]
        public object UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                _userId = value;
                // Cleared before parsing so a pair without a name leaves it empty instead of
                // holding the previous sales person.
                SalePersonName = "";
                bool b;

                if (!Boolean.TryParse(_userId.ToString(), out b))
                {
                    JArray s = JArray.Parse(_userId.ToString());
                    if (s?.Count > 0)
                    {
                        // For [12, "Jane"], SalePersonId becomes 12, and SalePersonUrl then builds
                        // its URL with id=12.
                        SalePersonId = Convert.ToInt32(s[0].ToString());

                        if (s?.Count > 1)
                        {
                            SalePersonName = s[1].ToString();
                        }
                    }
                }
                else
                {
                    // SalePersonId is left untouched here, so SalePersonUrl still uses the id from
                    // any earlier non-false value.
                    SalePersonName = LocalizationResources.Undefined;
                }
            }
        }
        object _userId;

        /// <summary>
        /// Serialized text column behind MessageFollowerIds, in the same scheme as strMessageIds.
        /// </summary>
        [JsonIgnore]
        public string strMessageFollowerIds { get; set; }

        [Ignore]
        [JsonProperty("message_follower_ids")]
        public List<int> MessageFollowerIds
        {
            get
            {
                // A lead with no stored followers reads as null rather than an empty list.
                if (strMessageFollowerIds.StringEmptyOrNull()) return null;

                return strMessageFollowerIds.Deserialize<List<int>>();
            }
            set
            {
                strMessageFollowerIds = value.Serialize<List<int>>();
            }
        }

        /// <summary>
        /// Serialized text column behind TagIds; Tags reads through TagIds to pick matching tag
        /// rows.
        /// </summary>
        [JsonIgnore]
        public string strTagIds { get; set; }

        [Ignore]
        [JsonProperty("tag_ids")]
        public List<int> TagIds
        {
            get
            {
                if (strTagIds.StringEmptyOrNull()) return null;

                return strTagIds.Deserialize<List<int>>();
            }
            set
            {
                strTagIds = value.Serialize<List<int>>();
            }
        }

        [JsonProperty("street")]
        public string Street
        {
            get
            {
                return streetStr.ToEmptyString();
            }
            set
            {
                streetStr = value;
            }
        }

        string streetStr { get; set; }

        /// <summary>
        /// Plain stored string with no backing field, so unlike the neighbouring address fields it
        /// can read as null.
        /// </summary>
        public string Type { get; set; }

        public string City
        {
            get
            {
                return city.ToEmptyString();
            }
            set
            {
                city = value;
            }
        }

        string city { get; set; }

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
                bool b;

                // Unlike State, this setter does not clear CountryName first and has no Undefined
                // branch. So a false country_id leaves both CountryId and CountryName as they
                // were.
                if (!Boolean.TryParse(_country.ToString(), out b))
                {
                    JArray s = JArray.Parse(_country.ToString());
                    if (s?.Count > 0)
                    {
                        // For [75, "France"], CountryId becomes 75 and CountryName "France", which
                        // Location appends last without a comma.
                        CountryId = Convert.ToInt32(s[0].ToString());

                        if (s?.Count > 1)
                        {
                            CountryName = s[1].ToString();
                        }
                    }
                }
            }
        }
        object _country;

        [JsonIgnore]
        public int CountryId { get; set; }

        [JsonIgnore]
        public string CountryName { get; set; }

        [Ignore]
        [JsonIgnore]
        public List<LeadTagModel> Tags
        {
            get
            {
                // When no tag ids are stored, the result is null, not an empty list.
                if (TagIds == null) return null;

                // Loads every stored tag and filters by TagIds, so tags not yet cached locally are
                // left out.
                return DataManager<LeadTagModel>.Instance.GetAll().Where(x => TagIds.Contains(x.Id)).ToList();
            }
        }

        /// <summary>
        /// Serialized text column behind ActivityIds; empty text reads back as null.
        /// </summary>
        [JsonIgnore]
        public string strActivityIds { get; set; }

        [Ignore]
        [JsonProperty("activity_ids")]
        public List<int> ActivityIds
        {
            get
            {
                if (strActivityIds.StringEmptyOrNull()) return null;

                return strActivityIds.Deserialize<List<int>>();
            }
            set
            {
                strActivityIds = value.Serialize<List<int>>();
            }
        }

        [Ignore]
        [JsonProperty("team_id")]
        public object TeamId
        {
            get
            {
                return _teamId;
            }
            set
            {
                _teamId = value;

                bool b;

                if (!Boolean.TryParse(_teamId.ToString(), out b))
                {
                    // For [2, "Direct Sales"], SaleChannelId becomes 2 and SaleChanneName "Direct
                    // Sales".
                    JArray s = JArray.Parse(_teamId.ToString());
                    if (s?.Count > 0)
                    {
                        // team_id fills the SaleChannel fields rather than a team field.
                        SaleChannelId = Convert.ToInt32(s[0].ToString());

                        if (s?.Count > 1)
                        {
                            SaleChanneName = s[1].ToString();
                        }
                    }
                }
                else
                {
                    // SaleChannelId keeps any earlier value; only the displayed name changes.
                    SaleChanneName = LocalizationResources.Undefined;
                }
            }
        }
        object _teamId;

        /// <summary>
        /// Stored column filled from team_id by the TeamId setter.
        /// </summary>
        [JsonIgnore]
        public int SaleChannelId { get; set; }

        [JsonIgnore]
        public string SaleChanneName { get; set; }

        public string Street2
        {
            get
            {
                return street2.ToEmptyString();
            }
            set
            {
                street2 = value;
            }
        }

        string street2 { get; set; }

        /// <summary>
        /// Stored and bound from the "zip" key, but not included in Location.
        /// </summary>
        public string Zip
        {
            get
            {
                return zip.ToEmptyString();
            }
            set
            {
                zip = value;
            }
        }

        string zip { get; set; }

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
                // The address state is parsed like other pairs, but a boolean leaves StateName
                // empty rather than Undefined, so Location skips it.
                StateName = string.Empty;

                bool b;

                if (!Boolean.TryParse(_state.ToString(), out b))
                {
                    JArray s = JArray.Parse(_state.ToString());
                    if (s?.Count > 0)
                    {
                        // For [10, "Île-de-France"], StateId becomes 10 and StateName
                        // "Île-de-France".
                        StateId = Convert.ToInt32(s[0].ToString());

                        if (s?.Count > 1)
                        {
                            StateName = s[1].ToString();
                        }
                    }
                }
            }
        }
        object _state;

        [JsonIgnore]
        public int StateId { get; set; }

        /// <summary>
        /// Read by Location; an empty value drops the state part and its comma from the text.
        /// </summary>
        [JsonIgnore]
        public string StateName { get; set; }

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
                _campaign = value;

                bool b;

                if (!Boolean.TryParse(_campaign.ToString(), out b))
                {
                    JArray s = JArray.Parse(_campaign.ToString());
                    if (s?.Count > 0)
                    {
                        // For [4, "Spring Promo"], CampaignId becomes 4 and CampaignName "Spring
                        // Promo".
                        CampaignId = Convert.ToInt32(s[0].ToString());

                        if (s?.Count > 1)
                        {
                            CampaignName = s[1].ToString();
                        }
                    }
                }
                else
                {
                    // Campaign, medium and source use the opportunity-specific Undefined text when
                    // the server sends false.
                    CampaignName = LocalizationResources.Opportunity_Undefined;
                }
            }
        }
        object _campaign;

        /// <summary>
        /// Stored campaign id; a false campaign_id leaves it at its earlier value.
        /// </summary>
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
                _medium = value;
                bool b;

                if (!Boolean.TryParse(_medium.ToString(), out b))
                {
                    JArray s = JArray.Parse(_medium.ToString());
                    if (s?.Count > 0)
                    {
                        // Same [id, name] parsing as campaign, with the results going to MediumId
                        // and MediumName.
                        MediumId = Convert.ToInt32(s[0].ToString());

                        if (s?.Count > 1)
                        {
                            MediumName = s[1].ToString();
                        }
                    }
                }
                else
                {
                    // MediumId keeps its earlier value; only the name shows the undefined text.
                    MediumName = LocalizationResources.Opportunity_Undefined;
                }
            }
        }
        object _medium;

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
                _source = value;
                bool b;

                if (!Boolean.TryParse(_source.ToString(), out b))
                {
                    JArray s = JArray.Parse(_source.ToString());
                    if (s?.Count > 0)
                    {
                        // Same [id, name] parsing as campaign, with the results going to SourceId
                        // and SourceName.
                        SourceId = Convert.ToInt32(s[0].ToString());

                        if (s?.Count > 1)
                        {
                            SourceName = s[1].ToString();
                        }
                    }
                }
                else
                {
                    // SourceId keeps its earlier value when source_id is false.
                    SourceName = LocalizationResources.Opportunity_Undefined;
                }
            }
        }
        object _source;

        [JsonIgnore]
        public int SourceId { get; set; }

        [JsonIgnore]
        public string SourceName { get; set; }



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
                // Reset before parsing so a false branch_id clears the name while BranchId keeps
                // its earlier value.
                BranchName = string.Empty;

                bool b;

                // Of the pair setters in this class, only this one checks for null. A null
                // branch_id leaves BranchName empty and BranchId unchanged, the same result as
                // false.
                if (_branch != null && !Boolean.TryParse(_branch.ToString(), out b))
                {
                    JArray s = JArray.Parse(_branch.ToString());
                    if (s?.Count > 0)
                    {
                        // For [1, "North"], BranchId becomes 1 and BranchName "North".
                        BranchId = Convert.ToInt32(s[0].ToString());

                        if (s?.Count > 1)
                        {
                            BranchName = s[1].ToString();
                        }
                    }
                }
            }
        }
        object _branch;

        /// <summary>
        /// Stored branch id that keeps its previous value when branch_id is false or null.
        /// </summary>
        [JsonIgnore]
        public int BranchId { get; set; }

        [JsonIgnore]
        public string BranchName { get; set; }


        #endregion
    }
}
