/*
 * Holds one employee record that is filled from a JSON payload and also kept as a row in a local
 * SQLite table. Reference fields arrive either as a boolean or as an [id, name] array. Their
 * object-typed setters split the array into a flat integer id and a display name. Only those flat
 * values are stored, because the raw objects carry the SQLite Ignore attribute. List fields are
 * stored as serialized text and rebuilt on each read, and read-only members derive tags from the
 * local tag store, message and follower counts, an image URL and a combined address.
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
    public class EmployeeModel
    {
        /// <summary>
        /// Key of the local table. With no JsonProperty attribute, Json.NET matches it to an id key
        /// by name, ignoring case; ImageUrl also builds on it.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Raw user_id value, kept only in memory because the SQLite Ignore attribute leaves it out
        /// of the table. After a database load this getter returns null, while UserId and UserName
        /// still hold what the setter derived.
        /// </summary>
        [Ignore]
        [JsonProperty("user_id")]
        public object userId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                // Cleared first so that a name from an earlier assignment cannot survive when the
                // new array has fewer than two elements.
                UserName = "";
                bool boolresbool;
                // Tells the two shapes apart: a boolean false from JSON prints as "False", which
                // parses, while an array prints as JSON text, which does not.
                bool res = bool.TryParse(_userId.ToString(), out boolresbool);

                if (!res)
                {
                    // Example: [7, "Admin"] sets UserId to 7 and UserName to "Admin", while [7]
                    // sets only UserId. A first element that is not integer text makes
                    // Convert.ToInt32 throw out of the setter.
                    JArray jsonVal = JArray.Parse(_userId.ToString());

                    if (jsonVal?.Count > 0)
                    {
                        UserId = Convert.ToInt32(jsonVal[0].ToString());
                        if (jsonVal?.Count > 1)
                        {
                            UserName = jsonVal[1].ToString();
                        }
                    }
                }
                else
                {
                    // Boolean case: the name shows the localized undefined text, and UserId keeps
                    // whatever value it already had.
                    UserName = LocalizationResources.Undefined;
                }
            }
        }
        /// <summary>
        /// UserName and UserId are stored columns that Json.NET ignores. They are filled through
        /// the userId setter when reading JSON and from the table when reading the database.
        /// </summary>
        [JsonIgnore]
        public string UserName { get; set; }
        [JsonIgnore]
        public int UserId { get; set; }
        [JsonIgnore]
        private object _userId;

        /// <summary>
        /// Not stored locally, so this value exists only on objects built from JSON; the same holds
        /// for Gender below.
        /// </summary>
        [Ignore]
        [JsonProperty("leaves_count")]
        public double LeaveLeft { get; set; }

        [Ignore]
        [JsonProperty("gender")]
        public string Gender { get; set; }

        /// <summary>
        /// Raw birthday value, kept out of the table like the other object fields; the setter turns
        /// it into the formatted Birthday text.
        /// </summary>
        [Ignore]
        [JsonProperty("birthday")]
        public object birthday
        {
            get { return _birthday; }
            set
            {
                _birthday = value;
                // Reset first, so a boolean value leaves Birthday empty rather than holding an
                // earlier date.
                Birthday = "";
                bool boolresbool;
                // The null-conditional call matters here: a null value gives null text, TryParse
                // fails, and the null check below then blanks Birthday.
                var res = bool.TryParse(_birthday?.ToString(), out boolresbool);
                if (!res)
                {
                    var val = _birthday?.ToString();
                    try
                    {
                        if (val != null)
                {
                      // Parsed with the current culture and reformatted; with English month names,
                      // "1990-04-15" becomes "15 Apr 1990".
                      Birthday = Convert.ToDateTime(val).ToString("dd MMM yyyy");
                }
                else
                {
                  Birthday = "";
                }
            }
            catch(Exception ex)
            {
              // Text that Convert.ToDateTime cannot parse is logged through the LogException
              // helper and leaves Birthday empty instead of failing the whole deserialization.
              Birthday = "";
              ex.LogException();
            }
        }
      }
    }
        /// <summary>
        /// Stored as display text, not as a date, so comparing or sorting it as a date needs a
        /// reparse.
        /// </summary>
        [JsonIgnore]
        public string Birthday { get; set; }
        private object _birthday { get; set; }

        /// <summary>
        /// Stored as a column and mapped from notes. Reads go through the ToEmptyString helper, as
        /// do the other plain text fields below.
        /// </summary>
        [JsonProperty("notes")]
        public string Description
        {
            get { return _description.ToEmptyString(); }
            set { _description = value; }
        }
        private string _description { get; set; }

        [JsonProperty("work_phone")]
        public string WorkPhone
        {
            get { return workPhoneStr.ToEmptyString(); }
            set { workPhoneStr = value; }
        }
        private string workPhoneStr { get; set; }

        [JsonProperty("work_email")]
        public string WorkEmail
        {
            get { return workEmailStr.ToEmptyString(); }
            set { workEmailStr = value; }
        }
        private string workEmailStr { get; set; }

        [JsonProperty("work_location")]
        public string WorkLocation
        {
            get { return workLocationStr.ToEmptyString(); }
            set { workLocationStr = value; }
        }
        private string workLocationStr { get; set; }

        [JsonProperty("mobile_phone")]
        public string MobilePhone
        {
            get { return mobilePhoneStr.ToEmptyString(); }
            set { mobilePhoneStr = value; }
        }
        private string mobilePhoneStr { get; set; }

        /// <summary>
        /// Stored as a column and mapped from message_is_follower.
        /// </summary>
        [JsonProperty("message_is_follower")]
        public bool IsFollower { get; set; }

        /// <summary>
        /// Table column behind MessageFollowerIds: only this serialized text is stored, not the
        /// list itself.
        /// </summary>
        [JsonIgnore]
        public string strMessageFollowerIds { get; set; }

        /// <summary>
        /// Each read deserializes the stored text into a new list, so changing the returned list
        /// changes nothing; assign a whole list to update it. Empty or missing text gives null.
        /// </summary>
        [Ignore]
        [JsonProperty("message_follower_ids")]
        public List<int> MessageFollowerIds
        {
            get
            {
                if (strMessageFollowerIds.StringEmptyOrNull())
                {
                    return null;
                }
                else
                {
                    return strMessageFollowerIds.Deserialize<List<int>>();
                }
            }
            set
            {
                strMessageFollowerIds = value.Serialize();
            }
        }

        /// <summary>
        /// Table column behind MessageIds, handled the same way as the follower ids above.
        /// </summary>
        [JsonIgnore]
        public string strMessageIds { get; set; }

        [Ignore]
        [JsonProperty("message_ids")]
        public List<int> MessageIds
        {
            get
            {
                if (strMessageIds.StringEmptyOrNull())
                {
                    return null;
                }
                else
                {
                    return strMessageIds.Deserialize<List<int>>();
                }
            }
            set
            {
                strMessageIds = value.Serialize();
            }
        }

        /// <summary>
        /// Same [id, name] split as userId, filling JobId and JobPosition. Nothing is reset first
        /// and a boolean has no branch, so earlier values stay in place.
        /// </summary>
        [Ignore]
        [JsonProperty("job_id")]
        public object JobIdObject
        {
            get { return _jobId; }
            set
            {
                _jobId = value;
                bool boolresbool;
                bool res = bool.TryParse(_jobId.ToString(), out boolresbool);

                if (!res)
                {
                    JArray jsonVal = JArray.Parse(_jobId.ToString());

                    if (jsonVal?.Count > 0)
                    {
                        JobId = Convert.ToInt32(jsonVal[0].ToString());
                        if (jsonVal?.Count > 1)
                        {
                            JobPosition = jsonVal[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public string JobPosition { get; set; }
        [JsonIgnore]
        public int JobId { get; set; }
        /// <summary>
        /// Table column behind CategoryIds.
        /// </summary>
        [JsonIgnore]
        public string strCategoryIds { get; set; }
        private object _jobId;

        /// <summary>
        /// Category ids of the employee's tags, rebuilt from the stored text on each read; null
        /// when no text is stored.
        /// </summary>
        [Ignore]
        [JsonProperty("category_ids")]
        public List<int> CategoryIds
        {
            get
            {
                if (strCategoryIds.StringEmptyOrNull())
                {
                    return null;
                }
                else
                {
                    return strCategoryIds.Deserialize<List<int>>();
                }
            }
            set
            {
                strCategoryIds = value.Serialize();
            }
        }

        /// <summary>
        /// Looks up tag records in the local tag store on each read, keeping those whose Id appears
        /// in CategoryIds. CategoryIds is read inside the filter, so the stored text is
        /// deserialized again for every tag checked. Returns null when there are no category ids.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public List<EmployeeTagModel> Tags
        {
            get
            {
                if (CategoryIds == null)
                {
                    return null;
                }
                else
                {
                    return DataManager<EmployeeTagModel>.Instance.GetAll().Where(x => CategoryIds.Contains(x.Id)).ToList();
                }
            }
        }

        /// <summary>
        /// Count of stored message ids, or 0 when none are stored.
        /// </summary>
        public int MessageCount
        {
            get
            {
                return MessageIds?.Count ?? 0;
            }
        }

        /// <summary>
        /// Count of stored follower ids, or 0 when none are stored.
        /// </summary>
        public int FollowerCount
        {
            get
            {
                return MessageFollowerIds?.Count ?? 0;
            }
        }

        /// <summary>
        /// Built on each read: with image path P and Id 12 the text is
        /// "P?model=hr.employee&amp;field=image_medium&amp;id=12" before ToSessionApplied adjusts
        /// it.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string ImageUrl
        {
            get
            {
                return string.Format("{0}?model=hr.employee&field=image_medium&id={1}", Configuration.APIImagePath, Id).ToSessionApplied();
            }
        }

        /// <summary>
        /// Splits address_id into AddressId and WorkAddress, and Address combines WorkAddress with
        /// WorkLocation. Like the job split, nothing is reset first.
        /// </summary>
        [Ignore]
        [JsonProperty("address_id")]
        public object AddressIdObject
        {
            get { return _addressId; }
            set
            {
                _addressId = value;
                bool boolresbool;
                bool res = bool.TryParse(_addressId.ToString(), out boolresbool);

                if (!res)
                {
                    JArray jsonVal = JArray.Parse(_addressId.ToString());

                    if (jsonVal?.Count > 0)
                    {
                        AddressId = Convert.ToInt32(jsonVal[0].ToString());
                        if (jsonVal?.Count > 1)
                        {
                            WorkAddress = jsonVal[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public string WorkAddress { get; set; }
        [JsonIgnore]
        public int AddressId { get; set; }
        private object _addressId;

        /// <summary>
        /// Joins the two parts without a space, work address first: "Main St" and "Floor 2" give
        /// "Main St,Floor 2". If either part is null, the other is returned alone.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string Address
        {
            get
            {
                if (WorkLocation == null) {
                    return WorkAddress;
                }
                else if (WorkAddress == null) {
                    return WorkLocation;
                }
                else {
                    return string.Format("{0},{1}", WorkAddress, WorkLocation);
                }
            }
        }

        /// <summary>
        /// Same split of coach_id into CoachId and CoachName, keeping earlier values on a boolean.
        /// </summary>
        [Ignore]
        [JsonProperty("coach_id")]
        public object CoachIdObject
        {
            get { return _coachId; }
            set
            {
                _coachId = value;
                bool boolresbool;
                bool res = bool.TryParse(_coachId.ToString(), out boolresbool);

                if (!res)
                {
                    JArray jsonVal = JArray.Parse(_coachId.ToString());

                    if (jsonVal?.Count > 0)
                    {
                        CoachId = Convert.ToInt32(jsonVal[0].ToString());
                        if (jsonVal?.Count > 1)
                        {
                            CoachName = jsonVal[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public string CoachName { get; set; }
        [JsonIgnore]
        public int CoachId { get; set; }
        private object _coachId;

        /// <summary>
        /// Splits parent_id into ParentId and ManagerName in the same way.
        /// </summary>
        [Ignore]
        [JsonProperty("parent_id")]
        public object ParentIdObject
        {
            get { return _parentId; }
            set
            {
                _parentId = value;
                bool boolresbool;
                bool res = bool.TryParse(_parentId.ToString(), out boolresbool);

                if (!res)
                {
                    JArray jsonVal = JArray.Parse(_parentId.ToString());

                    if (jsonVal?.Count > 0)
                    {
                        ParentId = Convert.ToInt32(jsonVal[0].ToString());
                        if (jsonVal?.Count > 1)
                        {
                            ManagerName = jsonVal[1].ToString();
                        }
                    }
                }
            }
        }

        [JsonIgnore]
        public string ManagerName { get; set; }
        [JsonIgnore]
        public int ParentId { get; set; }
        private object _parentId;

        /// <summary>
        /// Splits department_id into DepartmentId and DepartmentName in the same way.
        /// </summary>
        [Ignore]
        [JsonProperty("department_id")]
        public object DepartmentIdObject
        {
            get { return _departmentId; }
            set
            {
                _departmentId = value;
                bool boolresbool;
                bool res = bool.TryParse(_departmentId.ToString(), out boolresbool);

                if (!res)
                {
                    JArray jsonVal = JArray.Parse(_departmentId.ToString());

                    if (jsonVal?.Count > 0)
                    {
                        DepartmentId = Convert.ToInt32(jsonVal[0].ToString());
                        if (jsonVal?.Count > 1)
                        {
                            DepartmentName = jsonVal[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public string DepartmentName { get; set; }
        [JsonIgnore]
        public int DepartmentId { get; set; }
        private object _departmentId;

        /// <summary>
        /// Splits resource_calendar_id into ResourceCalendarId, with the calendar's name kept as
        /// WorkingHours.
        /// </summary>
        [Ignore]
        [JsonProperty("resource_calendar_id")]
        public object ResourceCalendarIdObject
        {
            get { return _resourceCalendarId; }
            set
            {
                _resourceCalendarId = value;
                bool boolresbool;
                bool res = bool.TryParse(_resourceCalendarId.ToString(), out boolresbool);

                if (!res)
                {
                    JArray jsonVal = JArray.Parse(_resourceCalendarId.ToString());

                    if (jsonVal?.Count > 0)
                    {
                        ResourceCalendarId = Convert.ToInt32(jsonVal[0].ToString());
                        if (jsonVal?.Count > 1)
                        {
                            WorkingHours = jsonVal[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public string WorkingHours { get; set; }
        [JsonIgnore]
        public int ResourceCalendarId { get; set; }
        private object _resourceCalendarId;

        [JsonProperty("street")]
        public string Street
        {
            get { return _street.ToEmptyString(); }
            set { _street = value; }
        }
        private string _street { get; set; }

        [JsonProperty("street2")]
        public string Street2
        {
            get { return street2.ToEmptyString(); }
            set { street2 = value; }
        }
        private string street2 { get; set; }

        [JsonProperty("city")]
        public string City
        {
            get { return city.ToEmptyString(); }
            set { city = value; }
        }
        private string city { get; set; }

        /// <summary>
        /// Like userId, this clears the name first, so a boolean or a one-element array leaves
        /// StateName empty. StateId keeps its earlier value.
        /// </summary>
        [Ignore]
        [JsonProperty("state_id")]
        public object State
        {
            get { return _state; }
            set
            {
                _state = value;
                StateName = string.Empty;
                bool boolresbool;
                bool res = bool.TryParse(_state.ToString(), out boolresbool);

                if (!res)
                {
                    JArray jsonVal = JArray.Parse(_state.ToString());

                    if (jsonVal?.Count > 0)
                    {
                        StateId = Convert.ToInt32(jsonVal[0].ToString());
                        if (jsonVal?.Count > 1)
                        {
                            StateName = jsonVal[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int StateId { get; set; }

        [JsonIgnore]
        public string StateName { get; set; }
        private object _state;

        /// <summary>
        /// Has no JsonProperty attribute, so Json.NET matches it by its own name.
        /// </summary>
        public string Zip
        {
            get { return zip.ToEmptyString(); }
            set { zip = value; }
        }
        private string zip { get; set; }

        /// <summary>
        /// Splits country_id into CountryId and CountryName, with nothing reset beforehand.
        /// </summary>
        [Ignore]
        [JsonProperty("country_id")]
        public object Country
        {
            get { return _country; }
            set
            {
                _country = value;
                bool boolresbool;
                bool res = bool.TryParse(_country.ToString(), out boolresbool);

                if (!res)
                {
                    JArray jsonVal = JArray.Parse(_country.ToString());

                    if (jsonVal?.Count > 0)
                    {
                        CountryId = Convert.ToInt32(jsonVal[0].ToString());
                        if (jsonVal?.Count > 1)
                        {
                            CountryName = jsonVal[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int CountryId { get; set; }

        [JsonIgnore]
        public string CountryName { get; set; }
        private object _country;
    }
}
