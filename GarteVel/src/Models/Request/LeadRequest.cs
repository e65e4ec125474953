/*
 * Builds JSON-RPC 2.0 request bodies as strings for a remote record service: reading, creating,
 * writing and deleting lead records, searching and grouping them by filter, converting a lead
 * through a wizard model, and looking up teams, users, partners, titles and branches. Each method
 * starts from the same envelope {"jsonrpc":"2.0","method":"call"}, attaches a "params" object
 * naming a model, a method and their arguments, and returns the whole object serialized with
 * ToString. The instance keeps shared state in model, fields and domain. The create, write, unlink
 * and search builders read the model property, while the others write their model name in
 * directly. The IsBranchShow configuration flag is read once in the constructor for the field list
 * and again on each call to the create and update builders.
 */
using System;
using GarteVel.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GarteVel.Models.Request
{
    public class LeadRequest
    {
        /// <summary>
        /// The field list is fixed when the object is constructed, so changing IsBranchShow
        /// afterwards leaves an existing instance's fields as they were, while the create and
        /// update builders check the flag again on every call.
        /// </summary>
        public LeadRequest()
        {
            model = "crm.lead";

            fields = new string[] { "priority", "color", "email_from", "partner_name", "message_ids", "tag_ids",
                                    "create_date", "message_follower_ids", "user_id", "name", "contact_name",
                                    "mobile", "description", "type", "function", "phone", "mobile", "street", "city",
                                    "country_id", "website", "activity_ids", "team_id", "state_id", "street2", "zip",
                                    "title", "campaign_id", "source_id", "medium_id", "partner_id","date_closed"};
            // With the flag on, the list is replaced by the same names plus branch_id at the end,
            // so reads and searches built from this instance also ask for the lead's branch.
            if (GarteVel.Helpers.Configuration.IsBranchShow)
            {
                fields = new string[] { "priority", "color", "email_from", "partner_name", "message_ids", "tag_ids",
                                    "create_date", "message_follower_ids", "user_id", "name", "contact_name",
                                    "mobile", "description", "type", "function", "phone", "mobile", "street", "city",
                                    "country_id", "website", "activity_ids", "team_id", "state_id", "street2", "zip",
                                    "title", "campaign_id", "source_id", "medium_id", "partner_id","date_closed","branch_id"};
            }

            // Prefix-form filter: the "|" joins the two terms that follow it, so the filter
            // matches records whose type equals "lead" or equals false.
            domain = new object[3] { "|", new string[] { "type", "=", "lead" }, new object[] { "type", "=", false } };
        }

        /// <summary>
        /// Model name sent by CreateLeadRequestPayload, UpdateLeadRequestPayload,
        /// DeleteRequestPayload and SearchPayload; TitlePayload overwrites it on this instance.
        /// </summary>
        public string model { get; set; }

        /// <summary>
        /// Field names requested by LeadRequestPayload and SearchPayload; set by the constructor
        /// according to IsBranchShow.
        /// </summary>
        public string[] fields { get; set; }

        public object[] domain { get; set; }

        /// <summary>
        /// Reads one lead, with args shaped as [[leadId], [field names]]. The model is the literal
        /// "crm.lead" rather than the model property, so TitlePayload changing model does not
        /// affect this request.
        /// </summary>
        public string LeadRequestPayload(int leadId)
        {
            JObject jsonrpc = new JObject
            {
                {"jsonrpc", "2.0"},
                {"method", "call" }
            };
            JArray args = new JArray();
            JArray ids = new JArray();
            ids.Add(leadId);
            args.Add(ids);
            JArray requestFields = new JArray();
            // Json.NET adds each element of an enumerable passed to JArray.Add as its own item, so
            // requestFields becomes a flat list of names rather than an array nested inside an
            // array.
            requestFields.Add(fields);
            args.Add(requestFields);
            JObject callParams = new JObject
            {
                { "model", "crm.lead" },
                { "method", "read" },
                { "args", args },
                { "kwargs", new JObject() }
            };
            jsonrpc.Add("params", callParams);
            return jsonrpc.ToString();
        }

        /// <summary>
        /// Create request: args holds a single object, which is the serialized lead plus tag_ids
        /// and, when IsBranchShow is on, branch_id. If the caller omits SelectedBranchID while the
        /// flag is on, branch_id is sent as 0.
        /// </summary>
        public string CreateLeadRequestPayload(CreateLeadRequest createLead, int SelectedBranchID = 0)
        {
            JObject jsonrpc = new JObject
            {
                {"jsonrpc", "2.0"},
                {"method", "call" }
            };
            JArray args = new JArray();
           
            // JObject.Add throws when the property name already exists, so the output of Serialize
            // must not already contain branch_id or tag_ids.
            var jObject = JObject.Parse(createLead.Serialize());
            if (GarteVel.Helpers.Configuration.IsBranchShow)
            {
               jObject.Add("branch_id", SelectedBranchID);
            }
            var jArray = new JArray();
            // tag_ids is sent as a list holding one triple: the number 6, false, and an array
            // wrapping TagIds. UpdateLeadRequestPayload builds exactly the same shape.
            JArray Tagsvalue = new JArray();
            Tagsvalue.Add(6);
            Tagsvalue.Add(false);
            var jArraynew = new JArray();
            jArraynew.Add(createLead.TagIds);
            Tagsvalue.Add(jArraynew);
            jArray.Add(Tagsvalue);
            jObject.Add("tag_ids", jArray);

            args.Add(jObject);

            JObject callParams = new JObject
            {
                { "args", args },
                { "model", model },
                { "method", "create" },
                { "kwargs", new JObject() }
            };
            jsonrpc.Add("params", callParams);
            return jsonrpc.ToString();
        }

        /// <summary>
        /// Update request: the same value object as CreateLeadRequestPayload, but args starts with
        /// [leadId] and the method is write, giving [[leadId], {values}]. The two builders repeat
        /// the same steps, so a change to the value object must be made in both.
        /// </summary>
        public string UpdateLeadRequestPayload(int leadId, CreateLeadRequest createLead, int SelectedBranchID = 0)
        {
            JObject jsonrpc = new JObject
            {
                {"jsonrpc", "2.0"},
                {"method", "call" }
            };
            JArray args = new JArray();
            JArray ids = new JArray();
            ids.Add(leadId);
            args.Add(ids);
            // Adding branch_id or tag_ids throws if Serialize already emitted a property with that
            // name, just as in the create builder.
            var jObject = JObject.Parse(createLead.Serialize());

            if (GarteVel.Helpers.Configuration.IsBranchShow)
            {
                jObject.Add("branch_id", SelectedBranchID);
            }
            var jArray = new JArray();
            JArray Tagsvalue = new JArray();
            Tagsvalue.Add(6);
            Tagsvalue.Add(false);
            var jArraynew = new JArray();
            jArraynew.Add(createLead.TagIds);
            Tagsvalue.Add(jArraynew);
            jArray.Add(Tagsvalue);
            jObject.Add("tag_ids", jArray);

            args.Add(jObject);
            JObject callParams = new JObject
            {
                { "args", args },
                { "model", model },
                { "method", "write" },
                { "kwargs", new JObject() }
            };
            jsonrpc.Add("params", callParams);
            return jsonrpc.ToString();
        }

        /// <summary>
        /// Delete request: args is [[refId]] with method unlink, aimed at whatever the model
        /// property holds at call time. After TitlePayload has run on the same instance, that model
        /// is res.partner.title.
        /// </summary>
        public string DeleteRequestPayload(int refId)
        {
            JObject jsonrpc = new JObject
            {
                {"jsonrpc", "2.0"},
                {"method", "call" }
            };
            JArray args = new JArray();
            JArray ids = new JArray();
            ids.Add(refId);
            args.Add(ids);
            JObject callParams = new JObject();
            callParams.Add("model", model);
            callParams.Add("method", "unlink");
            callParams.Add("args", args);
            callParams.Add("kwargs", new JObject());
            jsonrpc.Add("params", callParams);
            return jsonrpc.ToString();
        }

        /// <summary>
        /// name_search on crm.team with empty args and empty kwargs, so no search text or filter is
        /// sent. The result does not depend on any instance state.
        /// </summary>
        public string SearchRequestPayload()
        {
            JObject jsonrpc = new JObject
            {
                {"jsonrpc", "2.0"},
                {"method", "call" }
            };

            JObject callParams = new JObject();
            callParams.Add("model", "crm.team");
            callParams.Add("method", "name_search");

            JArray args = new JArray();

            callParams.Add("args", args);
            callParams.Add("kwargs", new JObject());

            jsonrpc.Add("params", callParams);
            return jsonrpc.ToString();
        }

        /// <summary>
        /// Asks crm.lead2opportunity.partner for default_get of the six listed fields. The context
        /// names lead ItemId as the active record, both as active_id and inside active_ids.
        /// </summary>
        public string CustomerRequestPayload(int ItemId)
        {
            JObject jsonrpc = new JObject
            {
                {"jsonrpc", "2.0"},
                {"method", "call" }
            };

            JObject callParams = new JObject();
            JArray fields = new JArray();
            fields.Add("name");
            fields.Add("user_id");
            fields.Add("team_id");
            fields.Add("opportunity_ids");
            fields.Add("action");
            fields.Add("partner_id");

            JArray args = new JArray();
            args.Add(fields);

            callParams.Add("args", args);

            // params is attached before model, method and kwargs are filled in. The later
            // additions still show up in the output because the same callParams object is
            // attached. They serialize after args, in the order they are added.
            jsonrpc.Add("params", callParams);
            callParams.Add("model", "crm.lead2opportunity.partner");
            callParams.Add("method", "default_get");

            JObject kwargs = new JObject();

            JObject context = new JObject();
            context.Add("active_model", "crm.lead");
            context.Add("active_id", ItemId);
            JArray activeIds = new JArray();
            activeIds.Add(ItemId);
            context.Add("active_ids", activeIds);

            kwargs.Add("context", context);

            callParams.Add("kwargs", kwargs);

            return jsonrpc.ToString();
        }

        /// <summary>
        /// name_get for a single id, sent as args [[UserId]]. isSalesChannel takes priority: when
        /// it is true the model is crm.team whatever isPatner says. Otherwise isPatner picks
        /// res.partner, and res.users is the default. Example: (7, false, true) gives model
        /// res.partner with args [[7]].
        /// </summary>
        public string UserByIdRequestPayload(int UserId, bool isSalesChannel = false, bool isPatner = false)
        {
            JObject jsonrpc = new JObject
            {
                {"jsonrpc", "2.0"},
                {"method", "call" }
            };

            JObject callParams = new JObject();

            JArray args = new JArray();
            args.Add(new JArray() { UserId });
            callParams.Add("args", args);

            if (isSalesChannel)
                callParams.Add("model", "crm.team");
            else
                callParams.Add("model", !isPatner ? "res.users" : "res.partner");
            callParams.Add("method", "name_get");
            callParams.Add("kwargs", new JObject());

            jsonrpc.Add("params", callParams);
            return jsonrpc.ToString();
        }

        /// <summary>
        /// name_search on res.partner.title with no positional args and a name kwarg.
        /// </summary>
        public string TitlePayload()
        {
            JObject jsonrpc = new JObject
            {
                {"jsonrpc", "2.0"},
                {"method", "call" }
            };

            // The assignment stays on the instance. Any later create, write, unlink or search
            // built from this same object targets res.partner.title instead of crm.lead, unless
            // model is set again.
            model = "res.partner.title";

            JArray args = new JArray();

            JObject kwargs = new JObject();
            kwargs.Add("name", "");

            JObject callParams = new JObject();

            callParams.Add("model", model);
            callParams.Add("method", "name_search");
            callParams.Add("args", args);
            callParams.Add("kwargs", kwargs);

            jsonrpc.Add("params", callParams);

            return jsonrpc.ToString();
        }

        /// <summary>
        /// Create call on the conversion wizard model. The serialized request is sent with
        /// opportunity_ids set to [[6, false, []]], the same triple shape as tag_ids but with an
        /// empty id list. It throws if Serialize already emits an opportunity_ids property.
        /// </summary>
        public string ConvertToOpportunityRequestPayload(ConvertToOpportunityRequest convertToOpportunityRequest)
        {
            JObject jsonrpc = new JObject
            {
                {"jsonrpc", "2.0"},
                {"method", "call" }
            };
            JArray args = new JArray();

            var jObject = JObject.Parse(convertToOpportunityRequest.Serialize());
            var jArray = new JArray();
            JArray Tagsvalue = new JArray();
            Tagsvalue.Add(6);
            Tagsvalue.Add(false);
            var jArraynew = new JArray();
            Tagsvalue.Add(jArraynew);
            jArray.Add(Tagsvalue);
            jObject.Add("opportunity_ids", jArray);
            args.Add(jObject);


            JObject callParams = new JObject
            {
                { "args", args },
                { "model", "crm.lead2opportunity.partner" },
                { "method", "create" },
                { "kwargs", new JObject() }
            };
            jsonrpc.Add("params", callParams);
            return jsonrpc.ToString();
        }

        /// <summary>
        /// action_apply on wizard record id, with args shaped as [[id], context]. The context names
        /// lead leadId as the active record through active_model, active_id and active_ids.
        /// domain_id, context_id and the nested action number are fixed literals, not parameters.
        /// </summary>
        public string OpportunityActionPayload(int id, int leadId)
        {
            JObject jsonrpc = new JObject
            {
                {"jsonrpc", "2.0"},
                { "method", "call" }
            };

            JObject callParams = new JObject();
            callParams.Add("model", "crm.lead2opportunity.partner");
            callParams.Add("method", "action_apply");
            callParams.Add("domain_id", null);
            callParams.Add("context_id", 1);

            JArray args = new JArray();

            JArray ClientFIndexarr = new JArray();
            ClientFIndexarr.Add(id);
            args.Add(ClientFIndexarr);

            JArray active_ids = new JArray();
            active_ids.Add(leadId);

            JObject context = new JObject();
            // The context also carries a fixed menu reference and a params object with a fixed
            // action number. Both are sent unchanged on every call.
            context.Add("needaction_menu_ref", "crm.menu_crm_opportunities");
            JObject calparams = new JObject();
            calparams.Add("action", 139);
            context.Add("params", calparams);
            context.Add("active_model", "crm.lead");
            context.Add("active_id", leadId);
            context.Add("active_ids", active_ids);

            args.Add(context);
            callParams.Add("args", args);

            jsonrpc.Add("params", callParams);

            return jsonrpc.ToString();
        }

        /// <summary>
        /// Builds a search filter that starts with the lead-or-untyped OR, then appends one term
        /// per chosen filter. Terms appended without a joining operator stand as separate
        /// conditions. The builder adds "|" only where two related filters are chosen together. The
        /// request carries model, the filter as domain, and the field list.
        /// </summary>
        public string SearchPayload(List<LeadFilterType> filterTypes)
        {
            JObject jsonrpc = new JObject
            {
                {"jsonrpc", "2.0"},
                {"method", "call" }
            };
            JArray domain = new JArray();
            domain.Add("|");
            JArray crmLeadArray = new JArray { "type", "=", "lead" };
            domain.Add(crmLeadArray);
            JArray dummyArray = new JArray { "type", "=", false };
            domain.Add(dummyArray);
            // When MyLeads and UnAssigned are both chosen, the "|" goes before the user term, so
            // ["|", user_id = me, user_id = false] matches leads that are mine or unassigned.
            // Either filter alone adds just its single term.
            if (filterTypes.Contains(LeadFilterType.MyLeads))
            {
                if (filterTypes.Contains(LeadFilterType.UnAssigned))
                {
                    domain.Add("|");
                }
                // Settings.UserId is read when the payload is built, so the filter follows
                // whichever user is current at that moment.
                JArray userArray = new JArray { "user_id", "=", GarteVel.Helpers.Settings.UserId };
                domain.Add(userArray);
            }
            if (filterTypes.Contains(LeadFilterType.UnAssigned))
            {
                JArray emptyArray = new JArray { "user_id", "=", false };
                domain.Add(emptyArray);
            }
            if (filterTypes.Contains(LeadFilterType.UnReadMessage))
            {
                // Same pattern as MyLeads and UnAssigned: choosing both UnReadMessage and Archived
                // puts "|" before the unread term, so the two terms are OR-ed rather than both
                // required.
                if (filterTypes.Contains(LeadFilterType.Archived))
                {
                    domain.Add("|");
                }
                JArray unreadMessageArray = new JArray { "message_needaction", "=", true };
                domain.Add(unreadMessageArray);
            }
            if (filterTypes.Contains(LeadFilterType.Archived))
            {
                JArray ArchivedArray = new JArray { "active", "=", false };
                domain.Add(ArchivedArray);
            }
            // ExcludeOptOut and MyActivities each add one term with no "|" before it, so each
            // becomes a separate condition alongside the rest.
            if (filterTypes.Contains(LeadFilterType.ExcludeOptOut))
            {
                JArray optoutArray = new JArray { "opt_out", "=", false };
                domain.Add(optoutArray);
            }
            if (filterTypes.Contains(LeadFilterType.MyActivities))
            {
                JArray useruIdsArray = new JArray { "activity_ids.user_id", "=", GarteVel.Helpers.Settings.UserId };
                domain.Add(useruIdsArray);
            }
            if (filterTypes.Contains(LeadFilterType.LateActivities) || filterTypes.Contains(LeadFilterType.TodayActivities)
                || filterTypes.Contains(LeadFilterType.FutureActivitiesAll) || filterTypes.Contains(LeadFilterType.FutureActivities7Days))
            {
                // Counts the chosen date filters so that n terms get n - 1 "|" markers in front,
                // which ORs them together. Example: LateActivities and FutureActivities7Days give
                // a count of 2, one "|", then the late term, then the "&" group, which counts as a
                // single term.
                int numberofconditions = 0;
                // Dates are today's local date from DateTime.Now formatted yyyy-MM-dd, compared
                // against activity_ids.date_deadline.
                JArray lateArray = new JArray { "activity_ids.date_deadline", "<", DateTime.Now.ToString("yyyy-MM-dd") };
                JArray todayArray = new JArray { "activity_ids.date_deadline", "=", DateTime.Now.ToString("yyyy-MM-dd") };
                JArray futureAllArray = new JArray { "activity_ids.date_deadline", ">", DateTime.Now.ToString("yyyy-MM-dd") };
                if (filterTypes.Contains(LeadFilterType.LateActivities))
                {
                    numberofconditions++;
                }
                if (filterTypes.Contains(LeadFilterType.TodayActivities))
                {
                    numberofconditions++;
                }
                if (filterTypes.Contains(LeadFilterType.FutureActivities7Days))
                {
                    numberofconditions++;
                }
                if (filterTypes.Contains(LeadFilterType.FutureActivitiesAll))
                {
                    numberofconditions++;
                }
                // The count is at least 1 here, because the outer condition requires one of the
                // four filters. With a count of 1, no "|" is added.
                if (numberofconditions == 4)
                {
                    domain.Add("|");
                    domain.Add("|");
                    domain.Add("|");
                }
                else if (numberofconditions == 3)
                {
                    domain.Add("|");
                    domain.Add("|");
                }
                else if (numberofconditions == 2)
                {
                    domain.Add("|");
                }
                if (filterTypes.Contains(LeadFilterType.LateActivities))
                {
                    domain.Add(lateArray);
                }
                if (filterTypes.Contains(LeadFilterType.TodayActivities))
                {
                    domain.Add(todayArray);
                }
                if (filterTypes.Contains(LeadFilterType.FutureActivities7Days))
                {
                    // The "&" joins the next two bounds into one term: deadlines from today
                    // through seven days later, both ends included. This range overlaps the today
                    // and future-all terms, which the surrounding OR allows.
                    domain.Add("&");
                    JArray futureThisWeek = new JArray { "activity_ids.date_deadline", ">=", DateTime.Now.ToString("yyyy-MM-dd") };
                    JArray futureNextWeek = new JArray { "activity_ids.date_deadline", "<=", DateTime.Now.AddDays(7).ToString("yyyy-MM-dd") };
                    domain.Add(futureThisWeek);
                    domain.Add(futureNextWeek);
                }
                if (filterTypes.Contains(LeadFilterType.FutureActivitiesAll))
                {
                    domain.Add(futureAllArray);
                }
            }

            // The field names are added as a flat list, in the same way as in LeadRequestPayload.
            JArray fieldsParams = new JArray();
            fieldsParams.Add(fields);

            JObject callParams = new JObject();

            callParams.Add("model", model);
            callParams.Add("domain", domain);
            callParams.Add("fields", fieldsParams);

            jsonrpc.Add("params", callParams);

            return jsonrpc.ToString();
        }

        /// <summary>
        /// read_group on crm.lead, grouped by the single field named in strGroupByType, which is
        /// passed through without checking. The filter is the lead-or-untyped OR, plus active =
        /// false when IsArchived and user_id = current user when Ismydata. Those extra terms have
        /// no "|" before them, so each is a separate condition.
        /// </summary>
        public string LeadGroupByStagesPayload(string strGroupByType, bool IsArchived, bool Ismydata)
        {
            JObject jsonrpc = new JObject();
            jsonrpc.Add("jsonrpc", "2.0");
            jsonrpc.Add("method", "call");
            JObject callParams = new JObject();
            callParams.Add("args", new JArray());
            callParams.Add("model", "crm.lead");
            callParams.Add("method", "read_group");
            JObject kwArgs = new JObject();
            JArray domainArray = new JArray();
            domainArray.Add("|");
            var firstArray = new JArray();
            firstArray.Add("type");
            firstArray.Add("=");
            firstArray.Add("lead");
            domainArray.Add(firstArray);
            var firstDumyArray = new JArray();
            firstDumyArray.Add("type");
            firstDumyArray.Add("=");
            firstDumyArray.Add(false);
            domainArray.Add(firstDumyArray);
            if (IsArchived)
            {
                var thirdArray = new JArray();
                thirdArray.Add("active");
                thirdArray.Add("=");
                thirdArray.Add(false);
                domainArray.Add(thirdArray);
            }
            if (Ismydata)
            {
                var lastArray = new JArray();
                lastArray.Add("user_id");
                lastArray.Add("=");
                lastArray.Add(GarteVel.Helpers.Settings.UserId);
                domainArray.Add(lastArray);
            }
            kwArgs.Add("domain", domainArray);
            // Fixed list of fields sent for the grouped read, independent of the fields property
            // and of IsBranchShow.
            var pipeLineArray = new JArray(new object[]
                            {
                                "user_id",
                                "partner_id",
                    "team_id",
                    "create_date",
                    "partner_id",
                    "medium_id",
                    "campaign_id",
                    "source_id"
                            });
            kwArgs.Add("fields", pipeLineArray);
            JArray groupByTypes = new JArray();
            groupByTypes.Add(strGroupByType);
            kwArgs.Add("groupby", groupByTypes);
            kwArgs.Add("orderby", "");
            // lazy is true and orderby is an empty string on every call; only the domain and the
            // groupby field vary.
            kwArgs.Add("lazy", true);
            callParams.Add("kwargs", kwArgs);
            jsonrpc.Add("params", callParams);
            return jsonrpc.ToString();
        }

        /// <summary>
        /// Takes no input and returns the same text on every call: onchange on crm.lead with four
        /// positional args. These are an empty id list, values with company_id 1, the field names
        /// branch_id and company_id, and an object mapping both names to the string "1".
        /// </summary>
        public string OnchangeBranchIDsListRequestPayload()
        {
            JObject jsonrpc = new JObject()
            {
                { "jsonrpc", "2.0"},
                { "method", "call" }
            };

            JObject callParams = new JObject();
            callParams.Add("model", "crm.lead");
            callParams.Add("method", "onchange");
            JArray args = new JArray();
            JArray args0 = new JArray();
            args.Add(args0);
            JObject args1 = new JObject();
            args1.Add("company_id", 1);
            args.Add(args1);
            JArray args2 = new JArray();
            args2.Add("branch_id");
            args2.Add("company_id");
            args.Add(args2);
            JObject args3 = new JObject();
            args3.Add("branch_id", "1");
            args3.Add("company_id", "1");
            args.Add(args3);
            callParams.Add("args", args);
            callParams.Add("kwargs", new JObject());

            jsonrpc.Add("params", callParams);
            return jsonrpc.ToString();
        }

        /// <summary>
        /// name_search on res.branch limited by a filter in kwargs, [["id", "in", [ids]]], with
        /// operator ilike, limit 8 and an empty name. Example: [2, 4] gives ["id", "in", [2, 4]].
        /// An empty list sends an empty "in" array, and a null list throws at the foreach.
        /// </summary>
        public string BranchRequestPayload(List<int> branch_id)
        {
            JObject jsonrpc = new JObject();
            jsonrpc.Add("jsonrpc", "2.0");
            jsonrpc.Add("method", "call");
            JObject callParams = new JObject();
            callParams.Add("model", "res.branch");
            callParams.Add("method", "name_search");
            callParams.Add("args", new JArray());
            JObject kwargs = new JObject();
            JArray args = new JArray();
            JArray args1 = new JArray();
            args1.Add("id");
            args1.Add("in");
            JArray id = new JArray();
            foreach (var item in branch_id)
            {
                id.Add(item);
            }
            args1.Add(id);
            args.Add(args1);
            kwargs.Add("args", args);
            kwargs.Add("operator", "ilike");
            kwargs.Add("limit", 8);
            kwargs.Add("name", "");
            callParams.Add("kwargs", kwargs);
            jsonrpc.Add("params", callParams);
            return jsonrpc.ToString();
        }
    }
}
