// Replacement for the ERP server: the per-model rules of stubs/ErpServer on top of the generic engine
// (Orm.cs): computed fields, the mail.thread methods (message_post/subscribe/unsubscribe/format,
// followers, activities), res.users has_group / activity_user_count, the session info and model access
// the sign-in reads. The rules of other models, in the other *Rules.cs files, join the tables below.
using Newtonsoft.Json.Linq;

namespace ErpServer
{
    public static partial class Rules
    {
        #region Computed fields

        static IEnumerable<JObject> Activities(Env env, string model, JObject rec) =>
            env.Db.Table("mail.activity").Values.Where(a => Env.AsId(a["res_id"]) == (int)rec["id"] && (string)env.Get("mail.activity", a, "res_model") == model)
                .OrderBy(a => (string)a["date_deadline"]);

        static IEnumerable<JObject> Followers(Env env, string model, JObject rec) =>
            env.Db.Table("mail.followers").Values.Where(f => Env.AsId(f["res_id"]) == (int)rec["id"] && (string)f["res_model"] == model);

        static int UserPartner(Env env) => Env.AsId(env.Rec("res.users", env.Uid)?["partner_id"]);

        /// <summary>Value of a computed field, or null when the field is stored.</summary>
        public static JToken Computed(Env env, string model, JObject rec, string field)
        {
            switch (field)
            {
                case "display_name": return env.DisplayName(model, rec);
                case "__last_update": return rec["write_date"];
                // message_needaction is fixed at false here, and its counter on the next line is
                // fixed at 0. The ERP server instead works both out from the current user's
                // notifications that still need action.
                case "message_needaction": return false;
                case "message_needaction_counter": return 0;
                case "message_is_follower": return Followers(env, model, rec).Any(f => Env.AsId(f["partner_id"]) == UserPartner(env));
                case "message_partner_ids": return new JArray(Followers(env, model, rec).Select(f => f["partner_id"]));
                case "activity_user_id": return new JArray(Activities(env, model, rec).Select(a => a["user_id"]).Distinct());
                case "activity_date_deadline": return Activities(env, model, rec).FirstOrDefault()?["date_deadline"] ?? false;
                case "activity_summary": return Activities(env, model, rec).FirstOrDefault()?["summary"] ?? false;
                case "activity_state":
                    var first = Activities(env, model, rec).FirstOrDefault();
                    return first == null ? false : Computed(env, "mail.activity", first, "state");
            }
            switch (model + "." + field)
            {
                case "crm.lead.meeting_count": case "crm.lead.sale_number": case "crm.lead.sale_amount_total": return PipelineComputed(env, rec, field);
                case "hr.holidays.user_id": case "hr.holidays.department_id": case "hr.holidays.number_of_days": case "hr.holidays.can_reset":
                    return LeaveComputed(env, rec, field);
                case "mail.activity.state":
                    var due = string.CompareOrdinal(((string)rec["date_deadline"] ?? Env.Today).Substring(0, 10), Env.Today);
                    return due < 0 ? "overdue" : due == 0 ? "today" : "planned";
                case "mail.activity.res_model":
                    return rec["res_model"]?.Type == JTokenType.String ? rec["res_model"] : env.Rec("ir.model", Env.AsId(rec["res_model_id"]))?["model"] ?? false;
                case "mail.activity.icon":
                    return env.Rec("mail.activity.type", Env.AsId(rec["activity_type_id"]))?["icon"] ?? "fa-tasks";
                case "project.project.task_count":
                case "project.task.subtask_count":
                case "project.task.date_deadline":
                case "project.task.description": return ProjectComputed(env, model, rec, field);
                case "ir.ui.menu.count":
                    return rec["model"]?.Type == JTokenType.String ? env.Search((string)rec["model"], null).Count : 0;
                case "res.partner.opportunity_count": case "res.partner.meeting_count": case "res.partner.sale_order_count": case "res.partner.total_invoiced":
                    return PartnerCount(env, rec, field);
                case "res.partner.commercial_partner_id":
                    var p = rec;
                    while (p["is_company"]?.Type != JTokenType.Boolean || !(bool)p["is_company"])
                    {
                        var parent = env.Rec("res.partner", Env.AsId(p["parent_id"]));
                        if (parent == null) break;
                        p = parent;
                    }
                    return p["id"];
            }
            return null;
        }

        /// <summary>Computed fields a read of "all fields" shows for the model.</summary>
        public static IEnumerable<string> ComputedFields(string model) =>
            model == "mail.activity" ? new[] { "state", "res_model", "icon" } : Enumerable.Empty<string>();

