/*
 * Builds a JSON-RPC write call on project.project that marks one project as favorite or not
 * favorite. The constructor fixes the model and method. The payload method takes those two values
 * from a fresh instance and adds the args [[projectId], {"is_favorite": isFav}] and empty kwargs.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace GarteVel.Models.Request
{
    public class ProjectFavoriteRequest
    {
        //{ "jsonrpc": "2.0", "method": "call", "params": { "model": "project.project", "method": "write", "args": [ [ 4 ], { "is_favorite": true } ], "kwargs": { } } }

        public ProjectFavoriteRequest()
        {
            // These defaults are what the payload method's fresh instance contributes to params.
            model = "project.project";
            method = "write";
        }
        public string model { get; set; }
        public string method { get; set; }
        public string[] args { get; set; }

        public string ProjectFavoriteRequestPayload(int projectId, bool isFav)
        {
            var jsondata = new JObject { { "jsonrpc", "2.0" }, { "method", "call" } };

            //args
            var args = new JArray();
            var ar = new JArray();
            ar.Add(projectId);
            args.Add(ar);

            var isfavJson = new JObject();
            // is_favorite is written as a JSON boolean, not a string.
            isfavJson.Add("is_favorite", isFav);

            args.Add(isfavJson);

            //param
            var param = JObject.Parse(new ProjectFavoriteRequest().Serialize());
            param.Add("args", args);
            param.Add("kwargs", new JObject());

            jsondata.Add("params", param);
            return jsondata.ToString();
        }
    }
}
