// Replacement for the ERP server: the contacts rules of stubs/ErpServer (joined from Rules.cs): a
// partner's counts of opportunities, meetings, sale orders and its invoiced total, the contact form's
// onchange (a person takes its company's address), the refusal to delete a user's partner, the
// partner ledger wizard's defaults, and name_create of "Name <email>".
using Newtonsoft.Json.Linq;

namespace ErpServer
{
    public static partial class Rules
    {
        #region Contacts

        /// <summary>
        /// res.partner counters, from the stored records: opportunities of the partner (and of its
        /// people when it is a company), meetings it attends, sale orders of it and its direct
        /// contacts, and the signed total of its confirmed customer invoices and refunds.
        /// </summary>
        static JToken PartnerCount(Env env, JObject rec, string field)
        {
            var id = (int)rec["id"];
            var isCompany = rec["is_company"]?.Type == JTokenType.Boolean && (bool)rec["is_company"];
            switch (field)
            {
                case "opportunity_count":
                    return env.Search("crm.lead", new JArray { new JArray("partner_id", isCompany ? "child_of" : "=", id), new JArray("type", "=", "opportunity") }).Count;
                case "meeting_count":
                    return env.Search("calendar.event", new JArray { new JArray("partner_ids", "in", new JArray(id)) }).Count;
                case "sale_order_count":
                    var partners = new JArray(Env.Ids(env.Get("res.partner", rec, "child_ids")).Prepend(id));
                    return env.Search("sale.order", new JArray { new JArray("partner_id", "in", partners) }).Count;
                default:
                    return env.Search("account.invoice", new JArray
                    {
                        new JArray("partner_id", "child_of", id), new JArray("state", "not in", new JArray("draft", "cancel")),
                        new JArray("type", "in", new JArray("out_invoice", "out_refund")),
                    }).Sum(i => (double?)i["amount_total_signed"] ?? ((string)i["type"] == "out_refund" ? -1 : 1) * ((double?)i["amount_total"] ?? 0));
            }
        }

        /// <summary>
        /// res.partner onchange: a contact given a company (parent_id) takes the company's address;
        /// the branch onchange (company_id) offers the company's branches.
        /// </summary>
        static JToken PartnerOnchange(Env env, JArray args)
        {
            var values = args.Count > 1 ? args[1] as JObject ?? new JObject() : new JObject();
            var changed = args.Count > 2 ? args[2] : null;
            var names = changed is JArray many ? many.Select(n => (string)n).ToList() : new List<string> { (string)changed };
            var value = new JObject();
            var domain = new JObject();
            var parent = env.Rec("res.partner", Env.AsId(values["parent_id"]));
            if (names.Contains("parent_id") && parent != null && ((string)values["type"] ?? "contact") == "contact")
                foreach (var field in new[] { "street", "street2", "zip", "city", "state_id", "country_id" })
                    value[field] = env.Out("res.partner", parent, field);
            if (names.Contains("company_id"))
                domain["branch_id"] = new JArray { new JArray("id", "in", new JArray(env.Search("res.branch", new JArray { new JArray("company_id", "=", Env.AsId(values["company_id"])) }).Select(b => b["id"]))) };
            return new JObject { ["value"] = value, ["domain"] = domain };
        }

        /// <summary>
        /// res.partner unlink: a partner a user signs in with cannot be deleted (the user's
        /// partner_id restricts it); null lets the engine delete the others.
        /// </summary>
        static JToken PartnerUnlink(Env env, List<int> ids)
        {
            var user = env.Db.Table("res.users").Values.FirstOrDefault(u => ids.Contains(Env.AsId(u["partner_id"])));
            if (user != null)
                throw new UserError($"The operation cannot be completed: another model requires the record being deleted. If possible, archive it instead.\n\nModel: User (res.users), Record: {user["name"]}");
            return null;
        }

        /// <summary>
        /// res.partner name_create: "Name &lt;email&gt;" creates the partner with that name and e-mail, any
        /// other text a partner of that name; answers [id, display name].
        /// </summary>
        static JToken PartnerNameCreate(Env env, JArray args, JObject kwargs)
        {
            var text = (string)(args.Count > 0 ? args[0] : kwargs["name"]) ?? "";
            var match = System.Text.RegularExpressions.Regex.Match(text, @"^(.*?)\s*<([^<>]+)>\s*$");
            var id = env.Create("res.partner", match.Success
                ? new JObject { ["name"] = match.Groups[1].Value != "" ? match.Groups[1].Value : match.Groups[2].Value, ["email"] = match.Groups[2].Value }
                : new JObject { ["name"] = text });
            return new JArray(id, env.DisplayName("res.partner", env.Rec("res.partner", id)));
        }

        /// <summary>
        /// Partner ledger wizard defaults: the user's company, posted entries, receivable accounts,
        /// not reconciled, no dates, every journal of the company.
        /// </summary>
        static JToken PartnerLedgerDefaults(Env env, JArray args, JObject kwargs)
        {
            var fields = ((args.Count > 0 ? args[0] : kwargs["fields_list"]) as JArray ?? new JArray()).Select(f => (string)f).ToList();
            var company = Env.AsId(env.Rec("res.users", env.Uid)?["company_id"]);
            var all = new JObject
            {
                ["company_id"] = company,
                ["target_move"] = "posted",
                ["result_selection"] = "customer",
                ["reconciled"] = false,
                ["amount_currency"] = false,
                ["journal_ids"] = new JArray { new JArray(6, 0, new JArray(env.Search("account.journal", null)
                    .Where(j => Env.AsId(j["company_id"]) == 0 || Env.AsId(j["company_id"]) == company).Select(j => j["id"]))) },
            };
            var result = new JObject();
            foreach (var p in all.Properties().Where(p => fields.Count == 0 || fields.Contains(p.Name)))
                result[p.Name] = p.Value;
            return result;
        }

        #endregion
    }
}