        /// <summary>Fields the server adds to every read of the model (the dashboard menu's model and count).</summary>
        public static IEnumerable<string> ExtraFields(string model) =>
            model == "ir.ui.menu" ? new[] { "model", "count" } : Enumerable.Empty<string>();

        /// <summary>Display name where it is not the rec_name field.</summary>
        public static JToken Name(Env env, string model, JObject rec) =>
            model == "mail.activity" ? (rec["summary"]?.Type == JTokenType.String && (string)rec["summary"] != "" ? rec["summary"]
                : env.Rec("mail.activity.type", Env.AsId(rec["activity_type_id"]))?["name"]) : null;

        #endregion

        #region Methods

        /// <summary>Model-specific and mail.thread methods; null when the generic engine answers.</summary>
        public static JToken Method(Env env, string model, string method, JArray args, JObject kwargs)
        {
            var ids = Env.Ids(args.Count > 0 ? args[0] : null);
            switch (method)
            {
                case "message_post":
                    return ids.Select(id => Post(env, model, id, kwargs)).LastOrDefault();
                case "message_subscribe":
                    Subscribe(env, model, ids, Env.Ids(kwargs["partner_ids"] ?? (args.Count > 1 ? args[1] : null)), true);
                    return true;
                case "message_unsubscribe":
                    Subscribe(env, model, ids, Env.Ids(kwargs["partner_ids"] ?? (args.Count > 1 ? args[1] : null)), false);
                    return true;
                case "action_follow":
                case "action_unfollow":
                    Subscribe(env, model, ids, new List<int> { UserPartner(env) }, method == "action_follow");
                    return true;
            }
            switch (model + "." + method)
            {
                case "crm.lead.onchange": case "crm.lead.action_set_won_rainbowman": case "crm.lead.lost.action_lost_reason_apply": return PipelineMethod(env, model, method, ids, args, kwargs);
                case "hr.holidays.default_get": case "hr.holidays.onchange": case "hr.holidays.create": case "hr.holidays.write":
                case "hr.holidays.action_confirm": case "hr.holidays.action_draft": case "hr.holidays.action_approve": case "hr.holidays.action_refuse":
                    return LeaveMethod(env, method, args, kwargs);
                case "res.users.has_group":
                    var group = (string)(args.Count > 0 ? args[0] : kwargs["group_ext_id"]);
                    return (env.Rec("res.users", env.Uid)?["groups"] as JArray)?.Any(g => (string)g == group) == true;
                case "project.task.default_get":
                case "project.task.onchange":
                case "project.task.create":
                case "ir.attachment.create": return ProjectMethod(env, model, method, args, kwargs);
                case "res.users.activity_user_count":
                    return ActivityUserCount(env);
                case "res.partner.onchange": return PartnerOnchange(env, args);
                case "res.partner.unlink": return PartnerUnlink(env, ids);
                case "res.partner.name_create": return PartnerNameCreate(env, args, kwargs);
                case "account.report.partner.ledger.default_get": return PartnerLedgerDefaults(env, args, kwargs);
                case "crm.lead.create": return CreateLead(env, args, kwargs);
                case "crm.lead.tag.create": return CreateLeadTag(env, args, kwargs);
                case "mail.activity.onchange": return ActivityOnchange(env, args);
                case "crm.lead2opportunity.partner.default_get": return Lead2OpportunityDefaults(env);
                case "crm.lead2opportunity.partner.action_apply": return Lead2OpportunityApply(env, args);
                case "calendar.event.create": case "calendar.event.write": case "res.partner.get_attendee_detail": return Meeting(env, model, method, args, kwargs);
                case "account.invoice.create": case "account.invoice.write": case "account.invoice.onchange": case "account.invoice.action_invoice_open": case "account.invoice.action_invoice_cancel": case "account.invoice.action_invoice_draft":
                case "account.invoice.line.onchange": case "account.invoice.line.default_get": case "account.invoice.refund.default_get": case "account.invoice.refund.create": case "account.invoice.refund.invoice_refund":
                case "account.payment.default_get": case "account.payment.onchange": case "account.payment.create": case "account.payment.action_validate_invoice_payment":
                    return Invoicing(env, model, method, args, kwargs);
                case "account.analytic.line.create": case "account.analytic.line.write": case "hr.employee.create":
                    return TimesheetsEmployeesMethod(env, model, method, args, kwargs);
                case "sale.order.read": case "sale.order.default_get": case "sale.order.onchange": case "sale.order.line.onchange": case "sale.order.create": case "sale.order.write":
                case "sale.order.action_confirm": case "sale.order.action_cancel": case "sale.order.action_draft": case "sale.advance.payment.inv.default_get": case "sale.advance.payment.inv.create_invoices":
                    return SalesMethod(env, model, method, args, kwargs);
                case "mail.message.message_format":
                    return new JArray(ids.Select(id => env.Rec(model, id)).Where(m => m != null).Select(m => Format(env, m)));
                case "mail.activity.action_done":
                case "mail.activity.action_feedback":
                    var done = 0;
                    foreach (var activity in ids.Select(id => env.Rec(model, id)).Where(a => a != null).ToList())
                    {
                        var type = env.Rec("mail.activity.type", Env.AsId(activity["activity_type_id"]));
                        var body = $"<p>{(string)type?["name"] ?? "Activity"} done{(activity["summary"]?.Type == JTokenType.String ? ": " + activity["summary"] : "")}</p>"
                            + (kwargs["feedback"]?.Type == JTokenType.String && (string)kwargs["feedback"] != "" ? $"<p>{kwargs["feedback"]}</p>" : "");
                        done = Post(env, (string)env.Get(model, activity, "res_model"), Env.AsId(activity["res_id"]),
                            new JObject { ["body"] = body, ["message_type"] = "notification", ["subtype"] = "mail.mt_activities" });
                        env.Unlink(model, new[] { (int)activity["id"] });
                    }
                    return done;
            }
            return null;
        }

