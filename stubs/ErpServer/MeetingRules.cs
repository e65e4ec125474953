// Replacement for the ERP server: the meeting (calendar.event) rules of stubs/ErpServer, joined from
// Rules.cs. Create and write take the start and stop as the client sends them and store them as the
// server does, with the dates, date-times and duration worked out from start, stop and all-day; a
// meeting needs a name, a start and a stop; its creator and attendees, and attendees added later, follow it. res.partner.get_attendee_detail answers the attendees of
// a meeting from its stored attendees.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace ErpServer
{
    public static partial class Rules
    {
        #region Meetings

        static readonly string[] MeetingTimeFormats =
        {
            "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "dd MMM yyyy hh:mm tt", "dd MMM yyyy h:mm tt", "dd MMM yyyy HH:mm", "dd MMM yyyy",
        };

        /// <summary>calendar.event create / write and res.partner.get_attendee_detail.</summary>
        static JToken Meeting(Env env, string model, string method, JArray args, JObject kwargs)
        {
            if (method == "get_attendee_detail")
            {
                // args: [partner ids], meeting id → [[id, name, attendee state, color]]
                var meeting = env.Rec("calendar.event", args.Count > 1 ? Env.AsId(args[1]) : 0);
                var attendees = meeting == null ? new List<int>() : Env.Ids(env.Get("calendar.event", meeting, "partner_ids"));
                return new JArray(Env.Ids(args.Count > 0 ? args[0] : null).Select(id => env.Rec("res.partner", id)).Where(p => p != null)
                    .Select(p => new JArray(p["id"], env.DisplayName("res.partner", p), attendees.Contains((int)p["id"]) ? "needsAction" : (JToken)false, p["color"] ?? 0)));
            }
            var creating = method == "create";
            var vals = (JObject)((creating ? args.FirstOrDefault() ?? kwargs["vals"] : args.Count > 1 ? args[1] : kwargs["vals"]) as JObject)?.DeepClone() ?? new JObject();
            foreach (var field in new[] { "start", "stop" })
                if (vals[field] != null && vals[field].Type == JTokenType.String)
                {
                    if (!DateTime.TryParseExact((string)vals[field], MeetingTimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var at))
                        throw new UserError($"'{vals[field]}' is not a valid date and time for the meeting's {field}.");
                    vals[field] = at.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
            var ids = creating ? new List<int>() : Env.Ids(args.Count > 0 ? args[0] : null);
            foreach (var id in ids)
                if (env.Rec(model, id) == null) throw new UserError($"Record does not exist or has been deleted. ({model}, {id})");
            var records = creating ? new List<JObject> { new JObject() } : ids.Select(id => env.Rec(model, id)).ToList();
            foreach (var rec in records)
            {
                var merged = (JObject)rec.DeepClone();
                merged.Merge(vals);
                var missing = new[] { ("name", "Meeting Subject"), ("start", "Start"), ("stop", "Stop") }
                    .Where(f => merged[f.Item1] == null || merged[f.Item1].Type != JTokenType.String || ((string)merged[f.Item1]).Trim() == "").Select(f => f.Item2).ToList();
                if (missing.Count > 0)
                    throw new UserError("The operation cannot be completed: a mandatory field is not set (" + string.Join(", ", missing) + ").");
                if (string.CompareOrdinal((string)merged["stop"], (string)merged["start"]) < 0)
                    throw new UserError("The ending date and time cannot be earlier than the starting date and time.");
            }
            if (creating)
            {
                var id = env.Create(model, vals);
                Dates(env.Rec(model, id));
                Subscribe(env, model, new List<int> { id }, Env.Ids(env.Get(model, env.Rec(model, id), "partner_ids")).Prepend(UserPartner(env)).Distinct().ToList(), true);
                return id;
            }
            var before = records.ToDictionary(r => (int)r["id"], r => Env.Ids(env.Get(model, r, "partner_ids")));
            env.Write(model, ids, vals);
            foreach (var rec in records)
            {
                Dates(rec);
                Subscribe(env, model, new List<int> { (int)rec["id"] }, Env.Ids(env.Get(model, rec, "partner_ids")).Except(before[(int)rec["id"]]).ToList(), true);
            }
            return true;
        }

        /// <summary>The stored dates of a meeting from its start, stop and all-day: date-times and duration, or dates.</summary>
        static void Dates(JObject rec)
        {
            var allday = rec["allday"]?.Type == JTokenType.Boolean && (bool)rec["allday"];
            var start = DateTime.ParseExact((string)rec["start"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            var stop = DateTime.ParseExact((string)rec["stop"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            rec["start_date"] = allday ? start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : (JToken)false;
            rec["stop_date"] = allday ? stop.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : (JToken)false;
            rec["start_datetime"] = allday ? false : rec["start"].DeepClone();
            rec["stop_datetime"] = allday ? false : rec["stop"].DeepClone();
            rec["duration"] = allday ? 0 : Math.Round((stop - start).TotalHours, 2);
        }

        #endregion
    }
}
