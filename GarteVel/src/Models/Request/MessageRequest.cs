/*
 * Builds JSON-RPC 2.0 "call" request bodies for three mail operations: reading formatted messages,
 * posting a comment on a record, and creating an attachment tied to a record. Each builder wraps a
 * params object of model, method, args and kwargs in the same jsonrpc/method envelope and returns
 * it as a string, so nothing is sent from here. No builder reads the instance properties, so the
 * methods share no state and can be called in any order. The post and upload builders map
 * ModuleTypes to a server model with the same chained conditional, and project.task is the
 * fallback in both.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
    public class MessageRequest
    {
        public MessageRequest()
        {
            this.model = "mail.message";
            this.method = "message_format";
        }
        public string model { get; set; }
        public string method { get; set; }
        public string[] args { get; set; }


        /// <summary>
        /// Fetches formatted messages for the given ids through mail.message message_format, with
        /// model and method taken from a fresh instance's serialised properties.
        /// </summary>
        public string MessageRequestPayload(int[] messageIds)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                {"method","call"}
            };
            JArray _args = new JArray();
            JArray inner = new JArray();
            // Adding an int array to a JArray adds each element on its own, so ids 3 and 5 make
            // inner [3,5] and args [[3,5]]: one list of ids as the first positional argument.
            inner.Add(messageIds);
            _args.Add(inner);
            // A fresh instance is serialised rather than this one, so the model and method sent
            // are always the constructor defaults, even if this instance's properties were
            // changed.
            JObject arrayElement4 = JObject.Parse(new MessageRequest().Serialize());
            arrayElement4.Add("args", _args);

            arrayElement4.Add("kwargs", new JObject());
            payload.Add("params", arrayElement4);
            return payload.ToString();
        }
        /// <summary>
        /// Posts body as an HTML comment on record refId of the model picked from moduleTypes, and
        /// links the given attachment ids to the message.
        /// </summary>
        public string SendMessageRequestPayload(Helpers.ModuleTypes moduleTypes, int refId, string body, int[] attachmentIds)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                {"method","call"}
            };
            var _args = new JArray();
            // message_post runs on the record whose id is the only positional argument.
            _args.Add(refId);
            // Calendar meetings post to calendar.event; any module type not named here falls back
            // to project.task.
            var arrayElement4 = new JObject
            {
                {"model",moduleTypes == Helpers.ModuleTypes.Lead || moduleTypes==Helpers.ModuleTypes.Opportunity?"crm.lead": moduleTypes == Helpers.ModuleTypes.calendar?"calendar.event": moduleTypes == Helpers.ModuleTypes.Leave ? "hr.holidays": moduleTypes== Helpers.ModuleTypes.Invoice?"account.invoice": moduleTypes== Helpers.ModuleTypes.Quotation?"sale.order": moduleTypes==Helpers.ModuleTypes.Employee?"hr.employee":"project.task"  },
                {"method","message_post"},
                {"args",_args}
            };
            var _kwargs = new JObject();
            _kwargs.Add("body", body);
            _kwargs.Add("content_subtype", "html");
            _kwargs.Add("message_type", "comment");
            _kwargs.Add("subtype", "mail.mt_comment");
            var attachments = new JArray();
            // The id array is added as one element, so ids [8,9] are sent as [[8,9]].
            attachments.Add(attachmentIds);
            _kwargs.Add("attachment_ids", attachments);
            var context = new JObject();
            context.Add("default_res_id", refId);
            // default_model is always project.task, whatever model the message is posted on.
            context.Add("default_model", "project.task");
            context.Add("mail_post_autofollow", true);
            _kwargs.Add("context", context);
            arrayElement4.Add("kwargs", _kwargs);
            payload.Add("params", arrayElement4);

            return payload.ToString();
        }

        /// <summary>
        /// Creates an ir.attachment tied to a record; imagedata is stored as the datas value, which
        /// the server treats as base64 content.
        /// </summary>
        public string UploadAttachmentPayload(Helpers.ModuleTypes moduleTypes, int refId, string filename, string imagedata)
        {
            JObject payload = new JObject
            {
                { "jsonrpc", "2.0" },
                {"method","call"}
              };
            JArray _args = new JArray();
            // res_model and res_id tie the new attachment to record refId; for example, Lead and
            // Opportunity both map to crm.lead.
            JObject attachmentElements = new JObject {
                { "type", "binary" },
                {"name",filename },
                {"datas",imagedata },
                {"datas_fname",filename },
                {"res_model",moduleTypes == Helpers.ModuleTypes.Lead || moduleTypes==Helpers.ModuleTypes.Opportunity?"crm.lead": moduleTypes == Helpers.ModuleTypes.calendar?"calendar.event": moduleTypes == Helpers.ModuleTypes.Leave ? "hr.holidays": moduleTypes == Helpers.ModuleTypes.Invoice?"account.invoice": moduleTypes == Helpers.ModuleTypes.Quotation?"sale.order":moduleTypes==Helpers.ModuleTypes.Employee?"hr.employee":"project.task" },
                { "res_id", refId }
            };
            // create takes the values object as its only positional argument, giving args [{...}].
            _args.Add(attachmentElements);
            JObject payloadElement = new JObject
            {
                { "method","create" },
                { "model","ir.attachment" },
                {"kwargs",new JObject() },
                {"args",_args }
            };
            payload.Add("params", payloadElement);
            return payload.ToString();
        }
    }
}
