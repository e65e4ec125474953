/*
 * Builds a JSON-RPC "call" body that unlinks one calendar.event record by id. The model and method
 * come from a freshly constructed instance, so values set on the calling instance are not sent.
 */
using GarteVel.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request 
{
    public class MeetingDeleteRequest
    { 
        public MeetingDeleteRequest()
        {
            model = "calendar.event";
            method = "unlink";
        }

        public string model { get; set; }
        public string method { get; set; }
        public string[] args { get; set; }

        public string MeetingDeleteRequestPayload(int meetingId)
        {
            #region Parameter Generation
            JObject Params = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            JArray array = new JArray();
            JArray selfArray = new JArray();
            selfArray.Add(meetingId);
            array.Add(selfArray);

            // Serializing a new instance means the constructor defaults "calendar.event" and
            // "unlink" always supply model and method. JObject.Parse requires that output to be a
            // JSON object.
            JObject Params1 = JObject.Parse(JsonExtension.Serialize(new MeetingDeleteRequest()));
            Params1.Add("args", array);
            Params1.Add("kwargs", new JObject());

            Params.Add("params", Params1);
            #endregion

            return Params.ToString();
        }
    }
}
