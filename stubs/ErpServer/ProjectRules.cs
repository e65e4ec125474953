// Replacement for the ERP server: the rules of projects and tasks (project.project, project.task,
// ir.attachment), joined from the switches in Rules.cs: task and subtask counts, the task's
// default_get and project onchange (the project's first stage), a new task's creator as follower and
// its creation note, and the attachment's mimetype from its file name.
using Newtonsoft.Json.Linq;

namespace ErpServer
{
    public static partial class Rules
    {
        #region Projects and tasks

        /// <summary>
        /// project.project.task_count and project.task.subtask_count, counted from the stored tasks;
        /// a task's date_deadline and description, null when it has none (the client reads them as
        /// texts it parses or shows unless empty).
        /// </summary>
        static JToken ProjectComputed(Env env, string model, JObject rec, string field) =>
            field == "date_deadline" || field == "description" ? (rec[field]?.Type == JTokenType.String ? rec[field] : JValue.CreateNull())
            : field == "task_count" ? env.Search("project.task", new JArray { new JArray("project_id", "=", rec["id"]) }).Count
                : env.Search("project.task", new JArray { new JArray("parent_id", "=", rec["id"]) }).Count;

        /// <summary>The first stage (lowest sequence) of the project, or of all stages when no project is given, as [id, name] or false.</summary>
        static JToken FirstStage(Env env, int projectId)
        {
            var stage = env.Search("project.task.type", projectId == 0 ? null : new JArray { new JArray("project_ids", "in", new JArray(projectId)) }).FirstOrDefault();
            return stage == null ? false : new JArray(stage["id"], env.DisplayName("project.task.type", stage));
        }

        /// <summary>project.task default_get / onchange / create (the creator follows, a creation note is posted), ir.attachment create.</summary>
        static JToken ProjectMethod(Env env, string model, string method, JArray args, JObject kwargs)
        {
            switch (model + "." + method)
            {
                case "project.task.default_get":
                    var fields = (args.Count > 0 ? args[0] : kwargs["fields_list"]) as JArray ?? new JArray();
                    var defaults = env.DefaultGet(model, fields.Select(f => (string)f).ToList());
                    if (fields.Any(f => (string)f == "stage_id")) defaults["stage_id"] = FirstStage(env, Env.AsId(env.Context["default_project_id"]));
                    return defaults;
                case "project.task.onchange":
                    var values = args.Count > 1 ? args[1] as JObject ?? new JObject() : new JObject();
                    var changed = args.Count > 2 ? args[2] : null;
                    var value = new JObject();
                    if ((changed as JArray)?.Any(f => (string)f == "project_id") == true || (string)(changed as JValue) == "project_id")
                        value["stage_id"] = Env.AsId(values["project_id"]) == 0 ? false : FirstStage(env, Env.AsId(values["project_id"]));
                    return new JObject { ["value"] = value, ["domain"] = new JObject() };
                case "project.task.create":
                    var task = env.Create(model, (args.Count > 0 ? args[0] : kwargs["vals"]) as JObject);
                    Subscribe(env, model, new List<int> { task }, new List<int> { UserPartner(env) }, true);
                    var note = Post(env, model, task, new JObject { ["body"] = "", ["subtype"] = "project.mt_task_new" });
                    env.Write("mail.message", new[] { note }, new JObject { ["subtype_description"] = "Task Created" });
                    return task;
                case "ir.attachment.create":
                    var vals = (args.Count > 0 ? args[0] : kwargs["vals"]) as JObject ?? new JObject();
                    if (vals["mimetype"] == null) vals["mimetype"] = MimeType((string)vals["datas_fname"] ?? (string)vals["name"] ?? "");
                    return env.Create(model, vals);
            }
            return null;
        }

        static string MimeType(string name)
        {
            switch (System.IO.Path.GetExtension(name).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".mp4": return "video/mp4";
                case ".3gp": return "video/3gpp";
                case ".pdf": return "application/pdf";
                case ".txt": return "text/plain";
                default: return "application/octet-stream";
            }
        }

        #endregion
    }
}
