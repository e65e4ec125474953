/*
 * Builds JSON-RPC 2.0 "call" strings that deal with a record's followers: reading follower
 * details, removing one follower and adding several. Each of the three methods turns a ModuleTypes
 * value into a server model name through the same conditional chain, repeated in each of them. Ids
 * are wrapped in nested arrays in the layout each server method expects. No state is kept between
 * calls.
 */
using GarteVel.Helpers;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
    public class FollowerRequest
    {
        public string FollowerRequestPayload(ModuleTypes moduleTypes, int[] messageFollowerIds)
        {
            var obj = new JObject {{"jsonrpc", "2.0"}, {"method", "call"}};
            var arry = new JArray();
            // An int[] added to a JArray is spread into separate elements, so ids {3, 9} give
            // follower_ids [3, 9], not [[3, 9]].
            arry.Add(messageFollowerIds);

            var paramInnerObj = new JObject();
            // Lead and Opportunity share crm.lead, while calendar, Leave, Invoice, Quotation and
            // Employee each map to their own model. Any other ModuleTypes value falls through to
            // project.task. This envelope puts res_model and follower_ids directly in params, with
            // no model or method key.
            paramInnerObj.Add("res_model",
                moduleTypes == ModuleTypes.Lead || moduleTypes == ModuleTypes.Opportunity
                    ? "crm.lead"
                    : (moduleTypes == ModuleTypes.calendar
                        ? "calendar.event"
                        : (moduleTypes == ModuleTypes.Leave
                            ? "hr.holidays"
                            : (moduleTypes == ModuleTypes.Invoice
                                ? "account.invoice"
                                : (moduleTypes == ModuleTypes.Quotation
                                    ? "sale.order"
                                    : (moduleTypes == ModuleTypes.Employee
                                        ? "hr.employee"
                                        : "project.task"))))));
            paramInnerObj.Add("follower_ids", arry);
            obj.Add("params", paramInnerObj);
            return obj.ToString();
        }

        /// <summary>
        /// Sends message_unsubscribe with args [[refId], [userId]], i.e. the record id and the id
        /// to remove as two separate lists.
        /// </summary>
        public string DeleteFollowerRequestPayload(ModuleTypes moduleTypes, int refId, int userId)
        {
            var obj = new JObject
                {{"jsonrpc", "2.0"}, {"method", "call"}};

            var arry = new JArray();
            var arry1 = new JArray();
            arry1.Add(refId);
            var arry2 = new JArray();
            arry2.Add(userId);
            arry.Add(arry1);
            arry.Add(arry2);

            var paramInner = new JObject();
            // This is the same mapping as in FollowerRequestPayload. The three copies must be
            // changed together, or the methods will target different models for the same
            // ModuleTypes value.
            paramInner.Add("model",
                moduleTypes == ModuleTypes.Lead || moduleTypes == ModuleTypes.Opportunity
                    ? "crm.lead"
                    : (moduleTypes == ModuleTypes.calendar
                        ? "calendar.event"
                        : (moduleTypes == ModuleTypes.Leave
                            ? "hr.holidays"
                            : (moduleTypes == ModuleTypes.Invoice
                                ? "account.invoice"
                                : (moduleTypes == ModuleTypes.Quotation
                                    ? "sale.order"
                                    : (moduleTypes == ModuleTypes.Employee
                                        ? "hr.employee"
                                        : "project.task"))))));
            paramInner.Add("method", "message_unsubscribe");
            paramInner.Add("args", arry);
            paramInner.Add("kwargs", new JObject());
            obj.Add("params", paramInner);
            return obj.ToString();
        }

        /// <summary>
        /// message_subscribe receives the record as args [[refId]] and the ids to add in kwargs.
        /// The userId array is spread into elements, so {4, 8} becomes "partner_ids": [4, 8].
        /// </summary>
        public string AddFollowerRequestPayload(ModuleTypes moduleTypes, int refId, int[] userId)
        {
            var obj = new JObject
                {{"jsonrpc", "2.0"}, {"method", "call"}};

            var arry = new JArray();
            var arry1 = new JArray();
            arry1.Add(refId);
            arry.Add(arry1);

            var paramInner = new JObject();
            paramInner.Add("model",
                moduleTypes == ModuleTypes.Lead || moduleTypes == ModuleTypes.Opportunity
                    ? "crm.lead"
                    : (moduleTypes == ModuleTypes.calendar
                        ? "calendar.event"
                        : (moduleTypes == ModuleTypes.Leave
                            ? "hr.holidays"
                            : (moduleTypes == ModuleTypes.Invoice
                                ? "account.invoice"
                                : (moduleTypes == ModuleTypes.Quotation
                                    ? "sale.order"
                                    : (moduleTypes == ModuleTypes.Employee
                                        ? "hr.employee"
                                        : "project.task"))))));
            paramInner.Add("method", "message_subscribe");
            paramInner.Add("args", arry);
            var kwagrObj = new JObject();
            var arry2 = new JArray();
            arry2.Add(userId);
            kwagrObj.Add("partner_ids", arry2);
            paramInner.Add("kwargs", kwagrObj);
            obj.Add("params", paramInner);
            return obj.ToString();
        }
    }
}
