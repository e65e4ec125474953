/*
 * Builds JSON-RPC 2.0 request bodies for reading, creating, updating and deleting
 * account.analytic.line timesheet records. Each call returns its body as a JSON string. The
 * constructor sets the model and the read field list, and sets a domain filter using the current
 * user from Settings. The payload methods read model and fields from the instance.
 * CreateTimesheetRequest holds the values serialized into the create and write calls.
 */
using GarteVel.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
    public class TimesheetRequest
    {
        public TimesheetRequest()
        {
            model = "account.analytic.line";
            fields = new string[] { "date", "user_id", "name", "project_id", "task_id", "unit_amount" };
            // The domain pairs a project_id != "false" condition with a user_id match on
            // Settings.UserId, read when the object is constructed.
            domain = new object[] { new string[] { "project_id", "!=", "false" }, new object[] { "user_id", "=", Settings.UserId } };
        }

        public string model { get; set; }
        public string[] fields { get; set; }
        public object[] domain { get; set; }

        /// <summary>
        /// Builds a read call whose args are [[refId], field names]; for refId 8 that is [[8],
        /// ["date","user_id","name","project_id","task_id","unit_amount"]].
        /// </summary>
        public string TimesheetRequestPayload(int refId)
        {
            JObject rss = new JObject(){
                    {"jsonrpc", "2.0"},
                    {"method", "call"}
            };

            JArray args = new JArray();

            JArray param1 = new JArray();
            param1.Add(refId);

            args.Add(param1);

            JArray fieldArray = new JArray();
            // Adding the string array enumerates it, so fieldArray ends up a flat list of names.
            fieldArray.Add(fields);
            args.Add(fieldArray);

            JObject param = new JObject();
            param.Add("model", model);
            param.Add("method", "read");
            param.Add("args", args);
            param.Add("kwargs", new JObject());

            rss.Add("params", param);

            return rss.ToString();
        }

        /// <summary>
        /// Builds a create call with the serialized CreateTimesheetRequest as the only argument.
        /// </summary>
        public string CreateTimesheetRequestPayload(CreateTimesheetRequest createTimesheet, int logingUserId)
        {
            JObject rss = new JObject(){
                    {"jsonrpc", "2.0"},
                    {"method", "call"}
            };

            // Replaces the instance's domain so its user condition uses logingUserId instead of
            // the user read at construction; the change persists on this object.
            domain = new object[] { new string[] { "project_id", "!=", "false" }, new object[] { "user_id", "=", logingUserId } };
            JArray args = new JArray();
            var strData = JObject.Parse(createTimesheet.Serialize());
            args.Add(strData);

            JObject param = new JObject(){
                    { "args", args},
                    { "model", model},
                    { "method", "create"},
                    { "kwargs", new JObject()}
            };

            rss.Add("params", param);

            return rss.ToString();
        }

        /// <summary>
        /// Builds a write call with args [[refId], values], updating one timesheet line with the
        /// serialized request values.
        /// </summary>
        public string UpdateTimesheetRequestPayload(int refId, CreateTimesheetRequest createTimesheet)
        {
            JObject rss = new JObject(){
                    { "jsonrpc", "2.0"},
                    { "method", "call"}
            };

            JArray args = new JArray();
            JArray refIds = new JArray();
            refIds.Add(refId);
            args.Add(refIds);
            var strData = JObject.Parse(createTimesheet.Serialize());
            args.Add(strData);

            JObject param = new JObject(){
                    { "args", args},
                    { "model", model},
                    { "method", "write"},
                    { "kwargs", new JObject()}
            };

            rss.Add("params", param);

            return rss.ToString();
        }

        /// <summary>
        /// Builds an unlink call with args [[refId]], deleting the single timesheet line with that
        /// id.
        /// </summary>
        public string DeleteRequestPayload(int refId)
        {
            JObject rss = new JObject(){
                    {"jsonrpc", "2.0"},
                    {"method", "call"}
            };

            JArray args = new JArray();

            JArray ids = new JArray();
            ids.Add(refId);
            args.Add(ids);

            JObject param = new JObject();
            param.Add("model", model);
            param.Add("method", "unlink");
            param.Add("args", args);
            param.Add("kwargs", new JObject());

            rss.Add("params", param);

            return rss.ToString();
        }
    }

    /// <summary>
    /// Timesheet values sent on create and write, mapped by JsonProperty to server field names;
    /// Description is sent as name.
    /// </summary>
    public class CreateTimesheetRequest
    {
        [JsonProperty("date")]
        public string Date { get; set; }

        /// <summary>
        /// Hours are a double, so fractional entries such as 1.5 are sent as written.
        /// </summary>
        [JsonProperty("unit_amount")]
        public double UnitAmount { get; set; }

        [JsonProperty("name")]
        public string Description { get; set; }

        [JsonProperty("project_id")]
        public int ProjectId { get; set; }

        [JsonProperty("task_id")]
        public int TaskId { get; set; }
    }
}
