/*
 * Builds the JSON-RPC 2.0 request bodies that read, create and update calendar events and look up
 * partners, attendees and alarms on a remote model server. Every payload method wraps a params
 * object in the same envelope of jsonrpc "2.0" and method "call", then returns it as indented JSON
 * text. The params object names a model, a server method, positional args and keyword kwargs.
 * CreateMeetingRequest carries the form values that the create and update payloads map field by
 * field into the event record.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace GarteVel.Models.Request
{
    /// <summary>
    /// The constructor stores the default query parts, and the payload methods read the fields list
    /// from that state.
    /// </summary>
    public class MeetingRequest
    {
        /// <summary>
        /// An empty partnername yields the domain partner_ids ilike "", which keeps the filter in
        /// place without narrowing it by a name fragment.
        /// </summary>
        public MeetingRequest(string partnername = "")
        {
            model = "calendar.event";
            fields = new string[]{
                "name",
                "allday",
                "start",
                "stop",
                "partner_ids",
                "location",
                "state",
                "duration",
                "message_needaction",
                "start_datetime",
                "stop_datetime",
                "description"
            };
            domain = new object[]{
                new object[] {
                    "partner_ids",
                    "ilike",
                    partnername
                }
            };

        }

        /// <summary>
        /// Sends name_get for a single partner id, wrapped in a one-element list. The show_address
        /// context flag asks for the name together with the address.
        /// </summary>
        public string MeetingCustomerPayload(int PartnerShippingId)
        {
            JObject payload = new JObject
               {
                  {"jsonrpc","2.0"},
                  {"method","call"}
              };
            var _args = new JArray();
            var arrayElement4 = new JArray();
            arrayElement4.Add(PartnerShippingId);
            _args.Add(arrayElement4);

            var _kwargs = new JObject();
            _kwargs.Add("context", new JObject { { "show_address", 1 } });
            var arrayElement3 = new JObject
                {
                    {"model","res.partner"},
                    {"method","name_get"},
                    {"args",_args},{"kwargs",_kwargs}
                };
            payload.Add("params", arrayElement3);
            return payload.ToString();

        }

        /// <summary>
        /// model, fields and domain keep the values set in the constructor. Only fields is read by
        /// the payload builders here.
        /// </summary>
        public string model { get; set; }
        public string[] fields { get; set; }
        public object[] domain { get; set; }





        /// <summary>
        /// Produces a search_read whose domain ANDs two conditions. For example, opportunityID 12
        /// with followers [3, 5] becomes [["opportunity_id","=",12],["partner_ids","in",[3,5]]].
        /// </summary>
        public string MeetingByPipelineRequestPayload(int opportunityID, List<int> lstFolllowersIds)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                {"method","call"}
            };

            var _args = new JArray();
            var _kwargs = new JObject();
            var _domain = new JArray();
            var arrayElement3 = new JArray() { "opportunity_id", "=", opportunityID };
            // JArray.Add expands an enumerable argument into its elements, so the id array ends up
            // as a flat list such as [3,5] rather than a nested array.
            var partner_ids = new JArray
            {
                lstFolllowersIds.ToArray()
            };
            var arrayElement4 = new JArray() { "partner_ids", "in", partner_ids };
            _domain.Add(arrayElement3);
            _domain.Add(arrayElement4);
            _kwargs.Add("domain", _domain);
            var _fields = new JArray();
            // The same expansion turns the fields string array into a flat list of column names,
            // taken from the values set in the constructor.
            _fields.Add(this.fields);
            _kwargs.Add("fields", _fields);
            var arrayElement1 = new JObject
            {
                {"model","calendar.event"},
                {"method","search_read"},
                {"args",_args},
                {"kwargs",_kwargs}
            };
            payload.Add("params", arrayElement1);
            return payload.ToString();
        }



        /// <summary>
        /// Creates one event. Each many-to-many field is sent as the ORM command triplet (6, false,
        /// ids), which sets the relation to exactly the given ids.
        /// </summary>
        public string CreateMeetingRequestPayload(CreateMeetingRequest createMeeting)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                {"method","call"}
            };

            JObject objMeeting = JObject.Parse(createMeeting.Serialize());
            var _args = new JArray();
            var categoryId = new JArray();
            // categ_ids becomes [[6,false,[tag ids]]]. With TagIds [2, 4], the value is
            // [[6,false,[2,4]]].
            categoryId.Add(6); categoryId.Add(false);
            var tags = new JArray();
            tags.Add(createMeeting.TagIds);
            categoryId.Add(tags);
            _args.Add(categoryId);
            var alarmIds = new JArray();
            alarmIds.Add(6); alarmIds.Add(false);
            var reminder = new JArray();
            reminder.Add(createMeeting.Reminder);
            alarmIds.Add(reminder);

            var attendees = new JArray();
            var attendeesIds = new JArray();
            // partner_ids, alarm_ids and categ_ids use the same triplet shape, each wrapped in an
            // outer list of commands.
            attendeesIds.Add(6); attendeesIds.Add(false);
            var attendeesIdsValues = new JArray();
            attendeesIdsValues.Add(createMeeting.AttendeesIds);
            attendeesIds.Add(attendeesIdsValues);
            attendees.Add(attendeesIds);
            var objEvents = new JObject
            {
                {"partner_ids",attendees}
                , {"allday",createMeeting.Allday}
                , {"privacy","public" }
                , {"user_id",Helpers.Settings.UserId }
                , {"name",createMeeting.Name }
                , {"start",createMeeting.StartDate}
                , {"stop",createMeeting.EndDate}
                , {"duration",createMeeting.Duration}
                , {"categ_ids",_args}
                , {"alarm_ids",new JArray { alarmIds } }
                , {"location",createMeeting.Location }
                , {"description",createMeeting.Description }
                , {"opportunity_id",createMeeting.default_opportunity_id}
            };

            // create takes the values dictionary as its only positional argument, so the args list
            // holds just objEvents.
            var arrayElement2 = new JArray() { objEvents };
            var arrayElement3 = new JObject
            {
                {"args",arrayElement2},
                {"model","calendar.event"},
                {"method","create"},
                {"kwargs",new JObject()}
            };
            payload.Add("params", arrayElement3);
            return payload.ToString();
        }
        /// <summary>
        /// Builds a write payload with the same field mapping as create, except that privacy and
        /// opportunity_id are left out of the values.
        /// </summary>
        public string UpdateMeetingRequestPayload(int meetingId, CreateMeetingRequest createMeeting)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                {"method","call"}
            };

            JObject objMeeting = JObject.Parse(createMeeting.Serialize());
            var _args = new JArray();
            var categoryId = new JArray();
            // The (6, false, ids) command fully replaces each relation, so any tag, alarm or
            // attendee missing from the request is dropped from the event.
            categoryId.Add(6); categoryId.Add(false);
            var tags = new JArray();
            tags.Add(createMeeting.TagIds);
            categoryId.Add(tags);
            _args.Add(categoryId);
            var alarmIds = new JArray();
            alarmIds.Add(6); alarmIds.Add(false);
            var reminder = new JArray();
            reminder.Add(createMeeting.Reminder);
            alarmIds.Add(reminder);

            var attendees = new JArray();
            var attendeesIds = new JArray();
            attendeesIds.Add(6); attendeesIds.Add(false);
            var attendeesIdsValues = new JArray();
            attendeesIdsValues.Add(createMeeting.AttendeesIds);
            attendeesIds.Add(attendeesIdsValues);
            attendees.Add(attendeesIds);
            var objEvents = new JObject
            {
                {"partner_ids",attendees}
                , {"allday",createMeeting.Allday}
                , {"user_id",Helpers.Settings.UserId }
                , {"name",createMeeting.Name }
                , {"start",createMeeting.StartDate}
                , {"stop",createMeeting.EndDate}
                , {"duration",createMeeting.Duration}
                , {"categ_ids",_args}
                , {"alarm_ids",new JArray { alarmIds } }
                , {"location",createMeeting.Location }
                , {"description",createMeeting.Description }
            };


            // write expects args of [[record ids], values]. For example, meetingId 9 gives [[9],
            // {...}].
            var finalArray = new JArray();
            var _array = new JArray();
            _array.Add(meetingId);
            finalArray.Add(_array);
            finalArray.Add(objEvents);

            var arrayElement3 = new JObject
            {
                {"args",finalArray},
                {"model","calendar.event"},
                {"method","write"},
                {"kwargs",new JObject()}
            };
            payload.Add("params", arrayElement3);
            return payload.ToString();
        }
        /// <summary>
        /// Requests name_search on calendar.alarm with no search term or domain, which returns the
        /// selectable reminder options as id and name pairs.
        /// </summary>
        public string ReminderPayload()
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                {"method","call"}
            };
            var arrayElement4 = new JObject
            {
                {"model","calendar.alarm"},
                {"method","name_search"},
                {"args",new JArray()},
                {"kwargs",new JObject()}
            };

            payload.Add("params", arrayElement4);
            return payload.ToString();
        }



        /// <summary>
        /// Searches partner names with an empty name string. A domain passed in kwargs excludes the
        /// ids already chosen.
        /// </summary>
        public string AttendeeNamePayload(List<int> _lstAttendee)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                {"method","call"}
            };
            JArray _args = new JArray();

            JArray inner = new JArray();
            inner.Add("id");
            inner.Add("not in");
            JArray internal2 = new JArray();
            // _lstAttendee is expanded into the inner list. With [3, 7], kwargs.args becomes
            // [["id","not in",[3,7]]].
            internal2.Add(_lstAttendee);
            inner.Add(internal2);
            var internal3 = new JArray();
            internal3.Add(inner);
            _args.Add(internal3);

            JObject _kwargs = new JObject();
            _kwargs.Add("name", "");
            _kwargs.Add("args", internal3);
            // The positional args stay empty, so name and the domain travel only through kwargs.
            var arrayElement4 = new JObject
            {
                {"model","res.partner"},
                {"method","name_search"},
                {"args",new JArray()},
                {"kwargs",_kwargs }
            };
            payload.Add("params", arrayElement4);
            return payload.ToString();
        }
        /// <summary>
        /// Calls the server method get_attendee_detail with positional args [[attendee ids],
        /// MeetingId]. For example, ids [3, 7] and meeting 9 give [[3,7],9].
        /// </summary>
        public string AttendeeNameDetailsPayload(int MeetingId, List<int> _lstAttendee)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                {"method","call"}
            };

            JArray inner = new JArray();
            JArray ids = new JArray();
            ids.Add(_lstAttendee);
            inner.Add(ids);
            inner.Add(MeetingId);
           
            var arrayElement4 = new JObject
            {
                {"model","res.partner"},
                {"method","get_attendee_detail"},
                {"args",inner},
                {"kwargs",new JObject()}
            };
            payload.Add("params", arrayElement4);
            return payload.ToString();
        }
        /// <summary>
        /// Asks calendar.event default_get for the default value of partner_ids only. This fills
        /// the attendee list of a new meeting before any user choice.
        /// </summary>
        public string GetDefaultAttendeeNamePayload()
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                {"method","call"}
            };
            var _args = new JArray();
            var attendee = new JArray();
            attendee.Add("partner_ids");
            _args.Add(attendee);
            var arrayElement4 = new JObject
            {
                {"model","calendar.event"},
                {"method","default_get"},
                {"args",_args},
                {"kwargs",new JObject()}
            };
            payload.Add("params", arrayElement4);
            return payload.ToString();
        } 
      
    }
    /// <summary>
    /// Holds the meeting form values. The payload builders copy these properties into their own
    /// values objects, so adding a property here has no effect on create or update until it is
    /// mapped there too.
    /// </summary>
    public class CreateMeetingRequest
    {
        public CreateMeetingRequest()
        {

        }
        [JsonProperty("allday")]
        public bool Allday { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("start")]
        public string StartDate { get; set; }
        [JsonProperty("stop")]
        public string EndDate { get; set; }
        [JsonProperty("location")]
        public string Location { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        /// <summary>
        /// JsonIgnore keeps TagIds out of Newtonsoft serialization, so the categ_ids name on it is
        /// not used there. Tags reach the server only through the command triplet built in the
        /// payload methods.
        /// </summary>
        [JsonProperty("categ_ids")]
        [JsonIgnore]
        public List<int> TagIds { get; set; }
        /// <summary>
        /// Also excluded from serialization. This value is sent only by
        /// CreateMeetingRequestPayload, as opportunity_id.
        /// </summary>
        [JsonIgnore]
        [JsonProperty("opportunity_id")]
        public int default_opportunity_id { get; set; }
        /// <summary>
        /// These are alarm ids that go into the alarm_ids command triplet.
        /// </summary>
        [JsonProperty("alarm_ids")]
        public List<int> Reminder { get; set; }
        [JsonProperty("duration")]
        public string Duration { get; set; }
        /// <summary>
        /// These are the partner ids of the attendees, sent as the partner_ids command triplet on
        /// both create and update.
        /// </summary>
        [JsonProperty("partner_ids")]
        public List<int> AttendeesIds { get; set; }

    }

}
