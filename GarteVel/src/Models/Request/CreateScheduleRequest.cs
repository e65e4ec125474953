/*
 * Holds the fields of a scheduled activity on a record and builds two JSON-RPC 2.0 call payloads
 * for mail.activity. One asks the server for default values of a fixed field list; the other sends
 * a deadline, user and activity type through onchange. The properties carry Newtonsoft.Json names
 * so that another builder can embed the serialized object as the values of a create or write call.
 * The two payload methods read only their own arguments, not these properties.
 */
using GarteVel.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
    public class CreateScheduleRequest
    {


        [JsonProperty("res_model_id")]
        public int ResModelId { get; set; }
        [JsonProperty("res_id")]
        public int RefId { get; set; }
        [JsonProperty("date_deadline")]
        public string DateDeadline { get; set; }
        [JsonProperty("user_id")]
        public int UserId { get; set; }

        /// <summary>
        /// The property is expression-bodied and get-only, so it always serializes as default and
        /// nothing can set it.
        /// </summary>
        [JsonProperty("activity_category")]
        public string ActivityCategory => "default";
        [JsonProperty("activity_type_id")]
        public int ActivityTypeId { get; set; }
        [JsonProperty("summary")]
        public string Summary { get; set; }
        [JsonProperty("note")]
        public string Description { get; set; }
        public string CreateScheduleDefaultPayload()
        {
            JObject obj = new JObject();
            obj.Add("jsonrpc", "2.0");
            obj.Add("method", "call");
            // JArray.Add with a string array adds each name as its own element, so args becomes
            // one nested list: [[activity_category, res_model, ..., note]].
            var arr = new[] { "activity_category", "res_model", "res_model_id", "res_id", "previous_activity_type_id", "has_recommended_activities", "recommended_activity_type_id", "activity_type_id", "summary", "lead_id", "customer_id", "date_deadline", "user_id", "note" };
            JArray args = new JArray();
            JArray fields = new JArray();
            fields.Add(arr);
            args.Add(fields);

            JObject kwargs = new JObject();
            obj.Add("params", kwargs);

            kwargs.Add("args", args);
            kwargs.Add("model", "mail.activity");
            kwargs.Add("method", "default_get");
            kwargs.Add("kwargs", new JObject());

            return obj.ToString();
        }

        /// <summary>
        /// params.args holds four items in order: an empty list, the current values, the name of
        /// the changed field, and a fixed object of field entries. For example, userId 5 and
        /// activityTypeId 3 make the second item {date_deadline: strDeadlineDate, user_id: 5,
        /// activity_type_id: 3}. With the defaults, the ids are 0 and the deadline is an empty
        /// string.
        /// </summary>
        public string ScheduleDueDatePayload(int userId = 0, int activityTypeId = 0,string strDeadlineDate = "",  string strSummary = "")
        {
            var innerJsonObj = new JObject();
            innerJsonObj.Add("date_deadline", strDeadlineDate);
            innerJsonObj.Add("user_id", userId);
            innerJsonObj.Add("activity_type_id", activityTypeId);

            var jsonobjval = new JObject();
            jsonobjval.Add("activity_type_id", "1");
            jsonobjval.Add("date_deadline", "");
            jsonobjval.Add("user_id", "");

            JObject obj = new JObject();
            obj.Add("jsonrpc", "2.0");
            obj.Add("method", "call");

            JObject kwargs = new JObject();
            obj.Add("params", kwargs);
            JArray args = new JArray();
            JArray fields = new JArray();
            args.Add(fields);
            args.Add(innerJsonObj);
            args.Add("activity_type_id");
            args.Add(jsonobjval);
            kwargs.Add("args", args);
            kwargs.Add("model", "mail.activity");
            kwargs.Add("method", "onchange");
            kwargs.Add("kwargs", new JObject());

            return obj.ToString();
        }

    }
}
