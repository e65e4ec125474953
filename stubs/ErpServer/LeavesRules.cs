// Replacement for the ERP server: the leave rules of stubs/ErpServer (hr.holidays). The related and
// computed fields (user, department, signed days, can_reset), default_get (the session's employee),
// onchange (the employee's department; the working days between the dates), the checks a request
// must pass, and the workflow buttons confirm, draft, approve and refuse.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace ErpServer
{
    public static partial class Rules
    {
        #region Leaves

        const string LeaveOfficer = "hr_holidays.group_hr_holidays_user", LeaveManager = "hr_holidays.group_hr_holidays_manager";

        static bool InGroup(Env env, params string[] groups) =>
            (env.Rec("res.users", env.Uid)?["groups"] as JArray)?.Any(g => groups.Contains((string)g)) == true;

        static JObject Employee(Env env, JToken id) => env.Rec("hr.employee", Env.AsId(id));

        /// <summary>Computed hr.holidays fields, or null when the field is stored.</summary>
        static JToken LeaveComputed(Env env, JObject rec, string field)
        {
            switch (field)
            {
                case "user_id": return Employee(env, rec["employee_id"])?["user_id"] ?? false;
                case "department_id": return rec["department_id"] ?? Employee(env, rec["employee_id"])?["department_id"] ?? false;
                case "number_of_days":
                    var days = (double?)rec["number_of_days_temp"] ?? 0;
                    return (string)rec["type"] == "remove" ? -days : days;
                case "can_reset":
                    return InGroup(env, LeaveManager) || Env.AsId(LeaveComputed(env, rec, "user_id")) == env.Uid;
            }
            return null;
        }

        /// <summary>hr.holidays methods, or null when the generic engine answers.</summary>
        static JToken LeaveMethod(Env env, string method, JArray args, JObject kwargs)
        {
            switch (method)
            {
                case "default_get":
                    var mine = env.Search("hr.employee", new JArray { new JArray("user_id", "=", env.Uid) }).FirstOrDefault();
                    return mine == null ? new JObject() : new JObject { ["employee_id"] = mine["id"] };
                case "onchange":
                    return new JObject { ["value"] = LeaveOnchange(env, args[1] as JObject ?? new JObject(), args.Count > 2 ? args[2] : null), ["domain"] = new JObject() };
                case "create":
                    CheckLeave(env, args[0] as JObject, null);
                    return null;
                case "write":
                    foreach (var id in Env.Ids(args[0])) CheckLeave(env, args[1] as JObject, env.Rec("hr.holidays", id));
                    return null;
                case "action_confirm":
                    return LeaveState(env, args, new[] { "draft" }, "confirm", "Leave request must be in Draft state (\"To Submit\") in order to confirm it.");
                case "action_draft":
                    return LeaveState(env, args, new[] { "confirm", "refuse" }, "draft", "Leave request state must be \"Refused\" or \"To Approve\" in order to reset to Draft.");
                case "action_approve":
                case "action_refuse":
                    if (!InGroup(env, LeaveOfficer, LeaveManager)) throw new UserError($"Only an HR Officer or Manager can {(method == "action_approve" ? "approve" : "refuse")} leave requests.");
                    // Approval here always moves a confirmed request straight to "validate",
                    // whereas the real server first moves it to "validate1" when its leave type
                    // requires double validation.
                    return method == "action_approve"
                        ? LeaveState(env, args, new[] { "confirm" }, "validate", "Leave request must be confirmed (\"To Approve\") in order to approve it.")
                        : LeaveState(env, args, new[] { "confirm", "validate1", "validate" }, "refuse", "Leave request must be confirmed or validated in order to refuse it.");
            }
            return null;
        }

        /// <summary>The department of the employee; with dates, the end (8 hours after a lone start) and the working days between them.</summary>
        static JObject LeaveOnchange(Env env, JObject values, JToken changed)
        {
            var value = new JObject { ["department_id"] = env.Out("hr.employee", Employee(env, values["employee_id"]) ?? new JObject(), "department_id") };
            var names = changed is JArray list ? list.Select(n => (string)n).ToList() : new List<string> { (string)changed };
            if (!names.Contains("date_from") && !names.Contains("date_to")) return value;
            var from = LeaveDate(values["date_from"]);
            var to = LeaveDate(values["date_to"]);
            if (names.Contains("date_from") && from.HasValue && !to.HasValue)
            {
                to = from.Value.AddHours(8);
                value["date_to"] = to.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            value["number_of_days_temp"] = from.HasValue && to.HasValue && to >= from ? WorkingDays(env, from.Value, to.Value) : 0;
            return value;
        }

        static DateTime? LeaveDate(JToken v) =>
            v?.Type == JTokenType.String && DateTime.TryParseExact((string)v, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

        /// <summary>Monday to Friday days from the start's day to the end's day, in the user's time zone.</summary>
        static int WorkingDays(Env env, DateTime fromUtc, DateTime toUtc)
        {
            var zone = TimeZoneInfo.Utc;
            try { zone = TimeZoneInfo.FindSystemTimeZoneById((string)env.Context["tz"] ?? (string)env.Rec("res.users", env.Uid)?["tz"] ?? "UTC"); }
            catch (TimeZoneNotFoundException) { }
            var day = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(fromUtc, DateTimeKind.Utc), zone).Date;
            var last = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(toUtc, DateTimeKind.Utc), zone).Date;
            int days = 0;
            for (; day <= last; day = day.AddDays(1))
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday) days++;
            return days;
        }

        /// <summary>A request needs its leave type, and an end that is not before its start.</summary>
        static void CheckLeave(Env env, JObject vals, JObject rec)
        {
            // Only the leave type and the order of the dates are checked here, whereas the real
            // server also refuses a request that overlaps another leave of the same employee or
            // exceeds the employee's remaining allocation.
            if (vals == null) return;
            JToken Value(string f) => vals[f] ?? rec?[f];
            if (Env.AsId(Value("holiday_status_id")) == 0)
                throw new UserError("The operation cannot be completed: the Leave Type is required.");
            var from = LeaveDate(Value("date_from"));
            var to = LeaveDate(Value("date_to"));
            if (from.HasValue && to.HasValue && from > to)
                throw new UserError("The start date must be anterior to the end date.");
        }

        static JToken LeaveState(Env env, JArray args, string[] from, string to, string refusal)
        {
            var ids = Env.Ids(args.Count > 0 ? args[0] : null);
            if (ids.Select(id => env.Rec("hr.holidays", id)).Any(l => l == null || !from.Contains((string)l["state"]))) throw new UserError(refusal);
            env.Write("hr.holidays", ids, new JObject { ["state"] = to });
            return true;
        }

        #endregion
    }
}
