/*
 * Builds JSON-RPC 2.0 call envelopes as strings for leave records. Each method makes a root with
 * jsonrpc and method call, then a params object naming a model, a model method, positional args
 * and empty kwargs, and returns the serialized text. The methods do not depend on one another.
 * Only LeavePayload touches the instance properties, and GetNumberOfDays reads the current
 * employee and time zone from Helpers.Settings.
 */
using System;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
    public class LeaveDetailRequest
    {
        /// <summary>
        /// LeavePayload overwrites this, so a value set beforehand is not used there.
        /// </summary>
        public string model { get; set; }
        public string[] fields { get; set; }

        /// <summary>
        /// Builds a read call on hr.holidays. For id 42, args becomes [[42],[field names]], because
        /// adding the string array to a JArray adds each name as its own element.
        /// </summary>
        public string LeavePayload(int id)
        {
            var root = new JObject();
            root.Add("jsonrpc", "2.0");
            root.Add("method", "call");
            model = "hr.holidays";
            fields = new string[] { "can_reset", "type", "state", "display_name", "name", "holiday_status_id", "date_from", "date_to", "number_of_days_temp", "holiday_type", "employee_id", "category_id", "department_id", "payslip_status", "notes", "report_note", "message_follower_ids", "message_ids" };
            var args = new JArray();
            var arg_1 = new JArray();
            arg_1.Add(id);
            args.Add(arg_1);
            var arg_2 = new JArray();
            arg_2.Add(fields);
            args.Add(arg_2);

            var parameters = new JObject();
            parameters.Add("model", model);
            parameters.Add("method", "read");
            parameters.Add("args", args);

            var kwargs = new JObject();
            parameters.Add("kwargs", kwargs);
            root.Add("params", parameters);

            return root.ToString();
        }

        /// <summary>
        /// Builds a name_search on hr.holidays.status with no positional arguments, so no search
        /// term is sent.
        /// </summary>
        public string GetLeaveType()
        {
            var root = new JObject()
            {
                { "jsonrpc", "2.0" },
                { "method", "call" },
            };
            var args = new JArray();
            var parameters = new JObject();
            parameters.Add("model", "hr.holidays.status");
            parameters.Add("method", "name_search");
            parameters.Add("args", args);
            parameters.Add("kwargs", new JObject());
            root.Add("params", parameters);
            return root.ToString();
        }

        /// <summary>
        /// Builds an onchange call whose positional args come in this order: an empty id list, the
        /// current field values, the name of the changed field, a field spec, and a context holding
        /// the user's time zone.
        /// </summary>
        public string GetNumberOfDays(string startDate, string endDate, int leaveTypeID = 0, bool isStartDateSelected = true, string numberOfDays = "")
        {
            var root = new JObject()
            {
                { "jsonrpc", "2.0" },
                { "method", "call" },
            };
            var args = new JArray();
            var value_count = new JArray();
            args.Add(value_count);
            var value = new JObject();
            value.Add("holiday_status_id", leaveTypeID);
            value.Add("date_to", endDate);
            value.Add("date_from", startDate);
            // Reads the employee id from Helpers.Settings, which must be set before this is
            // called.
            value.Add("employee_id", Helpers.Settings.EmployeeId);
            // Passed through as a string, so the default empty string is sent unchanged.
            value.Add("number_of_days_temp", numberOfDays);
            args.Add(value);
            // True reports date_from as the changed field, and false reports date_to.
            args.Add(isStartDateSelected ? "date_from" : "date_to");
            var field = new JObject();
            field.Add("number_of_days_temp", "");
            field.Add("date_to", "1");
            field.Add("date_from", "1");
            field.Add("employee_id", "1");
            args.Add(field);
            var context = new JObject();
            context.Add("tz", Helpers.Settings.User.TimeZone);
            args.Add(context);
            var parameters = new JObject();
            parameters.Add("model", "hr.holidays");
            parameters.Add("method", "onchange");
            parameters.Add("args", args);
            parameters.Add("kwargs", new JObject());
            root.Add("params", parameters);
            return root.ToString();
        }

        /// <summary>
        /// Builds a default_get on hr.holidays that asks only for the employee_id default, giving
        /// args [["employee_id"]].
        /// </summary>
        public string GetDefaultLeave()
        {
            var root = new JObject()
            {
                { "jsonrpc", "2.0" },
                { "method", "call" },
            };
            var args = new JArray();
            var value_count = new JArray();
            value_count.Add("employee_id");
            args.Add(value_count);
            var parameters = new JObject();
            parameters.Add("model", "hr.holidays");
            parameters.Add("method", "default_get");
            parameters.Add("args", args);
            parameters.Add("kwargs", new JObject());
            root.Add("params", parameters);
            return root.ToString();
        }
    }
}
