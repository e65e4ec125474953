// Replacement for the ERP server: the CRM leads rules on top of the generic engine
// (Orm.cs), joined from Rules.Method: a new lead is logged in its chatter and followed by its creator
// and salesperson, CRM tag names are unique, an activity type's delay gives the due date (mail.activity
// onchange), and the convert-to-opportunity wizard (crm.lead2opportunity.partner) proposes and applies
// the customer choice.
using Newtonsoft.Json.Linq;

namespace ErpServer
{
    public static partial class Rules
    {
        #region CRM leads

        /// <summary>crm.lead create: the record, its "created" note and its creator and salesperson as followers.</summary>
        static JToken CreateLead(Env env, JArray args, JObject kwargs)
        {
            var vals = (kwargs["vals"] ?? (args.Count > 0 ? args[0] : null)) as JObject;
            var id = env.Create("crm.lead", vals);
            var lead = env.Rec("crm.lead", id);
            var kind = (string)lead["type"] == "opportunity" ? "Opportunity" : "Lead";
            env.Create("mail.message", new JObject
            {
                ["model"] = "crm.lead",
                ["res_id"] = id,
                ["body"] = $"<p>{kind} created</p>",
                ["message_type"] = "notification",
                ["subtype"] = "crm.mt_lead_create",
                ["subtype_description"] = $"{kind} Created",
                ["author_id"] = UserPartner(env),
                ["date"] = Env.Now,
                ["attachment_ids"] = new JArray(),
            });
            var salesperson = Env.AsId(env.Rec("res.users", Env.AsId(lead["user_id"]))?["partner_id"]);
            Subscribe(env, "crm.lead", new List<int> { id }, new[] { UserPartner(env), salesperson }.Where(p => p != 0).Distinct().ToList(), true);
            return id;
        }

        /// <summary>crm.lead.tag create: tag names are unique.</summary>
        static JToken CreateLeadTag(Env env, JArray args, JObject kwargs)
        {
            var vals = (kwargs["vals"] ?? (args.Count > 0 ? args[0] : null)) as JObject;
            if (env.Search("crm.lead.tag", new JArray { new JArray("name", "=", (string)vals?["name"] ?? "") }).Any())
                throw new UserError("Tag name already exists !");
            return env.Create("crm.lead.tag", vals);
        }

        /// <summary>mail.activity onchange of the activity type: the due date is today plus the type's delay in days.</summary>
        static JToken ActivityOnchange(Env env, JArray args)
        {
            var values = args.Count > 1 ? args[1] as JObject : null;
            var type = env.Rec("mail.activity.type", Env.AsId(values?["activity_type_id"]));
            var value = new JObject();
            if (type != null)
                value["date_deadline"] = DateTime.Now.Date.AddDays(type["days"]?.Type == JTokenType.Integer ? (int)type["days"] : 0).ToString("yyyy-MM-dd");
            return new JObject { ["value"] = value, ["domain"] = new JObject() };
        }

        /// <summary>The customer a lead names: its partner, else the partner with its e-mail, company name or contact name.</summary>
        static int MatchingPartner(Env env, JObject lead)
        {
            if (Env.AsId(lead["partner_id"]) != 0) return Env.AsId(lead["partner_id"]);
            foreach (var (field, key) in new[] { ("email", "email_from"), ("name", "partner_name"), ("name", "contact_name") })
                if (lead[key]?.Type == JTokenType.String && (string)lead[key] != "")
                {
                    var found = env.Search("res.partner", new JArray { new JArray(field, "=ilike", (string)lead[key]) }).FirstOrDefault();
                    return found == null ? 0 : (int)found["id"];
                }
            return 0;
        }

        /// <summary>crm.lead2opportunity.partner default_get for the lead in the context (active_id), if any.</summary>
        static JToken Lead2OpportunityDefaults(Env env)
        {
            var lead = env.Rec("crm.lead", Env.AsId(env.Context["active_id"])) ?? new JObject();
            var partner = lead["id"] == null ? 0 : MatchingPartner(env, lead);
            return new JObject
            {
                ["name"] = "convert",
                ["user_id"] = Env.AsId(lead["user_id"]),
                ["team_id"] = Env.AsId(lead["team_id"]),
                ["opportunity_ids"] = new JArray(Env.Ids(lead["id"])),
                ["action"] = partner == 0 ? "create" : "exist",
                ["partner_id"] = partner == 0 ? (JToken)false : partner,
            };
        }

