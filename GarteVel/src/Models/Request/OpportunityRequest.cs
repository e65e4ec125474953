/*
 * Builds JSON-RPC 2.0 "call" request bodies as strings for the crm.lead and res.branch models:
 * filtered lead listings, grouped reads, single reads, create, write, unlink, onchange lookups and
 * branch name searches. Each builder creates a fresh JObject envelope with jsonrpc and method
 * keys, adds a params object, and returns its ToString text, which is indented by default; none of
 * them sends anything. The constructor sets model and fields. OpportunityPayload, SearchPayload
 * and OpportunityRequestPayload read fields, while the create, write, delete, OpportunityPayload
 * and SearchPayload builders read model, so replacing either property changes every later payload
 * from that instance. The filter-driven builders turn a list of PipelineFilterType values into
 * prefix-notation domain terms, writing each "&" or "|" just before the two terms it joins.
 */
using System;
using System.Collections.Generic;
using GarteVel.Helpers;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
    /// <summary>
    /// Holds the model name and the field list that several of its payload builders share; every
    /// method returns a new string and leaves the properties unchanged.
    /// </summary>
    public class OpportunityRequest
    {
        /// <summary>
        /// Sets model to crm.lead and fields to the 16 field names that the listing, search and
        /// single-read payloads request; both are settable, so a caller can swap them before
        /// building a payload.
        /// </summary>
        public OpportunityRequest(int partnerID = 0, bool isFromActivity = false)
        {
            model = "crm.lead";
            fields = new string[] { "activity_date_deadline", "stage_id", "priority", "color", "partner_id", "name", "tag_ids", "user_id", "create_date", "team_id", "country_id", "campaign_id", "medium_id", "source_id", "date_deadline", "lost_reason"};
        }
        public string model
        {
            get;
            set;
        }
        public string[] fields
        {
            get;
            set;
        }
        public object[] domain
        {
            get;
            set;
        }

        /// <summary>
        /// Builds the listing request whose params hold fields, model and a domain array. A null
        /// filterTypes becomes an empty list so every Contains check below works. Terms are
        /// appended in a fixed order, and each operator must come right before the terms it binds,
        /// so moving or reordering a block changes what the domain means.
        /// </summary>
        public string OpportunityPayload(int partnerID = 0, bool isFromActivity = false, List<PipelineFilterType> filterTypes = null)
        {
            filterTypes = filterTypes ?? new List<PipelineFilterType>();
            var jObject = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            var domain = new JArray();
            JArray fieldsJArray = new JArray();
            // fields is a string[], not a JToken, so JContainer.Add spreads its items and
            // fieldsJArray becomes a flat array of the 16 names rather than an array nested inside
            // an array.
            fieldsJArray.Add(fields);
            domain.Add(fieldsJArray);
            var paramsJobject = new JObject();
            paramsJobject.Add("fields", fieldsJArray);
            paramsJobject.Add("model", model);
            var arrdomainParenJObject = new JArray();

            // For a positive partnerID, "&" joins the type term and the child_of term; for example
            // partnerID 42 yields "&", ["type","=","opportunity"], ["partner_id","child_of",42].
            // Zero or a negative id adds nothing here.
            if (partnerID > 0)
            {
                arrdomainParenJObject.Add("&");
                var fromAllAndConditionArr = new JArray()
                {
                    "type",
                    "=",
                    "opportunity"
                };
                var allowedUsersAndConditionDomainArr = new JArray()
                {
                    "partner_id",
                    "child_of",
                    partnerID
                };
                arrdomainParenJObject.Add(fromAllAndConditionArr);
                arrdomainParenJObject.Add(allowedUsersAndConditionDomainArr);
            }
            //filter by uers activity
            if (isFromActivity)
            {
                // The "&" is added only when at least one filter type was passed, pairing the
                // activity_user_id term with the next term appended below; with no filters the
                // activity term stands on its own.
                if (filterTypes.Count > 0)
                {
                    arrdomainParenJObject.Add("&");
                }
                var fromAllAndConditionArr = new JArray()
                {
                    "activity_user_id",
                    "=",
                    Settings.UserId
                };
                arrdomainParenJObject.Add(fromAllAndConditionArr);
            }
            else
            {
                // Outside the activity view, a type = opportunity term is always added, even when
                // the partner block above already added the same term.
                var fromAllAndConditionArr = new JArray()
                {
                    "type",
                    "=",
                    "opportunity",
                };
                arrdomainParenJObject.Add(fromAllAndConditionArr);
            }

            // Counts the activity-date filters so the right number of "|" operators precede their
            // terms: three need two, two need one, one needs none. For example, Today plus Future
            // gives "|", [date = today], [date > today].
            int orConditionN = 0;
            if (filterTypes.Contains(PipelineFilterType.TodayActivities))
            {
                orConditionN++;
            }
            if (filterTypes.Contains(PipelineFilterType.LateActivities))
            {
                orConditionN++;
            }
            if (filterTypes.Contains(PipelineFilterType.FutureActivities))
            {
                orConditionN++;
            }
            if (orConditionN == 3)
            {
                arrdomainParenJObject.Add("|");
                arrdomainParenJObject.Add("|");
            }
            else if (orConditionN == 2)
            {
                arrdomainParenJObject.Add("|");
            }
            // Dates come from the local DateTime.Now formatted as yyyy-MM-dd, so "today" is the
            // device's calendar day and each term compares whole dates. The order here is Today,
            // Late, Future.
            if (filterTypes.Contains(PipelineFilterType.TodayActivities))
            {
                var lateConditionArr = new JArray()
                {
                    "activity_ids.date_deadline",
                    "=",
                    DateTime.Now.ToString("yyyy-MM-dd")
                };
                arrdomainParenJObject.Add(lateConditionArr);
            }
            if (filterTypes.Contains(PipelineFilterType.LateActivities))
            {
                var lateConditionArr = new JArray()
                {
                    "activity_ids.date_deadline",
                    "<",
                    DateTime.Now.ToString("yyyy-MM-dd")
                };
                arrdomainParenJObject.Add(lateConditionArr);
            }
            if (filterTypes.Contains(PipelineFilterType.FutureActivities))
            {
                var lateConditionArr = new JArray()
                {
                    "activity_ids.date_deadline",
                    ">",
                    DateTime.Now.ToString("yyyy-MM-dd")
                };
                arrdomainParenJObject.Add(lateConditionArr);
            }
            // Adds message_needaction = true with no operator, so it is ANDed with whatever terms
            // sit beside it.
            if (filterTypes.Contains(PipelineFilterType.UnReadMessage))
            {
                var unreadMessageCondtionArr = new JArray()
                {
                    "message_needaction",
                    "=",
                    true
                };
                arrdomainParenJObject.Add(unreadMessageCondtionArr);
            }
            // When UnAssigned is also chosen, the "|" makes this read "user_id is me or user_id is
            // false". The UnAssigned term must stay directly after this one for the operator to
            // bind to it.
            if (filterTypes.Contains(PipelineFilterType.MyPipeline))
            {
                if (filterTypes.Contains(PipelineFilterType.UnAssigned))
                {
                    arrdomainParenJObject.Add("|");
                }
                var salesMenIdCondtionArr = new JArray()
                {
                    "user_id",
                    "=",
                    Settings.UserId
                };
                arrdomainParenJObject.Add(salesMenIdCondtionArr);
            }
            // On its own, UnAssigned adds just user_id = false; with MyPipeline it becomes the
            // second operand of the "|" added above.
            if (filterTypes.Contains (PipelineFilterType.UnAssigned))
            {
                var salesMenIdCondtionArr = new JArray()
                {
                    "user_id",
                    "=",
                    false
                };
                arrdomainParenJObject.Add(salesMenIdCondtionArr);
            }
            // Matches leads that have an activity assigned to Settings.UserId, ANDed with the
            // neighbouring terms.
            if (filterTypes.Contains(PipelineFilterType.ActivitiesTodo))
            {
                var salesMenIdCondtionArr = new JArray()
                {
                    "activity_ids.user_id",
                    "=",
                    Settings.UserId
                };
                arrdomainParenJObject.Add(salesMenIdCondtionArr);
            }
            // Adds two terms with no operator between them, so both must hold: a deadline before
            // today and date_closed set to false.
            if (filterTypes.Contains(PipelineFilterType.OverdueOpportunities))
            {
                var overdueOpprtunitynCondtionArr = new JArray()
                {
                    "date_deadline",
                    "<",
                    System.DateTime.Now.ToString("yyyy-MM-dd")
                };



                var dateclosedCondtionArr = new JArray()
                {
                    "date_closed",
                    "=",
                    false
                };
                arrdomainParenJObject.Add(overdueOpprtunitynCondtionArr);
                arrdomainParenJObject.Add(dateclosedCondtionArr);
            }
            // Same pattern as MyPipeline and UnAssigned: with Won also chosen, "|" makes the
            // result "inactive or at probability 100", and the Won term must follow this one
            // directly.
            if (filterTypes.Contains(PipelineFilterType.Lost))
            {
                if (filterTypes.Contains(PipelineFilterType.Won))
                {
                    arrdomainParenJObject.Add("|");
                }
                var allowedUsersOrConditionDomainArr = new JArray()
                {
                    "active",
                    "=",
                    false
                };
                arrdomainParenJObject.Add(allowedUsersOrConditionDomainArr);
            }
            // Won alone adds only stage_id.probability = 100; together with Lost it is the second
            // operand of the "|" above.
            if (filterTypes.Contains(PipelineFilterType.Won))
            {
                var dateclosedCondtionArr = new JArray()
                {
                    "stage_id.probability",
                    "=",
                    100
                };
                arrdomainParenJObject.Add(dateclosedCondtionArr);
            }
            // The domain is added after every term has been appended, so params ends up ordered
            // fields, model, domain.
            paramsJobject.Add("domain", arrdomainParenJObject);
            jObject.Add("params", paramsJobject);
            return jObject.ToString();
        }

        /// <summary>
        /// Builds a read_group call with an empty args array and everything else in kwargs. The
        /// domain is fixed to type = opportunity, and the field list is its own literal, separate
        /// from the fields property, so neither the filter types nor the instance's fields apply
        /// here.
        /// </summary>
        public string OpportunitiesGroupByStagesPayload(string strGroupByType)
        {
            var jObject = new JObject();
            jObject.Add("jsonrpc", "2.0");
            jObject.Add("method", "call");
            var paramsJObj = new JObject();
            var argsArr = new JArray();
            paramsJObj.Add("args", argsArr);
            paramsJObj.Add("model", "crm.lead");
            paramsJObj.Add("method", "read_group");
            var kwArgsJObj = new JObject();
            var domainInKwargsJArr = new JArray();
            var typeDomainArr = new JArray();
            typeDomainArr.Add("type");
            typeDomainArr.Add("=");
            typeDomainArr.Add("opportunity");
            domainInKwargsJArr.Add(typeDomainArr);
            kwArgsJObj.Add("domain", domainInKwargsJArr);
            var fieldssArrInkwargs = new JArray("stage_id","priority","planned_revenue","activity_date_deadline","user_id","partner_id","activity_summary","date_deadline","name","team_id","create_date","country_id","medium_id","campaign_id","source_id","lost_reason");
            kwArgsJObj.Add("fields", fieldssArrInkwargs);
            var grpByArrInkwargs = new JArray();
            // strGroupByType becomes the single groupby entry; for example "stage_id" groups the
            // opportunities by stage.
            grpByArrInkwargs.Add(strGroupByType);

            kwArgsJObj.Add("groupby", grpByArrInkwargs);

            // orderby is sent as an empty string and lazy as true, exactly as written.
            kwArgsJObj.Add("orderby", "");
            kwArgsJObj.Add("lazy", true);
            paramsJObj.Add("kwargs", kwArgsJObj);
            jObject.Add("params", paramsJObj);
            return jObject.ToString();
        }
        /// <summary>
        /// Builds a read of one crm.lead record with args [[leadId], [field names]] and an empty
        /// kwargs object; the model name is literal here, not taken from the model property.
        /// </summary>
        public string OpportunityRequestPayload(int leadId)
        {
            var jObject = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            var argsArray = new JArray();
            var firstArr = new JArray();
            firstArr.Add(leadId);
            argsArray.Add(firstArr);
            var secondJobject = new JArray();
            // As in OpportunityPayload, adding the string[] spreads the names, so the second args
            // entry is a flat list of field names.
            secondJobject.Add(fields);
            argsArray.Add(secondJobject);
            var paramsJObj = new JObject();
            paramsJObj.Add("model", "crm.lead");
            paramsJObj.Add("method", "read");
            paramsJObj.Add("args", argsArray);
            paramsJObj.Add("kwargs", new JObject());
            jObject.Add("params", paramsJObj);
            return jObject.ToString();
        }

        /// <summary>
        /// Starts from the JSON text that request.Serialize() returns and adds branch_id and
        /// tag_ids to it. JObject.Add throws if a property with either name already exists, so the
        /// serialized request must not already contain them.
        /// </summary>
        public string CreateOpportunityRequest(CreateOpportunityRequest request, int sectedBranchid = 0)
        {
            var jobj = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            var paramsArr = new JArray();
            var argsObj = JObject.Parse(request.Serialize());

            // branch_id is added only when Configuration.IsBranchShow is true. In that case the
            // default of 0 is sent if the caller gave no branch.
            if (Configuration.IsBranchShow)
            {
                argsObj.Add("branch_id", sectedBranchid);
            }

            // tag_ids is written as a list holding one three-element command, [6, false, [...]],
            // whose inner array is filled from request.TagIds.
            var tagJarr = new JArray();
            var arr1 = new JArray();
            arr1.Add(6);
            arr1.Add(false);
            var arr2 = new JArray();
            arr2.Add(request.TagIds);
            arr1.Add(arr2);
            tagJarr.Add(arr1);
            argsObj.Add("tag_ids", tagJarr);

            // args holds only the values object, so create receives the values for a single new
            // record.
            paramsArr.Add(argsObj);


            var paramsJobject = new JObject
            {
                {"args",paramsArr },
                { "model",model },
                { "method","create"},
                {"kwargs",new JObject() }
            };
            jobj.Add("params", paramsJobject);
            return jobj.ToString();
        }
        /// <summary>
        /// Uses the same values object as create, with the same branch and tag rules, but args
        /// becomes [[opportunityId], values] and the method is write, so the listed record receives
        /// these values.
        /// </summary>
        public string UpdateOpportunityRequest(CreateOpportunityRequest request, int opportunityId, int sectedBranchid = 0)
        {
            var jobj = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            var paramsArr = new JArray();
            var argsObj = JObject.Parse(request.Serialize());

            if (Configuration.IsBranchShow)
            {
                argsObj.Add("branch_id", sectedBranchid);
            }

            var firstArr = new JArray();
            firstArr.Add(opportunityId);
            paramsArr.Add(firstArr);
            var tagJarr = new JArray();
            var arr1 = new JArray();
            arr1.Add(6);
            arr1.Add(false);
            var arr2 = new JArray();
            arr2.Add(request.TagIds);
            arr1.Add(arr2);
            tagJarr.Add(arr1);
            argsObj.Add("tag_ids", tagJarr);

            // The values object goes into args after the id array, matching the [ids, values]
            // order that write expects here.
            paramsArr.Add(argsObj);


            var paramsJobject = new JObject
            {
                {"args",paramsArr },
                { "model",model },
                { "method","write"},
                {"kwargs",new JObject() }
            };
            jobj.Add("params", paramsJobject);
            return jobj.ToString();
        }
        /// <summary>
        /// Builds an unlink call on the model property with args [[refId]], so exactly one record
        /// id is sent.
        /// </summary>
        public string DeleteRequestPayload(int refId)
        {
            var jObject = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            var argsArray = new JArray();
            var firstArr = new JArray();
            firstArr.Add(refId);
            argsArray.Add(firstArr);
            var paramsJObj = new JObject();
            paramsJObj.Add("model", model);
            paramsJObj.Add("method", "unlink");
            paramsJObj.Add("args", argsArray);
            paramsJObj.Add("kwargs", new JObject());
            jObject.Add("params", paramsJObj);
            return jObject.ToString();
        }

        /// <summary>
        /// Builds a crm.lead onchange call whose args are, in order: an empty array, a values
        /// object, the string "partner_id", and a second object that maps field names to "1" or "".
        /// These four entries are positional and must stay in this order.
        /// </summary>
        public string GetCustomerDefaultPayload(int customerId)
        {
            var jObject = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            var argsArray = new JArray();
            var firstArr = new JArray();
            argsArray.Add(firstArr);
            var secondJObject = new JObject();

            // Only partner_id (customerId) and type carry real values. country_id is the number 0
            // and every other field, including state_id, is an empty string.
            secondJObject.Add("country_id", 0);
            secondJObject.Add("type", "opportunity");
            secondJObject.Add("partner_id", customerId);
            secondJObject.Add("street", "");
            secondJObject.Add("street2", "");
            secondJObject.Add("city", "");
            secondJObject.Add("state_id", "");
            secondJObject.Add("zip", "");
            secondJObject.Add("email_from", "");
            secondJObject.Add("phone", "");
            secondJObject.Add("partner_name", "");
            secondJObject.Add("website", "");
            secondJObject.Add("contact_name", "");
            secondJObject.Add("function", "");
            secondJObject.Add("mobile", "");
            argsArray.Add(secondJObject);
            argsArray.Add("partner_id");

            // Every entry is a string: partner_id, phone, state_id, zip, country_id and mobile are
            // "1", and the rest are "". The object is sent as written.
            var thirdJObject = new JObject();
            thirdJObject.Add("partner_id", "1");
            thirdJObject.Add("email_from", "");
            thirdJObject.Add("phone", "1");
            thirdJObject.Add("partner_name", "");
            thirdJObject.Add("street", "");
            thirdJObject.Add("street2", "");
            thirdJObject.Add("city", "");
            thirdJObject.Add("state_id", "1");
            thirdJObject.Add("zip", "1");
            thirdJObject.Add("country_id", "1");
            thirdJObject.Add("website", "");
            thirdJObject.Add("contact_name", "");
            thirdJObject.Add("function", "");
            thirdJObject.Add("mobile", "1");
            argsArray.Add(thirdJObject);


            var paramsJObj = new JObject();
            paramsJObj.Add("model", "crm.lead");
            paramsJObj.Add("method", "onchange");
            paramsJObj.Add("args", argsArray);
            paramsJObj.Add("kwargs", new JObject());
            jObject.Add("params", paramsJObj);
            return jObject.ToString();
        }
        /// <summary>
        /// Like OpportunityPayload, but filterTypes must not be null because Contains is called on
        /// it directly. There is no partner or activity-user term, and type = opportunity is always
        /// the first term.
        /// </summary>
        public string SearchPayload(List<PipelineFilterType> filterTypes)
        {
            var jObject = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            var domain = new JArray();

            var typeDomainArr = new JArray();
            typeDomainArr.Add("type");
            typeDomainArr.Add("=");
            typeDomainArr.Add("opportunity");
            domain.Add(typeDomainArr);

            if (filterTypes.Contains(PipelineFilterType.UnReadMessage))
            {
                var unreadMessageCondtionArr = new JArray()
                {
                    "message_needaction",
                    "=",
                    true
                };
                domain.Add(unreadMessageCondtionArr);
            }
            if (filterTypes.Contains(PipelineFilterType.MyPipeline))
            {
                if (filterTypes.Contains(PipelineFilterType.UnAssigned))
                {
                    domain.Add("|");
                }
                var salesMenIdCondtionArr = new JArray()
                {
                    "user_id",
                    "=",
                    Settings.UserId
                };
                domain.Add(salesMenIdCondtionArr);
            }
            if (filterTypes.Contains(PipelineFilterType.UnAssigned))
            {
                var salesMenIdCondtionArr = new JArray()
                {
                    "user_id",
                    "=",
                    false
                };
                domain.Add(salesMenIdCondtionArr);
            }
            if (filterTypes.Contains(PipelineFilterType.ActivitiesTodo))
            {
                var salesMenIdCondtionArr = new JArray()
                {
                    "activity_ids.user_id",
                    "=",
                    Settings.UserId
                };
                domain.Add(salesMenIdCondtionArr);
            }
            // All three date terms are built up front, but only the flagged ones are appended,
            // after the same "|" counting used in OpportunityPayload. Here the order is Late,
            // Today, Future; for example, all three give "|", "|", late, today, future.
            if (filterTypes.Contains(PipelineFilterType.LateActivities) || filterTypes.Contains(PipelineFilterType.TodayActivities) || filterTypes.Contains(PipelineFilterType.FutureActivities))
            {
                int orConditionN = 0;
                var lateConditionArr = new JArray()
                {
                    "activity_ids.date_deadline",
                    "<",
                    DateTime.Now.ToString("yyyy-MM-dd")
                };
                var todayConditionArr = new JArray()
                {
                    "activity_ids.date_deadline",
                    "=",
                    DateTime.Now.ToString("yyyy-MM-dd")
                };
                var FutureConditionArr = new JArray()
                {
                    "activity_ids.date_deadline",
                    ">",
                    DateTime.Now.ToString("yyyy-MM-dd")
                };
                if (filterTypes.Contains(PipelineFilterType.LateActivities))
                {
                    orConditionN++;
                }
                if (filterTypes.Contains(PipelineFilterType.TodayActivities))
                {
                    orConditionN++;
                }
                if (filterTypes.Contains(PipelineFilterType.FutureActivities))
                {
                    orConditionN++;
                }
                if (orConditionN == 3)
                {
                    domain.Add("|");
                    domain.Add("|");
                }
                else if (orConditionN == 2)
                {
                    domain.Add("|");
                }
                if (filterTypes.Contains(PipelineFilterType.LateActivities))
                {
                    domain.Add(lateConditionArr);
                }
                if (filterTypes.Contains(PipelineFilterType.TodayActivities))
                {
                    domain.Add(todayConditionArr);
                }
                if (filterTypes.Contains(PipelineFilterType.FutureActivities))
                {
                    domain.Add(FutureConditionArr);
                }
            }
            // Overdue adds two ANDed terms, just as in OpportunityPayload: a deadline before today
            // and date_closed set to false.
            if (filterTypes.Contains(PipelineFilterType.OverdueOpportunities))
            {
                var overdueOpprtunitynCondtionArr = new JArray()
                {
                    "date_deadline",
                    "<",
                    System.DateTime.Now.ToString("yyyy-MM-dd")
                };
                var dateclosedCondtionArr = new JArray()
                {
                    "date_closed",
                    "=",
                    false
                };

                domain.Add(overdueOpprtunitynCondtionArr);
                domain.Add(dateclosedCondtionArr);
            }
            // With both Lost and Won, "|" joins active = false and stage_id.probability = 100.
            // Either one alone adds only its own term.
            if (filterTypes.Contains(PipelineFilterType.Lost))
            {
                if (filterTypes.Contains(PipelineFilterType.Won))
                {
                    domain.Add("|");
                }
                var allowedUsersOrConditionDomainArr = new JArray()
                {
                    "active",
                    "=",
                    false
                };
                domain.Add(allowedUsersOrConditionDomainArr);
            }
            if (filterTypes.Contains(PipelineFilterType.Won))
            {
                var dateclosedCondtionArr = new JArray()
                {
                    "stage_id.probability",
                    "=",
                    100
                };
                domain.Add(dateclosedCondtionArr);
            }

            JArray fieldssArr = new JArray();
            // Adding the string[] spreads it, so fields is sent as a flat array of names.
            fieldssArr.Add(fields);

            // These params carry model, domain and fields only, with no method, args or kwargs
            // keys, matching the shape OpportunityPayload sends.
            var paramsJObj = new JObject();
            paramsJObj.Add("model", model);
            paramsJObj.Add("domain", domain);
            paramsJObj.Add("fields", fieldssArr);
            jObject.Add("params", paramsJObj);
            return jObject.ToString();
        }
        /// <summary>
        /// Builds a crm.lead onchange call that takes no input. company_id is fixed at 1 in the
        /// values object, the field list is branch_id and company_id, and both spec entries are the
        /// string "1".
        /// </summary>
        public string OnchangeBranchIDsListRequestPayload()
        {
            JObject requestBody = new JObject()
            {
                { "jsonrpc","2.0"},
                { "method","call" }
            };
            JObject paramsBody = new JObject();
            paramsBody.Add("model", "crm.lead");
            paramsBody.Add("method", "onchange");
            JArray argsJarray = new JArray();
            argsJarray.Add(new JArray());
            JObject dictOb = new JObject();
            dictOb.Add("company_id", 1);
            argsJarray.Add(dictOb);
            JArray fieldNmesArr = new JArray();
            fieldNmesArr.Add("branch_id");
            fieldNmesArr.Add("company_id");
            argsJarray.Add(fieldNmesArr);
            var SecondDictOb = new JObject();
            SecondDictOb.Add("branch_id", "1");
            SecondDictOb.Add("company_id", "1");
            argsJarray.Add(SecondDictOb);
            paramsBody.Add("args", argsJarray);
            paramsBody.Add("kwargs", new JObject());
            requestBody.Add("params", paramsBody);
            return requestBody.ToString();
        }

        /// <summary>
        /// Builds a name_search call on res.branch with an empty args array and everything in
        /// kwargs. The search is limited to the given ids through an extra ["id","in",[...]] term,
        /// uses an empty name with operator ilike, and asks for at most 8 results.
        /// </summary>
        public string BranchRequestPayload(List<int> branch_id)
        {
            JObject request = new JObject();
            request.Add("jsonrpc", "2.0");
            request.Add("method", "call");
            JObject paramsBody = new JObject();
            paramsBody.Add("model", "res.branch");
            paramsBody.Add("method", "name_search");
            JArray argsArr = new JArray();
            paramsBody.Add("args", argsArr);
            JObject kwargs = new JObject();
            JArray kwargarg = new JArray();
            JArray enquiry = new JArray();
            enquiry.Add("id");
            enquiry.Add("in");
            var intarr = new JArray();
            // A null list throws here. An empty list produces ["id","in",[]]. Ids are copied in
            // list order, and duplicates are kept.
            foreach (int id in branch_id)
            {
                intarr.Add(id);
            }
            enquiry.Add(intarr);
            kwargarg.Add(enquiry);

            kwargs.Add("args", kwargarg);
            kwargs.Add("operator", "ilike");
            kwargs.Add("limit", 8);
            kwargs.Add("name", "");
            paramsBody.Add("kwargs", kwargs);
            request.Add("params", paramsBody);

            return request.ToString();
        }
    }
}
