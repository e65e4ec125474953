/*
 * Project record stored in SQLite and read from JSON. The list properties are marked Ignore, so
 * each list is kept as serialized text in a str-prefixed column and the list getters deserialize
 * that text on every read. The user field arrives as a boolean or an id and name array and is
 * split into UserId and UserName, and UserId feeds the computed avatar URL. Follower entries are
 * built from the stored partner ids.
 */
using System;
using System.Collections.Generic;
using SQLite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GarteVel.Helpers;
namespace GarteVel.Models
{
    public class ProjectModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        [JsonProperty("label_tasks")]
        public string LabelTasks { get; set; }
        [JsonProperty("create_date")]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Stored text behind TaskIds. JsonIgnore keeps it out of the wire form.
        /// </summary>
        [JsonIgnore]
        public string strTaskIds { get; set; }
        [Ignore]
        [JsonProperty("task_ids")]
        public System.Collections.Generic.List<string> TaskIds
        {
            get
            {
                // Empty or null text gives null rather than an empty list. Each read deserializes
                // a new list, so edits to the returned list are not kept unless the list is
                // assigned back.
                if (strTaskIds.StringEmptyOrNull())
                {
                    return null;
                }
                return strTaskIds.Deserialize<System.Collections.Generic.List<string>>();
            }
            set
            {
                strTaskIds = value.Serialize();
            }
        }
        [JsonProperty("is_favorite")]
        public bool IsFavorite { get; set; }

        [JsonIgnore]
        public string strMessageIds { get; set; }
        [Ignore]
        [JsonProperty("message_ids")]
        public System.Collections.Generic.List<string> MessageIds
        {
            get
            {
                if (strMessageIds.StringEmptyOrNull())
                {
                    return null;
                }
                return strMessageIds.Deserialize<System.Collections.Generic.List<string>>();
            }
            set
            {
                strMessageIds = value.Serialize();
            }
        }
        [JsonProperty("task_count")]
        public int TaskCount { get; set; }
        /// <summary>
        /// Hex text computed from ColorCode by GetHexColor on every read. It is not stored.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string Color
        {
            get
            {
                return Helpers.Extensions.GetHexColor(ColorCode);
            }
        }
        [JsonProperty("color")]
        public int ColorCode { get; set; }

        [JsonIgnore]
        public string strMessagePartnerIds { get; set; }
        [Ignore]
        [JsonProperty("message_partner_ids")]
        public System.Collections.Generic.List<int> MessagePartnerIds
        {
            get
            {
                if (strMessagePartnerIds.StringEmptyOrNull())
                {
                    return null;
                }
                return strMessagePartnerIds.Deserialize<System.Collections.Generic.List<int>>();
            }
            set
            {
                strMessagePartnerIds = value.Serialize();
            }
        }
        [Ignore]
        [JsonIgnore]
        public bool IsSelected { get; set; }

        [Ignore]
        [JsonIgnore]
        public System.Collections.Generic.List<UserSearchModel> FollowerIds
        {
            get
            {
                // Builds one UserSearchModel per stored partner id, in stored order, with only Id
                // set. A null id list gives null.
                if (MessagePartnerIds == null) return null;
                System.Collections.Generic.List<UserSearchModel> allFollowerList = new System.Collections.Generic.List<UserSearchModel>();
                foreach (var item in MessagePartnerIds)
                {
                    UserSearchModel newFollower = new UserSearchModel();
                    newFollower.Id = item;
                    allFollowerList.Add(newFollower);
                }

                return allFollowerList;
            }
        }

        private object _userId;
        [Ignore]
        [JsonProperty("user_id")]
        public object User_id
        {
            get
            { return _userId; }
            set
            {
                _userId = value;
                // UserName starts as "Unassigned" and is replaced only by an array's second
                // element. A boolean value leaves UserId at its earlier value.
                UserName = "Unassigned";
                bool b;
                if (!Boolean.TryParse(_userId.ToString(), out b))
                {
                    var customfieldarray = JArray.Parse(_userId.ToString());
                    if (customfieldarray?.Count > 0)
                    {
                        UserId = Convert.ToInt32(customfieldarray[0].ToString());
                        if (customfieldarray?.Count > 1)
                            UserName = customfieldarray[1].ToString();
                    }
                }
            }
        }
        [JsonIgnore]
        public int UserId
        {
            get;
            set;
        }
        [JsonIgnore]
        public string UserName
        {
            get;
            set;
        }
        [Ignore]
        [JsonIgnore]
        public string UserUrl
        {
            get
            {
                // For UserId 7 the format yields APIImagePath followed by
                // ?model=res.users&id=7&field=image_small, and that text is then passed through
                // ToSessionApplied.
                return string.Format("{0}?model=res.users&id={1}&field=image_small", Helpers.Configuration.APIImagePath, UserId).ToSessionApplied();
            }
        }
    }
}
