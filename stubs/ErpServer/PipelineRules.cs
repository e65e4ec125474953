// Replacement for the ERP server: the CRM pipeline's rules (crm.lead as an opportunity), joined from
// the switches in Rules.cs: the counts an opportunity shows (meetings, quotations, their amount), the
// customer onchange, mark won and the lost wizard. Everything is worked out from the stored records.
using Newtonsoft.Json.Linq;

namespace ErpServer
{
    public static partial class Rules
    {
        #region Pipeline: computed fields

        /// <summary>crm.lead meeting_count, sale_number (draft, sent and sale orders) and sale_amount_total (untaxed, confirmed orders).</summary>
        static JToken PipelineComputed(Env env, JObject rec, string field)
        {
            var id = (int)rec["id"];
            if (field == "meeting_count")
                return env.Search("calendar.event", new JArray { new JArray("opportunity_id", "=", id) }).Count;
            var orders = env.Search("sale.order", new JArray { new JArray("opportunity_id", "=", id) });
            if (field == "sale_number")
                return orders.Count(o => new[] { "draft", "sent", "sale" }.Contains((string)o["state"]));
            return orders.Where(o => !new[] { "draft", "sent", "cancel" }.Contains((string)o["state"]))
                .Sum(o => o["amount_untaxed"]?.Type == JTokenType.Integer || o["amount_untaxed"]?.Type == JTokenType.Float ? (double)o["amount_untaxed"] : 0);
        }

        #endregion

        #region Pipeline: methods

        /// <summary>crm.lead onchange of the customer, mark won, and the lost wizard's apply.</summary>
        static JToken PipelineMethod(Env env, string model, string method, List<int> ids, JArray args, JObject kwargs)
        {
            switch (model + "." + method)
            {
                case "crm.lead.onchange":
                    return CustomerOnchange(env, args.Count > 1 ? args[1] as JObject : null);
                case "crm.lead.action_set_won_rainbowman":
                    // The won stage: the first stage whose probability is 100.
                    var won = env.Search("crm.stage", new JArray { new JArray("probability", "=", 100) }).FirstOrDefault();
                    foreach (var lead in ids)
                    {
                        var wonVals = new JObject { ["probability"] = 100, ["active"] = true, ["date_closed"] = Env.Now };
                        if (won != null) wonVals["stage_id"] = won["id"];
                        env.Write("crm.lead", new[] { lead }, wonVals);
                        Post(env, "crm.lead", lead, new JObject { ["body"] = "<p>Opportunity won</p>", ["subtype"] = "mail.mt_note" });
                    }
                    return true;
                case "crm.lead.lost.action_lost_reason_apply":
                    var context = args.Count > 1 ? args[1] as JObject ?? env.Context : env.Context;
                    var leads = Env.Ids(context["active_ids"] ?? context["active_id"] ?? context["default_lead_id"]);
                    foreach (var wizard in ids.Select(id => env.Rec("crm.lead.lost", id)))
                    {
                        var reason = env.Rec("crm.lost.reason", Env.AsId(wizard?["lost_reason_id"])) ?? throw new UserError("Please choose a lost reason.");
                        foreach (var lead in leads)
                        {
                            env.Write("crm.lead", new[] { lead }, new JObject { ["lost_reason"] = reason["id"], ["active"] = false, ["probability"] = 0, ["date_closed"] = Env.Now });
                            Post(env, "crm.lead", lead, new JObject { ["body"] = $"<p>Opportunity lost: {reason["name"]}</p>", ["subtype"] = "mail.mt_note" });
                        }
                    }
                    return leads.Count;
            }
            return null;
        }

        /// <summary>What choosing a customer fills on an opportunity: the partner's address and contact details.</summary>
        static JObject CustomerOnchange(Env env, JObject values)
        {
            var partner = env.Rec("res.partner", Env.AsId(values?["partner_id"]));
            var value = new JObject();
            if (partner != null)
            {
                var company = (bool?)partner["is_company"] == true;
                var parent = env.Rec("res.partner", Env.AsId(partner["parent_id"]));
                value["partner_name"] = company ? partner["name"] : parent?["name"] ?? false;
                value["contact_name"] = company ? false : partner["name"];
                foreach (var f in new[] { "email_from:email", "phone", "mobile", "function", "website", "street", "street2", "zip", "city", "country_id", "state_id" })
                {
                    var parts = f.Split(':');
                    value[parts[0]] = env.Out("res.partner", partner, parts.Length > 1 ? parts[1] : parts[0]);
                }
            }
            return new JObject { ["value"] = value, ["domain"] = new JObject() };
        }

        #endregion
    }
}
