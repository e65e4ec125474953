/*
 * Builds the JSON-RPC 2.0 "call" body that asks for partner category records. It sends the model
 * name along with the fields name and color, sorted by id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
    public class CategoryRequest
    {
        public CategoryRequest()
        {
            // This is the model name that reaches the request through the serialized object below.
            this.model = "res.partner.category"; 
        }

        public string model { get; set; }

        public string CategoryRequestPayload()
        {
            JObject parentObj = new JObject
                            {
                                { "jsonrpc", "2.0" },
                                { "method", "call" }

                            };
            JArray fields = new JArray();
            fields.Add("name");
            fields.Add("color");

            // A fresh instance is serialized, not this one, so a model value changed on this
            // instance does not reach the payload. The "fields" and "sort" keys are then added
            // beside its properties under "params".
            JObject jObj = JObject.Parse(JsonExtension.Serialize(new CategoryRequest()));
            jObj.Add("fields", fields);
            jObj.Add("sort", "id");
            parentObj.Add("params", jObj);

            return parentObj.ToString();
        }

    }
}
