// Replacement for the ERP server: the sales rules of stubs/ErpServer (quotations and sales orders):
// sale.order default_get / onchange (partner, order lines, round-off) / create / write and its
// workflow buttons, sale.order.line onchange (product, master product and attribute values, quantity,
// unit price, discounts, taxes), and the invoicing wizard sale.advance.payment.inv, which makes
// the account.invoice of an order. Everything is worked out from the stored records.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace ErpServer
{
    public static partial class Rules
    {
        #region Sales methods

        /// <summary>sale.order, sale.order.line and sale.advance.payment.inv methods the app posts.</summary>
        static JToken SalesMethod(Env env, string model, string method, JArray args, JObject kwargs)
        {
            var ids = Env.Ids(args.Count > 0 ? args[0] : null);
            switch (model + "." + method)
            {
                case "sale.order.read":
                    // As the ORM does, reading an order that no longer exists is refused.
                    foreach (var gone in ids.Where(i => env.Rec(model, i) == null)) throw new UserError($"Record does not exist or has been deleted. ({model}, {gone})");
                    // Only the existence check is made and null is returned, unlike the ERP
                    // server, whose read returns a list of the records' field values.
                    return null;
                case "sale.order.default_get":
                    return OrderDefaults(env, (args.Count > 0 ? args[0] : kwargs["fields_list"]) as JArray ?? new JArray());
                case "sale.order.onchange":
                    return OrderOnchange(env, args.Count > 1 ? args[1] as JObject ?? new JObject() : new JObject(), args.Count > 2 ? args[2] : null);
                case "sale.order.line.onchange":
                    return LineOnchange(env, args.Count > 1 ? args[1] as JObject ?? new JObject() : new JObject(), args.Count > 2 ? (string)(args[2] as JValue) : null);
                case "sale.order.create":
                    var vals = (args.Count > 0 ? args[0] : kwargs["vals"]) as JObject ?? new JObject();
                    // A new name is the highest stored SO number plus one (SO007 gives SO008),
                    // unlike the ERP server, which takes the next name from its sale.order
                    // sequence.
                    if (vals["name"] == null || (string)vals["name"] == "New") vals["name"] = NextOrderName(env);
                    var id = env.Create(model, vals);
                    PriceOrder(env, id);
                    // As mail.thread does, the creator follows the new order.
                    Subscribe(env, model, new List<int> { id }, new List<int> { UserPartner(env) }, true);
                    return id;
                case "sale.order.write":
                    env.Write(model, ids, (args.Count > 1 ? args[1] : kwargs["vals"]) as JObject);
                    foreach (var order in ids) PriceOrder(env, order);
                    return true;
                case "sale.order.action_confirm":
                    return SetOrderState(env, ids, new[] { "draft", "sent" }, "sale", "confirm");
                case "sale.order.action_cancel":
                    return SetOrderState(env, ids, new[] { "draft", "sent", "sale" }, "cancel", "cancel");
                case "sale.order.action_draft":
                    return SetOrderState(env, ids, new[] { "cancel", "sent" }, "draft", "set to quotation");
                case "sale.advance.payment.inv.default_get":
                    // No deposit product is configured: a down payment asks for its income account and taxes.
                    var wanted = ((args.Count > 0 ? args[0] : kwargs["fields_list"]) as JArray ?? new JArray()).Select(f => (string)f).ToList();
                    var defaults = env.DefaultGet(model, wanted);
                    if (wanted.Contains("advance_payment_method")) defaults["advance_payment_method"] = "delivered";
                    if (wanted.Contains("count")) defaults["count"] = Math.Max(1, Env.Ids(env.Context["active_ids"]).Count);
                    if (wanted.Contains("amount")) defaults["amount"] = 0;
                    return defaults;
                case "sale.advance.payment.inv.create_invoices":
                    var context = args.Count > 1 && args[1] is JObject c ? c : env.Context;
                    var orders = Env.Ids(context["active_ids"] ?? context["active_id"]);
                    foreach (var wizard in ids.Select(i => env.Rec(model, i) ?? throw new UserError($"Record does not exist or has been deleted. ({model}, {i})")).ToList())
                        foreach (var order in orders) InvoiceOrder(env, order, wizard);
                    return new JObject { ["type"] = "ir.actions.act_window_close" };
            }
            return null;
        }

        /// <summary>Defaults of a new order: the seed defaults, the context's default_*, and the first sales terms.</summary>
        static JObject OrderDefaults(Env env, JArray fields)
        {
            var names = fields.Select(f => (string)f).ToList();
            var o = env.DefaultGet("sale.order", names);
            if (names.Contains("terms_conditions"))
            {
                var first = env.Search("terms.conditions", new JArray { new JArray("sale", "=", true) }).FirstOrDefault();
                o["terms_conditions"] = new JArray { new JArray(6, false, first == null ? new JArray() : new JArray(first["id"])) };
            }
            if (names.Contains("note") && o["note"] == null) o["note"] = "";
            return o;
        }

        static string NextOrderName(Env env)
        {
            var last = env.Search("sale.order", null).Select(o => (string)o["name"] ?? "")
                .Select(n => n.StartsWith("SO") && int.TryParse(n.Substring(2), out var k) ? k : 0).DefaultIfEmpty(0).Max();
            return $"SO{last + 1:000}";
        }

        static bool SetOrderState(Env env, List<int> ids, string[] from, string to, string action)
        {
            foreach (var id in ids)
            {
                var order = env.Rec("sale.order", id) ?? throw new UserError($"Record does not exist or has been deleted. (sale.order, {id})");
                if (!from.Contains((string)order["state"])) throw new UserError($"You cannot {action} the order {order["name"]} in the state {order["state"]}.");
                order["state"] = to;
                if (to == "sale") order["confirmation_date"] = Env.Now;
                order["write_date"] = Env.Now;
                SetInvoiceStatus(env, order);
            }
            return true;
        }

        #endregion

        #region Prices

        static double SaleNum(JToken v) =>
            v == null ? 0 : v.Type == JTokenType.Integer || v.Type == JTokenType.Float ? (double)v
            : v.Type == JTokenType.String && double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;

        static double SaleRound(double v) => Math.Round(v, 2, MidpointRounding.AwayFromZero);

        static JToken SalePair(Env env, string model, int id) =>
            env.Rec(model, id) is JObject r ? new JArray(id, env.DisplayName(model, r)) : (JToken)false;

        /// <summary>The extra discounts of a line ("10,5": 10 % then 5 %); refuses what is not numbers and commas.</summary>
        static List<double> MultiDiscounts(JToken v)
        {
            var text = v?.Type == JTokenType.String ? ((string)v).Trim() : "";
            if (text == "") return new List<double>();
            var parts = text.Split(',').Select(p => p.Trim()).ToList();
            var values = parts.Select(p => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && d >= 0 && d <= 100 ? d : double.NaN).ToList();
            if (values.Any(double.IsNaN)) throw new UserError($"Wrong multi-discount \"{text}\": write percentages separated by commas, e.g. 10,5");
            return values;
        }

        /// <summary>Tax ids of a line value: a list of ids or x2many commands ([6, _, ids], [5], [4, id], [3, id]).</summary>
        static List<int> TaxIds(JToken v)
        {
            var ids = new List<int>();
            if (!(v is JArray list)) return ids;
            foreach (var c in list)
            {
                if (c.Type == JTokenType.Integer) { ids.Add((int)c); continue; }
                if (!(c is JArray cmd) || cmd.Count == 0) continue;
                var id = cmd.Count > 1 ? Env.AsId(cmd[1]) : 0;
                switch (Env.AsId(cmd[0]))
                {
                    case 6: ids = Env.Ids(cmd.Count > 2 ? cmd[2] : null); break;
                    case 5: ids.Clear(); break;
                    case 4: if (!ids.Contains(id)) ids.Add(id); break;
                    case 3: ids.Remove(id); break;
                }
            }
            return ids;
        }

        /// <summary>
        /// Prices a line from its values: subtotal = quantity x unit price, less the discount %, less each
        /// extra discount % in turn, less the fixed discount; then its taxes and total.
        /// </summary>
        static void PriceLine(Env env, JObject line)
        {
            var qty = SaleNum(line["product_uom_qty"]);
            var price = SaleNum(line["price_unit"]);
            var gross = qty * price;
            var net = MultiDiscounts(line["discount2"]).Aggregate(gross * (1 - SaleNum(line["discount"]) / 100), (a, d) => a * (1 - d / 100));
            var subtotal = SaleRound(net - SaleNum(line["discount_fixed"]));
            // Each tax amount is treated as a percentage added on top of the subtotal, unlike the
            // ERP server's tax computation, which also handles fixed-amount, price-included and
            // grouped taxes.
            var rate = TaxIds(line["tax_id"]).Select(t => env.Rec("account.tax", t)).Where(t => t != null).Sum(t => SaleNum(t["amount"]));
            var tax = SaleRound(subtotal * rate / 100);
            line["price_subtotal"] = subtotal;
            line["discount_amount"] = SaleRound(gross - subtotal);
            line["price_tax"] = tax;
            line["price_total"] = SaleRound(subtotal + tax);
        }

        /// <summary>The order totals of priced lines; round-off "auto" rounds to the rupee, "manual" keeps the amount given.</summary>
        static JObject OrderTotals(IEnumerable<JObject> lines, string roundOff, double manual)
        {
            var untaxed = SaleRound(lines.Sum(l => SaleNum(l["price_subtotal"])));
            var tax = SaleRound(lines.Sum(l => SaleNum(l["price_tax"])));
            var total = SaleRound(untaxed + tax);
            var round = roundOff == "auto" ? SaleRound(Math.Round(total, MidpointRounding.AwayFromZero) - total) : roundOff == "manual" ? manual : 0;
            return new JObject
            {
                ["amount_untaxed"] = untaxed,
                ["amount_after_discount"] = untaxed,
                ["amount_tax"] = tax,
                ["round_off_value"] = round,
                ["rounded_total"] = SaleRound(total + round),
                ["amount_total"] = SaleRound(total + round),
            };
        }

        /// <summary>Prices the stored lines of an order and stores its totals.</summary>
        static void PriceOrder(Env env, int id)
        {
            var order = env.Rec("sale.order", id);
            if (order == null) return;
            var lines = env.Search("sale.order.line", new JArray { new JArray("order_id", "=", id) });
            foreach (var line in lines) PriceLine(env, line);
            foreach (var p in OrderTotals(lines, (string)order["apply_round_off"] ?? "no", SaleNum(order["round_off_value"])).Properties())
                if (p.Name != "rounded_total") order[p.Name] = p.Value;
            SetInvoiceStatus(env, order);
        }

        /// <summary>A confirmed order is "to invoice" while an ordered quantity is not invoiced yet, then "invoiced".</summary>
        static void SetInvoiceStatus(Env env, JObject order)
        {
            var lines = env.Search("sale.order.line", new JArray { new JArray("order_id", "=", order["id"]) });
            order["invoice_status"] = (string)order["state"] != "sale" && (string)order["state"] != "done" ? "no"
                : lines.Any(l => SaleNum(l["product_uom_qty"]) > SaleNum(l["qty_invoiced"])) ? "to invoice"
                : lines.Any(l => SaleNum(l["qty_invoiced"]) > 0) ? "invoiced" : "no";
        }

        /// <summary>
        /// sale.order onchange: a partner gives its pricelist, payment terms and addresses; order lines
        /// (or a round-off change) give the totals.
        /// </summary>
        static JObject OrderOnchange(Env env, JObject values, JToken changed)
        {
            var value = new JObject();
            var field = changed as JValue != null ? (string)changed : null;
            if (field == "partner_id")
            {
                var partner = env.Rec("res.partner", Env.AsId(values["partner_id"]));
                if (partner != null)
                {
                    var pricelist = Env.AsId(partner["property_product_pricelist"]);
                    if (pricelist == 0) pricelist = Env.AsId(env.Search("product.pricelist", null).FirstOrDefault()?["id"]);
                    value["pricelist_id"] = SalePair(env, "product.pricelist", pricelist);
                    value["payment_term_id"] = SalePair(env, "account.payment.term", Env.AsId(partner["property_payment_term_id"]));
                    // Both addresses are set to the partner itself, unlike the ERP server, which
                    // uses the partner's invoice and delivery contacts when it has them.
                    value["partner_invoice_id"] = value["partner_shipping_id"] = SalePair(env, "res.partner", (int)partner["id"]);
                }
            }
            else if (field == "order_line" || field == "round_off_value")
            {
                var lines = (values["order_line"] as JArray ?? new JArray()).OfType<JArray>()
                    .Where(c => c.Count > 2 && c[2] is JObject).Select(c => (JObject)c[2].DeepClone()).ToList();
                foreach (var line in lines) PriceLine(env, line);
                value = OrderTotals(lines, field == "round_off_value" ? (string)values["apply_round_off"] ?? "no" : "no", SaleNum(values["round_off_value"]));
                value["order_line"] = new JArray(lines.Select(l => new JArray(1, 0, new JObject { ["price_subtotal"] = l["price_subtotal"], ["price_total"] = l["price_total"] })));
            }
            return new JObject { ["value"] = value, ["domain"] = new JObject() };
        }

        /// <summary>
        /// sale.order.line onchange. A product gives its name, unit, taxes and pricelist price; a master
        /// product its attribute values and variants; attribute values the variant that has them; a
        /// quantity, unit, unit price or discount the line's new subtotal.
        /// </summary>
        static JObject LineOnchange(Env env, JObject values, string changed)
        {
            var value = new JObject();
            var domain = new JObject();
            if (changed == "product_tmpl_id" || changed == "attribute_value_ids")
            {
                var template = env.Rec("product.template", Env.AsId(values["product_tmpl_id"]));
                var variants = template == null ? new List<JObject>() : env.Search("product.product", new JArray { new JArray("product_tmpl_id", "=", template["id"]) });
                domain["attribute_value_ids"] = new JArray { new JArray("id", "in", new JArray(Env.Ids(template?["attribute_value_ids"]))) };
                domain["product_id"] = new JArray { new JArray("product_tmpl_id", "=", template == null ? 0 : (int)template["id"]) };
                JObject variant;
                if (changed == "attribute_value_ids")
                {
                    var chosen = TaxIds(values["attribute_value_ids"]);
                    variant = variants.FirstOrDefault(v => chosen.Count > 0 && new HashSet<int>(Env.Ids(v["attribute_value_ids"])).SetEquals(chosen));
                }
                else variant = variants.Count == 1 ? variants[0] : null;
                value["product_id"] = variant == null ? (JToken)false : new JArray(variant["id"], env.DisplayName("product.product", variant));
                value["name"] = variant != null ? env.DisplayName("product.product", variant) : template != null ? env.DisplayName("product.template", template) : "";
                value["product_uom"] = SalePair(env, "product.uom", Env.AsId((variant ?? template)?["uom_id"]));
                value["product_uom_qty2"] = 1;
                value["product_uom_qty2_uom"] = false;
                value["discount_amount"] = 0;
                return new JObject { ["value"] = value, ["domain"] = domain };
            }

            var product = env.Rec("product.product", Env.AsId(values["product_id"]));
            if (product == null) return new JObject { ["value"] = value, ["domain"] = domain };
            var uom = env.Rec("product.uom", Env.AsId(product["uom_id"]));
            var line = new JObject
            {
                ["product_uom_qty"] = values["product_uom_qty"] ?? 1,
                ["discount"] = SaleNum(values["discount"]),
                ["discount_fixed"] = SaleNum(values["discount_fixed"]),
                ["discount2"] = values["discount2"],
            };
            if (changed == "product_id")
            {
                line["product_uom"] = uom?["id"] ?? false;
                line["discount"] = line["discount_fixed"] = 0;
                line["discount2"] = "";
                line["tax_id"] = new JArray(Env.Ids(product["taxes_id"]).Where(t => (string)env.Rec("account.tax", t)?["type_tax_use"] == "sale"));
            }
            else
            {
                line["product_uom"] = Env.AsId(values["product_uom"]) is int u && u != 0 ? u : uom?["id"] ?? false;
                line["tax_id"] = new JArray(TaxIds(values["tax_id"]));
            }
            // The unit price: the pricelist's for a new product (or when none is typed), else the one typed.
            var typed = SaleNum(values["price_unit_per_sq_ft"]);
            var listed = ListPrice(env, product, Env.AsId(line["product_uom"]), Env.AsId((values["order_id"] as JObject)?["pricelist_id"]));
            var price = changed == "product_id" ? listed : changed == "discount2" && SaleNum(values["price_unit"]) > 0 ? SaleNum(values["price_unit"]) : typed > 0 ? typed : listed;
            line["price_unit"] = price;
            PriceLine(env, line);

            value["name"] = env.DisplayName("product.product", product);
            value["price_unit"] = price;
            value["price_unit_per_sq_ft"] = changed == "product_id" ? listed : typed > 0 ? typed : price;
            value["product_uom"] = SalePair(env, "product.uom", Env.AsId(line["product_uom"]));
            value["product_uom_qty"] = line["product_uom_qty"];
            value["product_uom_qty2"] = line["product_uom_qty"];
            value["product_uom_qty2_uom"] = false;
            value["discount"] = line["discount"];
            value["discount_fixed"] = line["discount_fixed"];
            value["discount_amount"] = line["discount_amount"];
            value["price_subtotal"] = line["price_subtotal"];
            value["price_total"] = line["price_total"];
            value["tax_id"] = new JArray(new[] { new JArray(5) }.Concat(TaxIds(line["tax_id"]).Select(t => new JArray(4, t))));
            domain["product_uom"] = new JArray { new JArray("category_id", "=", Env.AsId(uom?["category_id"])) };
            return new JObject { ["value"] = value, ["domain"] = domain };
        }

        /// <summary>The product's list price in the line's unit, less the pricelist's discount %.</summary>
        static double ListPrice(Env env, JObject product, int uomId, int pricelistId)
        {
            var from = env.Rec("product.uom", Env.AsId(product["uom_id"]));
            var to = env.Rec("product.uom", uomId) ?? from;
            var factor = from == null || to == null || SaleNum(to["factor"]) == 0 ? 1 : SaleNum(from["factor"]) / SaleNum(to["factor"]);
            var pricelist = env.Rec("product.pricelist", pricelistId);
            // Only a discount percentage stored on the pricelist record is applied, unlike ERP
            // server pricelists, which work out the price from their item rules.
            return SaleRound(SaleNum(product["list_price"]) * factor * (1 - SaleNum(pricelist?["discount"]) / 100));
        }

        #endregion

        #region Invoicing an order

        /// <summary>
        /// The invoice the wizard makes for an order, in draft and linked to the order: its lines not yet
        /// invoiced ("delivered"; "all" also deducts the down payments invoiced), or a down payment of a
        /// percentage of the untaxed amount or of a fixed amount, on the wizard's income account and taxes.
        /// </summary>
        static void InvoiceOrder(Env env, int orderId, JObject wizard)
        {
            var order = env.Rec("sale.order", orderId) ?? throw new UserError($"Record does not exist or has been deleted. (sale.order, {orderId})");
            if ((string)order["state"] != "sale" && (string)order["state"] != "done") throw new UserError($"The order {order["name"]} is not confirmed: confirm it before invoicing.");
            var method = (string)wizard["advance_payment_method"] ?? "delivered";
            var lines = env.Search("sale.order.line", new JArray { new JArray("order_id", "=", orderId) });
            var invoiceLines = new JArray();
            if (method == "percentage" || method == "fixed")
            {
                var amount = method == "percentage" ? SaleRound(SaleNum(order["amount_untaxed"]) * SaleNum(wizard["amount"]) / 100) : SaleNum(wizard["amount"]);
                if (amount <= 0) throw new UserError("The value of the down payment amount must be positive.");
                var account = Env.AsId(wizard["deposit_account_id"]);
                if (env.Rec("account.account", account) == null) throw new UserError("There is no income account defined for the down payment: choose an income account.");
                var taxes = TaxIds(wizard["deposit_taxes_id"]);
                var name = method == "percentage" ? $"Down payment of {SaleNum(wizard["amount"]).ToString(CultureInfo.InvariantCulture)}%" : "Down Payment";
                var line = env.Create("sale.order.line", new JObject
                {
                    ["order_id"] = orderId, ["name"] = name, ["product_uom_qty"] = 0, ["qty_invoiced"] = 1, ["price_unit"] = amount,
                    ["is_downpayment"] = true, ["tax_id"] = new JArray(taxes), ["sequence"] = 100,
                });
                invoiceLines.Add(InvoiceLine(name, 0, 1, amount, 0, taxes, account, line));
            }
            else
            {
                foreach (var l in lines)
                {
                    var qty = SaleNum(l["product_uom_qty"]) - SaleNum(l["qty_invoiced"]);
                    if ((bool?)l["is_downpayment"] == true)
                    {
                        if (method == "all" && SaleNum(l["qty_invoiced"]) > 0)
                        {
                            invoiceLines.Add(InvoiceLine((string)l["name"], 0, -SaleNum(l["qty_invoiced"]), SaleNum(l["price_unit"]), 0, TaxIds(l["tax_id"]), 2, (int)l["id"]));
                            l["qty_invoiced"] = 0;
                        }
                        continue;
                    }
                    if (qty <= 0) continue;
                    var product = env.Rec("product.product", Env.AsId(l["product_id"]));
                    var discount = SaleNum(l["product_uom_qty"]) * SaleNum(l["price_unit"]) == 0 ? 0 : SaleNum(l["discount_amount"]) / (SaleNum(l["product_uom_qty"]) * SaleNum(l["price_unit"])) * 100;
                    // A product without an income account falls back to account id 2, unlike the
                    // ERP server, which then tries the product category's income account and
                    // refuses to invoice when neither account is set.
                    invoiceLines.Add(InvoiceLine((string)l["name"], Env.AsId(l["product_id"]), qty, SaleNum(l["price_unit"]), SaleRound(discount), TaxIds(l["tax_id"]),
                        Env.AsId(product?["property_account_income_id"]) is int a && a != 0 ? a : 2, (int)l["id"], Env.AsId(l["product_uom"])));
                    // Here qty_invoiced is a stored number that is raised directly, unlike the ERP
                    // server, which computes it from the invoice lines linked to the sale line.
                    l["qty_invoiced"] = SaleNum(l["qty_invoiced"]) + qty;
                }
                if (invoiceLines.Count == 0) throw new UserError($"There is no invoiceable line on the order {order["name"]}.");
            }

            // Without a sales journal the invoice gets journal id 1, unlike the ERP server, which
            // refuses to invoice when no sales journal is defined for the company.
            var journal = env.Search("account.journal", new JArray { new JArray("type", "=", "sale") }).FirstOrDefault();
            var partner = Env.AsId(order["partner_invoice_id"]) is int p && p != 0 ? p : Env.AsId(order["partner_id"]);
            var invoice = env.Create("account.invoice", new JObject
            {
                ["name"] = order["client_order_ref"] is JValue refs && refs.Type == JTokenType.String && (string)refs != "" ? refs : order["name"],
                ["origin"] = order["name"],
                ["number"] = false,
                ["partner_id"] = partner,
                ["commercial_partner_id"] = Env.AsId(env.Get("res.partner", env.Rec("res.partner", partner), "commercial_partner_id")),
                ["type"] = "out_invoice",
                ["state"] = "draft",
                ["journal_id"] = journal?["id"] ?? 1,
                ["account_id"] = Env.AsId(env.Rec("res.partner", partner)?["property_account_receivable_id"]) is int r && r != 0 ? r : 1,
                ["payment_term_id"] = order["payment_term_id"] ?? false,
                ["fiscal_position_id"] = order["fiscal_position_id"] ?? false,
                ["user_id"] = order["user_id"] ?? env.Uid,
                ["team_id"] = order["team_id"] ?? false,
                ["currency_id"] = order["currency_id"] ?? 1,
                ["company_currency_id"] = order["currency_id"] ?? 1,
                ["date_invoice"] = false,
                ["date_due"] = false,
                ["reconciled"] = false,
                ["invoice_line_ids"] = new JArray(invoiceLines.Select(l => new JArray(0, 0, l))),
            });
            var rec = env.Rec("account.invoice", invoice);
            var priced = env.Search("account.invoice.line", new JArray { new JArray("invoice_id", "=", invoice) });
            foreach (var l in priced)
            {
                var subtotal = SaleRound(SaleNum(l["quantity"]) * SaleNum(l["price_unit"]) * (1 - SaleNum(l["discount"]) / 100));
                var rate = Env.Ids(l["invoice_line_tax_ids"]).Select(t => env.Rec("account.tax", t)).Where(t => t != null).Sum(t => SaleNum(t["amount"]));
                l["price_subtotal"] = subtotal;
                l["price_tax"] = SaleRound(subtotal * rate / 100);
                l["price_total"] = SaleRound(subtotal + SaleNum(l["price_tax"]));
            }
            rec["amount_untaxed"] = SaleRound(priced.Sum(l => SaleNum(l["price_subtotal"])));
            rec["amount_tax"] = SaleRound(priced.Sum(l => SaleNum(l["price_tax"])));
            rec["amount_total"] = rec["amount_total_signed"] = rec["residual"] = rec["residual_signed"] = SaleRound(SaleNum(rec["amount_untaxed"]) + SaleNum(rec["amount_tax"]));
            order["invoice_ids"] = new JArray(Env.Ids(order["invoice_ids"]).Append(invoice));
            order["invoice_count"] = Env.Ids(order["invoice_ids"]).Count;
            SetInvoiceStatus(env, order);
        }

        static JObject InvoiceLine(string name, int product, double qty, double price, double discount, List<int> taxes, int account, int saleLine, int uom = 0) => new JObject
        {
            ["name"] = name,
            ["product_id"] = product == 0 ? (JToken)false : product,
            ["quantity"] = qty,
            ["uom_id"] = uom == 0 ? (JToken)false : uom,
            ["price_unit"] = price,
            ["discount"] = discount,
            ["invoice_line_tax_ids"] = new JArray(taxes),
            ["account_id"] = account,
            ["sale_line_ids"] = new JArray(saleLine),
            ["sequence"] = 10,
        };

        #endregion
    }
}
