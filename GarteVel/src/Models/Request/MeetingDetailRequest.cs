/*
 * Builds a JSON-RPC "call" body that reads one calendar.event record by id. The requested fields
 * are a fixed list, written out in the method, that covers dates, attendees, alarms, followers and
 * messages. The instance's fields and domain properties are not part of this payload.
 */
using GarteVel.Helpers;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request 
{
    public class MeetingDetailRequest
    {
        public MeetingDetailRequest()
        {
            model = "calendar.event";
            fields = new string[] { "name", "allday", "start", "stop", "partner_ids", "location", "state", "duration", "message_needaction" };
        }

        public string model { get; set; }
        public string[] fields { get; set; }
        public object[] domain { get; set; }

        /// <summary>
        /// The args are positional: first a list holding only meetingId, then the list of field
        /// names to return. kwargs is sent empty.
        /// </summary>
        public string MeetingRequestPayload(int meetingId)
        {
            #region Parameter Generation
            JObject Params = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            JArray valueType = new JArray();
            valueType.Add(meetingId);

            // Asks for start_date and stop_date as well as start_datetime and stop_datetime, along
            // with the allday flag and duration.
            JArray references = new JArray();
            references.Add("res_id");
            references.Add("state");
            references.Add("name");
            references.Add("partner_ids");
            references.Add("id");
            references.Add("start_date");
            references.Add("stop_date");
            references.Add("start_datetime");
            references.Add("stop_datetime");
            references.Add("categ_ids");
            references.Add("location");
            references.Add("alarm_ids");
            references.Add("description");
            references.Add("final_date");
            references.Add("attendee_ids");
            references.Add("user_id");
            references.Add("message_follower_ids");
            references.Add("message_ids");
            references.Add("display_name");
            references.Add("allday");
            references.Add("duration");


            JArray datafields = new JArray();
            datafields.Add(valueType);
            datafields.Add(references);
            JObject json = new JObject();
            // The model name is written out here rather than read from the model property, so
            // changing that property does not affect this payload.
            json.Add("model", "calendar.event");
            json.Add("method", "read");
            json.Add("args", datafields);
            json.Add("kwargs", new JObject());
            #endregion



            Params.Add("params",json);

            return Params.ToString();
        }

       



    }

  
}
