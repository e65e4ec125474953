/*
 * Builds JSON-RPC 2.0 "call" envelopes as strings for the dashboard. One lists the menu keys of
 * the app's modules, one asks whether the current user is in the accounting-user group, and one
 * fetches top-level menus. Each method creates a fresh JObject, logs failures instead of throwing,
 * and returns whatever was built up to that point. The first method depends on
 * DataManager<ModuleData> already holding the module list.
 */
using System;
using System.Linq;
using GarteVel.Helpers;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
    public class DashboardRequest
    {
        public DashboardRequest()
        {
            model = "ir.ui.menu";
            method = "search_read";
        }

        public string model { get; set; }
        public string method { get; set; }

        public string DashboardRequestPayload()
        {
            JObject innerObj = new JObject();
            try
            {
                innerObj.Add("jsonrpc", "2.0");
                innerObj.Add("method", "call");
                JObject args = new JObject();
                JArray fields = new JArray();
                // Splitting on '|' leaves the surrounding spaces, e.g. " CRM ", which the lookup
                // below trims off.
                var modules = "Project | CRM | Contacts | Timesheets | Employees | Invoicing | Leaves | Quotation";

                var strSplit = modules.Split('|');
                var menuModules = DataManager<ModuleData>.Instance.GetAll();
                foreach (var item in strSplit)
                {
                    try
                    {
                        // The "Invoicing" entry is looked up under the menu name "Invoices";
                        // Contains still matches because the spaces have not been trimmed at this
                        // point.
                        if (item.Contains("Invoicing"))
                        {
                            fields.Add(menuModules.FirstOrDefault(x => x.Name.EqualsIgnoreCase("Invoices")).Key);
                        }
                        else
                        {
                            // If no cached module has a matching name, FirstOrDefault yields null
                            // and reading Key throws. The inner catch logs it and leaves that
                            // module out, so the array can hold fewer than the eight names.
                            fields.Add(menuModules.FirstOrDefault(x => x.Name.EqualsIgnoreCase(item.Trim())).Key);
                        }
                    }
                    catch (Exception e)
                    {
                        e.LogException();
                    }
                }

                // Keys appear in the same order as the names in the module string.
                args.Add("models", fields);
                innerObj.Add("params", args);
            }
            catch (Exception e)
            {
                // If anything fails before "params" is added, the returned envelope holds only
                // "jsonrpc" and "method".
                e.LogException();
            }

            return innerObj.ToString();
        }

        /// <summary>
        /// Calls has_group on res.users, passing the single group name as the only positional
        /// argument.
        /// </summary>
        public string InvoiceTypeRequest()
        {
            var obj = new JObject();
            try
            {
                obj.Add("jsonrpc", "2.0");
                obj.Add("method", "call");
                var paramInnerArray = new JObject();
                paramInnerArray.Add("model", "res.users");
                paramInnerArray.Add("method", "has_group");
                var args = new JArray();
                args.Add("account.group_account_user");
                paramInnerArray.Add("args", args);
                paramInnerArray.Add("kwargs", new JObject());
                obj.Add("params", paramInnerArray);
            }
            catch (Exception e)
            {
                e.LogException();
            }

            return obj.ToString();
        }

        public string DashboardMenuRequestPayload()
        {
            var obj = new JObject();
            try
            {
                obj.Add("jsonrpc", "2.0");
                obj.Add("method", "call");
                var body = new JObject();
                var fields = new JArray();
                fields.Add("id");
                fields.Add("parent_id");
                fields.Add("name");
                JArray domain = new JArray();
                // The domain [["parent_id", "=", false]] selects only menus with no parent, i.e.
                // the root entries, and returns id, parent_id and name for each.
                JArray data = new JArray {"parent_id", "=", false};
                domain.Add(data);
                body.Add("fields", fields);
                body.Add("domain", domain);
                body.Add("model", "ir.ui.menu");
                obj.Add("params", body);
            }
            catch (Exception e)
            {
                e.LogException();
            }

            return obj.ToString();
        }
    }
}
