/*
 * Builds JSON-RPC 2.0 request bodies as strings for remote model calls: searching and creating
 * partners by name, listing users, reading mail-thread models and counting user activities. Each
 * method assembles a fresh Newtonsoft JObject tree and serializes it, so no state is shared
 * between calls and they can be made in any order. Only the partner search reads the model and
 * method that the constructor sets.
 */
using Newtonsoft.Json.Linq;
using System;

namespace GarteVel.Models.Request
{
    public class UserSearchRequest
    {

       public UserSearchRequest() {
           this.model = "res.partner";
           this.method = "name_search";
       }

        public string model { get; set; }
        public string method { get; set; }
        public string [] args { get; set; }

        public string UserSearchRequestPayload(string name, Boolean isCompany = false) {
            var request_body = new JObject();
            request_body.Add("jsonrpc",  "2.0");
            request_body.Add("method",  "call");

            // JObject.Add throws on a duplicate key, so this serialized object must not already
            // contain args or kwargs.
            var request_params = JObject.Parse(new UserSearchRequest().Serialize());
            // args is empty
            request_params.Add("args",  new JArray());

            // Create another JSON and fill it in
            var kwargs = new JObject();
            kwargs.Add("name",  name);
            kwargs.Add("operator",  "ilike");

            // Check if isCompany and if it is true, then add
            if (isCompany) {
                var arr = new JArray();
                var domain = new JArray();
                // Json.NET adds an array's items one by one, so domain becomes the flat triple
                // ["is_company","=","true"], and arr wraps it as [["is_company","=","true"]]; the
                // value is the string "true", not a JSON boolean.
                domain.Add(new string[] {"is_company", "=", "true"});
                arr.Add(domain);
                kwargs.Add("args",  arr);
            } else {
                kwargs.Add("args",  new JArray());
            }


            // The same context flags are sent whether or not isCompany is set.
            var context = new JObject();
            context.Add("force_email",  true);
            context.Add("show_email",  true);
            context.Add("default_is_company",  true);
            context.Add("default_supplier",  false);
            context.Add("default_customer",  true);
            kwargs.Add("context",  context);
            request_params.Add("kwargs",  kwargs);
            request_body.Add("params",  request_params);

            // JToken.ToString() produces indented JSON.
            return request_body.ToString();
        }

        /// <summary>
        /// The params object carries model, an optional domain, fields and sort, with no method
        /// name.
        /// </summary>
        public string UserRequestPayload(bool IsQuotation)
        {
            JObject request_body = new JObject {
                { "jsonrpc",  "2.0"},
                { "method",  "call"}
            };
            
            var fields = new JArray();
            fields.Add("name");
            fields.Add("email");

            var domain = new JArray();
            domain.Add("share");
            domain.Add("=");
            domain.Add(false);

            var method_params = new JObject();
            method_params.Add("model", "res.users");
            // When IsQuotation is true the domain is left out, so no share filter is sent;
            // otherwise the domain is [["share","=",false]].
            if (!IsQuotation) {
                method_params.Add("domain", new JArray() {domain});
            }
            method_params.Add("fields", fields);
            method_params.Add("sort", "id");

            request_body.Add("params",  method_params);
            
            return request_body.ToString();
        }

        public string ResModelIDRequestPayload()
        {
            var args = new JArray();
            var args_type = new JArray();
            var domain_type = new JArray();
            domain_type.Add(new string[] {"is_mail_thread", "=", "true"});
            
            args_type.Add(domain_type);
            args.Add(args_type);

            var fields = new JArray();
            fields.Add(new string[] {"model"});
            
            // Append the fields needed
            args.Add(fields);

            var kwargs = new JObject();
            var method_params = new JObject();
            method_params.Add("args", args);
            method_params.Add("model", "ir.model");
            method_params.Add("method", "search_read");
            method_params.Add("kwargs", kwargs);

            // The envelope holds only params, without the jsonrpc and method keys the other
            // payloads send.
            JObject request_body = new JObject {
                { "params",  method_params}
            };

            return request_body.ToString();
        }

        public string AddUserSearchRequestPayload(string name) 
        {
            JObject request_body_main = new JObject {
                { "jsonrpc",  "2.0"},
                { "method",  "call"}
            };
            
            JObject request_body = new JObject();
            request_body.Add("model", "res.partner");
            request_body.Add("method", "name_create");
            
            var args = new JArray();
            // The name is the only positional argument, giving args = [name].
            args.Add(name);
            
            request_body.Add("args", args);
            request_body.Add("kwargs", new JObject());

            request_body_main.Add("params",  request_body);
            return request_body_main.ToString();
        }

        public string UserActivityCountRequestPayload()
        {
            JObject request_body_main = new JObject {
                { "jsonrpc",  "2.0"},
                { "method",  "call"}
            };
            
            JObject request_body = new JObject();
            request_body.Add("model", "res.users");
            request_body.Add("method", "activity_user_count");
            
            // Both args and kwargs are sent empty.
            var args = new JArray();
            
            request_body.Add("args", args);
            request_body.Add("kwargs", new JObject());

            request_body_main.Add("params",  request_body);
            return request_body_main.ToString();
        }

    }
}