        static int Post(Env env, string model, int resId, JObject kwargs)
        {
            if (env.Rec(model, resId) == null) throw new UserError($"Record does not exist or has been deleted. ({model}, {resId})");
            var subtype = (string)kwargs["subtype"] ?? "mail.mt_note";
            // The author is always the current user's partner, and any author_id or partner_ids
            // passed in kwargs are ignored, so no recipients are notified. The ERP server's
            // message_post honours both.
            return env.Create("mail.message", new JObject
            {
                ["model"] = model,
                ["res_id"] = resId,
                ["body"] = kwargs["body"] ?? "",
                ["message_type"] = kwargs["message_type"] ?? "notification",
                ["subtype"] = subtype,
                ["subtype_description"] = subtype == "mail.mt_comment" ? "Discussions" : subtype == "mail.mt_note" ? "Note" : "Activities",
                ["author_id"] = UserPartner(env),
                ["date"] = Env.Now,
                ["attachment_ids"] = new JArray { new JArray(6, false, new JArray(Env.Ids(kwargs["attachment_ids"]))) },
            });
        }

        /// <summary>
        /// Only partner followers are handled, and subtype ids are not taken. The ERP server's
        /// message_subscribe also accepts channel ids and subtype ids.
        /// </summary>
        static void Subscribe(Env env, string model, List<int> ids, List<int> partners, bool on)
        {
            foreach (var id in ids)
                foreach (var partner in partners)
                {
                    var rec = env.Rec(model, id) ?? throw new UserError($"Record does not exist or has been deleted. ({model}, {id})");
                    var existing = Followers(env, model, rec).Where(f => Env.AsId(f["partner_id"]) == partner).Select(f => (int)f["id"]).ToList();
                    if (!on) env.Unlink("mail.followers", existing);
                    else if (existing.Count == 0) env.Create("mail.followers", new JObject { ["res_model"] = model, ["res_id"] = id, ["partner_id"] = partner });
                }
        }

        static JObject Format(Env env, JObject m)
        {
            var author = env.Rec("res.partner", Env.AsId(m["author_id"]));
            // tracking_value_ids is always an empty list here. The ERP server's message_format
            // lists the message's tracked field changes there.
            return new JObject
            {
                ["id"] = m["id"],
                ["body"] = m["body"] ?? "",
                ["date"] = m["date"] ?? m["create_date"],
                ["author_id"] = author == null ? new JArray(0, (string)m["email_from"] ?? "") : new JArray(author["id"], env.DisplayName("res.partner", author)),
                ["message_type"] = m["message_type"] ?? "notification",
                ["subtype_description"] = m["subtype_description"] ?? false,
                ["is_note"] = (string)m["subtype"] == "mail.mt_note",
                ["model"] = m["model"],
                ["res_id"] = m["res_id"],
                ["record_name"] = env.Rec((string)m["model"], Env.AsId(m["res_id"])) is JObject r ? env.DisplayName((string)m["model"], r) : "",
                ["attachment_ids"] = new JArray(Env.Ids(m["attachment_ids"]).Select(id => env.Rec("ir.attachment", id)).Where(a => a != null)
                    .Select(a => new JObject { ["id"] = a["id"], ["name"] = a["name"], ["filename"] = a["datas_fname"] ?? a["name"], ["mimetype"] = a["mimetype"] ?? Mimetype((string)(a["datas_fname"] ?? a["name"])) })),
                ["tracking_value_ids"] = new JArray(),
            };
        }

