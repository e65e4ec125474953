// Replacement for the ERP server: the invoicing rules of stubs/ErpServer (account.invoice and its lines,
// the credit-note wizard account.invoice.refund, account.payment). Totals, numbers, states, payments and
// credit notes are worked out from the stored records; Rules.cs joins these methods from its switch.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace ErpServer
{
    public static partial class Rules
    {
        #region Invoicing

        /// <summary>
        /// Works out invoices, credit notes and payments from the stored records. Invoicing
        /// dispatches on model and method, and its null return hands the call to the generic
        /// engine. RecomputeInvoice refreshes line subtotals, totals, residual and due date after
        /// each create, write or state change. OpenInvoice numbers a draft and opens it. Reconcile
        /// lowers the residual of invoices and credit notes until they are paid.
        /// </summary>
        static double Num(JToken v) => v == null || (v.Type != JTokenType.Integer && v.Type != JTokenType.Float) ? 0 : (double)v;

        static JToken Pair(Env env, string model, int id) =>
            env.Rec(model, id) is JObject r ? new JArray(id, env.DisplayName(model, r)) : (JToken)false;

        static IEnumerable<JObject> InvoiceLines(Env env, int invoiceId) =>
            env.Db.Table("account.invoice.line").Values.Where(l => Env.AsId(l["invoice_id"]) == invoiceId).OrderBy(l => Num(l["sequence"])).ThenBy(l => (int)l["id"]);

        /// <summary>A date the client sent (yyyy-MM-dd, MM/dd/yyyy or dd MMM yyyy) as yyyy-MM-dd; today when missing.</summary>
        static string Day(JToken v)
        {
            var s = v?.Type == JTokenType.String ? (string)v : "";
            var formats = new[] { "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "MM/dd/yyyy", "dd MMM yyyy", "dd/MM/yyyy" };
            return DateTime.TryParseExact(s, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : Env.Today;
        }

        /// <summary>Due date: the invoice date plus the payment term's days.</summary>
        static string DueDate(Env env, string day, int termId) =>
            DateTime.ParseExact(day, "yyyy-MM-dd", CultureInfo.InvariantCulture).AddDays(Num(env.Rec("account.payment.term", termId)?["days"])).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        static bool IsRefund(JObject inv) => ((string)inv["type"] ?? "").EndsWith("_refund");

        /// <summary>Line subtotals and taxes, the invoice totals, residual (what payments have not covered) and the commercial partner.</summary>
        static void RecomputeInvoice(Env env, int invoiceId)
        {
            var inv = env.Rec("account.invoice", invoiceId);
            if (inv == null) return;
            double untaxed = 0, tax = 0;
            foreach (var line in InvoiceLines(env, invoiceId))
            {
                var subtotal = Math.Round(Num(line["quantity"]) * Num(line["price_unit"]) * (1 - Num(line["discount"]) / 100), 2);
                // Every tax's amount is added up and applied as a percentage of the line subtotal.
                // The ERP server also has fixed, grouped and price-included taxes, which this stub
                // does not tell apart. For example, quantity 2 at 50 with a 10% discount gives a
                // subtotal of 90, and one tax of 15 gives 13.5 tax, so the line total is 103.5.
                var rate = Env.Ids(line["invoice_line_tax_ids"]).Sum(t => Num(env.Rec("account.tax", t)?["amount"]));
                var lineTax = Math.Round(subtotal * rate / 100, 2);
                line["price_subtotal"] = subtotal;
                line["price_total"] = subtotal + lineTax;
                untaxed += subtotal;
                tax += lineTax;
            }
            var total = Math.Round(untaxed + tax, 2);
            var paid = Num(inv["amount_total"]) - Num(inv["residual"]);
            var sign = IsRefund(inv) ? -1 : 1;
            inv["amount_untaxed"] = Math.Round(untaxed, 2);
            inv["amount_tax"] = Math.Round(tax, 2);
            inv["amount_total"] = total;
            inv["amount_total_signed"] = sign * total;
            inv["residual"] = (string)inv["state"] == "draft" || (string)inv["state"] == "cancel" ? total : Math.Max(0, Math.Round(total - paid, 2));
            inv["residual_signed"] = sign * Num(inv["residual"]);
            inv["commercial_partner_id"] = env.Get("res.partner", env.Rec("res.partner", Env.AsId(inv["partner_id"])) ?? new JObject { ["id"] = 0 }, "commercial_partner_id");
            // The due date adds a single days field of the payment term to the invoice date. The
            // ERP server instead works the due date out from the term's lines.
            if (inv["date_invoice"]?.Type == JTokenType.String && Env.AsId(inv["payment_term_id"]) != 0)
                inv["date_due"] = DueDate(env, Day(inv["date_invoice"]), Env.AsId(inv["payment_term_id"]));
        }

        /// <summary>The next number of the journal's sequence: CODE/year/0001 (credit notes: RCODE/...).</summary>
        static string NextNumber(Env env, JObject inv)
        {
            var journal = env.Rec("account.journal", Env.AsId(inv["journal_id"]));
            var prefix = $"{(IsRefund(inv) ? "R" : "")}{(string)journal?["code"] ?? "INV"}/{Day(inv["date_invoice"]).Substring(0, 4)}/";
            // The number is the highest existing number with the same prefix plus one, read from
            // the stored invoices. The ERP server draws it from a stored sequence counter instead.
            var last = env.Db.Table("account.invoice").Values.Select(i => i["number"]?.Type == JTokenType.String ? (string)i["number"] : "")
                .Where(n => n.StartsWith(prefix)).Select(n => int.TryParse(n.Substring(prefix.Length), out var k) ? k : 0).DefaultIfEmpty(0).Max();
            return prefix + (last + 1).ToString("D4");
        }

        static void OpenInvoice(Env env, JObject inv)
        {
            if ((string)inv["state"] != "draft") throw new UserError("Invoice must be in draft state in order to validate it.");
            if (Env.AsId(inv["partner_id"]) == 0) throw new UserError("The field 'Partner' is required, please complete it to validate the Invoice.");
            if (!InvoiceLines(env, (int)inv["id"]).Any()) throw new UserError("Please create some invoice lines.");
            inv["date_invoice"] = Day(inv["date_invoice"]);
            inv["number"] = NextNumber(env, inv);
            inv["state"] = "open";
            inv["residual"] = inv["amount_total"];
            // Opening only sets the number, state and residual and then recomputes. Unlike the ERP
            // server, no accounting entry is created.
            RecomputeInvoice(env, (int)inv["id"]);
        }

        /// <summary>Takes amount off the invoice's residual; the invoice is paid when nothing is left.</summary>
        static void Reconcile(Env env, JObject inv, double amount, bool writeOff)
        {
            // A payment or credit note is taken off the residual directly, with no journal items
            // matched. A write-off clears whatever is left.
            var left = writeOff ? 0 : Math.Max(0, Math.Round(Num(inv["residual"]) - amount, 2));
            inv["residual"] = left;
            inv["residual_signed"] = (IsRefund(inv) ? -1 : 1) * left;
            if (left <= 0)
            {
                inv["state"] = "paid";
                inv["reconciled"] = true;
            }
        }

        /// <summary>Copies of the invoice's lines, as create commands.</summary>
        static JArray CopyLines(Env env, int invoiceId) =>
            new JArray(InvoiceLines(env, invoiceId).Select(l => new JArray(0, 0, new JObject
            {
                ["name"] = l["name"], ["product_id"] = l["product_id"], ["quantity"] = l["quantity"], ["uom_id"] = l["uom_id"], ["price_unit"] = l["price_unit"],
                ["discount"] = l["discount"], ["account_id"] = l["account_id"], ["sequence"] = l["sequence"], ["invoice_line_tax_ids"] = new JArray(new JArray(6, false, l["invoice_line_tax_ids"] ?? new JArray())),
            })));

        /// <summary>The first bank (else cash) journal that takes incoming payments.</summary>
        static JObject PaymentJournal(Env env) =>
            env.Search("account.journal", new JArray { new JArray("type", "in", new JArray("bank", "cash")), new JArray("at_least_one_inbound", "=", true) })
                .OrderBy(j => (string)j["type"] == "bank" ? 0 : 1).FirstOrDefault();

        static JObject Only(JObject values, List<string> fields)
        {
            foreach (var p in values.Properties().ToList())
                if (fields.Count > 0 && !fields.Contains(p.Name)) p.Remove();
            return values;
        }

        static JObject Vals(JArray args, JObject kwargs) => (args.Count > 0 ? args[0] : kwargs["vals"]) as JObject ?? new JObject();

        static JObject Onchange(JObject value, JObject domain = null) => new JObject { ["value"] = value, ["domain"] = domain ?? new JObject() };

        /// <summary>Invoicing methods (Rules.Method joins them); null when the generic engine answers.</summary>
        static JToken Invoicing(Env env, string model, string method, JArray args, JObject kwargs)
        {
            var ids = Env.Ids(args.Count > 0 ? args[0] : null);
            var values = args.Count > 1 ? args[1] as JObject ?? new JObject() : new JObject();
            var fields = (args.Count > 0 && method == "default_get" ? args[0] as JArray : kwargs["fields_list"] as JArray)?.Select(f => (string)f).ToList() ?? new List<string>();
            switch (model + "." + method)
            {
                case "account.invoice.create":
                    if (Env.AsId(Vals(args, kwargs)["partner_id"]) == 0) throw new UserError("The following fields are invalid:\nPartner");
                    var created = env.Create(model, Vals(args, kwargs));
                    RecomputeInvoice(env, created);
                    return created;
                case "account.invoice.write":
                    foreach (var id in ids)
                        if (env.Rec(model, id) is JObject inv && (string)inv["state"] != "draft" && values["invoice_line_ids"] != null)
                            throw new UserError("You cannot modify the lines of an invoice that is not in draft state.");
                    env.Write(model, ids, values);
                    ids.ForEach(id => RecomputeInvoice(env, id));
                    return true;
                case "account.invoice.onchange":
                {
                    var partner = env.Rec("res.partner", Env.AsId(values["partner_id"]));
                    var value = new JObject();
                    if (partner != null)
                    {
                        var commercial = env.Rec("res.partner", Env.AsId(env.Get("res.partner", partner, "commercial_partner_id"))) ?? partner;
                        var purchase = ((string)values["type"] ?? "out_invoice").StartsWith("in_");
                        var account = Env.AsId(commercial["property_account_receivable_id"]);
                        if (purchase || account == 0)
                            account = (int?)env.Search("account.account", new JArray { new JArray("internal_type", "=", purchase ? "payable" : "receivable") }).FirstOrDefault()?["id"] ?? 0;
                        var term = Env.AsId(commercial[purchase ? "property_supplier_payment_term_id" : "property_payment_term_id"]);
                        value["account_id"] = Pair(env, "account.account", account);
                        value["payment_term_id"] = Pair(env, "account.payment.term", term);
                        value["date_due"] = DueDate(env, Day(values["date_invoice"]), term);
                    }
                    return Onchange(value);
                }
                case "account.invoice.line.onchange":
                {
                    var product = env.Rec("product.product", Env.AsId(values["product_id"]));
                    var value = new JObject();
                    if (product != null)
                    {
                        var taxes = Env.Ids(product["taxes_id"]);
                        var quantity = values["quantity"] == null ? 1 : Num(values["quantity"]);
                        var subtotal = quantity * Num(product["list_price"]);
                        var journal = env.Search("account.journal", new JArray { new JArray("type", "=", "sale") }).FirstOrDefault();
                        value["name"] = env.DisplayName("product.product", product);
                        value["price_unit"] = product["list_price"] ?? 0;
                        value["uom_id"] = Pair(env, "product.uom", Env.AsId(product["uom_id"]));
                        value["account_id"] = Pair(env, "account.account", Env.AsId(journal?["default_credit_account_id"]));
                        value["invoice_line_tax_ids"] = new JArray(new[] { new JArray(5) }.Concat(taxes.Select(t => new JArray(4, t))));
                        value["price_subtotal"] = subtotal;
                        value["price_total"] = subtotal * (1 + taxes.Sum(t => Num(env.Rec("account.tax", t)?["amount"])) / 100);
                    }
                    return Onchange(value, new JObject { ["uom_id"] = new JArray(new JArray("category_id", "=", Env.AsId(env.Rec("product.uom", Env.AsId(product?["uom_id"]))?["category_id"]))) });
                }
                case "account.invoice.line.default_get":
                {
                    var journal = env.Rec("account.journal", Env.AsId(env.Context["default_journal_id"] ?? env.Context["journal_id"]))
                        ?? env.Search("account.journal", new JArray { new JArray("type", "=", "sale") }).FirstOrDefault();
                    var o = new JObject { ["sequence"] = 10, ["quantity"] = 1, ["discount"] = 0, ["price_unit"] = 0, ["is_rounding_line"] = false, ["company_id"] = 1, ["currency_id"] = 1 };
                    if (Env.AsId(journal?["default_credit_account_id"]) != 0) o["account_id"] = Env.AsId(journal["default_credit_account_id"]);
                    return Only(o, fields);
                }
                case "account.invoice.action_invoice_open":
                    foreach (var id in ids) OpenInvoice(env, env.Rec(model, id) ?? throw new UserError($"Record does not exist or has been deleted. ({model}, {id})"));
                    return true;
                case "account.invoice.action_invoice_cancel":
                    foreach (var id in ids)
                    {
                        var inv = env.Rec(model, id) ?? throw new UserError($"Record does not exist or has been deleted. ({model}, {id})");
                        if ((string)inv["state"] == "paid" || ((string)inv["state"] == "open" && Num(inv["residual"]) < Num(inv["amount_total"])))
                            throw new UserError("You cannot cancel an invoice which is partially paid. You need to unreconcile related payment entries first.");
                        inv["state"] = "cancel";
                        RecomputeInvoice(env, id);
                    }
                    return true;
                case "account.invoice.action_invoice_draft":
                    foreach (var id in ids)
                    {
                        var inv = env.Rec(model, id) ?? throw new UserError($"Record does not exist or has been deleted. ({model}, {id})");
                        if ((string)inv["state"] != "cancel") throw new UserError("Only a cancelled invoice can be set back to draft.");
                        inv["state"] = "draft";
                        inv["reconciled"] = false;
                        RecomputeInvoice(env, id);
                    }
                    return true;

                case "account.invoice.refund.default_get":
                {
                    var inv = env.Rec("account.invoice", Env.AsId(env.Context["active_id"]));
                    var o = new JObject
                    {
                        ["description"] = inv?["name"]?.Type == JTokenType.String ? inv["name"] : "",
                        ["date_invoice"] = Env.Today,
                        ["date"] = false,
                        ["filter_refund"] = "refund",
                        ["refund_only"] = inv != null && ((string)inv["state"] == "draft" || (string)inv["state"] == "cancel"),
                    };
                    return Only(o, fields);
                }
                case "account.invoice.refund.create":
                {
                    var vals = Vals(args, kwargs);
                    if (vals["description"]?.Type != JTokenType.String || ((string)vals["description"]).Trim() == "") throw new UserError("The following fields are invalid:\nReason");
                    vals["invoice_id"] = Env.AsId(env.Context["active_id"]);
                    return env.Create(model, vals);
                }
                case "account.invoice.refund.invoice_refund":
                {
                    var context = args.Count > 1 ? args[1] as JObject : null;
                    foreach (var wizard in ids.Select(id => env.Rec(model, id)).Where(w => w != null).ToList())
                    {
                        var inv = env.Rec("account.invoice", Env.AsId(wizard["invoice_id"]) is int i && i != 0 ? i : Env.AsId(context?["active_id"]))
                            ?? throw new UserError("No invoice to refund.");
                        var mode = (string)wizard["filter_refund"] ?? "refund";
                        if ((string)inv["state"] == "draft" || (string)inv["state"] == "cancel") throw new UserError("Cannot refund draft/proforma/cancelled invoice.");
                        if (mode != "refund" && (bool?)inv["reconciled"] == true) throw new UserError("Cannot refund invoice which is already reconciled, invoice should be unreconciled first. You can only refund this invoice.");
                        var header = new JObject
                        {
                            ["partner_id"] = inv["partner_id"], ["partner_shipping_id"] = inv["partner_shipping_id"], ["journal_id"] = inv["journal_id"], ["account_id"] = inv["account_id"],
                            ["user_id"] = inv["user_id"], ["team_id"] = inv["team_id"], ["payment_term_id"] = inv["payment_term_id"], ["currency_id"] = inv["currency_id"],
                        };
                        var refundVals = (JObject)header.DeepClone();
                        refundVals["type"] = ((string)inv["type"]).StartsWith("in_") ? "in_refund" : "out_refund";
                        refundVals["name"] = wizard["description"];
                        refundVals["origin"] = inv["number"];
                        refundVals["refund_invoice_id"] = inv["id"];
                        refundVals["date_invoice"] = Day(wizard["date_invoice"]);
                        refundVals["invoice_line_ids"] = CopyLines(env, (int)inv["id"]);
                        var refundId = env.Create("account.invoice", refundVals);
                        RecomputeInvoice(env, refundId);
                        var refund = env.Rec("account.invoice", refundId);
                        if (mode == "cancel" || mode == "modify")
                        {
                            OpenInvoice(env, refund);
                            var amount = Math.Min(Num(refund["residual"]), Num(inv["residual"]));
                            Reconcile(env, refund, amount, false);
                            Reconcile(env, inv, amount, false);
                        }
                        if (mode == "modify")
                        {
                            var copy = (JObject)header.DeepClone();
                            copy["type"] = inv["type"];
                            copy["name"] = inv["name"];
                            copy["origin"] = inv["number"];
                            copy["date_invoice"] = Day(wizard["date_invoice"]);
                            copy["invoice_line_ids"] = CopyLines(env, (int)inv["id"]);
                            RecomputeInvoice(env, env.Create("account.invoice", copy));
                        }
                        wizard["refund_id"] = refundId;
                    }
                    return true;
                }

                case "account.payment.default_get":
                {
                    var invoices = Env.Ids(new JArray(((env.Context["default_invoice_ids"] ?? env.Context["active_ids"]) as JArray ?? new JArray())
                        .Select(c => c is JArray cmd && cmd.Count > 1 && cmd[0].Type == JTokenType.Integer && (int)cmd[0] == 4 ? cmd[1] : c)))
                        .Select(id => env.Rec("account.invoice", id)).Where(r => r != null).ToList();
                    var first = invoices.FirstOrDefault();
                    var journal = PaymentJournal(env);
                    var o = new JObject
                    {
                        ["payment_type"] = first == null || (string)first["type"] == "out_invoice" || (string)first["type"] == "in_refund" ? "inbound" : "outbound",
                        ["partner_type"] = first != null && ((string)first["type"]).StartsWith("in_") ? "supplier" : "customer",
                        ["amount"] = invoices.Sum(i => Num(i["residual"])),
                        ["currency_id"] = Env.AsId(first?["currency_id"]) is int c && c != 0 ? c : 1,
                        ["payment_date"] = Env.Today,
                        ["communication"] = string.Join(" ", invoices.Select(i => i["reference"]?.Type == JTokenType.String ? (string)i["reference"] : (string)i["number"] ?? "")),
                        ["payment_difference"] = 0,
                        ["payment_difference_handling"] = "open",
                        ["writeoff_label"] = "Write-Off",
                        ["state"] = "draft",
                        ["hide_payment_method"] = Env.Ids(journal?["inbound_payment_method_ids"]).Count <= 1,
                        ["invoice_ids"] = new JArray(new JArray(6, 0, new JArray(invoices.Select(i => i["id"])))),
                    };
                    if (first != null) o["partner_id"] = Env.AsId(first["commercial_partner_id"]) is int p && p != 0 ? p : Env.AsId(first["partner_id"]);
                    if (journal != null)
                    {
                        o["journal_id"] = (int)journal["id"];
                        var methods = Env.Ids(journal["inbound_payment_method_ids"]);
                        if (methods.Count > 0)
                        {
                            o["payment_method_id"] = methods[0];
                            o["payment_method_code"] = env.Rec("account.payment.method", methods[0])?["code"];
                        }
                    }
                    return Only(o, fields);
                }
                case "account.payment.onchange":
                {
                    var journal = env.Rec("account.journal", Env.AsId(values["journal_id"])) ?? PaymentJournal(env);
                    var methods = Env.Ids(journal?["inbound_payment_method_ids"]);
                    var chosen = methods.Contains(Env.AsId(values["payment_method_id"])) ? Env.AsId(values["payment_method_id"]) : methods.FirstOrDefault();
                    var residual = Env.Ids(new JArray(((values["invoice_ids"] as JArray) ?? new JArray()).Select(c => c is JArray cmd && cmd.Count > 2 && (int)cmd[0] == 6 ? cmd[2] : c)))
                        .Select(id => env.Rec("account.invoice", id)).Where(r => r != null).Sum(i => Num(i["residual"]));
                    var value = new JObject
                    {
                        ["journal_id"] = journal == null ? (JToken)false : Pair(env, "account.journal", (int)journal["id"]),
                        ["payment_method_id"] = Pair(env, "account.payment.method", chosen),
                        ["payment_method_code"] = env.Rec("account.payment.method", chosen)?["code"] ?? false,
                        ["hide_payment_method"] = methods.Count <= 1,
                        ["payment_difference"] = Math.Round(residual - Num(values["amount"]), 2),
                    };
                    var domain = new JObject
                    {
                        ["journal_id"] = new JArray(new JArray("type", "in", new JArray("bank", "cash")), new JArray("at_least_one_inbound", "=", true)),
                        ["payment_method_id"] = new JArray(new JArray("payment_type", "=", "inbound"), new JArray("id", "in", new JArray(methods))),
                    };
                    return Onchange(value, domain);
                }
                case "account.payment.create":
                {
                    var vals = Vals(args, kwargs);
                    if (Num(vals["amount"]) < 0) throw new UserError("The payment amount cannot be negative.");
                    vals["payment_date"] = Day(vals["payment_date"]);
                    foreach (var key in new[] { "payment_token_id", "writeoff_account_id", "payment_method_id", "journal_id", "partner_id", "currency_id" })
                        if (vals[key] != null && Env.AsId(vals[key]) == 0) vals[key] = false;
                    return env.Create(model, vals);
                }
                case "account.payment.action_validate_invoice_payment":
                    foreach (var payment in ids.Select(id => env.Rec(model, id)).Where(p => p != null).ToList())
                    {
                        if ((string)payment["state"] != "draft") throw new UserError("Only a draft payment can be posted.");
                        if (env.Rec("account.journal", Env.AsId(payment["journal_id"])) == null) throw new UserError("The following fields are invalid:\nPayment Journal");
                        var code = (string)env.Rec("account.payment.method", Env.AsId(payment["payment_method_id"]))?["code"];
                        if (code == "electronic" && Env.AsId(payment["payment_token_id"]) == 0) throw new UserError("An electronic payment needs a saved payment token.");
                        var invoices = Env.Ids(payment["invoice_ids"]).Select(id => env.Rec("account.invoice", id)).Where(r => r != null).ToList();
                        if (invoices.Any(i => (string)i["state"] != "open")) throw new UserError("You can only register payments for open invoices");
                        var amount = Num(payment["amount"]);
                        var writeOff = (string)payment["payment_difference_handling"] == "reconcile";
                        if (writeOff && Math.Round(invoices.Sum(i => Num(i["residual"])) - amount, 2) != 0 && Env.AsId(payment["writeoff_account_id"]) == 0)
                            throw new UserError("The following fields are invalid:\nDifference Account");
                        foreach (var inv in invoices)
                        {
                            var part = Math.Min(amount, Num(inv["residual"]));
                            Reconcile(env, inv, part, writeOff);
                            amount -= part;
                        }
                        var prefix = $"{((string)payment["payment_type"] == "outbound" ? "SUPP.OUT" : "CUST.IN")}/{Day(payment["payment_date"]).Substring(0, 4)}/";
                        // The payment name counts the existing names with the prefix, rather than
                        // taking the highest one or using a stored sequence as the ERP server
                        // does.
                        var last = env.Db.Table(model).Values.Select(p => p["name"]?.Type == JTokenType.String ? (string)p["name"] : "").Where(n => n.StartsWith(prefix)).Count();
                        payment["name"] = prefix + (last + 1).ToString("D4");
                        payment["state"] = "posted";
                    }
                    return true;
            }
            return null;
        }

        #endregion
    }
}
