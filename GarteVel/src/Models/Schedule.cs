/*
 * Defines schedule activity records that are read from JSON with Newtonsoft and mapped to a local
 * SQLite table through SQLite attributes. The user, activity type and model fields arrive either
 * as a boolean or as an array of id then name, and their setters split that value into separate
 * int and string properties. The raw object properties are left out of SQLite, while the split
 * values are stored. Colour, date label, icon glyph and image URL are computed on each read and
 * kept out of both JSON and SQLite. The last three classes carry only a deadline string for
 * default and due-date payloads.
 */
using GarteVel.Helpers;
using System;
using SQLite;
using Newtonsoft.Json;

namespace GarteVel.Models
{
    /// <summary>
    /// Adds nothing to BaseScheduleModel, so lead and meeting schedules share the same fields and
    /// behaviour.
    /// </summary>
    public class LeadScheduleModel : BaseScheduleModel
    {

    }

    public class MeetingScheduleModel : BaseScheduleModel
    {

    }

    /// <summary>
    /// Holds one schedule record. Its object-typed setters fill the split id and name properties,
    /// which the computed properties then read.
    /// </summary>
    public class BaseScheduleModel
    {
        /// <summary>
        /// These fields keep the raw JSON value as received, so each getter returns exactly what
        /// the setter was given.
        /// </summary>
        private object _userId;
        private object _activityTypeIdObject;
        private object _resModelIdObject;

        [PrimaryKey]
        public int Id { get; set; }

        [Newtonsoft.Json.JsonProperty("date_deadline")]
        public string DateDeadline { get; set; }