        /// <summary>The user's activities per model, counted by state (overdue, today, planned).</summary>
        static JArray ActivityUserCount(Env env)
        {
            var result = new JArray();
            foreach (var byModel in env.Search("mail.activity", new JArray { new JArray("user_id", "=", env.Uid) }).GroupBy(a => (string)env.Get("mail.activity", a, "res_model")))
            {
                var ir = env.Search("ir.model", new JArray { new JArray("model", "=", byModel.Key) }).FirstOrDefault();
                var module = ((string)ir?["modules"] ?? "").Split(',')[0].Trim();
                var states = byModel.Select(a => (string)env.Get("mail.activity", a, "state")).ToList();
                result.Add(new JObject
                {
                    ["name"] = (string)ir?["name"] ?? byModel.Key,
                    ["model"] = byModel.Key,
                    ["icon"] = module == "" ? "" : $"/{module}/static/description/icon.png",
                    ["total_count"] = states.Count,
                    ["today_count"] = states.Count(s => s == "today"),
                    ["overdue_count"] = states.Count(s => s == "overdue"),
                    ["planned_count"] = states.Count(s => s == "planned"),
                });
            }
            return result;
        }

        #endregion

        #region Session, access, followers

        /// <summary>What web/session/authenticate returns for a signed-in user.</summary>
        public static JObject SessionInfo(Env env, string sessionId)
        {
            var user = env.Rec("res.users", env.Uid);
            // Only these keys are returned. The ERP server's session info carries more, such as
            // server version details.
            return new JObject
            {
                ["session_id"] = sessionId,
                ["uid"] = env.Uid,
                ["db"] = env.Db.Name,
                ["username"] = user["login"],
                ["name"] = user["name"],
                ["partner_id"] = Env.AsId(user["partner_id"]),
                ["company_id"] = Env.AsId(user["company_id"]),
                ["user_context"] = new JObject { ["lang"] = user["lang"] ?? "en_US", ["tz"] = user["tz"] ?? "UTC", ["uid"] = env.Uid },
            };
        }

        /// <summary>
        /// web/model_access: per model, the rights of the ir.model.access rows that apply to the user
        /// (rows with a group only for its members), with the user's roles.
        /// </summary>
        public static JArray ModelAccess(Env env)
        {
            var user = env.Rec("res.users", env.Uid);
            var groups = (user["groups"] as JArray ?? new JArray()).Select(g => (string)g).ToList();
            var rows = env.Search("ir.model.access", null).Where(r => r["group"]?.Type != JTokenType.String || groups.Contains((string)r["group"]));
            return new JArray(rows.GroupBy(r => (string)r["model"]).Select(g => new JObject
            {
                ["key"] = g.Key,
                ["read"] = g.Any(r => (bool?)r["perm_read"] == true),
                ["write"] = g.Any(r => (bool?)r["perm_write"] == true),
                ["create"] = g.Any(r => (bool?)r["perm_create"] == true),
                ["unlink"] = g.Any(r => (bool?)r["perm_unlink"] == true),
                ["role"] = user["roles"]?.DeepClone() ?? new JObject(),
            }));
        }

        /// <summary>mail/read_followers: the follower rows asked for, with their partners.</summary>
        public static JObject ReadFollowers(Env env, JObject p)
        {
            var mine = UserPartner(env);
            return new JObject
            {
                ["followers"] = new JArray(Env.Ids(p["follower_ids"]).Select(id => env.Rec("mail.followers", id)).Where(f => f != null).Select(f =>
                {
                    var partner = env.Rec("res.partner", Env.AsId(f["partner_id"]));
                    return new JObject
                    {
                        ["id"] = f["id"],
                        ["res_id"] = Env.AsId(f["partner_id"]),
                        ["res_model"] = "res.partner",
                        ["name"] = partner == null ? "" : env.DisplayName("res.partner", partner),
                        ["email"] = partner?["email"] ?? false,
                        ["active"] = true,
                        ["is_editable"] = true,
                        ["is_uid"] = Env.AsId(f["partner_id"]) == mine,
                    };
                })),
                ["subtypes"] = null,
            };
        }

        #endregion
    }
}
