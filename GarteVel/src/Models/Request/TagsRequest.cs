/*
 * Builds JSON-RPC 2.0 call payloads for tags: a name search on meeting types, a listing of tag
 * names and colours, a read of one tag, and the creation of a tag by name. Three builders pick the
 * tag model from the module type with the same mapping, so supporting a new module means adding
 * the same branch to each. The listing payload puts model, fields and sort straight into params,
 * with no method or args.
 */
using Newtonsoft.Json.Linq;
using GarteVel.Helpers;

namespace GarteVel.Models.Request
{
    public class TagsRequest
    {
        /// <summary>
        /// Sends name_search on calendar.event.type with empty args and kwargs. Unlike the other
        /// builders, the envelope also carries a fixed id string.
        /// </summary>
        public string MeetingTagsRequestPayload(ModuleTypes moduleTypes)
        {
            JObject obj = new JObject();
            obj.Add("jsonrpc", "2.0");
            obj.Add("method", "call");
            JArray arrLsit = new JArray();
            JObject innerJson = new JObject();
            innerJson.Add("args", arrLsit);
            innerJson.Add("model", "calendar.event.type");
            innerJson.Add("method", "name_search");
            innerJson.Add("kwargs", new JObject());
            obj.Add("params", innerJson);
            obj.Add("id", "872225707");
            return obj.ToString();
        }


        public string TagsRequestPayload(ModuleTypes moduleTypes)
        {
            JObject obj = new JObject {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            // The listing and the read-one overload request the same two fields.
            JArray jarray = new JArray {
                "name",
                "color"
            };

            JObject innerJson = new JObject();
            // Contact maps to res.partner.category, Employee to hr.employee.category, calendar to
            // calendar.event.type and Task to project.tags. Every other value, including any added
            // later, maps to crm.lead.tag.
            if (moduleTypes == ModuleTypes.Contact)
            {
                innerJson.Add("model", "res.partner.category");
            }
            else if (moduleTypes == ModuleTypes.Employee)
            {
                innerJson.Add("model", "hr.employee.category");
            }
            else
            {
                innerJson.Add("model", moduleTypes switch
                {
                    ModuleTypes.calendar => "calendar.event.type",
                    ModuleTypes.Task => "project.tags",
                    _ => "crm.lead.tag",
                });
            }


            innerJson.Add("fields", jarray);
            // Params hold only model, fields and sort by id; unlike the read and create payloads,
            // there is no method key.
            innerJson.Add("sort", "id");

            obj.Add("params", innerJson);
            return obj.ToString();
        }

        public string TagsRequestPayload(int tagId, ModuleTypes moduleTypes)
        {
            JObject obj = new JObject {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            // Positional args are the ids to read, then the field list. For tag 9 this gives [[9],
            // [name, color]].
            JArray kwargs = new JArray();
            JArray valArray = new JArray();
            valArray.Add(tagId);
            kwargs.Add(valArray);

            JArray jarray = new JArray {
                "name",
                "color"
            };
            kwargs.Add(jarray);

            JObject innerJson = new JObject();
            // The model mapping matches the listing overload, so the read targets the same tag
            // model.
            if (moduleTypes == ModuleTypes.Contact)
            {
                innerJson.Add("model", "res.partner.category");
            }
            else if (moduleTypes == ModuleTypes.Employee)
            {
                innerJson.Add("model", "hr.employee.category");
            }
            else
            {
                innerJson.Add("model", moduleTypes switch
                {
                    ModuleTypes.calendar => "calendar.event.type",
                    ModuleTypes.Task => "project.tags",
                    _ => "crm.lead.tag",
                });
            }

            innerJson.Add("method", "read");
            innerJson.Add("args", kwargs);
            innerJson.Add("kwargs", new JObject());
            obj.Add("params", innerJson);
            return obj.ToString();
        }

        public string CreateTagsRequestPayload(string name, ModuleTypes moduleTypes)
        {
            JObject obj = new JObject {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            JObject jsonObj = new JObject();
            // Only the name is set, so create receives args [{name: name}].
            jsonObj.Add("name", name);
            JArray innerArray = new JArray();
            innerArray.Add(jsonObj);
            JObject innerJson = new JObject();
            // The model mapping here must stay in step with the two builders above.
            if (moduleTypes == ModuleTypes.Contact)
            {
                innerJson.Add("model", "res.partner.category");
            }
            else if (moduleTypes == ModuleTypes.Employee)
            {
                innerJson.Add("model", "hr.employee.category");
            }
            else
            {
                innerJson.Add("model", moduleTypes switch
                {
                    ModuleTypes.calendar => "calendar.event.type",
                    ModuleTypes.Task => "project.tags",
                    _ => "crm.lead.tag",
                });
            }

            innerJson.Add("args", innerArray);
            innerJson.Add("method", "create");
            innerJson.Add("kwargs", new JObject());
            obj.Add("params", innerJson);
            return obj.ToString();
        }

    }
}
