/*
 * Builds JSON-RPC 2.0 request bodies as strings for the hr.holidays model: a leave search, a
 * filtered search, create, write, unlink, state-change actions and an onchange query for employee
 * details. Each method starts a fresh envelope with "jsonrpc" and "method": "call", puts the model
 * call under "params", and returns the indented JSON text. The search payloads read the static
 * ModulePermission.LeaveType.Role.Leaves and Settings.UserId at call time, so both must be set
 * before these methods run. CreateLeaveRequest carries the field values that the create and write
 * payloads serialize.
 */
using System;
using System.Collections.Generic;
using GarteVel.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
	public class LeaveRequest
    {
        /// <summary>
        /// The payload methods read only model and sort from the instance; the two search payloads
        /// build their own field and domain arrays.
        /// </summary>
        public LeaveRequest()
        {
            model = "hr.holidays";
            fields = new string[] { "employee_id", "holiday_type", "holiday_status_id", "name", "date_from", "date_to", "number_of_days", "state", "payslip_status", "category_id", "department_id", "manager_id", "user_id", "message_needaction", "message_ids", "display_name", "message_follower_ids", "number_of_days_temp" };
            domain = new object[] { new object[] { "holiday_type", "=", "employee" }, new object[] { "holiday_status_id.active", "=", true }, new object[] { "type", "=", "remove" } };
            // Sent unchanged as the "sort" key, so records are ordered by state descending, then
            // by start date.
            sort = "state desc, date_from asc";
        }
        public string model { get; set; }
        public string sort { get; set; }
        public string[] fields { get; set; }
        public object[] domain { get; set; }

        /// <summary>
        /// Builds the list search. MyLeave true limits results to the current user's records.
        /// MyLeave false limits them to departments whose manager's user is the current user,
        /// unless the role is manager, in which case only the base term is sent.
        /// </summary>
        public string LeaveRequestpayload(bool MyLeave)
        {
            #region Parameter Generation
            JObject Params = new JObject
            {
            { "jsonrpc", "2.0" },
            { "method", "call" }
            };

            JObject json = new JObject();
            json.Add("model", model);

            JArray datafields = new JArray("employee_id", "holiday_type", "holiday_status_id", "name", "date_from", "date_to", "number_of_days",
                        "state", "payslip_status", "category_id", "department_id", "manager_id", "user_id", "message_needaction", "message_ids",
                        "display_name", "message_follower_ids", "number_of_days_temp");
            json.Add("fields", datafields);
            JArray datadomain = new JArray();
            JArray subvalueType = new JArray();
            // A null role gets the same base term as any role other than manager.
            if (ModulePermission.LeaveType.Role.Leaves == null)
            {
               
                subvalueType = new JArray("type", "=", "remove");
            }
            else
            {

                // Both sides are lower-cased, so "Manager" and "MANAGER" both match
                // RoleLeaves.Manager. A manager gets ["holiday_type","=","employee"]; any other
                // role gets ["type","=","remove"].
                subvalueType = new JArray(ModulePermission.LeaveType.Role.Leaves.ToLower().Equals(RoleLeaves.Manager.ToString().ToLower()) ? "holiday_type" : "type"
                , "="
                , ModulePermission.LeaveType.Role.Leaves.ToLower().Equals(RoleLeaves.Manager.ToString().ToLower()) ? "employee" : "remove");
            }
            datadomain.Add(subvalueType); 
            if (MyLeave)
            {
                // Settings.UserId is read each time the payload is built, so a later login changes
                // the next payload.
                JArray subdatadomain = new JArray("user_id", "=", GarteVel.Helpers.Settings.UserId);
                datadomain.Add(subdatadomain);
            }
            else
            {
                JArray structdepartdomain = new JArray();
                if (ModulePermission.LeaveType.Role.Leaves == null)
                {
                    // With a null role and MyLeave false, the domain is ["type","=","remove"]
                    // followed by ["department_id.manager_id.user_id","=",uid].
                    structdepartdomain = new JArray("department_id.manager_id.user_id", "=", GarteVel.Helpers.Settings.UserId);
                    datadomain.Add(structdepartdomain);
                }
                else
                {
                    // A manager viewing others' leaves gets no department term, so the domain
                    // holds only ["holiday_type","=","employee"].
                    if (!ModulePermission.LeaveType.Role.Leaves.ToLower().Equals(RoleLeaves.Manager.ToString().ToLower()))
                    {
                        structdepartdomain = new JArray("department_id.manager_id.user_id", "=", GarteVel.Helpers.Settings.UserId);
                        datadomain.Add(structdepartdomain);
                    }

                }

            }

            json.Add("domain", datadomain);
            json.Add("sort", sort);

            Params.Add("params", json);
            #endregion

            // JToken.ToString with no arguments writes indented JSON.
            return Params.ToString();
        }

        /// <summary>
        /// Builds the same base and user or department terms as LeaveRequestpayload, then appends
        /// one term for each filter in the list. Terms are added in the fixed order of the checks
        /// below, not in list order. Because Contains is used, a filter listed twice adds its term
        /// only once. An empty list gives the plain search domain, and a null list throws a
        /// NullReferenceException at the first Contains.
        /// </summary>
        public string LeaveFilterRequestpayload(List<LeaveFilterType> filterTypes, bool MyLeave)
        {
            #region Parameter Generation
            JObject Params = new JObject
            {
            {"jsonrpc" , "2.0"},
            { "method", "call" }
            };

            JObject json = new JObject();
            json.Add("model", model);

            JArray datafields = new JArray("employee_id", "holiday_type", "holiday_status_id", "name", "date_from", "date_to", "number_of_days",
                        "state", "payslip_status", "category_id", "department_id", "manager_id", "user_id", "message_needaction", "message_ids",
                        "display_name", "message_follower_ids", "number_of_days_temp");
            json.Add("fields", datafields);
            JArray datadomain = new JArray();
            JArray subvalueType = new JArray();
            if (ModulePermission.LeaveType.Role.Leaves == null)
            {

                subvalueType = new JArray("type", "=", "remove");
            }
            else
            {

                subvalueType = new JArray(ModulePermission.LeaveType.Role.Leaves.ToLower().Equals(RoleLeaves.Manager.ToString().ToLower()) ? "holiday_type" : "type"
                , "="
                , ModulePermission.LeaveType.Role.Leaves.ToLower().Equals(RoleLeaves.Manager.ToString().ToLower()) ? "employee" : "remove");
            }
            datadomain.Add(subvalueType);
            if (MyLeave)
            {
                JArray subdatadomain = new JArray("user_id", "=", GarteVel.Helpers.Settings.UserId);
                datadomain.Add(subdatadomain);
            }
            else
            {
                JArray structdepartdomain = new JArray();
                if (ModulePermission.LeaveType.Role.Leaves == null)
                {
                    structdepartdomain = new JArray("department_id.manager_id.user_id", "=", GarteVel.Helpers.Settings.UserId);
                    datadomain.Add(structdepartdomain);
                }
                else
                {
                    if (!ModulePermission.LeaveType.Role.Leaves.ToLower().Equals(RoleLeaves.Manager.ToString().ToLower()))
                    {
                        structdepartdomain = new JArray("department_id.manager_id.user_id", "=", GarteVel.Helpers.Settings.UserId);
                        datadomain.Add(structdepartdomain);
                    }

                }
            }

            // ToApprove accepts either state: ["state","in",["confirm","validate1"]].
            if (filterTypes.Contains(LeaveFilterType.ToApprove))
            {
                JArray subdatadomain = new JArray("confirm", "validate1");
                JArray structToappdomain = new JArray("state", "in", subdatadomain);
                datadomain.Add(structToappdomain);
            }
            if (filterTypes.Contains(LeaveFilterType.ApprovedLeaves))
            {

                JArray structdepartdomain = new JArray("state", "=", "validate");
                datadomain.Add(structdepartdomain);
            }
            if (filterTypes.Contains(LeaveFilterType.ActiveTypes))
            {
                JArray structappdomain = new JArray("holiday_status_id.active", "=", true);
                datadomain.Add(structappdomain);
            }
            if (filterTypes.Contains(LeaveFilterType.UnreadMessages))
            {
                JArray structstatedomain = new JArray("message_needaction", "=", true);
                datadomain.Add(structstatedomain);
            }
            // ToReportinPayslip matches records whose payslip_status is false.
            if (filterTypes.Contains(LeaveFilterType.ToReportinPayslip))
            {
                JArray subvToReport = new JArray("payslip_status", "=", false);
                datadomain.Add(subvToReport);
            }
            if (filterTypes.Contains(LeaveFilterType.ToDo))
            {
                JArray subvActive = new JArray("holiday_status_id.active", "=", true);
                datadomain.Add(subvActive);
            }
            if (filterTypes.Contains(LeaveFilterType.CurrentYear))
            {
                JArray subvCurrYear = new JArray("holiday_status_id.active", "=", true);
                datadomain.Add(subvCurrYear);
            }

            // Choosing both Leaves and Allocations joins "type = remove" and "type = add" with OR,
            // and Allocations replaces a non-manager's base "type = remove" term.
            if (filterTypes.Contains(LeaveFilterType.Leaves))
            {
                if (filterTypes.Contains(LeaveFilterType.Allocations))
                    datadomain.Add("|");
                JArray structappdomain = new JArray("type", "=", "remove");
                datadomain.Add(structappdomain);
            }
            if (filterTypes.Contains(LeaveFilterType.Allocations))
            {
                // subvalueType still references the base term object inside datadomain, so Remove
                // takes out that entry. Example for a non-manager with MyLeave true and both
                // Leaves and Allocations: [type=remove],[user_id=uid] becomes
                // [user_id=uid],"|",[type=remove],[type=add]. A manager's base term starts with
                // "holiday_type", so it stays.
                if ((string)subvalueType[0] == "type")
                    datadomain.Remove(subvalueType);
                JArray structappdomain = new JArray("type", "=", "add");
                datadomain.Add(structappdomain);
            }
            json.Add("domain", datadomain);
            json.Add("sort", sort);

            Params.Add("params", json);
            #endregion
            return Params.ToString();
        }


        /// <summary>
        /// Builds a "create" call whose args hold a single values object. kwargs.context carries
        /// the user id, the time zone from Settings.User and a fixed "en_US" language, so
        /// Settings.User must be non-null or reading TimeZone throws.
        /// </summary>
        public string CreateLeaveRequestPayload(CreateLeaveRequest createLeave)
        {
            #region Parameter Generation
            JObject Params = new JObject
            {
            { "jsonrpc", "2.0" },
            { "method", "call" }
            };
            JArray array = new JArray();

            // JObject.Parse throws unless the serialized text is a JSON object, so the values must
            // serialize to an object rather than null or an array.
            JObject data = JObject.Parse(JsonExtension.Serialize(createLeave));
            array.Add(data);
            var context = new JObject();
            var j = new JObject();
            j.Add("uid", Settings.UserId);
            j.Add("tz", Settings.User.TimeZone);
            j.Add("lang", "en_US");

            context.Add("context", j);
            JObject Params1 = new JObject
            {
                { "args", array },
                { "model", model },
                { "method", "create" },
                { "kwargs", context }
            };

            Params.Add("params", Params1);
            #endregion

            return Params.ToString();
        }



        /// <summary>
        /// Builds a "write" call with args [[leaveId], values] and an empty kwargs, with no
        /// context. Only the one record id is changed.
        /// </summary>
        public string UpdateLeaveRequestPayload(int leaveId, CreateLeaveRequest createLeave)
        {
            #region Parameter Generation
            JObject Params = new JObject
            {
            { "jsonrpc", "2.0" },
            { "method", "call" }
            };
            JArray array = new JArray();
            JArray selfArray = new JArray();
            // The id is wrapped in its own array because the first positional argument is a list
            // of record ids.
            selfArray.Add(leaveId);
            array.Add(selfArray);
            JObject data = JObject.Parse(JsonExtension.Serialize(createLeave));
            array.Add(data);
            JObject Params1 = new JObject
            {
                { "args", array },
                { "model", model },
                { "method", "write" },
                {"kwargs", new JObject()}
            };

            Params.Add("params", Params1);
            #endregion

            return Params.ToString();
        }



        /// <summary>
        /// Builds an "unlink" call for one record: args [[refId]] and empty kwargs.
        /// </summary>
        public string DeleteRequestPayload(int refId)
        {
            #region Parameter Generation
            JObject Params = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            JArray array = new JArray();
            JArray selfArray = new JArray();
            selfArray.Add(refId);
            array.Add(selfArray);


            JObject Params1 = new JObject();
            Params1.Add("model", model);
            Params1.Add("method", "unlink");
            Params1.Add("args", array);
            Params1.Add("kwargs", new JObject());


            Params.Add("params", Params1);
            #endregion
            return Params.ToString();

        }




        /// <summary>
        /// isconfirm true calls action_confirm and false calls action_draft on the single record.
        /// Params also carry "domain_id": null and "context_id": 1 next to args.
        /// </summary>
        public string UpdateState(int refId, bool isconfirm)
        {
            #region Parameter Generation
            JObject Params = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            JArray array = new JArray();
            JArray selfArray = new JArray();
            selfArray.Add(refId);
            array.Add(selfArray);


            JObject Params1 = new JObject();
            Params1.Add("model", model);
            Params1.Add("method", isconfirm ? "action_confirm" : "action_draft");
            Params1.Add("domain_id", null);
            Params1.Add("context_id", 1);
            Params1.Add("args", array);
            Params1.Add("kwargs", new JObject());


            Params.Add("params", Params1);
            #endregion
            return Params.ToString();

        }





        /// <summary>
        /// isApproved picks action_approve or action_refuse for the record. The params carry the
        /// same domain_id and context_id keys as UpdateState.
        /// </summary>
        public string UpdateLeaveStatusPayload(int refId, bool isApproved)
        {
            #region Parameter Generation
            JObject Params = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            JArray array = new JArray();
            JArray selfArray = new JArray();
            selfArray.Add(refId);
            array.Add(selfArray);


            JObject Params1 = new JObject();
            Params1.Add("model", model);
            Params1.Add("method", isApproved ? "action_approve" : "action_refuse");
            Params1.Add("domain_id", null);
            Params1.Add("context_id", 1);
            Params1.Add("args", array);


            Params.Add("params", Params1);
            #endregion
            return Params.ToString();

        }







        /// <summary>
        /// Builds an "onchange" call on hr.holidays, with the model name written out rather than
        /// taken from model. Its args are positional, in this order: an empty id list, a values
        /// object with the employee id and department "0", the changed field list ["employee_id"],
        /// and an object mapping "employee_id" to "1".
        /// </summary>
        public string GetEmployeeDetailForLeave()
        {
            #region Parameter Generation
            JObject Params = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            JArray array = new JArray();
            JArray selfArray = new JArray();

            array.Add(selfArray);

            JObject selfArray1 = new JObject();
            // Settings.EmployeeId is read at call time.
            selfArray1.Add("employee_id", Settings.EmployeeId);
            selfArray1.Add("department_id", "0");
            JArray Data = new JArray("employee_id");
            array.Add(selfArray1);
            array.Add(Data);
            JObject Data2 = new JObject();
            Data2.Add("employee_id", "1");

            array.Add(Data2);


            JObject Params1 = new JObject();
            Params1.Add("model", "hr.holidays");
            Params1.Add("method", "onchange");
            Params1.Add("args", array);
            Params1.Add("kwargs", new JObject());


            Params.Add("params", Params1);
            #endregion
            return Params.ToString();
        }

    }

    /// <summary>
    /// Field values for the create and write payloads. Under Newtonsoft.Json, each JsonProperty
    /// name becomes the server-side key.
    /// </summary>
    public class CreateLeaveRequest
    {
        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }

        [Newtonsoft.Json.JsonProperty("holiday_type")]
        public string HolidayType { get; set; }

        [Newtonsoft.Json.JsonProperty("employee_id")]
        public int EmployeeId { get; set; }

        /// <summary>
        /// The description is sent under the server's "name" field.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("name")]
        public string Description { get; set; }
        [Newtonsoft.Json.JsonProperty("holiday_status_id")]
        public int LeaveTypeId { get; set; }

        [Newtonsoft.Json.JsonProperty("date_from")]
        public string DateFrom { get; set; }

        [Newtonsoft.Json.JsonProperty("date_to")]
        public string DateTo { get; set; }

        /// <summary>
        /// The day count is sent as number_of_days_temp, not number_of_days.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("number_of_days_temp")]
        public double NumberOfDays { get; set; }

    }
}
