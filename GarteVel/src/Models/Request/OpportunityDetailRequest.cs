/*
 * Builds JSON-RPC 2.0 request bodies as strings for a remote server's record models: reading,
 * staging, winning and losing leads, lost reasons, users and activities. Each builder method
 * starts the same envelope with jsonrpc "2.0" and method "call". It then fills params with a model
 * name, a remote method and positional args, and usually an empty kwargs object. The builders
 * share no state they depend on, so they can be called in any order. Each call does overwrite the
 * public model property, and OpportunityPayload also overwrites fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GarteVel.Helpers;

namespace GarteVel.Models.Request
{
    /// <summary>
    /// Holds the model name and field list of the most recent payload it built; each method returns
    /// a finished string and sends nothing itself.
    /// </summary>
    public class OpportunityDetailRequest
    {
        public OpportunityDetailRequest()
        {
        }

        /// <summary>
        /// Every builder reassigns this before use, so after a call it holds that call's model, for
        /// example "crm.lead.lost" after UpdateMarkLostReasonPayload.
        /// </summary>
        public string model { get; set; }
        /// <summary>
        /// Only OpportunityPayload assigns this; the other builders leave whatever it held before.
        /// </summary>
        public string[] fields { get; set; }

        /// <summary>
        /// Produces a "read" call on crm.lead for one record, asking for the field list chosen
        /// below; for id 7 the args become [[7],["name","email_from",...]].
        /// </summary>
        public string OpportunityPayload(int id)
        {
            JObject payload = new JObject();
            payload.Add("jsonrpc", "2.0");
            payload.Add("method", "call");

            model = "crm.lead";

            // Both lists hold the same 37 names in the same order; the branch-enabled list has a
            // 38th, "branch_id", so the server is asked for that field only when IsBranchShow is
            // true.
            if (Configuration.IsBranchShow)
            {
                fields = new string[]{
                "name",
                "email_from",
                "phone",
                "mobile",
                "user_id",
                "team_id",
                "priority",
                "tag_ids",
                "message_follower_ids",
                "message_ids",
                "date_deadline",
                "partner_id",
                "street",
                "street2",
                "city",
                "state_id",
                "zip",
                "country_id",
                "website",
                "contact_name",
                "probability",
                "planned_revenue",
                "description",
                "active",
                "activity_ids",
                "partner_name",
                "function",
                "type",
                "stage_id",
                "meeting_count",
                "sale_number",
                "create_date",
                "campaign_id",
                "medium_id",
                "source_id",
                "lost_reason",
                "sale_amount_total",
                "branch_id"
            };

            }
            else
            {
                fields = new string[]{
                    "name",
                    "email_from",
                    "phone",
                    "mobile",
                    "user_id",
                    "team_id",
                    "priority",
                    "tag_ids",
                    "message_follower_ids",
                    "message_ids",
                    "date_deadline",
                    "partner_id",
                    "street",
                    "street2",
                    "city",
                    "state_id",
                    "zip",
                    "country_id",
                    "website",
                    "contact_name",
                    "probability",
                    "planned_revenue",
                    "description",
                    "active",
                    "activity_ids",
                    "partner_name",
                    "function",
                    "type",
                    "stage_id",
                    "meeting_count",
                    "sale_number",
                    "create_date",
                    "campaign_id",
                    "medium_id",
                    "source_id",
                    "lost_reason",
                    "sale_amount_total"
                };
            }

            // args is positional: element 0 is the id list and element 1 the field-name list, so
            // swapping the two Add calls would change the request's meaning.
            JArray args = new JArray();
            JArray args1 = new JArray();
            args1.Add(id);
            args.Add(args1);

            JArray args2 = new JArray();
            // JArray.Add spreads an enumerable into separate elements, so args2 becomes a flat
            // array of field-name strings, not a nested one.
            args2.Add(fields);
            args.Add(args2);

            JObject innerparam = new JObject();
            innerparam.Add("model", model);
            innerparam.Add("method", "read");
            innerparam.Add("args", args);
            innerparam.Add("kwargs", new JObject());

            payload.Add("params",innerparam);

            // JToken.ToString() without arguments writes indented, multi-line JSON.
            return payload.ToString();
        }

        /// <summary>
        /// Requests action_set_won_rainbowman on the single lead id, giving args [[id]]. Unlike the
        /// other builders, params carries domain_id null and context_id 1 in place of a kwargs key.
        /// </summary>
        public string MarkWonPayload(int id)
        {
            JObject payload = new JObject()
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            model = "crm.lead";

            JArray args = new JArray();
            JArray args1 = new JArray();
            args1.Add(id);
            args.Add(args1);

            JObject innerparam = new JObject()
            {
                { "model", model },
                { "method", "action_set_won_rainbowman"  },
                { "args",args  },
                { "domain_id", null },
                { "context_id", 1 }
            };

            payload.Add("params", innerparam);

            return payload.ToString();
        }

        /// <summary>
        /// Calls name_search on crm.lost.reason with empty args and kwargs, so no name filter or
        /// limit is put into the request.
        /// </summary>
        public string GetMarkLostReasonPayload()
        {
            JObject payload = new JObject()
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            model = "crm.lost.reason";

            JArray args = new JArray();

            JObject innerparam = new JObject();
            innerparam.Add("model", model);
            innerparam.Add("method", "name_search");
            innerparam.Add("args", args);
            innerparam.Add("kwargs", new JObject());

            payload.Add("params", innerparam);

            return payload.ToString();
        }

        /// <summary>
        /// Builds a create call whose single positional argument is the new record's values. For
        /// isActive true and name "Price" the args are [{"active":true,"name":"Price"}].
        /// </summary>
        public string CreateMarkLostReasonPayload(bool isActive,string name)
        {
            JObject payload = new JObject()
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            model = "crm.lost.reason";

            JArray args = new JArray();

            JObject args1 = new JObject();
            args1.Add("active", isActive);
            args1.Add("name", name);
            args.Add(args1);

            JObject innerparam = new JObject();
            innerparam.Add("args", args);
            innerparam.Add("model", model);
            innerparam.Add("method", "create");
            innerparam.Add("kwargs", new JObject());

            payload.Add("params", innerparam);

            return payload.ToString();
        }

        /// <summary>
        /// Builds a create call on crm.lead.lost whose values hold only the chosen reason id. For
        /// reasonID 4 the args are [{"lost_reason_id":4}].
        /// </summary>
        public string SubmitMarkLostReasonPayload(int reasonID)
        {
            JObject payload = new JObject()
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            model = "crm.lead.lost";

            JArray args = new JArray();

            JObject args1 = new JObject();
            args1.Add("lost_reason_id", reasonID);
            args.Add(args1);

            JObject innerparam = new JObject();
            innerparam.Add("args", args);
            innerparam.Add("model", model);
            innerparam.Add("method", "create");
            innerparam.Add("kwargs", new JObject());

            payload.Add("params", innerparam);

            return payload.ToString();
        }

        /// <summary>
        /// Calls action_lost_reason_apply on the crm.lead.lost record id, such as one made from
        /// SubmitMarkLostReasonPayload's request. The lead is named only through leadId, in the
        /// second argument.
        /// </summary>
        public string UpdateMarkLostReasonPayload(int id,int leadId)
        {
            JObject payload = new JObject()
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            model = "crm.lead.lost";

            JArray args = new JArray();

            JArray args0 = new JArray();
            args0.Add(id);
            args.Add(args0);

            // This object goes in args as the second positional value, not in kwargs. leadId fills
            // default_lead_id, active_id and the one-element active_ids array. For id 3 and leadId
            // 12, the args are
            // [[3],{"default_lead_id":12,"active_model":"crm.lead","active_id":12,"active_ids":[12],"search_disable_custom_filters":true}].
            JObject args1 = new JObject();
            args1.Add("default_lead_id", leadId);
            args1.Add("active_model", "crm.lead");
            args1.Add("active_id", leadId);

            JArray args2 = new JArray();
            args2.Add(leadId);

            args1.Add("active_ids", args2);
            args1.Add("search_disable_custom_filters", true);

            args.Add(args1);

            JObject innerparam = new JObject();
            innerparam.Add("args", args);
            innerparam.Add("model", model);
            innerparam.Add("method", "action_lost_reason_apply");
            innerparam.Add("kwargs", new JObject());

            payload.Add("params", innerparam);

            return payload.ToString();
        }

        /// <summary>
        /// Calls name_search on res.users with no positional args; the search text and the limit go
        /// in kwargs as name and limit.
        /// </summary>
        public string GetUsersPayload()
        {
            JObject payload = new JObject()
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            model = "res.users";

            JArray args = new JArray();
            JObject kwargs = new JObject();
            kwargs.Add("name", "");
            kwargs.Add("limit", 0);

            JObject innerparam = new JObject();
            innerparam.Add("model", model);
            innerparam.Add("method", "name_search");
            innerparam.Add("args", args);
            innerparam.Add("kwargs", kwargs);

            payload.Add("params", innerparam);

            return payload.ToString();
        }

        /// <summary>
        /// Marks the listed activities done in one action_feedback call; the ids are spread into a
        /// single inner array. For {5, 9} the args are [[5,9]], and an empty list gives [[]].
        /// </summary>
        public string MarkDonePayload(List<int> activityids)
        {
            JObject payload = new JObject()
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            model = "mail.activity";

            JObject kwargs = new JObject();
            // kwargs always carries a feedback key, set to an empty string here.
            kwargs.Add("feedback", "");

            JArray args = new JArray();
            JArray args1 = new JArray();
            args1.Add(activityids);
            args.Add(args1);

            JObject innerparam = new JObject();
            innerparam.Add("model", model);
            innerparam.Add("method", "action_feedback");
            innerparam.Add("args", args);
            innerparam.Add("kwargs", kwargs);

            payload.Add("params", innerparam);

            return payload.ToString();
        }

        /// <summary>
        /// Asks name_get on crm.stage for exactly the ids 1 through 4. The list is fixed in code,
        /// so stages with other ids are never requested.
        /// </summary>
        public string OpportunityStagePayload()
        {
            JObject payload = new JObject()
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            model = "crm.stage";

            JArray args = new JArray();
            JArray args0 = new JArray();
            args0.Add(1);
            args0.Add(2);
            args0.Add(3);
            args0.Add(4);
            args.Add(args0);

            JObject innerparam = new JObject();
            innerparam.Add("model", model);
            innerparam.Add("method", "name_get");
            innerparam.Add("args", args);
            innerparam.Add("kwargs", new JObject());

            payload.Add("params", innerparam);

            return payload.ToString();
        }

        /// <summary>
        /// Writes a new stage onto one lead. args holds the record id list first and then the
        /// values to write. For id 12 and stageid 3 that is [[12],{"stage_id":3}].
        /// </summary>
        public string StageChangePayload(int id,int stageid)
        {
            JObject payload = new JObject()
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            model = "crm.lead";

            JArray args = new JArray();

            JArray args0 = new JArray();
            args0.Add(id);
            args.Add(args0);

            // The stage value goes in args as the write call's second positional argument; the
            // kwargs object stays empty.
            JObject kw = new JObject();
            kw.Add("stage_id", stageid);

            args.Add(kw);

            JObject innerparam = new JObject();
            innerparam.Add("model", model);
            innerparam.Add("method", "write");
            innerparam.Add("kwargs", new JObject());
            innerparam.Add("args", args);

            payload.Add("params", innerparam);


            return payload.ToString();
        }

    }
}