        /// <summary>
        /// For example, a value of [7, "Admin"] sets AssignUserId to 7 and AssignUserName to
        /// "Admin". A value of [7] sets only the id, and the name stays "Unassigned".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("user_id")]
        [Ignore]
        public object UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                // Defaults to "Unassigned" so a false user_id still shows a label; AssignUserId
                // keeps its prior value.
                AssignUserName = "Unassigned";
                // JSON false reaches the setter as a value whose text parses as a boolean, so the
                // array branch is skipped. Any text that does not parse as a boolean goes to
                // JArray.Parse.
                if (!(bool.TryParse(_userId.ToString(), out bool isStatus)))
                {
                    var jarray = Newtonsoft.Json.Linq.JArray.Parse(_userId.ToString());
                    if (jarray?.Count > 0)
                    {
                        // The first element must convert to an int. The second element is only
                        // read when present.
                        AssignUserId = Convert.ToInt32(jarray[0].ToString());
                        if (jarray?.Count > 1)
                            AssignUserName = jarray[1].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// JsonIgnore keeps this out of serialization, but with no SQLite Ignore it is still a
        /// stored column, so the split id persists while UserId does not.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int AssignUserId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string AssignUserName { get; set; }

        [Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public string AssignUserUrl
        {
            get
            {
                // Builds an image request for the assigned user's id; ToSessionApplied is applied
                // to the finished URL.
                return string.Format("{0}?model=res.users&id={1}&field=image_small", Configuration.APIImagePath, AssignUserId).ToSessionApplied();
            }
        }

        [Newtonsoft.Json.JsonProperty("__last_update")]
        public string LastUpdate { get; set; }

        /// <summary>
        /// With no JsonProperty attribute, Newtonsoft matches this, Icon and State by property
        /// name.
        /// </summary>
        public bool Feedback { get; set; }

        [Newtonsoft.Json.JsonProperty("res_id")]
        public int RefId { get; set; }

        public string Icon { get; set; }

        /// <summary>
        /// Color reads this value, so changing the state changes the displayed colour.
        /// </summary>
        public ScheduleState State { get; set; }

        [Newtonsoft.Json.JsonProperty("write_date")]
        public string WriteDate { get; set; }

        [Newtonsoft.Json.JsonProperty("activity_type_id")]
        [Ignore]
        public object ActivityTypeIdObject
        {
            get { return _activityTypeIdObject; }
            set
            {
                _activityTypeIdObject = value;
                // No defaults are reset, so a false activity type leaves ActivityId and
                // ActivityName as they were, which may be null.
                if (!(bool.TryParse(_activityTypeIdObject.ToString(), out bool isStatus)))
                {
                    var jarray = Newtonsoft.Json.Linq.JArray.Parse(_activityTypeIdObject.ToString());
                    if (jarray?.Count > 0)
                    {
                        ActivityId = Convert.ToInt32(jarray[0].ToString());
                        if (jarray?.Count > 1)
                            ActivityName = jarray[1].ToString();
                    }
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public int ActivityId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string ActivityName { get; set; }

        [Newtonsoft.Json.JsonProperty("note")]
        public string Description { get; set; }

        /// <summary>
        /// Stored behind a getter that passes through ToEmptyString before returning.
        /// </summary>
        private string _summary { get; set; }
        [Newtonsoft.Json.JsonProperty("summary")]
        public string Summary { get { return _summary.ToEmptyString(); } set { _summary = value; } }

        /// <summary>
        /// Follows the same pattern as Summary, so Name reads as whatever ToEmptyString returns for
        /// a null display_name.
        /// </summary>
        private string _name { get; set; }
        [Newtonsoft.Json.JsonProperty("display_name")]
        public string Name { get { return _name.ToEmptyString(); } set { _name = value; } }

        [Newtonsoft.Json.JsonProperty("activity_category")]
        public string ActivityCategory { get; set; }

        [Newtonsoft.Json.JsonProperty("create_date")]
        public string CreateDate { get; set; }

        [Newtonsoft.Json.JsonProperty("res_model_id")]
        [Ignore]
        public object ResModelIdObject
        {
            get { return _resModelIdObject; }
            set
            {
                _resModelIdObject = value;
                // Same rule: false leaves ResModelId and ResModelName unchanged; an array fills id
                // then name.
                if (!(bool.TryParse(_resModelIdObject.ToString(), out bool isStatus)))
                {
                    var jarray = Newtonsoft.Json.Linq.JArray.Parse(_resModelIdObject.ToString());
                    if (jarray?.Count > 0)
                    {
                        ResModelId = Convert.ToInt32(jarray[0].ToString());
                        if (jarray?.Count > 1)
                            ResModelName = jarray[1].ToString();
                    }
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public int ResModelId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string ResModelName { get; set; }

        [Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public string Color
        {
            get
            {
                // Overdue, Today and every other state each map to a fixed palette index in
                // GetHexColor.
                if (State == ScheduleState.Overdue)
                    return Extensions.GetHexColor(1);
                else if (State == ScheduleState.Today)
                    return Extensions.GetHexColor(3);
                else
                    return Extensions.GetHexColor(10);
            }
        }

        [Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public string DateWiseName
        {
            get
            {
                // Computed from the raw deadline string on every read, so it follows any later
                // change to DateDeadline.
                return DateDeadline.ToScheduleDateWiseName();
            }
        }

        [Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public string IconCode
        {
            get
            {
                // This local variable hides the stored Icon property, so IconCode never reads
                // Icon.
                string Icon = string.Empty;
                // A null ActivityName, as after a false activity_type_id, gives an empty icon; names not
                // listed give an empty icon.
                if (ActivityName == null)
                    return Icon;
                // Equals here is an exact, case-sensitive match, so "email" yields an empty icon.
                // Call and Call for Demo share one glyph, and both quote names share another.
                if (ActivityName.Equals("Email"))
                    Icon = "\uf0e0";
                else if (ActivityName.Equals("Meeting"))
                    Icon = "\uf0c0";
                else if (ActivityName.Equals("Todo"))
                    Icon = "\uF0AE";
                else if (ActivityName.Equals("Call") || ActivityName.Equals("Call for Demo"))
                    Icon = "\uF095";
                else if (ActivityName.Equals("Make Quote") || ActivityName.Equals("Follow-up Quote"))
                    Icon = "\uF0F6";

                return Icon;
            }
        }
    }

    /// <summary>
    /// Maps only date_deadline. Its getter and setter pass the value through unchanged.
    /// </summary>
    public class DefaultGetCreateScheduleModel
    {
        private string datedeadline { get; set; }
        [Newtonsoft.Json.JsonProperty("date_deadline")]
        public string DateDeadline
        {
            get { return datedeadline; }
            set
            {
                datedeadline = value;
            }
        }
    }

    /// <summary>
    /// Wraps a response whose "value" object holds a date_deadline, so the deadline is read through
    /// value.DateDeadline.
    /// </summary>
    public class GetdefaultScheduleDueDateModel
    {
        [Newtonsoft.Json.JsonProperty("value")]
        public ScheduleValueDueDateModel value { get; set; }
    }
    /// <summary>
    /// Has the same shape as DefaultGetCreateScheduleModel and is used as the nested type in
    /// GetdefaultScheduleDueDateModel.
    /// </summary>
    public class ScheduleValueDueDateModel
    {
        private string datedeadline { get; set; }
        [Newtonsoft.Json.JsonProperty("date_deadline")]
        public string DateDeadline
        {
            get { return datedeadline; }
            set
            {
                datedeadline = value;
            }
        }

    }
}