        /// <summary>A partner made from the lead: its contact under its company, or the one of them it names, or one named as the lead.</summary>
        static int CreateLeadPartner(Env env, JObject lead)
        {
            int Contact(string name, bool company, int parent) => env.Create("res.partner", new JObject
            {
                ["name"] = name,
                ["is_company"] = company,
                ["parent_id"] = parent == 0 ? (JToken)false : parent,
                ["email"] = lead["email_from"] ?? false,
                ["phone"] = lead["phone"] ?? false,
                ["mobile"] = lead["mobile"] ?? false,
                ["street"] = lead["street"] ?? false,
                ["street2"] = lead["street2"] ?? false,
                ["city"] = lead["city"] ?? false,
                ["zip"] = lead["zip"] ?? false,
                ["state_id"] = lead["state_id"] ?? false,
                ["country_id"] = lead["country_id"] ?? false,
                ["website"] = lead["website"] ?? false,
                ["function"] = company ? false : lead["function"] ?? false,
                ["title"] = company ? false : lead["title"] ?? false,
                ["user_id"] = lead["user_id"] ?? false,
                ["customer"] = true,
            });
            static string Text(JToken v) => v?.Type == JTokenType.String ? (string)v : "";
            var company = Text(lead["partner_name"]) != "" ? Contact(Text(lead["partner_name"]), true, 0) : Env.AsId(lead["partner_id"]);
            if (Text(lead["contact_name"]) != "") return Contact(Text(lead["contact_name"]), false, company);
            return company != 0 ? company : Contact(Text(lead["name"]), false, 0);
        }

        /// <summary>
        /// crm.lead2opportunity.partner action_apply: each lead of the context (active_ids) becomes an
        /// opportunity of the wizard's salesperson and channel, linked to the chosen, a new or no customer.
        /// </summary>
        static JToken Lead2OpportunityApply(Env env, JArray args)
        {
            var context = args.Count > 1 && args[1] is JObject c ? c : env.Context;
            int opened = 0;
            foreach (var wizardId in Env.Ids(args.Count > 0 ? args[0] : null))
            {
                var wizard = env.Rec("crm.lead2opportunity.partner", wizardId) ?? throw new UserError("Record does not exist or has been deleted. (crm.lead2opportunity.partner)");
                var leadIds = Env.Ids(context["active_ids"] ?? context["active_id"]);
                foreach (var leadId in leadIds.Count > 0 ? leadIds : Env.Ids(wizard["opportunity_ids"]))
                {
                    var lead = env.Rec("crm.lead", leadId) ?? throw new UserError($"Record does not exist or has been deleted. (crm.lead, {leadId})");
                    var action = (string)wizard["action"];
                    var partner = action == "exist" ? Env.AsId(wizard["partner_id"]) : action == "create" ? CreateLeadPartner(env, lead) : 0;
                    if (action == "exist" && partner == 0) throw new UserError("Please choose the customer to link the opportunity to.");
                    var stage = env.Rec("crm.stage", Env.AsId(lead["stage_id"])) ?? env.Search("crm.stage", null).FirstOrDefault();
                    env.Write("crm.lead", new[] { leadId }, new JObject
                    {
                        ["type"] = "opportunity",
                        ["partner_id"] = partner == 0 ? (JToken)false : partner,
                        ["user_id"] = Env.AsId(wizard["user_id"]) == 0 ? (JToken)false : Env.AsId(wizard["user_id"]),
                        ["team_id"] = Env.AsId(wizard["team_id"]) == 0 ? (JToken)false : Env.AsId(wizard["team_id"]),
                        ["stage_id"] = stage?["id"] ?? false,
                        ["probability"] = stage?["probability"] ?? lead["probability"] ?? 0,
                        ["date_open"] = Env.Now,
                        ["date_conversion"] = Env.Now,
                    });
                    opened = leadId;
                }
            }
            return new JObject { ["type"] = "ir.actions.act_window", ["res_model"] = "crm.lead", ["view_mode"] = "form", ["res_id"] = opened };
        }

        #endregion
    }
}
