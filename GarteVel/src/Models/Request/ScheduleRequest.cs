/*
 * Builds JSON-RPC 2.0 call payloads for scheduled activities: a name search over activity types,
 * and create, write, mark-done, unlink, feedback and read calls on mail.activity. Each method
 * returns the indented JSON text of a new envelope and keeps no state between calls. Create and
 * write embed a CreateScheduleRequest by parsing its Serialize output as the values object. The
 * model, method and args properties are used only through a default-constructed instance inside
 * the search builder.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GarteVel.Helpers;

namespace GarteVel.Models.Request
{
    public class ScheduleRequest
    {
        /// <summary>
        /// These defaults become the model and method of the search payload's params.
        /// </summary>
        public ScheduleRequest()
        {
            model = "mail.activity.type";
            method = "name_search";
        }

        public string model { get; set; }
        public string method { get; set; }
        public string[] args { get; set; }

        public string SearchRequestPayload(string name, int resmodelid)
        {
            JObject obj = new JObject();
            obj.Add("jsonrpc", "2.0");
            obj.Add("method", "call");
            // A new default instance is serialized here, not this one, so changing model or method
            // on the caller's instance has no effect on the payload. JObject.Add below throws if
            // the serialized object already has an args or kwargs key.
            JObject paramObj = JObject.Parse(new ScheduleRequest().Serialize());
            paramObj.Add("args", new JArray());
            JObject kwargs = new JObject();
            kwargs.Add("name", name);
            kwargs.Add("operator", "ilike");
            // Builds a prefix-form filter: a leading | followed by two res_model_id conditions,
            // one against false and one against resmodelid. With resmodelid 12 it is [|,
            // [res_model_id, =, false], [res_model_id, =, 12]].
            JArray innerargs = new JArray();
            innerargs.Add("|");
            JArray args1 = new JArray { "res_model_id", "=", false };
            JArray args2 = new JArray { "res_model_id", "=", resmodelid };
            innerargs.Add(args1);
            innerargs.Add(args2);

            kwargs.Add("args", innerargs);
            paramObj.Add("kwargs", kwargs);
            obj.Add("params", paramObj);
            return obj.ToString();
        }

        public string CreateScheduleRequestPayload(CreateScheduleRequest createScheduleRequest)
        {
            JObject obj = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" },
            };

            JArray args = new JArray();
            // The request's public properties become the single values object in args, so its
            // activity_category always arrives as default. JObject.Parse throws if Serialize does
            // not yield a JSON object.
            JObject tagValue = JObject.Parse(createScheduleRequest.Serialize());
            args.Add(tagValue);

            JObject kwargs = new JObject
            {
                { "args", args },
                { "model", "mail.activity" },
                { "method", "create" },
                { "kwargs", new JObject() }
            };

            obj.Add("params", kwargs);
            return obj.ToString();
        }

        public string UpdateScheduleRequestPayload(int scheduleId, CreateScheduleRequest createScheduleRequest)
        {
            JObject obj = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" },
            };

            // This list is the positional args, not keyword arguments: [[scheduleId], values]. For
            // example, [[42], {...}] writes the new values onto activity 42.
            JArray kwargs = new JArray();
            JArray scheduleArray = new JArray();
            scheduleArray.Add(scheduleId);
            kwargs.Add(scheduleArray);

            JObject tagValue = JObject.Parse(createScheduleRequest.Serialize());
            kwargs.Add(tagValue);

            JObject ob1 = new JObject
            {
                { "args", kwargs },
                { "model", "mail.activity" },
                { "method", "write" },
                { "kwargs", new JObject() }
            };

            obj.Add("params", ob1);
            return obj.ToString();
        }

        public string ScheduleMarkAsDoneRequestPayload(int scheduleId)
        {
            JObject obj = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" },
            };

            JArray kwargs = new JArray();
            JArray scheduleArray = new JArray();
            scheduleArray.Add(scheduleId);
            kwargs.Add(scheduleArray);


            // Unlike the sibling builders, this params object carries no kwargs key; args is just
            // [[scheduleId]].
            JObject ob1 = new JObject
            {
                { "args", kwargs },
                { "model", "mail.activity" },
                { "method", "action_done" }
            };

            obj.Add("params", ob1);
            return obj.ToString();
        }

        public string CancelScheduleRequestPayload(int scheduleId)
        {
            JObject obj = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" },
            };

            // With scheduleId 42 the params become {args: [[42]], model: mail.activity, method:
            // unlink, kwargs: {}}.
            JArray args = new JArray();
            JArray scheduleArray = new JArray();
            scheduleArray.Add(scheduleId);
            args.Add(scheduleArray);


            JObject ob1 = new JObject
            {
                { "args", args },
                { "model", "mail.activity" },
                { "method", "unlink" },
                { "kwargs", new JObject() }
            };

            obj.Add("params", ob1);
            return obj.ToString();
        }

        public string ActionFeedbackScheduleRequestPayload(int scheduleId, string feedback)
        {
            JObject obj = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" },
            };

            JArray kwargs = new JArray();

            JArray scheduleArray = new JArray();
            scheduleArray.Add(scheduleId);
            kwargs.Add(scheduleArray);

            // The feedback text travels as a keyword argument in kwargs, next to the positional
            // [[scheduleId]] list.
            JObject feedbackObj = new JObject();
            feedbackObj.Add("feedback", feedback);


            JObject ob1 = new JObject
            {
                { "args", kwargs },
                { "model", "mail.activity" },
                { "method", "action_feedback" },
                { "kwargs", feedbackObj }
            };

            obj.Add("params", ob1);
            return obj.ToString();
        }

        public string ScheduleRequestPayload(ModuleTypes moduleTypes, int[] activityIds)
        {
            JObject obj = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" },
            };

            JArray kwargs = new JArray();
            JArray activityValue = new JArray();
            // JArray.Add with an int array adds each id separately. Ids {3, 4} therefore give args
            // [[3, 4]], one list holding every id, rather than a nested array per id.
            activityValue.Add(activityIds);

            kwargs.Add(activityValue);

            JObject ob1 = new JObject
            {
                { "args", kwargs },
                { "model", "mail.activity" },
                { "method", "read" },
                { "kwargs", new JObject() }
            };

            obj.Add("params", ob1);
            return obj.ToString();
        }
    }
}
