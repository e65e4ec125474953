// Replacement for the ERP server: the rules of timesheet lines (account.analytic.line) and employees
// (hr.employee) on top of the generic engine (Orm.cs). A line's date is stored as the database stores
// a date, whatever form the client writes it in, and a line must name a project and task that exist;
// a new employee is followed by its creator and its chatter starts with the creation note, as
// mail.thread records do. An attachment with no stored type is typed by its file name.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace ErpServer
{
    public static partial class Rules
    {
        #region Timesheets and employees

        /// <summary>Date forms the database reads as a date (ISO, or day, month name and year).</summary>
        static readonly string[] DateForms = { "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "dd MMM yyyy", "d MMM yyyy", "dd MMMM yyyy", "MM/dd/yyyy" };

        /// <summary>account.analytic.line create/write and hr.employee create.</summary>
        static JToken TimesheetsEmployeesMethod(Env env, string model, string method, JArray args, JObject kwargs)
        {
            if (model == "hr.employee")
            {
                var vals = (args.Count > 0 ? args[0] : kwargs["vals"]) as JObject ?? new JObject();
                var id = env.Create(model, vals);
                Subscribe(env, model, new List<int> { id }, new List<int> { UserPartner(env) }, true);
                Post(env, model, id, new JObject { ["body"] = "<p>Employee created</p>", ["message_type"] = "notification", ["subtype"] = "mail.mt_note" });
                return id;
            }
            var line = (method == "create" ? (args.Count > 0 ? args[0] : kwargs["vals"]) : (args.Count > 1 ? args[1] : kwargs["vals"])) as JObject ?? new JObject();
            if (line["date"]?.Type == JTokenType.String)
            {
                if (!DateTime.TryParseExact((string)line["date"], DateForms, CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                    throw new UserError($"invalid input syntax for type date: \"{line["date"]}\"");
                line["date"] = day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            foreach (var (field, comodel) in new[] { ("project_id", "project.project"), ("task_id", "project.task") })
                if (Env.AsId(line[field]) != 0 && env.Rec(comodel, Env.AsId(line[field])) == null)
                    throw new UserError($"Record does not exist or has been deleted. ({comodel}, {Env.AsId(line[field])})");
            if (method == "create") return env.Create(model, line);
            env.Write(model, Env.Ids(args.Count > 0 ? args[0] : null), line);
            return true;
        }

        /// <summary>An attachment's type as the server guesses it from its file name, when none is stored.</summary>
        static string Mimetype(string fileName)
        {
            switch (Path.GetExtension(fileName ?? "").ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".mp4": return "video/mp4";
                case ".pdf": return "application/pdf";
                case ".txt": return "text/plain";
                default: return "application/octet-stream";
            }
        }

        #endregion
    }
}
