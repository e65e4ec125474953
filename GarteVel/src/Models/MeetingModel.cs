using System;
using System.Collections.Generic;
using System.Linq;
using GarteVel.Helpers;
using Newtonsoft.Json;
using SQLite;

namespace GarteVel.Models
{
    /// <summary>
    /// Meeting model.
    /// </summary>
    public class MeetingModel
    {
        /// <summary>
        /// The identifier.
        /// </summary>
        [PrimaryKey]
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:GarteVel.Models.MeetingModel"/> all day.
        /// </summary>
        /// <value><c>true</c> if all day; otherwise, <c>false</c>.</value>
        [JsonProperty("allday")]
        public bool AllDay { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// The start.
        /// </summary>
        string start { get; set; }

        /// <summary>
        /// The starttime.
        /// </summary>
        string starttime { get; set; }

        /// <summary>
        /// The startdatetime.
        /// </summary>
        string startdatetime { get; set; }

        /// <summary>
        /// Gets or sets the start.
        /// </summary>
        /// <value>The start.</value>
        [JsonProperty("start")]
        public string Start {
            // Start, StartTime and StartDateTime each map a different server field; StartDate
            // picks the first one that is set.
            get { return start.ToEmptyString(); }
            set { this.start = value; }
        }

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        /// <value>The start time.</value>
        [JsonProperty("start_datetime")]
        public string StartTime {
            get { return starttime.ToEmptyString(); }
            set { this.starttime = value; }
        }

        /// <summary>
        /// Gets or sets the start date time.
        /// </summary>
        /// <value>The start date time.</value>
        [JsonProperty("start_date")]
        public string StartDateTime {
            get { return startdatetime.ToEmptyString(); }
            set { this.startdatetime = value; }
        }

        /// <summary>
        /// Gets the start date.
        /// </summary>
        /// <value>The start date.</value>
        public DateTime StartDate {
            // Precedence is start_datetime, then start_date, then start; the server sends false
            // for a missing value, so that text is skipped. Values are read as UTC and converted
            // to local time, and DateTime.MinValue means none is set.
            get {
                if (!starttime.IsEmpty() && starttime != "false")
                    return TimeZoneInfo.ConvertTimeFromUtc(Convert.ToDateTime(starttime), TimeZoneInfo.Local);
                else if (!startdatetime.IsEmpty() && startdatetime != "false")
                    return TimeZoneInfo.ConvertTimeFromUtc(Convert.ToDateTime(startdatetime), TimeZoneInfo.Local);
                else if (!start.IsEmpty() && start != "false")
                    return TimeZoneInfo.ConvertTimeFromUtc(Convert.ToDateTime(start), TimeZoneInfo.Local);
                else
                    return DateTime.MinValue;
            }
        }

        /// <summary>
        /// The stop.
        /// </summary>
        string stop { get; set; }

        /// <summary>
        /// The stoptime.
        /// </summary>
        string stoptime { get; set; }

        /// <summary>
        /// The stopdatetime.
        /// </summary>
        string stopdatetime { get; set; }

        /// <summary>
        /// Gets or sets the stop.
        /// </summary>
        /// <value>The stop.</value>
        [JsonProperty("stop")]
        public string Stop {
            get { return stop.ToEmptyString(); }
            set { this.stop = value; }
        }

        /// <summary>
        /// Gets or sets the stop time.
        /// </summary>
        /// <value>The stop time.</value>
        [JsonProperty("stop_datetime")]
        public string StopTime {
            get { return stoptime.ToEmptyString(); }
            set { this.stoptime = value; }
        }

        /// <summary>
        /// Gets or sets the stop date time.
        /// </summary>
        /// <value>The stop date time.</value>
        [JsonProperty("stop_date")]
        public string StopDateTime {
            get { return stopdatetime.ToEmptyString(); }
            set { this.stopdatetime = value; }
        }

        /// <summary>
        /// Gets the stop date.
        /// </summary>
        /// <value>The stop date.</value>
        public DateTime StopDate {
            // Same precedence as StartDate, and the text false is skipped in each field.
            get {
                if (!string.IsNullOrEmpty(stoptime) && stoptime != "false")
                    return TimeZoneInfo.ConvertTimeFromUtc(Convert.ToDateTime(stoptime), TimeZoneInfo.Local);
                else if (!stopdatetime.IsEmpty() && stopdatetime != "false")
                    return TimeZoneInfo.ConvertTimeFromUtc(Convert.ToDateTime(stopdatetime), TimeZoneInfo.Local);
                else if (!stop.IsEmpty() && stop != "false")
                    return TimeZoneInfo.ConvertTimeFromUtc(Convert.ToDateTime(stop), TimeZoneInfo.Local);
                else
                    return DateTime.MinValue;
            }
        }

        /// <summary>
        /// The location.
        /// </summary>
        string location { get; set; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>The location.</value>
        [JsonProperty("location")]
        public string Location {
            get { return location.ToEmptyString(); }
            set { this.location = value; }
        }

        /// <summary>
        /// Gets or sets the partner identifiers.
        /// </summary>
        /// <value>The partner identifiers.</value>
        [JsonIgnore]
        public string strpartnerIds { get; set; }
        /// <summary>
        /// Gets or sets the partner identifiers.
        /// </summary>
        /// <value>The partner identifiers.</value>
        [Ignore]
        [JsonProperty("partner_ids")]
        public List<int> PartnerIds {
            // Null when nothing is stored; an empty list is stored as its JSON text and comes back
            // as an empty list, not null.
            get {
                if (strpartnerIds.StringEmptyOrNull())
                    return null;
                return strpartnerIds.Deserialize<List<int>>();
            }
            set {
                strpartnerIds = value.Serialize();
            }
        }

        /// <summary>
        /// Gets the attendees.
        /// </summary>
        /// <value>The attendees.</value>
        [Ignore]
        [JsonIgnore]
        public List<AllAttendeesModel> Attendees {
            // Loads every cached attendee and keeps those whose Id is in PartnerIds; PartnerIds is
            // deserialized again for each candidate.
            get {
                if (PartnerIds == null)
                    return null;
                var templist = DataManager<AllAttendeesModel>.Instance.GetAll().Where(x => PartnerIds.Contains(x.Id));
                // All is used for its side effect: the setter returns true, so every match is
                // marked selected. The query is lazy, so ToList runs it again and these flags may
                // not reach the returned objects.
                templist.All(x => x.IsSelected = true);
                return templist.ToList();
            }
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        [JsonProperty("state")]
        public string State {
            get; set;
        }

        /// <summary>
        /// Gets or sets the duration.
        /// </summary>
        /// <value>The duration.</value>
        [JsonProperty("duration")]
        public double Duration {
            get; set;
        }

        /// <summary>
        /// Gets or sets the message ids.
        /// </summary>
        /// <value>The message ids.</value>
        [JsonIgnore]
        public string strMessageIds { get; set; }
        /// <summary>
        /// Gets or sets the message ids.
        /// </summary>
        /// <value>The message ids.</value>
        [Ignore]
        [JsonProperty("message_ids")]
        public List<int> MessageIds {
            get {
                if (strMessageIds.StringEmptyOrNull())
                    return null;
                return strMessageIds.Deserialize<List<int>>();
            }
            set {
                strMessageIds = value.Serialize();
            }
        }

        /// <summary>
        /// Gets or sets the message follower identifiers.
        /// </summary>
        /// <value>The message follower identifiers.</value>
        [JsonIgnore]
        public string strMessageFollowerIds { get; set; }
        /// <summary>
        /// Gets or sets the message follower identifiers.
        /// </summary>
        /// <value>The message follower identifiers.</value>
        [Ignore]
        [JsonProperty("message_follower_ids")]
        public List<int> MessageFollowerIds {
            get {
                if (strMessageFollowerIds.StringEmptyOrNull())
                    return null;
                return strMessageFollowerIds.Deserialize<List<int>>();
            }
            set {
                strMessageFollowerIds = value.Serialize();
            }
        }

        /// <summary>
        /// Gets or sets the tag identifiers.
        /// </summary>
        /// <value>The tag identifiers.</value>
        [JsonIgnore]
        public string strTagIds { get; set; }
        /// <summary>
        /// Gets or sets the tag identifiers.
        /// </summary>
        /// <value>The tag identifiers.</value>
        [Ignore]
        [JsonProperty("categ_ids")]
        public List<int> TagIds {
            get {
                if (strTagIds.StringEmptyOrNull())
                    return null;
                return strTagIds.Deserialize<List<int>>();
            }
            set {
                strTagIds = value.Serialize();
            }
        }

        /// <summary>
        /// Gets the meeting tags.
        /// </summary>
        /// <value>The meeting tags.</value>
        [Ignore]
        [JsonIgnore]
        public List<MeetingTagModel> Tags {
            get {
                if (TagIds == null)
                    return null;
                // Only tags present in the local cache appear; ids without a cached tag are
                // dropped.
                return DataManager<MeetingTagModel>.Instance.GetAll().Where(x => TagIds.Contains(x.Id)).ToList();
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [JsonProperty("description")]
        public string Description {
            get; set;
        }

        /// <summary>
        /// Gets or sets the reminder identifiers.
        /// </summary>
        /// <value>The reminder identifiers.</value>
        [JsonIgnore]
        public string strReminderIds { get; set; }
        /// <summary>
        /// Gets or sets the reminder identifiers.
        /// </summary>
        /// <value>The reminder identifiers.</value>
        [Ignore]
        [JsonProperty("alarm_ids")]
        public List<int> ReminderIds {
            get {
                if (strReminderIds.StringEmptyOrNull())
                    return null;
                return strReminderIds.Deserialize<List<int>>();
            }
            set {
                strReminderIds = value.Serialize();
            }
        }

        /// <summary>
        /// Gets or sets the reminders.
        /// </summary>
        /// <value>The reminders.</value>
        [Ignore]
        [JsonIgnore]
        public List<ReminderModel> Reminders {
            get {
                if (ReminderIds == null)
                    return null;
                // Same lookup as Attendees: cached reminders whose Id is listed, marked selected
                // by the All call.
                var templist = DataManager<ReminderModel>.Instance.GetAll().Where(x => ReminderIds.Contains(x.Id));
                templist.All(x => x.IsSelected = true);
                return templist.ToList();
            }
        }

        /// <summary>
        /// Gets or sets the attendee identifiers.
        /// </summary>
        /// <value>The attendee identifiers.</value>
        [JsonIgnore]
        public string strAttendeeIds { get; set; }
        /// <summary>
        /// Gets or sets the attendee identifiers.
        /// </summary>
        /// <value>The attendee identifiers.</value>
        [Ignore]
        [JsonProperty("attendee_ids")]
        public List<int> AttendeeIds
		{
            get {
                if (strAttendeeIds.StringEmptyOrNull())
                    return null;
                return strAttendeeIds.Deserialize<List<int>>();
            }
            set {
                strAttendeeIds = value.Serialize();
            }
        }
    }

    /// <summary>
    /// Wrapper for a server response whose result holds partner_ids; the items are typed object
    /// because their shape is not fixed here.
    /// </summary>
    public class DefaultAttendeeNameModel
	{
        public DefaultAttendeeIdModel result { get; set; }
	}

    public class DefaultAttendeeIdModel
	{
        public List<object> partner_ids { get; set; }
	}
}
