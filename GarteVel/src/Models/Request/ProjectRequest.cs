/*
 * Builds JSON-RPC calls against project.project. One reads a single project restricted to the
 * constructor's field list. The other creates a project from a CreateProjectRequest. Both take the
 * model name from the instance property, which defaults to project.project but can be reassigned
 * before the call. Each payload has the same envelope, a params object with model, method, args
 * and an empty kwargs.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace GarteVel.Models.Request
{
    public class ProjectRequest
    {

        public ProjectRequest()
        {
            model = "project.project";
            // These fields are read for the project; adding a name here adds it to every read
            // payload.
            fields = new string[] { "name", "label_tasks", "create_date", "task_ids", "is_favorite", "message_ids", "task_count", "color", "message_partner_ids", "user_id" };

        }
        public string model { get; set; }
        public string[] fields { get; set; }

        public string ProjectRequestPayload(int projectId)
        {
            var jsondata = new JObject { { "jsonrpc", "2.0" }, { "method", "call" } };

            //args
            var args = new JArray();
            var ar = new JArray();
            ar.Add(projectId);
            args.Add(ar);

            // JArray.Add spreads a non-string IEnumerable into separate items, so this array is a
            // flat list of field names. For project 7 the args are [[7], ["name", "label_tasks",
            // ...]].
            var fileds = new JArray();
            fileds.Add(fields);
            args.Add(fileds);

            //param
            var param = new JObject();
            param.Add("model", model);
            param.Add("method", "read");
            param.Add("args", args);
            param.Add("kwargs", new JObject());

            jsondata.Add("params", param);
            return jsondata.ToString();
        }
        public string CreateProjectRequestPayload(CreateProjectRequest createProjectRequest)
        {
            var jsondata = new JObject { { "jsonrpc", "2.0" }, { "method", "call" } };

            //args
            var args = new JArray();
            // The create values are serialized and parsed back into an object, which is create's
            // single positional argument. JObject.Parse throws if the output is not a JSON object.
            var jsonString = JObject.Parse(createProjectRequest.Serialize());
            args.Add(jsonString);


            //params
            var param = new JObject { { "args", args }, { "model", model }, { "method", "create" }, { "kwargs", new JObject() } };
            jsondata.Add("params", param);

            return jsondata.ToString();
        }
    }
    /// <summary>
    /// Sends name, user_id, description and, when one was picked, Date as date_start.
    /// </summary>
    public class CreateProjectRequest
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// UserId is an int, so an unset value is sent as 0.
        /// </summary>
        [JsonProperty("user_id")]
        public int UserId { get; set; }
        /// <summary>
        /// Date is a plain string; its format is whatever the caller supplies.
        /// </summary>
        [JsonProperty("date_start")]
        public string Date { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
