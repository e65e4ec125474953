/*
 * Builds a JSON-RPC write call that sets the priority of one record, either a project task or a
 * CRM lead. The result has the form args = [[refId], {"priority": "n"}].
 */
using GarteVel.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace GarteVel.Models.Request
{
    public class PriorityRequest
    {
        public string PriorityRequestPayload(ModuleTypes moduleTypes, int refId, int priority)
        {
            var jsondata = new JObject { { "jsonrpc", "2.0" }, { "method", "call" } };

            //args
            var args = new JArray();
            var ar = new JArray();
            ar.Add(refId);
            args.Add(ar);

            var priorityObject = new JObject();
            // The priority is sent as a string, so 2 becomes "2".
            priorityObject.Add("priority", priority.ToString());

            args.Add(priorityObject);

            //param
            var param = new JObject();
            // Only ModuleTypes.Task selects project.task; every other value targets crm.lead.
            param.Add("model", moduleTypes == ModuleTypes.Task ? "project.task" : "crm.lead");
            param.Add("method", "write");
            param.Add("args", args);
            param.Add("kwargs", new JObject());

            jsondata.Add("params", param);
            return jsondata.ToString();
        }
    }
}
