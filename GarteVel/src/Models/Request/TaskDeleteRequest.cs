/*
 * Builds the JSON-RPC 2.0 payload that asks the server to unlink one project.task record by id,
 * taking model and method from the constructor defaults.
 */
using GarteVel.Helpers;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
    public class TaskDeleteRequest
    {
        public TaskDeleteRequest()
        {
            model = "project.task";
            method = "unlink";
        }

        public string model { get; set; }
        public string method { get; set; }
        public string[] args { get; set; }

        public string TaskDeleteRequestPayload(int taskId)
        {
            JObject obj = new JObject();
            obj.Add("jsonrpc", "2.0");
            obj.Add("method", "call");
            JArray arr = new JArray();
            JArray args = new JArray();
            args.Add(taskId);
            arr.Add(args);

            // Model and method come from parsing a new default instance's serialization, not this
            // one, then args [[taskId]] and empty kwargs are added; taskId 7 gives args [[7]].
            // JObject.Add throws if the serialized object already holds args or kwargs.
            JObject kwargs = JObject.Parse(new TaskDeleteRequest().Serialize());
            kwargs.Add("args", arr);
            kwargs.Add("kwargs", new JObject());
          
            obj.Add("params", kwargs);

            return obj.ToString();
        }

    }
}
