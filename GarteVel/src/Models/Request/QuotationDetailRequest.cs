/*
 * Builds JSON-RPC 2.0 request bodies, returned as indented JSON strings, for quotations and the
 * records around them. These cover reading quotations and order lines, looking up customers, price
 * lists, products, taxes and attributes, fetching defaults, recomputing lines and totals through
 * onchange, creating invoices and listing terms. Most builders wrap a params object of model,
 * method, positional args and kwargs in the same envelope, with jsonrpc set to 2.0 and method set
 * to call. Lookups use name_search with everything in kwargs. Reads pass [ids, field names], and
 * onchange calls pass an empty id list, current values, the changed field and a per-field spec.
 * The model and fields properties are overwritten by builders that set them, so they describe the
 * last such request built.
 */
using System;
using System.Collections.Generic;
using GarteVel;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace GarteVel.Models.Request
{
    /// <summary>
    /// Stateless apart from model and fields, so one instance can build any number of payloads in
    /// any order; each call assembles a fresh JObject tree and serialises it, and nothing is sent
    /// from here.
    /// </summary>
    public class QuotationDetailRequest
    {
        public QuotationDetailRequest()
        {
        }
        /// <summary>
        /// Written as a side effect by most builders just before it goes into the params object;
        /// the invoice, totals and terms builders leave it untouched, so its value after a call is
        /// not a reliable record of which request was built.
        /// </summary>
        public string model { get; set; }
        /// <summary>
        /// Only QuotationPayload, OrderLinePayload, QuotationDefaultPayload and
        /// QuotationCustomerOnchangePayload assign it; every other builder leaves whatever the
        /// previous one of those stored.
        /// </summary>
        public string[] fields { get; set; }

        /// <summary>
        /// Produces a read of one sale.order record: params.args is [[quotationId], [field
        /// names...]] and kwargs is an empty object, so the server receives the record id list and
        /// the field list positionally.
        /// </summary>
        public string QuotationPayload(int quotationId)
        {
            // Every builder starts from this same envelope; the request-specific part is only the
            // params object added at the end.
            var requestParams = new Newtonsoft.Json.Linq.JObject();
            requestParams.Add("jsonrpc", "2.0");
            requestParams.Add("method", "call");

            model = "sale.order";

            // The static configuration flag decides whether terms_conditions is requested, so the
            // caller must expect that key in the result only when the flag is on.
            if (GarteVel.Helpers.Configuration.IsTearmsandConduction)
            {
                // With the flag on the list has 32 names; the branch below sends the same 31
                // without terms_conditions, so any change to the shared part has to be made in
                // both lists.
                fields = new string[] { "name", "state", "warehouse_id", "company_id", "partner_id", "pricelist_id", "payment_term_id", "date_order", "partner_invoice_id", "partner_shipping_id", "display_name", "message_ids", "validity_date",
            "confirmation_date", "tag_ids", "order_line", "message_follower_ids", "amount_untaxed", "amount_tax", "amount_total", "activity_ids", "picking_policy", "user_id", "team_id", "client_order_ref", "note", "invoice_status", "fiscal_position_id", "round_off_value", "apply_round_off", "branch_id","terms_conditions"};

            }
            else
            {
                fields = new string[] { "name", "state", "warehouse_id", "company_id", "partner_id", "pricelist_id", "payment_term_id", "date_order", "partner_invoice_id", "partner_shipping_id", "display_name", "message_ids", "validity_date",
            "confirmation_date", "tag_ids", "order_line", "message_follower_ids", "amount_untaxed", "amount_tax", "amount_total", "activity_ids", "picking_policy", "user_id", "team_id", "client_order_ref", "note", "invoice_status", "fiscal_position_id", "round_off_value", "apply_round_off", "branch_id" };
            }

            var dataParams = new JArray();

            var ids = new JArray();
            // A single id still goes inside its own array because read takes a list of ids as its
            // first positional argument; the result comes back as a one-element list.
            ids.Add(quotationId);

            dataParams.Add(ids);

            var Fields = new JArray();
            // Passing the string array goes through JContainer.Add(object), which adds each
            // element, so Fields becomes a flat list of names rather than a nested array.
            Fields.Add(fields);
            dataParams.Add(Fields);

            var args = new JObject();
            args.Add("model", model);
            args.Add("method", "read");
            args.Add("args", dataParams);
            // Read needs no keyword options here, but the key is still sent as an empty object to
            // keep the params shape uniform.
            args.Add("kwargs", new JObject());

            requestParams.Add("params", args);

            // JToken.ToString() emits indented JSON; callers receive text, not the token tree.
            return requestParams.ToString();

        }
        /// <summary>
        /// Reads several sale.order.line records at once: args is [[id1, id2, ...], [field names]],
        /// so one request fetches all lines of a quotation, for example ids 7 and 9 give
        /// [[7,9],[...]].
        /// </summary>
        public string OrderLinePayload(List<int> orderline)
        {
            var requestParams = new Newtonsoft.Json.Linq.JObject();
            requestParams.Add("jsonrpc", "2.0");
            requestParams.Add("method", "call");

            model = "sale.order.line";

            // The line fields include the alternate quantity, per-square-foot price, fixed
            // discount and attribute values that the update builders below also send, so a field
            // renamed here usually has to be renamed there too.
            fields = new string[] { "order_line", "name", "product_uom_qty", "qty_delivered", "product_id", "price_unit",
            "price_subtotal", "tax_id", "discount", "discount_fixed", "price_total", "product_uom", "discount_amount", "discount2", "product_tmpl_id", "attribute_value_ids",
            "product_uom_qty2", "price_unit_per_sq_ft", "amount_round_off" };

            var dataParams = new JArray();
            var ids = new JArray();
            // The int array is added element by element, giving a flat id list; an empty list
            // sends [] and a null list throws at ToArray.
            ids.Add(orderline.ToArray());

            dataParams.Add(ids);

            var Fields = new JArray();
            Fields.Add(fields);
            dataParams.Add(Fields);

            var args = new JObject();
            args.Add("model", model);
            args.Add("method", "read");
            args.Add("args", dataParams);
            args.Add("kwargs", new JObject());

            requestParams.Add("params", args);

            return requestParams.ToString();

        }
        /// <summary>
        /// Builds a res.partner name_search with an empty name and every option in kwargs. A
        /// customer domain is added only for the quotation screen when branches are shown.
        /// </summary>
        public string GetCustomerPayload(Boolean isFromQuotation = false)
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "res.partner";
            var dataParams = new JArray();
            var args = new JObject
            {
                { "name", "" }
            };

            // The non-short-circuit & evaluates both operands, and the filter applies only when
            // both are true; e.g. IsBranchShow true and isFromQuotation false gives kwargs
            // {name:"", limit:0} with no args key.
            if (GarteVel.Helpers.Configuration.IsBranchShow & isFromQuotation)
            {
                var arrCondition = new JArray();
                arrCondition.Add("customer");
                arrCondition.Add("=");
                arrCondition.Add(true);

                var arrOrderCondition = new JArray();
                arrOrderCondition.Add(arrCondition);
                // The domain is a list of terms, so the single [customer, =, true] triple is
                // wrapped in an outer array before being added.
                args.Add("args", arrOrderCondition);
            }

            // Limit is added after the optional domain, so the kwargs key order is name, args,
            // limit when filtered and name, limit otherwise.
            args.Add("limit", 0);
            var agrs = new JObject();
            agrs.Add("model", model);
            agrs.Add("method", "name_search");
            // The positional args list stays empty because name, domain and limit all travel as
            // keyword arguments.
            agrs.Add("args", dataParams);
            agrs.Add("kwargs", args);

            requestParams.Add("params", agrs);
            return requestParams.ToString();
        }

        /// <summary>
        /// Plain product.pricelist name_search: empty name, limit 0, no domain, and an empty
        /// positional args array.
        /// </summary>
        public string PriceListPayload()
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "product.pricelist";
            var dataParams = new JArray();
            var args = new JObject
            {
                { "name", "" },
                { "limit", 0 }
            };
            var agrs = new JObject();
            agrs.Add("model", model);
            agrs.Add("method", "name_search");
            agrs.Add("args", dataParams);
            agrs.Add("kwargs", args);

            requestParams.Add("params", agrs);
            return requestParams.ToString();
        }

        /// <summary>
        /// Same shape as the price list lookup, aimed at account.payment.term.
        /// </summary>
        public string PaymentTermPayload()
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "account.payment.term";
            var dataParams = new JArray();
            var args = new JObject
            {
                { "name", "" },
                { "limit", 0 }
            };
            var agrs = new JObject();
            agrs.Add("model", model);
            agrs.Add("method", "name_search");
            agrs.Add("args", dataParams);
            agrs.Add("kwargs", args);

            requestParams.Add("params", agrs);
            return requestParams.ToString();
        }

        /// <summary>
        /// Same name_search shape for account.fiscal.position, with no domain.
        /// </summary>
        public string fiscalPositionPayload()
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "account.fiscal.position";
            var dataParams = new JArray();
            var args = new JObject
            {
                { "name", "" },
                { "limit", 0 }
            };
            var agrs = new JObject();
            agrs.Add("model", model);
            agrs.Add("method", "name_search");
            agrs.Add("args", dataParams);
            agrs.Add("kwargs", args);

            requestParams.Add("params", agrs);
            return requestParams.ToString();
        }

        /// <summary>
        /// Looks up product.product records by name_search. Without a masterDomain it filters on
        /// sale_ok = true; with one it uses the caller's first domain entry instead, and the two
        /// cases never combine.
        /// </summary>
        public string ProductPayload(MasterDomain masterDomain = null, bool isBranch = false,List<int> productBranchID = null )
        {
            var requestParams = new Newtonsoft.Json.Linq.JObject();
            requestParams.Add("jsonrpc", "2.0");
            requestParams.Add("method", "call");

            model = "product.product";

            var dataParams = new JArray();

            var productArg = new JObject
            {
                { "name", "" },
                { "limit", 0 }
            };
            var newArg = new JArray();
            var arrCondition = new JArray();

            // Default domain [[sale_ok, =, true]] built as one triple inside the outer domain
            // array.
            if (masterDomain == null)
            {
                arrCondition.Add("sale_ok");
                arrCondition.Add("=");
                arrCondition.Add(true);
                newArg.Add(arrCondition);
            }
            else
            {
                // Only the first entry of masterDomain.ProductsId is used, and an empty list
                // throws.
                newArg.Add(masterDomain.ProductsId[0]);
            }


            // The domain goes into kwargs as args, next to name and limit; the positional args
            // sent with the call stay empty.
            productArg.Add("args", newArg);

            var agrs = new JObject();
            agrs.Add("model", model);
            agrs.Add("method", "name_search");
            agrs.Add("args", dataParams);
            agrs.Add("kwargs", productArg);

            requestParams.Add("params", agrs);
            return requestParams.ToString();

        }


        /// <summary>
        /// Sale tax lookup whose domain has two terms, type_tax_use = sale and company_id = 1,
        /// which the server combines as both conditions. Unlike GetTaxPayload it sends no limit
        /// key.
        /// </summary>
        public string TaxesPayload()
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "account.tax";

            var dataParams = new JArray();

            var productArg = new JObject
            {
                { "name", "" }
            };
            var newArg = new JArray();
            var arrCondition = new JArray();
            arrCondition.Add("type_tax_use");
            arrCondition.Add("=");
            arrCondition.Add("sale");

            newArg.Add(arrCondition);

            var arrCondition2 = new JArray();
            arrCondition2.Add("company_id");
            arrCondition2.Add("=");
            arrCondition2.Add(1);
            // The second triple is appended to the same outer domain array, so the result is
            // [[type_tax_use,=,sale],[company_id,=,1]].
            newArg.Add(arrCondition2);
            productArg.Add("args", newArg);

            var agrs = new JObject();
            agrs.Add("model", model);
            agrs.Add("method", "name_search");
            agrs.Add("args", dataParams);
            agrs.Add("kwargs", productArg);

            requestParams.Add("params", agrs);
            return requestParams.ToString();

        }
        //ALT QTY Changes
        public string UpdateProductPayload(int productID, int pricelistID, double productQty,
            double productUnitPrice, double produtDiscount, double productDiscountFixeed, int UMO, double PriceUnit, string productArgs, bool isPriceUnit = false, double ALTQuantity = 0.00, int UMO2 = 0, string Multidiscount = "")
        {
            // Builds a sale.order.line onchange that recomputes a line after its product,
            // quantity, price or discount changes. productArgs names the field that changed.
            // isPriceUnit selects which spec object accompanies the values.
            var requestParams = new Newtonsoft.Json.Linq.JObject();
            requestParams.Add("jsonrpc", "2.0");
            requestParams.Add("method", "call");
            model = "sale.order.line";
            // The positional args end up as [line ids, current values, changed field name, field
            // spec], the order the onchange call reads them in.
            var dataParams = new JArray();

            var line_ids = new JArray();
            // An empty id list marks the line as not yet saved, so the server computes from the
            // values object alone.
            dataParams.Add(line_ids);

            var values = new JObject();
            values.Add("sequence", 10);
            // product_uom_qty carries the main quantity and product_uom_qty2 the alternate one;
            // ALTQuantity defaults to 0 when the caller has none.
            values.Add("product_uom_qty", productQty);
            //ALT QTY Changes
            values.Add("product_uom_qty2", ALTQuantity);
            // price_unit takes PriceUnit while price_unit_per_sq_ft takes productUnitPrice, so the
            // two prices come from different arguments and must not be swapped.
            values.Add("price_unit", PriceUnit);
            values.Add("price_unit_per_sq_ft", productUnitPrice);
            values.Add("discount", produtDiscount);
            values.Add("discount_fixed", productDiscountFixeed);
            values.Add("product_id", productID);
            values.Add("name", "");
            // Subtotal, discount amount and total are sent as 0 because the server recomputes
            // them; their new values come back in the onchange result.
            values.Add("price_subtotal", 0);
            values.Add("discount_amount", 0);
            values.Add("price_total", 0);
            // UMO is the unit for the main quantity and UMO2 for the alternate quantity; UMO2
            // defaults to 0.
            values.Add("product_uom", UMO);
            //ALT QTY Changes
            values.Add("product_uom_qty2_uom", UMO2);
            // Case-insensitive test against the lowered text of true and false: TRUE or false
            // become JSON booleans, while anything else, such as 10+5 or the default empty string,
            // is sent as the raw string. A null Multidiscount throws at ToLower.
            if (Multidiscount.ToLower() == true.ToString().ToLower() ||
                Multidiscount.ToLower() == false.ToString().ToLower())
            {
                values.Add("discount2", Multidiscount.ToLower() == true.ToString().ToLower() ? true : false);
            }
            else
            {
                values.Add("discount2", Multidiscount);
            }

            // tax_id is sent as [[6, false, []]], the set-replace form for a many-to-many field
            // with an empty id list, so the line starts with no taxes and the server fills them
            // in.
            var taxes = new JArray();

            var taxitem = new JArray();
            taxitem.Add(6);
            taxitem.Add(false);
            var liitems = new JArray();

            taxitem.Add(liitems);
            taxes.Add(taxitem);
            values.Add("tax_id", taxes);

            // The parent order is sent as a nested object so the onchange can price against
            // pricelistID; partner_id and amount_tax are placeholders of 0.
            var order_id = new JObject();
            order_id.Add("pricelist_id", pricelistID);
            order_id.Add("amount_tax", 0);
            order_id.Add("partner_id", 0);

            values.Add("order_id", order_id);

            dataParams.Add(values);

            // Spec for the ordinary case, flagging each line field with 1 or an empty string; it
            // includes discount2 but not product_uom_qty2_uom.
            var productValues = new JObject();
            productValues.Add("sequence", "");
            productValues.Add("product_id", "1");
            productValues.Add("name", "");
            productValues.Add("product_uom_qty", "1");
            //ALT QTY Changes
            productValues.Add("product_uom_qty2", "1");
            productValues.Add("product_uom", "1");
            productValues.Add("price_unit", "1");
            productValues.Add("price_unit_per_sq_ft", "1");
            productValues.Add("tax_id", "1");
            productValues.Add("discount", "1");
            productValues.Add("discount_fixed", "1");
            productValues.Add("price_subtotal", "");
            productValues.Add("discount_amount", "");
            productValues.Add("price_total", "1");
            productValues.Add("discount2", "1");

            // The price-unit spec drops discount2 and adds product_uom_qty2_uom as false; the rest
            // of the payload is identical in both branches.
            if (isPriceUnit)
            {
                var productValuesPriceUnit = new JObject();
                productValuesPriceUnit.Add("sequence", "");
                productValuesPriceUnit.Add("product_id", "1");
                productValuesPriceUnit.Add("name", "");
                productValuesPriceUnit.Add("product_uom_qty", "1");
                productValuesPriceUnit.Add("product_uom", "1");
                //ALT QTY Changes
                productValuesPriceUnit.Add("product_uom_qty2", "1");
                productValuesPriceUnit.Add("price_unit", "1");
                productValuesPriceUnit.Add("price_unit_per_sq_ft", "1");
                productValuesPriceUnit.Add("tax_id", "1");
                productValuesPriceUnit.Add("discount", "1");
                productValuesPriceUnit.Add("discount_fixed", "1");
                productValuesPriceUnit.Add("price_subtotal", "");
                productValuesPriceUnit.Add("price_total", "1");
                productValuesPriceUnit.Add("product_uom_qty2_uom", false);
                productValuesPriceUnit.Add("discount_amount", "");
                // productArgs is inserted as the third positional argument, the changed-field
                // name, before the spec; passing anything other than a field name changes which
                // onchange the server runs.
                dataParams.Add(productArgs);
                dataParams.Add(productValuesPriceUnit);
            }
            else
            {
                dataParams.Add(productArgs);
                dataParams.Add(productValues);
            }

            var args = new JObject();
            args.Add("model", model);
            args.Add("method", "onchange");
            args.Add("args", dataParams);
            args.Add("kwargs", new JObject());

            requestParams.Add("params", args);
            return requestParams.ToString();
        }

        /// <summary>
        /// Onchange for a new sale.order.line when the branch is chosen: the values hold sequence
        /// 10, quantity 1 and an order_id object carrying branchid, and the changed fields are
        /// given as a list.
        /// </summary>
        public string ProductbranchOnchangePayload(int branchid)
        {
            var requestParams = new Newtonsoft.Json.Linq.JObject();
            requestParams.Add("jsonrpc", "2.0");
            requestParams.Add("method", "call");

            model = "sale.order.line";
            // Here dataParams is the params object itself, so args, model, method and kwargs are
            // added directly to it.
            var dataParams = new Newtonsoft.Json.Linq.JObject();

            var productUMO = new JArray();

            var args = new JArray();
            args.Add(productUMO);

            var the_new_values = new Newtonsoft.Json.Linq.JObject();

            the_new_values.Add("sequence", 10);
            the_new_values.Add("product_uom_qty", 1);
            var ordervaluesmaster = new Newtonsoft.Json.Linq.JObject();
            ordervaluesmaster.Add("branch_id", branchid);

            // Nesting branch_id under order_id lets the line onchange see the parent order's
            // branch without a saved order.
            the_new_values.Add("order_id", ordervaluesmaster);
            args.Add(the_new_values);
            // cell_field
            var modifiedfield = new JArray();
            modifiedfield.Add("sequence");
            modifiedfield.Add("product_id");
            modifiedfield.Add("product_uom_qty");
            // Three names are sent as the changed-field argument in one array, so a single call
            // triggers the onchanges of sequence, product and quantity together.
            args.Add(modifiedfield);

            // Spec for those same three fields; sequence carries an empty flag and the other two
            // carry 1.
            var fieldvalue = new Newtonsoft.Json.Linq.JObject();
            fieldvalue.Add("sequence", "");
            fieldvalue.Add("product_id", "1");
            fieldvalue.Add("product_uom_qty", "1");
            args.Add(fieldvalue);

            dataParams.Add("args", args);
            dataParams.Add("model", "sale.order.line");
            dataParams.Add("method", "onchange");
            dataParams.Add("kwargs", new JObject());

            requestParams.Add("params", dataParams);
            return requestParams.ToString();


        }

        /// <summary>
        /// Searches account.account by empty name with the domain [[deprecated, =, false]], so
        /// deprecated accounts are left out of the list; limit 0 travels alongside in kwargs.
        /// </summary>
        public string GetIncomePayload()
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "account.account";
            var dataParams = new JArray();
            var args = new JObject
            {
                { "name", "" },
                { "limit", 0 }
            };

            var arrArgsCondition = new JArray();

            // Collection initialiser builds the one triple; it is then wrapped in arrArgsCondition
            // to form a one-term domain.
            var arrCondition = new JArray
            {
                ("deprecated"),
                ("="),
                (false)
            };
            arrArgsCondition.Add(arrCondition);
            args.Add("args", arrArgsCondition);
            var agrs = new JObject();
            agrs.Add("model", model);
            agrs.Add("method", "name_search");
            agrs.Add("args", dataParams);
            agrs.Add("kwargs", args);

            requestParams.Add("params", agrs);
            return requestParams.ToString();
        }

        /// <summary>
        /// Sale tax lookup with only the type_tax_use = sale term and limit 0, without
        /// TaxesPayload's company term.
        /// </summary>
        public string GetTaxPayload()
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "account.tax";
            var dataParams = new JArray();
            var args = new JObject
            {
                { "name", "" },
                { "limit", 0 }
            };

            var arrArgsCondition = new JArray();

            var arrCondition = new JArray
            {
                ("type_tax_use"),
                ("="),
                ("sale")
            };
            arrArgsCondition.Add(arrCondition);
            args.Add("args", arrArgsCondition);

            var agrs = new JObject();
            agrs.Add("model", model);
            agrs.Add("method", "name_search");
            agrs.Add("args", dataParams);
            agrs.Add("kwargs", args);

            requestParams.Add("params", agrs);
            return requestParams.ToString();
        }

        /// <summary>
        /// Asks sale.advance.payment.inv for default_get over six fields; kwargs is an empty object
        /// and args holds the field-name list as its only positional element.
        /// </summary>
        public string GetInvoiceDefaultPayload()
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            var dataParams = new Newtonsoft.Json.Linq.JObject();

            var args = new JArray();
            // These names are the fields whose defaults come back; anything needed from the
            // defaults must be listed here.
            var arrVal = new JArray { "count", "advance_payment_method", "product_id", "amount", "deposit_account_id", "deposit_taxes_id" };

            args.Add(arrVal);

            var paramsval = new Newtonsoft.Json.Linq.JObject();
            paramsval.Add("model", "sale.advance.payment.inv");
            paramsval.Add("method", "default_get");
            paramsval.Add("kwargs", dataParams);
            paramsval.Add("args", args);

            requestParams.Add("params", paramsval);
            return requestParams.ToString();
        }
        /// <summary>
        /// Builds the create call for a sale.advance.payment.inv record from the request model plus
        /// deposit taxes. The context ties the record to the quotation through active_model,
        /// active_id and active_ids.
        /// </summary>
        public string CreateInvoicePayloadRecoard(CreateQuotationInvoiceRequestModel requestModel, int quotationID)
        {
            var requestParams = new Newtonsoft.Json.Linq.JObject();
            requestParams.Add("jsonrpc", "2.0");
            requestParams.Add("method", "call");


            var args_first_new = new JArray();
            // The model is serialised and re-parsed into a JObject so extra keys can be added;
            // JObject.Parse throws if the serialised text is not a JSON object.
            var args_first_new_last = Newtonsoft.Json.Linq.JObject.Parse(JsonExtension.Serialize(requestModel));

            var arrOrderArr = new JArray();
            // [6, 0, ids] is the set-replace form for the many-to-many deposit_taxes_id, built
            // here with 0 where other builders use false.
            var arrOrder = new JArray
            {
                (6),
                (0)
            };
            var arrTaxId = new Newtonsoft.Json.Linq.JArray();

            // A null or empty TaxIds list leaves the id array empty, giving deposit_taxes_id [[6,
            // 0, []]]; e.g. TaxIds 3 and 4 give [[6, 0, [3, 4]]].
            if (requestModel.TaxIds != null && requestModel.TaxIds.Count > 0)
            {
                foreach (var item in requestModel.TaxIds)
                {
                    arrTaxId.Add(item);
                }
            }
            arrOrder.Add(arrTaxId);
            arrOrderArr.Add(arrOrder);

            // JObject.Add throws if the serialised model already holds a deposit_taxes_id
            // property, so the model must not serialise one under that name.
            args_first_new_last.Add("deposit_taxes_id", arrOrderArr);

            // create takes a list of value dictionaries, so the single record's values are wrapped
            // in an array.
            args_first_new.Add(args_first_new_last);

            var context = new JObject();
            var new_content = new JObject();
            new_content.Add("active_model", "sale.order");
            new_content.Add("active_id", quotationID);
            var active_ids = new Newtonsoft.Json.Linq.JArray();
            active_ids.Add(quotationID);
            new_content.Add("active_ids", active_ids);
            // The context sits under kwargs.context here, while CreateInvoicePayload passes the
            // same context object positionally.
            context.Add("context", new_content);

            var paramsval = new Newtonsoft.Json.Linq.JObject();
            paramsval.Add("model", "sale.advance.payment.inv");
            paramsval.Add("method", "create");
            paramsval.Add("kwargs", context);
            paramsval.Add("args", args_first_new);

            requestParams.Add("params", paramsval);
            return requestParams.ToString();
        }

        /// <summary>
        /// Calls create_invoices on the sale.advance.payment.inv record whose id is ResponceId, the
        /// model whose records CreateInvoicePayloadRecoard creates. requestModel is not read.
        /// </summary>
        public string CreateInvoicePayload(CreateQuotationInvoiceRequestModel requestModel, int quotationID, int ResponceId)
        {
            var requestParams = new Newtonsoft.Json.Linq.JObject();
            requestParams.Add("jsonrpc", "2.0");
            requestParams.Add("method", "call");

            var args_first_new = new JArray();

            var ResponceArr = new JArray
            {
                ResponceId
            };
            // The record id goes in its own array because the method is called on a list of
            // records.
            args_first_new.Add(ResponceArr);

            var args_second_object = new Newtonsoft.Json.Linq.JObject();

            var new_content = new JObject();
            new_content.Add("active_model", "sale.order");
            new_content.Add("active_id", quotationID);
            var active_ids = new Newtonsoft.Json.Linq.JArray();
            active_ids.Add(quotationID);
            new_content.Add("active_ids", active_ids);
            // The context object is appended as the second positional argument, and no kwargs key
            // is sent at all, unlike the other builders.
            args_first_new.Add(new_content);
            var paramsval = new Newtonsoft.Json.Linq.JObject();
            paramsval.Add("model", "sale.advance.payment.inv");
            paramsval.Add("method", "create_invoices");
            paramsval.Add("args", args_first_new);

            requestParams.Add("params", paramsval);
            return requestParams.ToString();
        }

        /// <summary>
        /// Gets sale.order defaults for a new quotation through default_get. The default customer
        /// is passed in the context, so defaults derived from the customer come back filled in.
        /// </summary>
        public string QuotationDefaultPayload(int custId = 0)
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            model = "sale.order";
            if (GarteVel.Helpers.Configuration.IsTearmsandConduction)
            {
                // These lists differ from QuotationPayload's: they omit round_off_value,
                // apply_round_off and branch_id and list partner_id twice, so the two methods
                // cannot share one list without changing the response.
                fields = new string[] { "name", "state", "warehouse_id", "company_id", "partner_id", "pricelist_id", "payment_term_id", "date_order", "partner_invoice_id", "partner_shipping_id", "display_name", "message_ids", "validity_date", "confirmation_date", "tag_ids", "order_line", "message_follower_ids", "amount_untaxed", "amount_tax", "amount_total", "activity_ids", "picking_policy", "user_id", "team_id", "client_order_ref", "note", "invoice_status", "fiscal_position_id", "partner_id", "terms_conditions" };

            }
            else
            {
                fields = new string[] { "name", "state", "warehouse_id", "company_id", "partner_id", "pricelist_id", "payment_term_id", "date_order", "partner_invoice_id", "partner_shipping_id", "display_name", "message_ids", "validity_date", "confirmation_date", "tag_ids", "order_line", "message_follower_ids", "amount_untaxed", "amount_tax", "amount_total", "activity_ids", "picking_policy", "user_id", "team_id", "client_order_ref", "note", "invoice_status", "fiscal_position_id", "partner_id" };
            }
            var args = new JArray();
            var Fields = new JArray();
            Fields.Add(fields);
            // args is [[field names]], one positional argument holding the flattened list.
            args.Add(Fields);
            var custObj = new JObject();
            // custId defaults to 0, so a call without a customer still sends default_partner_id as
            // 0.
            custObj.Add("default_partner_id", custId);
            var context = new JObject();
            context.Add("context", custObj);
            var agrs = new JObject();
            agrs.Add("model", model);
            agrs.Add("method", "default_get");
            agrs.Add("args", args);
            agrs.Add("kwargs", context);
            requestParams.Add("params", agrs);
            return requestParams.ToString();
        }

        /// <summary>
        /// Builds the sale.order onchange run when the customer changes, sending partnerId in the
        /// values and the listed order fields as the changed-field argument.
        /// </summary>
        public string QuotationCustomerOnchangePayload(int partnerId = 0)
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "sale.order";

            // These nine names, stored in the shared fields property, are what goes out as the
            // third positional argument below.
            fields = new string[] { "picking_ids", "partner_id", "partner_invoice_id", "partner_shipping_id", "pricelist_id", "currency_id", "payment_term_id", "transport_id", "picking_policy" };

            // Although named context, this object is sent as the current record values; only
            // partner_id carries a real value, and the others are fixed strings.
            var context = new JObject();
            context.Add("partner_id", partnerId);
            context.Add("partner_invoice_id", "");
            context.Add("partner_shipping_id", "1");
            context.Add("pricelist_id", "1");
            context.Add("currency_id", "1");
            context.Add("payment_term_id", "");
            context.Add("transport_id", "");
            // The dotted key addresses a field of the order lines, sent alongside the order's own
            // fields.
            context.Add("order_line.currency_id", "");

            var arrVal = new JObject();
            arrVal.Add("partner_id", "1");
            arrVal.Add("partner_invoice_id", "");
            arrVal.Add("partner_shipping_id", "1");
            arrVal.Add("pricelist_id", "1");
            arrVal.Add("currency_id", "1");
            arrVal.Add("payment_term_id", "");
            arrVal.Add("transport_id", "");
            arrVal.Add("order_line.currency_id", "");

            var args = new JArray();
            var IdsArr = new JArray();
            // The onchange arguments are sent positionally as args, like the other onchange
            // builders here.
            IdsArr.Add(new JArray());
            IdsArr.Add(context);
            // new JArray(fields) treats the string array as its params content, so the names are
            // added one by one as a flat list.
            IdsArr.Add(new JArray(fields));
            // The fourth positional argument, the spec, is sent empty here, unlike the line
            // onchange builders.
            IdsArr.Add(new JObject());

            args = IdsArr;

            var agrs = new JObject();
            agrs.Add("model", model);
            agrs.Add("method", "onchange");
            agrs.Add("args", args);
            agrs.Add("kwargs", new JObject());

            requestParams.Add("params", agrs);
            return requestParams.ToString();
        }
        /// <summary>
        /// Asks res.users whether the current user belongs to the multi-warehouse group, using
        /// has_group with the group name as the only positional argument and the user id in the
        /// context.
        /// </summary>
        public string QuotationWarehousePayload()
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" }
            };
            model = "res.users";
            var args = new JArray();
            // The group's external name is sent as a plain string in args, not wrapped in a domain
            // or id list.
            var groupList = new JArray
            {
                ("stock.group_stock_multi_warehouses")
            };


            var otherval = new JObject();
            var otherUserList = new JObject();
            // The uid comes from the stored Settings.UserId, so the answer describes whichever
            // user is saved there when the payload is built.
            otherUserList.Add("uid", GarteVel.Helpers.Settings.UserId);
            otherval.Add("context", otherUserList);

            var paramsval = new JObject();
            paramsval.Add("model", model);
            paramsval.Add("method", "has_group");
            paramsval.Add("args", groupList);
            paramsval.Add("kwargs", otherval);

            requestParams.Add("params", paramsval);

            return requestParams.ToString();
        }
        /// <summary>
        /// name_search on product.template restricted by the domain [[sale_ok, =, true]], the
        /// template-level counterpart of ProductPayload's default product search.
        /// </summary>
        public string MasterProductPayload()
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "product.template";
            var dataParams = new JArray();
            var args = new JObject
            {
                { "name", "" },
                { "limit", 0 }
            };
            var arrArgsCondition = new JArray();
            var arrCondition = new JArray
            {
                ("sale_ok"),
                ("="),
                (true)
            };
            arrArgsCondition.Add(arrCondition);

            args.Add("args", arrArgsCondition);
            var agrs = new JObject();
            agrs.Add("model", model);
            agrs.Add("method", "name_search");
            agrs.Add("args", dataParams);
            agrs.Add("kwargs", args);

            requestParams.Add("params", agrs);
            return requestParams.ToString();
        }
        /// <summary>
        /// Onchange for a new order line when its product template is picked: values carry only
        /// product_tmpl_id, and the same name is the changed field and the single flagged key in
        /// the spec.
        /// </summary>
        public string UpdateMasterProductPayload(int masterproductID)
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "sale.order.line";
            var dataParams = new JArray();

            var the_importantvalues = new JObject();
            the_importantvalues.Add("product_tmpl_id", masterproductID);

            var cell_field = new JObject();
            cell_field.Add("product_tmpl_id", "1");

            // Positional order is empty id list, values, changed-field string, spec, matching the
            // other line onchange builders.
            dataParams.Add(new JArray());
            dataParams.Add(the_importantvalues);
            dataParams.Add("product_tmpl_id");
            dataParams.Add(cell_field);

            var args = new JObject();
            args.Add("model", model);
            args.Add("method", "onchange");
            args.Add("args", dataParams);
            args.Add("kwargs", new JObject());

            requestParams.Add("params", args);
            return requestParams.ToString();
        }
        /// <summary>
        /// name_search on product.attribute.value with an ilike operator and an empty name, so the
        /// caller's domain from attributevalues does the real filtering.
        /// </summary>
        public string AttributeValuePayload(List<List<object>> attributevalues)
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "product.attribute.value";
            var args = new JObject
            {
                { "name", "" }
            };

            var arrArg = new JArray();
            var arrCondition = new JArray();
            // Each inner list of attributevalues becomes one term of the domain and is expected
            // to be a domain triple.
            arrCondition.Add(attributevalues.Select(condition => JArray.FromObject(condition)));
            arrArg = arrCondition;
            args.Add("args", arrArg);
            // With an empty name the ilike operator matches every name, leaving only the domain to
            // narrow results.
            args.Add("operator", "ilike");
            args.Add("limit", 0);

            var agrs = new JObject();
            agrs.Add("model", model);
            agrs.Add("method", "name_search");
            // The domain goes into kwargs as args, while the positional args sent with the call
            // stay an empty array.
            agrs.Add("args", new JArray());
            agrs.Add("kwargs", args);

            requestParams.Add("params", agrs);
            return requestParams.ToString();
        }
        /// <summary>
        /// Onchange for a new line after its attribute values change. The chosen ids are sent as a
        /// set-replace command on attribute_value_ids, together with the template, so the server
        /// can resolve the matching product variant and line values.
        /// </summary>
        public string UpdateAttributeValuePayload(int masterproductID, List<int> _lstAttributeIds)
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "sale.order.line";
            var dataParams = new JArray();

            dataParams.Add(new JArray());

            // Builds [6, false, ids]; a null or empty _lstAttributeIds leaves ids empty, e.g. ids
            // 12 and 15 give [[6, false, [12, 15]]].
            var arrAttribute = new JArray
            {
                (6),
                (false)
            };
            var arrAttributeValue = new JArray();
            if (_lstAttributeIds != null && _lstAttributeIds.Count > 0)
            {
                foreach (var item in _lstAttributeIds)
                {
                    arrAttributeValue.Add(item);
                }
            }
            arrAttribute.Add(arrAttributeValue);
            var arrAttributeMain = new JArray();
            arrAttributeMain.Add(arrAttribute);

            // A full line of neutral starting values, with quantity 1, prices 0 and false for the
            // product, name and units, so the onchange result supplies them.
            var the_imortantvalues = new JObject();
            the_imortantvalues.Add("product_tmpl_id", masterproductID);
            the_imortantvalues.Add("attribute_value_ids", arrAttributeMain);
            the_imortantvalues.Add("sequence", 0);
            the_imortantvalues.Add("product_updatable", true);
            the_imortantvalues.Add("product_uom_qty2", 1);
            the_imortantvalues.Add("product_uom_qty", 1);
            the_imortantvalues.Add("qty_delivered", 0);
            the_imortantvalues.Add("price_unit_per_sq_ft", 0);
            the_imortantvalues.Add("price_unit", 0);
            the_imortantvalues.Add("discount", 0);
            the_imortantvalues.Add("qty_delivered_updateable", false);
            the_imortantvalues.Add("product_id", false);
            the_imortantvalues.Add("name", false);
            the_imortantvalues.Add("product_uom_qty2_uom", false);
            the_imortantvalues.Add("qty_invoiced", 0);
            the_imortantvalues.Add("qty_to_invoice", 0);
            the_imortantvalues.Add("product_uom", false);

            dataParams.Add(the_imortantvalues);
            //Attribute values field
            dataParams.Add("attribute_value_ids");


            // Spec covering every line field the response may return, flagged 1 or empty; it
            // includes layout, route, analytic tag and currency fields not present in the values.
            var production_value_tobefilled = new JObject();
            production_value_tobefilled.Add("product_tmpl_id", "1");
            production_value_tobefilled.Add("attribute_value_ids", "1");
            production_value_tobefilled.Add("product_id", "1");
            production_value_tobefilled.Add("sequence", "");
            production_value_tobefilled.Add("product_updatable", "");
            production_value_tobefilled.Add("layout_category_id", "");
            production_value_tobefilled.Add("name", "");
            production_value_tobefilled.Add("product_uom_qty2", "1");
            production_value_tobefilled.Add("product_uom_qty2_uom", "");
            production_value_tobefilled.Add("product_uom_qty", "1");
            production_value_tobefilled.Add("qty_delivered", "1");
            production_value_tobefilled.Add("qty_invoiced", "1");
            production_value_tobefilled.Add("qty_to_invoice", "1");
            production_value_tobefilled.Add("product_uom", "1");
            production_value_tobefilled.Add("analytic_tag_ids", "");
            production_value_tobefilled.Add("price_unit_per_sq_ft", "1");
            production_value_tobefilled.Add("route_id", "1");
            production_value_tobefilled.Add("price_unit", "1");
            production_value_tobefilled.Add("tax_id", "1");
            production_value_tobefilled.Add("discount_fixed", "1");
            production_value_tobefilled.Add("discount", "1");
            production_value_tobefilled.Add("discount2", "1");
            production_value_tobefilled.Add("discount_amount", "");
            production_value_tobefilled.Add("price_subtotal", "");
            production_value_tobefilled.Add("price_total", "1");
            production_value_tobefilled.Add("qty_delivered_updateable", "");
            production_value_tobefilled.Add("state", "1");
            production_value_tobefilled.Add("invoice_status", "1");
            production_value_tobefilled.Add("customer_lead", "");
            production_value_tobefilled.Add("currency_id", "");

            dataParams.Add(production_value_tobefilled);

            var args = new JObject();
            args.Add("model", model);
            args.Add("method", "onchange");
            args.Add("args", dataParams);
            args.Add("kwargs", new JObject());

            requestParams.Add("params", args);
            return requestParams.ToString();
        }
        /// <summary>
        /// Recomputes a line after its per-square-foot price changes, using price_unit_per_sq_ft as
        /// the changed field. price_unit is sent as 0, and UOMId serves as both the main and the
        /// alternate unit.
        /// </summary>
        public string UpdateUnitPricePayload(int productID, int pricelistID, double productQty,
            double productUnitPrice, double produtDiscount, double productDiscountFixeed, int UOMId, double ALTQuantity = 0.00, string discount2 = "")
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "sale.order.line";
            var dataParams = new JArray();

            var line_ids = new JArray();
            dataParams.Add(line_ids);

            var values = new JObject();
            values.Add("product_updatable", true);
            values.Add("product_uom_qty", productQty);
            values.Add("product_uom_qty2", ALTQuantity);
            // Sending 0 for price_unit leaves the per-square-foot price as the only price input,
            // so the server derives price_unit from it.
            values.Add("price_unit", 0);
            values.Add("price_unit_per_sq_ft", productUnitPrice);
            values.Add("discount", produtDiscount);
            // discount2 is passed as the raw string, without the true/false-to-boolean conversion
            // used by UpdateProductPayload and the totals builders.
            values.Add("discount2", discount2);
            values.Add("discount_fixed", productDiscountFixeed);
            values.Add("product_id", productID);
            values.Add("price_subtotal", 0);
            values.Add("discount_amount", 0);
            // The same UOMId fills product_uom_qty2_uom and product_uom, so the alternate quantity
            // is expressed in the main unit.
            values.Add("product_uom_qty2_uom", UOMId);
            values.Add("product_uom", UOMId);
            values.Add("price_total", 0);
            values.Add("currency_id", false);

            // Partner and pricelist are sent as false, so this onchange runs without the order's
            // pricelist.
            var order_id = new JObject();
            order_id.Add("partner_id", false);
            order_id.Add("pricelist_id", false);
            values.Add("order_id", order_id);

            var taxes = new JArray();

            var taxitem = new JArray();
            taxitem.Add(6);
            taxitem.Add(false);
            var liitems = new JArray();

            taxitem.Add(liitems);
            taxes.Add(taxitem);
            values.Add("tax_id", taxes);
            dataParams.Add(values);

            // The changed-field argument sits between the values and the spec, as in the other
            // line onchange payloads.
            dataParams.Add("price_unit_per_sq_ft");

            var productValues = new JObject();
            productValues.Add("product_updatable", "");
            productValues.Add("product_id", "1");
            productValues.Add("product_uom_qty2", "1");
            productValues.Add("product_uom_qty2_uom", "");
            productValues.Add("product_uom_qty", "1");
            productValues.Add("product_uom", "1");
            productValues.Add("analytic_tag_ids", "");
            productValues.Add("price_unit_per_sq_ft", "1");
            productValues.Add("price_unit", "1");
            productValues.Add("tax_id", "1");
            productValues.Add("discount_fixed", "1");
            productValues.Add("discount", "1");
            productValues.Add("discount2", "1");
            productValues.Add("discount_amount", "");
            productValues.Add("price_subtotal", "");
            productValues.Add("price_total", "1");
            productValues.Add("currency_id", "");

            dataParams.Add(productValues);

            var args = new JObject();
            args.Add("model", model);
            args.Add("method", "onchange");
            args.Add("args", dataParams);
            args.Add("kwargs", new JObject());

            requestParams.Add("params", args);
            return requestParams.ToString();
        }

        /// <summary>
        /// Recomputes a line after discount2 changes. Apart from the changed field, it differs from
        /// UpdateUnitPricePayload in sending the caller's priceunit instead of 0 and adding an
        /// order-level discount of 0.
        /// </summary>
        public string UpdateMultiDiscountPayload(int productID, int pricelistID, double productQty,
         double productUnitPrice, double produtDiscount, double productDiscountFixeed, int UOMId, double ALTQuantity = 0.00, string MultiDiscount = "", double priceunit = 0.00)
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "sale.order.line";
            var dataParams = new JArray();


            var line_ids = new JArray();
            dataParams.Add(line_ids);

            var values = new JObject();
            values.Add("product_updatable", true);
            values.Add("product_uom_qty", productQty);
            values.Add("product_uom_qty2", ALTQuantity);
            values.Add("price_unit", priceunit);
            values.Add("price_unit_per_sq_ft", productUnitPrice);
            values.Add("discount", produtDiscount);
            values.Add("discount_fixed", productDiscountFixeed);
            // MultiDiscount goes out unchanged as a string, so a value such as true is sent as
            // text here, not as a boolean.
            values.Add("discount2", MultiDiscount);
            values.Add("product_id", productID);
            values.Add("price_subtotal", 0);
            values.Add("discount_amount", 0);
            values.Add("product_uom_qty2_uom", UOMId);
            values.Add("product_uom", UOMId);
            values.Add("price_total", 0);
            values.Add("currency_id", false);

            var order_id = new JObject();
            order_id.Add("partner_id", false);
            order_id.Add("pricelist_id", false);
            // The parent order carries a discount of 0 alongside false partner and pricelist.
            order_id.Add("discount", 0);
            values.Add("order_id", order_id);

            var taxes = new JArray();

            var taxitem = new JArray();
            taxitem.Add(6);
            taxitem.Add(false);
            var liitems = new JArray();

            taxitem.Add(liitems);
            taxes.Add(taxitem);
            values.Add("tax_id", taxes);
            dataParams.Add(values);

            // discount2 as the changed field makes the server run the onchange for that field
            // against the values above.
            dataParams.Add("discount2");

            // Same spec as UpdateUnitPricePayload plus product_tmpl_id.
            var productValues = new JObject();
            productValues.Add("product_updatable", "");
            productValues.Add("product_tmpl_id", "1");
            productValues.Add("product_id", "1");
            productValues.Add("product_uom_qty2", "1");
            productValues.Add("product_uom_qty2_uom", "");
            productValues.Add("product_uom_qty", "1");
            productValues.Add("product_uom", "1");
            productValues.Add("analytic_tag_ids", "");
            productValues.Add("price_unit_per_sq_ft", "1");
            productValues.Add("price_unit", "1");
            productValues.Add("tax_id", "1");
            productValues.Add("discount_fixed", "1");
            productValues.Add("discount", "1");
            productValues.Add("discount2", "1");
            productValues.Add("discount_amount", "");
            productValues.Add("price_subtotal", "");
            productValues.Add("price_total", "1");
            productValues.Add("currency_id", "");

            dataParams.Add(productValues);

            var args = new JObject();
            args.Add("model", model);
            args.Add("method", "onchange");
            args.Add("args", dataParams);
            args.Add("kwargs", new JObject());

            requestParams.Add("params", args);
            return requestParams.ToString();
        }
        /// <summary>
        /// Reads display_name for the given product.attribute.value ids, e.g. ids 4 and 8 give args
        /// [[4, 8], [display_name]]. A null list throws at Count, and an empty one sends [].
        /// </summary>
        public string AttributesIDPayload(List<int> AttributeId)
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "product.attribute.value";
            var dataParams = new JArray();
            var idsVal = new JArray();
            for (int i = 0; i < AttributeId.Count; i++)
            {
                idsVal.Add(AttributeId[i]);
            }
            dataParams.Add(idsVal);

            // Only display_name is requested, so the result holds each id with its display name
            // and nothing else.
            var arrCondition1 = new JArray
            {
                ("display_name")
            };
            dataParams.Add(arrCondition1);

            var args = new JObject();
            args.Add("model", model);
            args.Add("method", "read");
            args.Add("args", dataParams);
            args.Add("kwargs", new JObject());

            requestParams.Add("params", args);
            return requestParams.ToString();
        }

        /// <summary>
        /// Runs a sale.order onchange on order_line to get the order totals for the lines being
        /// edited. Each line goes in as a create command, and the totals come back in the onchange
        /// result. PriceListId is not read.
        /// </summary>
        public string OrderLineAmountCountingPayload(List<OrderLineModel> lstorderLines, int PriceListId)
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            // This dataParams is the params object itself; model, method, args and kwargs are
            // added to it at the end.
            var dataParams = new JObject();

            var saleorder_line = new JArray();
            // The empty first positional argument is the order id list, so the order is treated as
            // unsaved.
            saleorder_line.Add(new JArray());

            var ordervaluesmaster = new JObject();
            var arrOrders = new JArray();

            foreach (var Quoitem in lstorderLines)
            {
                var orderval = new JObject();
                // Each line becomes [0, 0, values], the create form for a one-to-many entry, so
                // every line is sent as new and none refers to a stored line id.
                var arrOrder = new JArray
                {
                    (0),
                    (0)
                };
                orderval.Add("sequence", 10);
                orderval.Add("product_uom_qty", Quoitem.ProductUOMQty);
                //Price Unit Changes
                orderval.Add("price_unit", Quoitem.PriceUnit);
                orderval.Add("discount", Quoitem.Discount);
                orderval.Add("discount_fixed", Quoitem.DiscountFixed);
                orderval.Add("product_id", Quoitem.ProductId);
                orderval.Add("name", Quoitem.Name);
                orderval.Add("layout_category_id", false);
                orderval.Add("route_id", false);
                orderval.Add("product_uom", Quoitem.UOMId);
                orderval.Add("price_unit_per_sq_ft", Quoitem.PriceUnitPerSqFt);
                orderval.Add("product_tmpl_id", Quoitem.MasterProductId);

                // The same true/false test as in UpdateProductPayload: case-insensitive true or
                // false become booleans, and other text is sent as is. A null Discount2 throws at
                // ToLower.
                if (Quoitem.Discount2.ToLower() == true.ToString().ToLower() ||
                    Quoitem.Discount2.ToLower() == false.ToString().ToLower())
                {
                    orderval.Add("discount2", Quoitem.Discount2.ToLower() == true.ToString().ToLower() ? true : false);
                }
                else
                {
                    orderval.Add("discount2", Quoitem.Discount2);
                }
                orderval.Add("product_uom_qty2", Quoitem.ALTQuantity);
                orderval.Add("discount_amount", Quoitem.DiscountAmount);

                //Attribute Update Changes 
                var arrAttribute = new JArray
                {
                    (6),
                    (false)
                };
                var arrAttributeValue = new JArray();
                // Attribute_value_ids is read without a null check, so every line must carry a
                // list, possibly empty, which yields [[6, false, []]].
                for (int i = 0; i < Quoitem.Attribute_value_ids.Count; i++)
                {
                    arrAttributeValue.Add(Quoitem.Attribute_value_ids[i]);
                }
                arrAttribute.Add(arrAttributeValue);
                var arrAttributeMain = new JArray();
                arrAttributeMain.Add(arrAttribute);
                orderval.Add("attribute_value_ids", arrAttributeMain);

                // Analytic tags are always sent as the empty set [[6, false, []]], whatever the
                // line held.
                var arrAnalytic_tag = new JArray();
                var arrMainAnalytic_tag = new JArray();
                arrAnalytic_tag.Add(6);
                arrAnalytic_tag.Add(false);
                var analytic = new JArray();
                arrAnalytic_tag.Add(analytic);
                arrMainAnalytic_tag.Add(arrAnalytic_tag);
                orderval.Add("analytic_tag_ids", arrMainAnalytic_tag);

                var arrTax_id = new JArray();
                var arrMainTax_id = new JArray();
                arrTax_id.Add(6);
                arrTax_id.Add(false);
                var arrOrderTaxID = new JArray();
                // A null TaxId gives [[6, false, []]], while a list is flattened into the id
                // array, e.g. 2 and 5 give [[6, false, [2, 5]]].
                if (Quoitem.TaxId != null)
                {
                    arrOrderTaxID.Add(Quoitem.TaxId.ToArray());
                }
                arrTax_id.Add(arrOrderTaxID);
                arrMainTax_id.Add(arrTax_id);
                orderval.Add("tax_id", arrMainTax_id);

                arrOrder.Add(orderval);
                arrOrders.Add(arrOrder);
            }
            ordervaluesmaster.Add("order_line", arrOrders);

            // The totals start at zero, with only amount_untaxed numeric and the rest as strings,
            // and are recomputed by the server.
            ordervaluesmaster.Add("amount_untaxed", 0);
            ordervaluesmaster.Add("amount_after_discount", "0");
            ordervaluesmaster.Add("amount_tax", "0");
            ordervaluesmaster.Add("rounded_total", "0");
            ordervaluesmaster.Add("round_off_value", "0");
            ordervaluesmaster.Add("amount_total", "0");

            saleorder_line.Add(ordervaluesmaster);
            // order_line is the changed field, so the server reruns the totals onchange for the
            // whole line set.
            saleorder_line.Add("order_line");

            // The spec lists only the five total fields, which are the ones whose new values
            // matter to the caller.
            var fieldvalue = new Newtonsoft.Json.Linq.JObject();
            fieldvalue.Add("amount_untaxed", "");
            fieldvalue.Add("amount_after_discount", "");
            fieldvalue.Add("rounded_total", "");
            fieldvalue.Add("amount_total", "");
            fieldvalue.Add("amount_tax", "");
            saleorder_line.Add(fieldvalue);

            dataParams.Add("args", saleorder_line);
            dataParams.Add("model", "sale.order");
            dataParams.Add("method", "onchange");
            dataParams.Add("kwargs", new JObject());

            requestParams.Add("params", dataParams);
            return requestParams.ToString();
        }

        /// <summary>
        /// Same line encoding as OrderLineAmountCountingPayload, but it also sends each line's
        /// price_total and price_subtotal plus the order's current totals and round-off settings.
        /// The changed field is round_off_value, so the server recomputes the rounded amounts.
        /// </summary>
        public string OrderLineRoundOffAmountCountingPayload(List<OrderLineModel> lstorderLines, OrderlineCountingModelsub Quoitem)
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            var dataParams = new JObject();

            var saleorder_line = new JArray();
            saleorder_line.Add(new JArray());

            var ordervaluesmaster = new JObject();
            var arrOrders = new JArray();

            foreach (var item in lstorderLines)
            {
                var orderval = new JObject();
                var arrOrder = new JArray
                {
                    (0),
                    (0)
                };
                orderval.Add("sequence", 10);
                orderval.Add("product_uom_qty", item.ProductUOMQty);
                //Price Unit Changes
                orderval.Add("price_unit", item.PriceUnit);
                orderval.Add("price_unit_per_sq_ft", item.PriceUnitPerSqFt);
                orderval.Add("discount", item.Discount);
                orderval.Add("discount_fixed", item.DiscountFixed);
                orderval.Add("product_id", item.ProductId);
                orderval.Add("name", item.Name);
                orderval.Add("layout_category_id", false);
                orderval.Add("route_id", false);
                orderval.Add("product_uom", item.UOMId);
                orderval.Add("product_tmpl_id", item.MasterProductId);
                if (item.Discount2.ToLower() == true.ToString().ToLower() ||
                    item.Discount2.ToLower() == false.ToString().ToLower())
                {
                    orderval.Add("discount2", item.Discount2.ToLower() == true.ToString().ToLower() ? true : false);
                }
                else
                {
                    orderval.Add("discount2", item.Discount2);
                }
                orderval.Add("product_uom_qty2", item.ALTQuantity);
                orderval.Add("discount_amount", item.DiscountAmount);
                // Lines here carry their existing totals, unlike the plain totals builder, which
                // leaves them to the server.
                orderval.Add("price_total", item.PriceTotal);
                orderval.Add("price_subtotal", item.PriceSubtotal);

                //Attribute Update Changes
                var arrAttribute = new JArray
                {
                    (6),
                    (false)
                };
                var arrAttributeValue = new JArray();
                for (int i = 0; i < item.Attribute_value_ids.Count; i++)
                {
                    arrAttributeValue.Add(item.Attribute_value_ids[i]);
                }
                arrAttribute.Add(arrAttributeValue);
                var arrAttributeMain = new JArray();
                arrAttributeMain.Add(arrAttribute);
                orderval.Add("attribute_value_ids", arrAttributeMain);

                var arrAnalytic_tag = new JArray();
                var arrMainAnalytic_tag = new JArray();
                arrAnalytic_tag.Add(6);
                arrAnalytic_tag.Add(false);
                var analytic = new JArray();
                arrAnalytic_tag.Add(analytic);
                arrMainAnalytic_tag.Add(arrAnalytic_tag);
                orderval.Add("analytic_tag_ids", arrMainAnalytic_tag);

                var arrTax_id = new JArray();
                var arrMainTax_id = new JArray();
                arrTax_id.Add(6);
                arrTax_id.Add(false);
                var arrOrderTaxID = new JArray();
                if (item.TaxId != null)
                {
                    arrOrderTaxID.Add(item.TaxId.ToArray());
                }
                arrTax_id.Add(arrOrderTaxID);
                arrMainTax_id.Add(arrTax_id);
                orderval.Add("tax_id", arrMainTax_id);

                arrOrder.Add(orderval);
                arrOrders.Add(arrOrder);
            }
            string _roundoff;
            // Compared case-insensitively with the enum member names: Automatic gives auto and
            // Manual gives manual, while any other text gives no. A null applyRoundOff throws at
            // ToLower.
            if (Quoitem.applyRoundOff.ToLower() == GarteVel.Helpers.ApplyRoundOff.Automatic.ToString().ToLower())
            {
                _roundoff = "auto";
            }
            else if (Quoitem.applyRoundOff.ToLower() == GarteVel.Helpers.ApplyRoundOff.Manual.ToString().ToLower())
            {
                _roundoff = "manual";
            }
            else
            {
                _roundoff = "no";
            }
            ordervaluesmaster.Add("apply_round_off", _roundoff);
            ordervaluesmaster.Add("order_line", arrOrders);

            ordervaluesmaster.Add("amount_untaxed", Quoitem.amount_untaxed);
            ordervaluesmaster.Add("amount_tax", Quoitem.amount_tax);
            ordervaluesmaster.Add("amount_after_discount", Quoitem.amount_after_discount);
            // rounded_total and amount_total both take Quoitem.amount_total; round_off_value
            // carries amountRoundOff for the server to apply.
            ordervaluesmaster.Add("rounded_total", Quoitem.amount_total);
            ordervaluesmaster.Add("round_off_value", Quoitem.amountRoundOff);
            ordervaluesmaster.Add("amount_total", Quoitem.amount_total);

            saleorder_line.Add(ordervaluesmaster);


            // round_off_value is the changed field, and the spec that follows asks back only
            // amount_total and round_off_value.
            saleorder_line.Add("round_off_value");
            var fieldvalue = new Newtonsoft.Json.Linq.JObject();
            fieldvalue.Add("amount_total", "");
            fieldvalue.Add("round_off_value", "");
            saleorder_line.Add(fieldvalue);

            dataParams.Add("args", saleorder_line);
            dataParams.Add("model", "sale.order");
            dataParams.Add("method", "onchange");
            dataParams.Add("kwargs", new JObject());

            requestParams.Add("params", dataParams);
            return requestParams.ToString();
        }

        /// <summary>
        /// Reads name and description of the given terms.conditions ids, e.g. ids 1 and 3 give args
        /// [[1, 3], [name, description]]. A null list throws in the foreach, and an empty one sends
        /// [].
        /// </summary>
        public string TermsAndConductionDefaultPayload(List<int> TermsAndConductionID)
        {
            var requestParams = new Newtonsoft.Json.Linq.JObject();
            requestParams.Add("jsonrpc", "2.0");
            requestParams.Add("method", "call");
            var dataParams = new Newtonsoft.Json.Linq.JArray();
            var idsVal = new JArray();
            foreach (var item in TermsAndConductionID)
            {
                idsVal.Add(item);
            }
            dataParams.Add(idsVal);
            // new JArray with two strings builds the flat field list directly.
            dataParams.Add(new Newtonsoft.Json.Linq.JArray("name", "description"));


            var agrs = new JObject();
            agrs.Add("model", "terms.conditions");
            agrs.Add("method", "read");
            agrs.Add("args", dataParams);
            agrs.Add("kwargs", new JObject());

            requestParams.Add("params", agrs);
            return requestParams.ToString();
        }
        /// <summary>
        /// Lists terms.conditions records marked for sale, excluding the ids already chosen. params
        /// here is a flat search description of model, domain, fields, limit, sort and context, not
        /// the model/method/args shape of the other builders.
        /// </summary>
        public string TermsAndConductionListPayload(List<int> TermsAndConductionID)
        {
            var requestParams = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            var paramsData = new JObject();
            // The prefix domain is sale = true, then a ! before the id-in term, which reads as
            // records for sale whose id is not in the given list; an empty list makes the id term
            // [id, in, []].
            var domain = new JArray();
            domain.Add(new JArray("sale", "=", true));
            domain.Add("!");
            var idArr = new JArray();
            idArr.Add("id");
            idArr.Add("in");
            var idsVal = new JArray();
            foreach (var item in TermsAndConductionID)
            {
                idsVal.Add(item);
            }
            idArr.Add(idsVal);
            domain.Add(idArr);
            paramsData.Add("model", "terms.conditions");
            paramsData.Add("domain", domain);
            paramsData.Add("fields", new JArray("name", "description"));
            // At most 80 records come back; the empty sort string and empty context leave ordering
            // and context to the server.
            paramsData.Add("limit", 80);
            paramsData.Add("sort", "");
            paramsData.Add("context", new JObject());

            requestParams.Add("params", paramsData);
            return requestParams.ToString();
        }
    }
}
