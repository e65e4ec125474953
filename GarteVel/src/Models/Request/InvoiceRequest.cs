/*
 * Builds JSON-RPC 2.0 request bodies, as strings, for server model methods on invoices, invoice
 * lines, partners, journals, payments and refunds; nothing here sends them. Each method makes a
 * new envelope with jsonrpc "2.0" and method "call", nests a params object naming a model, a
 * server method, positional args and usually kwargs, and returns the serialized text. The instance
 * holds state that some builders share: the constructor sets model, fields and domain.
 * CreateInvoiceRequest, UpdateInvoiceRequest and SearchPayload read model, and SearchPayload also
 * reads fields. InvoiceLinePayload, UpdateProductPayload, GetAccountIdPayload and
 * ProductDefaultGetPayload overwrite model or fields, so calling them first on the same instance
 * changes what later search, create and write payloads carry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarteVel.Helpers;
using GarteVel.Models.Request;
using Newtonsoft.Json.Linq;
namespace GarteVel.Models.Request
{
    public class InvoiceRequest
    {
        /// <summary>
        /// Picks the starting domain by precedence: a positive partnerid wins even when
        /// isFromActivity is true, and the plain outgoing-invoice condition is used only when
        /// neither applies. A zero or negative partnerid counts as no partner.
        /// </summary>
        public InvoiceRequest(int partnerid = 0, bool isFromActivity=false)
        {
            model ="account.invoice";
            // Default columns for invoice lists; SearchPayload sends whatever fields holds at call
            // time, so these apply only until another builder replaces them.
            fields = new string[] {"partner_id", "date_invoice","amount_total_signed", "state","invoice_line_ids","activity_ids","message_ids","message_follower_ids" };
            if(partnerid > 0)
            {
                // Three conditions with no operator between them: customer invoices or refunds,
                // state outside draft and cancel, and partner equal to partnerid or one of its
                // children. For example, partnerid 7 gives [partner_id, child_of, 7] as the last
                // term.
                domain = new object[] {
                new object[]{"type", "in", new[] { "out_invoice","out_refund" } },
                new object[]{"state", "not in", new[] { "draft", "cancel" } },
                new object[]{"partner_id", "child_of", partnerid} };
            }
            else if(isFromActivity)
            {
                // The date is taken once, at construction, as the local date in yyyy-MM-dd form.
                // An instance kept past midnight still compares deadlines against the day it was
                // created.
                domain = new object[] {
                    new object[]{"activity_user_id", "=", Settings.UserId},
                    new object[]{"activity_ids.date_deadline", "<", DateTime.Now.ToString("yyyy-MM-dd") } };
            }
            else
            { 
                domain = new object[]{
                new object[]{"type", "=", "out_invoice"}};
            }

        }
        /// <summary>
        /// Read by CreateInvoiceRequest, UpdateInvoiceRequest and SearchPayload. Several builders
        /// reassign it, so its value depends on which methods already ran on this instance.
        /// </summary>
        public string model
        {
            get;
            set;
        }
        /// <summary>
        /// Sent as the column list by SearchPayload. InvoiceLinePayload and
        /// ProductDefaultGetPayload replace it, and the constructor is the only place that sets the
        /// invoice columns.
        /// </summary>
        public string[] fields
        {
            get;
            set;
        }
        /// <summary>
        /// Set only by the constructor. For the partner and default cases it holds the same base
        /// conditions that SearchPayload writes itself.
        /// </summary>
        public object[] domain
        {
            get;
            set;
        }
        /// <summary>
        /// Calls res.partner name_get for one partner with show_address 1 in the context. args is
        /// [[PartnerShippingId]], a positional list holding a one-element id list.
        /// </summary>
        public string InvoiceCustomerPayload(int PartnerShippingId)
        {
            JObject payload = new JObject()
            {
                { "jsonrpc","2.0"},
                {"method","call" }
            };
            var customeargs = new JArray();
            var args = new JArray();
            args.Add(PartnerShippingId);
            customeargs.Add(args);
          var args2 = new JObject();
            var context = new JObject();
            context.Add("show_address",1);
            args2.Add("context", context);
            var parameterResult = new JObject();
            parameterResult.Add("model", "res.partner");
            parameterResult.Add("method", "name_get");
            parameterResult.Add("args", customeargs);
            parameterResult.Add("kwargs", args2);
            payload.Add("params", parameterResult);
            return payload.ToString();
        }
        // ADDING INVOICE TO SERVER
        public string CreateInvoiceRequest(CreateInvoiceRequest request, List<InvoiceLineModel> invoiceLines, int accountId, ProductDefault product)
        {
            // Builds a create call whose single positional argument is the invoice values: the
            // serialized request, plus account_id, plus one new-line entry per item in
            // invoiceLines.
            JObject result = new JObject  { {"jsonrpc", "2.0" },{"method","call" }};

            JArray param = new JArray();
            // request.Serialize() must return a JSON object. JObject.Add throws on a duplicate
            // key, so the serialized request must not already contain account_id or
            // invoice_line_ids.
            JObject createParam = JObject.Parse(request.Serialize());
            createParam.Add("account_id", accountId);
            
            JArray invoiceLineIds = new JArray();
            
            // An empty invoiceLines still adds invoice_line_ids, as an empty array.
            // UpdateInvoiceRequest leaves the key out in that case.
            foreach (InvoiceLineModel item in invoiceLines)
            {
               JArray created = new JArray();
               JObject invoiceCreated = new JObject();
                // sequence and account_id come from product, not from the item, so every line gets
                // the same two values. Only quantity, discount, price, product and name vary per
                // line.
                invoiceCreated.Add("sequence", product.Sequence);
                invoiceCreated.Add("account_id", product.AccountId);
                invoiceCreated.Add("quantity", item.Quantity);
                invoiceCreated.Add("discount", item.Discount);
                invoiceCreated.Add("price_unit", item.PriceUnit);
                invoiceCreated.Add("product_id", item.ProductId);
                invoiceCreated.Add("name", item.Name);
                invoiceCreated.Add("layout_category_id", false);
                invoiceCreated.Add("is_rounding_line", false);
               
                // analytic_tag_ids is always [[6, false, []]]. It has the same shape as the tax
                // entry below but never holds any ids.
                JArray analyticTag = new JArray();
                JArray analyticTag2 = new JArray();
                analyticTag2.Add(6);
                analyticTag2.Add(false);
                JArray analyticTag3 = new JArray();
                analyticTag2.Add(analyticTag3);
                analyticTag.Add(analyticTag2);
                invoiceCreated.Add("analytic_tag_ids", analyticTag);

                JArray invoiceLineTaxIds = new JArray();
                JArray invoiceLineTaxIds2 = new JArray();
                invoiceLineTaxIds2.Add(6);
                invoiceLineTaxIds2.Add(false);
                JArray invoiceLineTaxIds3 = new JArray();
                // JArray.Add with an array spreads its elements into the target, so TaxId values
                // sit flat in the inner list. Tax ids 3 and 5 give [[6, false, [3, 5]]]; a null
                // TaxId leaves the inner list empty.
                if (item.TaxId != null)
                {
                    invoiceLineTaxIds3.Add(item.TaxId.ToArray());
                }
                invoiceLineTaxIds2.Add(invoiceLineTaxIds3);
                invoiceLineTaxIds.Add(invoiceLineTaxIds2);
                invoiceCreated.Add("invoice_line_tax_ids", invoiceLineTaxIds);

               // Each line is wrapped as [0, 0, values]. This is the same prefix
               // UpdateInvoiceRequest writes for lines flagged IsAdded.
               created.Add(0);
               created.Add(0);
               created.Add(invoiceCreated);
               invoiceLineIds.Add(created);
            }
            createParam.Add("invoice_line_ids", invoiceLineIds);
            
            param.Add(createParam);
            // args holds exactly one values object, so each payload describes a single invoice.
            // model is read from the instance at this moment.
            var parameterResult = new JObject
            {
                { "args", param },
                { "model", this.model },
                { "method", "create" },
                { "kwargs", new JObject() }
            };
            result.Add("params", parameterResult);

            return result.ToString();
        }

        // FOR UPDATING INVOICE
        public string UpdateInvoiceRequest(CreateInvoiceRequest request, int invoiceID, List<InvoiceLineModel> invoiceLines, int accountId, ProductDefault product)
        {
            // Builds a write call with args [[invoiceID], values]. values is the serialized
            // request plus account_id and, when lines were passed, one command entry per line.
            JObject result = new JObject  { {"jsonrpc", "2.0" }, {"method", "call" }};

            JArray param = new JArray();
            JArray getInvoice = new JArray();
            getInvoice.Add(invoiceID);
            param.Add(getInvoice);

                // As in CreateInvoiceRequest, JObject.Add throws if the serialized request already
                // has account_id or invoice_line_ids.
                JObject createParam = JObject.Parse(request.Serialize());
                createParam.Add("account_id", accountId);

            JArray invoiceLineIds = new JArray();

            foreach (InvoiceLineModel item in invoiceLines)
            {
                JObject lineItem = new JObject();
                JArray lineItemContent = new JArray();

                    // A line with none of the three flags is marked IsEdited on the caller's own
                    // object. Untouched lines are therefore re-sent as updates carrying their
                    // current values and Id, and the flag stays set after this method returns.
                    if ((!item.IsEdited && !item.IsAdded) && !item.IsDeleted)
                    {
                        item.IsEdited = true;
                    }
                    // The checks set a precedence: IsAdded beats IsEdited, and either one beats
                    // IsDeleted. A line flagged as both added and deleted is sent as a new line,
                    // not a deletion.
                    if (item.IsEdited || item.IsAdded)
                    {

                        // Added lines get [0, 0, values], as in CreateInvoiceRequest. Edited lines
                        // get [1, Id, values], so for edits Id must be the line's server id.
                        if (item.IsAdded)
                        {
                            lineItemContent.Add(0);
                            lineItemContent.Add(0);

                        }
                        else if (item.IsEdited)
                        {
                            lineItemContent.Add(1);
                            lineItemContent.Add(item.Id);
                        }


                        // These are the same per-line fields CreateInvoiceRequest sends, with
                        // sequence and account_id again taken from product for every line.
                        lineItem.Add("sequence", product.Sequence);
                        lineItem.Add("account_id", product.AccountId);
                        lineItem.Add("quantity", item.Quantity);
                        lineItem.Add("discount", item.Discount);
                        lineItem.Add("price_unit", item.PriceUnit);
                        lineItem.Add("product_id", item.ProductId);
                        lineItem.Add("name", item.Name);
                        lineItem.Add("layout_category_id", false);
                        lineItem.Add("is_rounding_line", false);

                        JArray analyticTag = new JArray();
                        JArray analyticTag2 = new JArray();
                        analyticTag2.Add(6);
                        analyticTag2.Add(false);
                        JArray analyticTag3 = new JArray();
                        analyticTag2.Add(analyticTag3);
                        analyticTag.Add(analyticTag2);
                        lineItem.Add("analytic_tag_ids", analyticTag);

                        JArray invoiceLineTaxIds = new JArray();
                        JArray invoiceLineTaxIds2 = new JArray();
                        invoiceLineTaxIds2.Add(6);
                        invoiceLineTaxIds2.Add(false);
                        JArray invoiceLineTaxIds3 = new JArray();
                        // TaxId elements are spread into the inner list, as in
                        // CreateInvoiceRequest. A null TaxId gives [[6, false, []]].
                        if (item.TaxId != null)
                        {
                            invoiceLineTaxIds3.Add(item.TaxId.ToArray());
                        }
                        invoiceLineTaxIds2.Add(invoiceLineTaxIds3);
                        invoiceLineTaxIds.Add(invoiceLineTaxIds2);
                        lineItem.Add("invoice_line_tax_ids", invoiceLineTaxIds);
                        lineItemContent.Add(lineItem);
                    }
                    else if (item.IsDeleted)
                    {
                            // The deletion tuple puts the line's id in the id slot and false in
                            // the values slot.
                            lineItemContent.Add(2);
                            lineItemContent.Add( item.Id);
                            lineItemContent.Add(false);
                    }

                // Every branch fills lineItemContent, because an unflagged line was already turned
                // into an edit above. The list therefore gets one non-empty entry per input line.
                invoiceLineIds.Add(lineItemContent);
                
            }
            // When invoiceLines is empty, invoice_line_ids is omitted and only the header values
            // are sent.
            if(invoiceLines.Count > 0)
            {
                createParam.Add("invoice_line_ids", invoiceLineIds);
            }
            param.Add(createParam);
            var parameterResult = new JObject
            {
                { "args", param },
                { "model", this.model },
                { "method", "write" },
                { "kwargs", new JObject() }
            };
            result.Add("params", parameterResult);
            return result.ToString();

        }
        /// <summary>
        /// Builds a read of account.invoice.line for the given ids and a fixed set of ten columns.
        /// As a side effect it sets model to sale.order.line and replaces fields. Later
        /// SearchPayload, CreateInvoiceRequest and UpdateInvoiceRequest calls on this instance send
        /// those values.
        /// </summary>
        public string InvoiceLinePayload(List<int> invoiceline)
        {
            JObject payload = new JObject();
            payload.Add("jsonrpc","2.0");
            payload.Add("method","call");
            model = "sale.order.line";
            this.fields = new string[] {"sequence", "product_id", "name", "quantity","uom_id", "price_unit", "discount", "invoice_line_tax_ids",
                                       "price_subtotal","price_total"};
            JArray args = new JArray();
            JArray id = new JArray();
            // The id list and the field names are both spread into their own arrays, giving args
            // [[ids...], [names...]]. An empty id list yields [[], [names...]].
            id.Add(invoiceline.ToArray());
            args.Add(id);
            JArray field = new JArray();
            field.Add(fields);
            args.Add(field);

            var parameterResult = new JObject();
            parameterResult.Add("model", "account.invoice.line");
            parameterResult.Add("method", "read");
            parameterResult.Add("args", args);
            parameterResult.Add("kwargs", new JObject());
            payload.Add("params", parameterResult);
            return payload.ToString();
        }
        //update product
        public string UpdateProductPayload(int productID)
        {
            // Builds an onchange call on account.invoice.line with args [[], values, "product_id",
            // spec]: an empty id list, a line holding productID, the name of the changed field,
            // and a spec object keyed by field names.
            JObject payload = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            // Reassigns the shared model, so later search, create and write payloads from this
            // instance target account.invoice.line.
            model = "account.invoice.line";
            var param = new JArray();
            var args = new JArray();
            param.Add(args);
            var argsNew = new JObject();
            // Only product_id depends on the argument. The rest are constants: sequence 10,
            // quantity 1, zero discount, price and totals, an empty name and no taxes.
            argsNew.Add("sequence", 10);
            argsNew.Add("quantity", 1);
            argsNew.Add("discount", 0);
            argsNew.Add("product_id", productID);
            argsNew.Add("name", "");
            argsNew.Add("price_unit", 0);
            JArray tax = new JArray();
            JArray taxids2 = new JArray();
            taxids2.Add(6);
            taxids2.Add(false);
            JArray taxids3 = new JArray();
            taxids2.Add(taxids3);
            tax.Add(taxids2);
            argsNew.Add("invoice_line_tax_ids", tax);
            argsNew.Add("price_subtotal", 0);
            argsNew.Add("price_total", 0);
            JObject invoice = new JObject();
            // invoice_id is a nested object in which both partner ids are 0.
            invoice.Add("partner_shipping_id", 0);
            invoice.Add("partner_id", 0);
            argsNew.Add("invoice_id", invoice);
            param.Add(argsNew);
            param.Add("product_id");
            // The spec object lists the line's field names with the string values shown. None of
            // them depend on productID.
            JObject value = new JObject();
            value.Add("sequence", "");
            value.Add("product_id", "1");
            value.Add("name", "");
            value.Add("quantity", "1");
            value.Add("price_unit", "1");
            value.Add("discount", "1");
            value.Add("invoice_line_tax_ids", "1");
            value.Add("price_subtotal", "");
            value.Add("price_total", "1");
            param.Add(value);
            var parameterResult = new JObject
            {
                { "model", model },
                { "method", "onchange" },
                { "args", param },
                { "kwargs", new JObject() }
            };

            payload.Add("params", parameterResult);

            return payload.ToString();
        }

        //get account id
        public string GetAccountIdPayload(int customerID)
        {
            // Builds an onchange call on account.invoice for partner_id with args [[],
            // {partner_id, account_id false}, "partner_id", spec]. It also resets the shared model
            // to account.invoice.
            JObject payload = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            model = "account.invoice";
            JArray param = new JArray();
            JArray args = new JArray();
            param.Add(args);
            JObject args2 = new JObject();
            args2.Add("partner_id", customerID);
            args2.Add("account_id", false);
            param.Add(args2);
            param.Add("partner_id");
            JObject args3 = new JObject();
            args3.Add("partner_id", "1");
            args3.Add("account_id", "");
            param.Add(args3);

            var parameterResult = new JObject
            {
                { "model", model },
                { "method", "onchange" },
                { "args", param },
                { "kwargs", new JObject() }
            };

            payload.Add("params", parameterResult);
            return payload.ToString();
        }
        //get default account id
        public string ProductDefaultGetPayload(int journalId)
        {
            // Builds a default_get call on account.invoice.line for twenty line fields. The
            // journal id goes into the context under both default_journal_id and journal_id.
            JObject payload = new JObject();
            payload.Add("jsonrpc","2.0");
            payload.Add("method","call");
            // Replaces the shared fields, so a later SearchPayload on this instance asks for these
            // line columns instead of invoice columns.
            this.fields = new string[] {
                "sequence", "product_id", "layout_category_id", "origin", "is_rounding_line", "name", "company_id",
                "account_id", "account_analytic_id", "analytic_tag_ids", "quantity", "quantity2", "uom_id", "price_unit", "discount",
                "discount2", "invoice_line_tax_ids", "price_subtotal", "price_total", "currency_id" };
            JArray param = new JArray();
            JArray args = new JArray();
            // args.Add spreads the names, and wrapping args in param gives [[name, ...]] as the
            // positional arguments.
            args.Add(fields);
            param.Add(args);
            JObject args2 = new JObject();
            JObject context = new JObject();
            context.Add("default_journal_id", journalId);
            context.Add("journal_id", journalId);
            args2.Add("context", context);
            var parameterResult = new JObject();
            parameterResult.Add("model", "account.invoice.line");
            parameterResult.Add("method", "default_get");
            parameterResult.Add("args", param);
            parameterResult.Add("kwargs", args2);
            payload.Add("params", parameterResult);
            return payload.ToString();
        }

        //get JournalId
        public string JournalGetPayload()
        {
            // Builds a search on account.journal for type sale. Each JArray added to another nests
            // rather than spreads, so the condition ends up four arrays deep:
            // [[[["type","=","sale"]]]].
            JObject payload = new JObject();
            payload.Add("jsonrpc","2.0");
            payload.Add("method","call");
            JArray param = new JArray();
            JArray args = new JArray();
            JArray args2 = new JArray();
            JArray args3 = new JArray{"type","=","sale"};
            args2.Add(args3);
            args.Add(args2);
            param.Add(args);
            JObject args4 = new JObject();
            args4.Add("model", "account.journal");
            args4.Add("method", "search");
            args4.Add("args", param);
            args4.Add("kwargs", new JObject());
            payload.Add("params", args4);
            return payload.ToString();
        }

        //call button on calcen
        public string CalcenInvoicePayload(int invoiceId)
        {
            // Calls action_invoice_cancel on one invoice with args [[invoiceId]]. Unlike most
            // builders it sends no kwargs, and it adds context_id 1 and domain_id null beside
            // model and method.
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            var param = new JArray();
            JArray args = new JArray { invoiceId };
            param.Add(args);
            JObject parameterResult = new JObject();
            parameterResult.Add("model", "account.invoice");
            parameterResult.Add("method", "action_invoice_cancel");
            parameterResult.Add("context_id", 1);
            parameterResult.Add("domain_id", null);
            parameterResult.Add("args", param);
            payload.Add("params", parameterResult);
            return payload.ToString();
        }
        public string ResetToDraftPayload(int invoiceId)
        {
            // Same shape as the cancel payload, but calls action_invoice_draft for the one
            // invoice.
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            var param = new JArray();
            JArray args = new JArray { invoiceId };
            param.Add(args);
            JObject parameterResult = new JObject();
            parameterResult.Add("model", "account.invoice");
            parameterResult.Add("method", "action_invoice_draft");
            parameterResult.Add("context_id", 1);
            parameterResult.Add("domain_id", null);
            parameterResult.Add("args", param);
            payload.Add("params", parameterResult);
            return payload.ToString();
        }

        public string ValidateInvoicePayload(int invoiceId)
        {
            // Same shape again, calling action_invoice_open. The cancel, draft and open builders
            // differ only in the method name.
            JObject payload = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            var param = new JArray();
            JArray args = new JArray { invoiceId };
            param.Add(args);

            JObject parameterResult = new JObject();
            parameterResult.Add("model", "account.invoice");
            parameterResult.Add("method", "action_invoice_open");
            parameterResult.Add("context_id", 1);
            parameterResult.Add("domain_id", null);
            parameterResult.Add("args", param);
            payload.Add("params", parameterResult);
            return payload.ToString();

        }

        /// <summary>
        /// Creates one account.invoice.refund record. creditNotes is converted with
        /// JObject.FromObject, so the values object mirrors its serialized members.
        /// </summary>
        public string AddCreditNotesPayload(CreateCreditNotes creditNotes, int invoiceId)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            var param = new JArray();
            JObject args = JObject.FromObject(creditNotes);
            param.Add(args);

            // The context ties the new record to invoiceId through active_model, active_id and a
            // one-element active_ids. uid is read from Settings.UserId each time this method runs.
            JObject context = new JObject();
            context.Add("type", "out_invoice");
            context.Add("journal_type", "sale");
            context.Add("active_model", "account.invoice");
            context.Add("active_id", invoiceId);
            context.Add("active_ids",new JArray{ invoiceId });
            context.Add("uid", Settings.UserId);

            JObject kwargs = new JObject();
            kwargs.Add("context", context);

            JObject parameterResult = new JObject();
            parameterResult.Add("model", "account.invoice.refund");
            parameterResult.Add("method", "create");
            parameterResult.Add("args", param);
            parameterResult.Add("kwargs", kwargs);
            payload.Add("params", parameterResult);
            return payload.ToString();
        }

        /// <summary>
        /// Calls invoice_refund on the account.invoice.refund record Id. The second positional
        /// argument repeats the invoice context used by AddCreditNotesPayload. Like the cancel
        /// builders, it sends domain_id and context_id instead of kwargs.
        /// </summary>
        public string AddCreditNotesOnChangesPayload(int Id, int invoiceId)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            var param = new JArray();
            JArray args2 = new JArray { Id };
            param.Add(args2);
            JObject args3 = new JObject();
            args3.Add("type", "out_invoice");
            args3.Add("journal_type", "sale");
            args3.Add("active_model", "account.invoice");
            args3.Add("active_id", invoiceId);
            args3.Add("active_ids", new JArray { invoiceId });
            args3.Add("uid", Settings.UserId);
            param.Add(args3);
            JObject parameterResult = new JObject();
            parameterResult.Add("model", "account.invoice.refund");
            parameterResult.Add("method", "invoice_refund");
            parameterResult.Add("domain_id", null);
            parameterResult.Add("context_id", 1);
            parameterResult.Add("args", param);
            payload.Add("params", parameterResult);
            return payload.ToString();
        }

        /// <summary>
        /// Creates one account.payment from registerPayment, converted with JObject.FromObject, so
        /// field names and values follow how that type serializes.
        /// </summary>
        public string RegisterPaymentPayload(RegisterPaymentRequest registerPayment)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            var param = new JArray();
            JObject args = JObject.FromObject(registerPayment);
            param.Add(args);
            JObject parameterResult = new JObject();
            parameterResult.Add("model", "account.payment");
            parameterResult.Add("method", "create");
            parameterResult.Add("args", param);
            parameterResult.Add("kwargs", new JObject());
            payload.Add("params", parameterResult);
            return payload.ToString();
        }

        /// <summary>
        /// Runs action_validate_invoice_payment on one payment. args is [[paymentID]], and neither
        /// kwargs nor context keys are sent.
        /// </summary>
        public string RegisterPaymentCallButtonPayload(int paymentID)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            JObject parameterResult = new JObject();
            parameterResult.Add("model", "account.payment");
            parameterResult.Add("method", "action_validate_invoice_payment");
            parameterResult.Add("args",new JArray{new JArray{paymentID } });
            payload.Add("params", parameterResult);
            return payload.ToString();
        }

        /// <summary>
        /// Runs name_search on account.account with an empty positional list and every argument in
        /// kwargs: empty name, limit 0, operator ilike, and a domain that keeps only accounts whose
        /// deprecated is false.
        /// </summary>
        public string GetAccountPayload()
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            var param = new JArray();
            JObject args = new JObject();
            args.Add("name", "");
            args.Add("limit", 0);
            JArray args2 = new JArray();
            JArray args3 = new JArray { "deprecated", "=", false };
            args2.Add(args3);
            args.Add("args", args2);
            args.Add("operator", "ilike");
            JObject parameterResult = new JObject();
            parameterResult.Add("model", "account.account");
            parameterResult.Add("method", "name_search");
            parameterResult.Add("args", param);
            parameterResult.Add("kwargs", args);
            payload.Add("params", parameterResult);
            return payload.ToString();
        }

        /// <summary>
        /// Runs search_read on res.partner for records matching commercial_partner_id.child_ids =
        /// partnerId and reads only id. args is [domain, ["id"]], and limit 0 goes in kwargs.
        /// </summary>
        public string GetPartnerIdsPayload(int partnerId)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            JArray args = new JArray();
            var param = new JArray();
            JArray args2 = new JArray { "commercial_partner_id.child_ids", "=", partnerId };
            param.Add(args2);
            args.Add(param);
            JArray args3 = new JArray { "id" };
            args.Add(args3);
            JObject args4 = new JObject();
            args4.Add("limit", 0);
            JObject parameterResult = new JObject();
            parameterResult.Add("model", "res.partner");
            parameterResult.Add("method", "search_read");
            parameterResult.Add("args", args);
            parameterResult.Add("kwargs", args4);
            payload.Add("params", parameterResult);
            return payload.ToString();
        }

        /// <summary>
        /// Runs name_search on payment.token, limited to the given partners and to acquirers whose
        /// capture_manually is false. As in GetAccountPayload, every argument goes in kwargs with
        /// an empty name and limit 0.
        /// </summary>
        public string GetPaymentTokenPayload(List<int> partnerids)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            JArray args = new JArray();
            JObject args2 = new JObject();
            args2.Add("name", "");
            args2.Add("limit", 0);
            JArray partnerIdList = new JArray();
            // The id array is spread into partnerIdList, so ids 4 and 9 give [partner_id, in, [4,
            // 9]]. An empty list sends an empty in-list.
            partnerIdList.Add(partnerids.ToArray());
            JArray args3 = new JArray();
            JArray param = new JArray { "partner_id", "in", partnerIdList };
            args3.Add(param);
            JArray param2 = new JArray { "acquirer_id.capture_manually", "=", false };
            args3.Add(param2);
            args2.Add("args", args3);
            args2.Add("operator", "ilike");
            JObject args4 = new JObject();
            args4.Add("model", "payment.token");
            args4.Add("method", "name_search");
            args4.Add("args", args);
            args4.Add("kwargs", args2);
            payload.Add("params", args4);
            return payload.ToString();
        }

        /// <summary>
        /// Runs name_search on account.journal with args ["", domain]. The domain keeps journals
        /// with at_least_one_inbound true and a type set chosen by isForZeroAmount.
        /// </summary>
        public string GetJournalPayload(bool isForZeroAmount = false)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            JArray args = new JArray();
            args.Add("");
            var param = new JArray();
            JArray param2 = new JArray { "at_least_one_inbound", "=", true };
            param.Add(param2);
            JArray param3 = new JArray { "type", "in" };
            // true limits the search to type general; false allows cash or bank, producing [type,
            // in, [cash, bank]].
            if (isForZeroAmount)
            {
                JArray param4 = new JArray { "general" };
                param3.Add(param4);
            }
            else
            {
                JArray param5= new JArray { "cash","bank" };
                param3.Add(param5);
            }
            param.Add(param3);
            
            args.Add(param);
            JObject args2 = new JObject();
            args2.Add("limit", 0);

            JObject args3 = new JObject();
            args3.Add("model", "account.journal");
            args3.Add("method", "name_search");
            args3.Add("args", args);
            args3.Add("kwargs", args2);
            payload.Add("params", args3);
            return payload.ToString();
        }

        /// <summary>
        /// Runs search_read on account.journal for the journal with this id, reading name and
        /// inbound_payment_method_ids. args is [domain, fields] and limit 0 goes in kwargs.
        /// </summary>
        public string GetPaymentMethodPayload(int id)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            JArray args = new JArray();
            var param = new JArray();
            JArray param2 = new JArray { "id", "=", id };
            param.Add(param2);
            JArray param3 = new JArray { "name", "inbound_payment_method_ids" };
            args.Add(param);
            args.Add(param3);
            JObject kwargs = new JObject();
            kwargs.Add("limit", 0);
            JObject parameterResult = new JObject();
            parameterResult.Add("model", "account.journal");
            parameterResult.Add("method", "search_read");
            parameterResult.Add("args", args);
            parameterResult.Add("kwargs", kwargs);
            payload.Add("params", parameterResult);
            return payload.ToString();
        }

        /// <summary>
        /// Runs search_read on account.payment.method for every id in the list, with an empty field
        /// list. The ids are spread, so [2, 3] gives args [[[id, in, [2, 3]]], []].
        /// </summary>
        public string GetPaymentMethodValuesPayload(List<int> id)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            JArray ids = new JArray();
            ids.Add(id.ToArray());
            var param = new JArray();
            JArray args = new JArray { "id", "in", ids };
            param.Add(args);
            JArray args2 = new JArray();
            JArray args3 = new JArray();
            args3.Add(param);
            args3.Add(args2);
            JObject args4 = new JObject();
            args4.Add("limit", 0);
            JObject parameterResult = new JObject();
            parameterResult.Add("model", "account.payment.method");
            parameterResult.Add("method", "search_read");
            parameterResult.Add("args", args3);
            parameterResult.Add("kwargs", args4);
            payload.Add("params", parameterResult);
            return payload.ToString();
        }

        /// <summary>
        /// Runs default_get on account.payment for eighteen register-payment fields. The context
        /// carries default_invoice_ids as [[4, invoiceID, null]] and search_disable_custom_filters
        /// true.
        /// </summary>
        public string GetRegisterDefault(int invoiceID)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            JArray args = new JArray();
            JArray args2 = new JArray { "payment_type", "partner_type", "invoice_ids", "partner_id", "state", "amount", "currency_id", "journal_id", "hide_payment_method", "payment_method_id", "payment_method_code", "payment_token_id", "payment_date", "communication", "payment_difference", "payment_difference_handling", "writeoff_account_id", "writeoff_label" };
            args.Add(args2);
            JObject context = new JObject();
            var param = new JArray{ 4, invoiceID, null };
            JArray param2 = new JArray();
            param2.Add(param);
            context.Add("default_invoice_ids", param2);
            context.Add("search_disable_custom_filters",true);
            JObject kwargs = new JObject();
            kwargs.Add("context", context);
            JObject parameterResult = new JObject();
            parameterResult.Add("model", "account.payment");
            parameterResult.Add("method", "default_get");
            parameterResult.Add("args", args);
            parameterResult.Add("kwargs", kwargs);
            payload.Add("params", parameterResult);
            return payload.ToString();
        }

        /// <summary>
        /// Builds a search request whose params hold model, domain and fields directly, with no
        /// method, args or kwargs keys. The domain starts with a base chosen in the constructor's
        /// order: activity first, then partner, then all outgoing invoices. Groups for each
        /// selected filter are then appended, with each operator written before the terms it joins.
        /// </summary>
        public string SearchPayload(List<InvoiceFilterType> filterTypes, bool isFromActivity, int partnerId)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            JArray args = new JArray();
            if (isFromActivity)
            {
                // The activity base only matches the current user, without the deadline condition
                // the constructor adds.
                JArray args2 = new JArray{ "activity_user_id","=" , Settings.UserId };
                args.Add(args2);
            }
            else if (partnerId > 0)
            {
                JArray args2 = new JArray { "type", "in" };
                JArray args3 = new JArray{ "out_invoice", "out_refund" };
                args2.Add(args3);
                args.Add(args2);
                JArray args4 = new JArray { "state", "not in" };
                JArray args5 = new JArray{ "draft", "cancel" };
                args4.Add(args5);
                args.Add(args4);
                JArray args6 = new JArray { "partner_id", "child_of", partnerId };
                args.Add(args6);
            }
            else
            {
                JArray args2 = new JArray { "type", "=", "out_invoice" };
                args.Add(args2);
            }

            // State filters are OR-ed together. x counts how many of Draft, Open and Paid are
            // selected, and x minus one "|" operators are written first. With Draft and Paid, x is
            // 2, so the group becomes "|", [state,=,draft], [state,=,paid].
            if (filterTypes.Contains(InvoiceFilterType.Draft) || filterTypes.Contains(InvoiceFilterType.Open) || filterTypes.Contains(InvoiceFilterType.Paid))
            {
                int x = 0;

                JArray args2 = new JArray();
                args2.Add("state");
                args2.Add("=");
                args2.Add("draft");
                JArray args3 = new JArray();
                args3.Add("state");
                args3.Add("=");
                args3.Add("open");
                JArray args4 = new JArray();
                args4.Add("state");
                args4.Add("=");
                args4.Add("paid");
                if (filterTypes.Contains(InvoiceFilterType.Draft)) x++;
                if (filterTypes.Contains(InvoiceFilterType.Open)) x++;
                if (filterTypes.Contains(InvoiceFilterType.Paid)) x++;

                if (x == 3)
                {
                    args.Add("|");
                    args.Add("|");
                }
                else if (x == 2)
                {
                    args.Add("|");
                }
                // If Overdue is also selected, one more "|" goes before the state terms, so the
                // state group and the overdue group that follows become alternatives. Draft, Open
                // and Overdue give "|", "|", draft, open, "&", date_due, state open.
                if (filterTypes.Contains(InvoiceFilterType.Overdue))
                {
                    args.Add("|");
                }
                if (filterTypes.Contains(InvoiceFilterType.Draft))
                {
                    args.Add(args2);
                }
                if (filterTypes.Contains(InvoiceFilterType.Open))
                {
                    args.Add(args3);
                }
                if (filterTypes.Contains(InvoiceFilterType.Paid))
                {
                    args.Add(args4);
                }
            }
            // Overdue means a due date before today's local date and state open, joined by "&". If
            // no state filter was chosen, this group is appended with no "|" before it.
            if (filterTypes.Contains(InvoiceFilterType.Overdue))
            {
                JArray args2 = new JArray();
                args2.Add("date_due");
                args2.Add("<");
                args2.Add(DateTime.Now.ToString("yyyy-MM-dd"));
                JArray args3 = new JArray { "state", "=", "open" };
                args.Add("&");
                args.Add(args2);
                args.Add(args3);
            }
            // MyInvoices and MyActivities each append one plain condition on Settings.UserId, with
            // no operator, after any earlier groups.
            if (filterTypes.Contains(InvoiceFilterType.MyInvoices))
            {
                JArray args2 = new JArray { "user_id", "=", Settings.UserId };
                args.Add(args2);
            }
            if (filterTypes.Contains(InvoiceFilterType.MyActivities))
            {
                JArray args2 = new JArray { "activity_ids.user_id", "=", Settings.UserId };
                args.Add(args2);
            }
            // Deadline filters are OR-ed the same way as the state filters, comparing
            // activity_ids.date_deadline with today using <, = and >. Unlike the state block, no
            // extra "|" links this group to any other.
            if (filterTypes.Contains(InvoiceFilterType.LateActivities) || filterTypes.Contains(InvoiceFilterType.TodayActivities) || filterTypes.Contains(InvoiceFilterType.FutureActivities))
            {
                int x = 0;
                JArray args2 = new JArray();
                args2.Add("activity_ids.date_deadline");
                args2.Add("<");
                args2.Add(DateTime.Now.ToString("yyyy-MM-dd"));
                JArray args3 = new JArray();
                args3.Add("activity_ids.date_deadline");
                args3.Add("=");
                args3.Add(DateTime.Now.ToString("yyyy-MM-dd"));
                JArray args4 = new JArray();
                args4.Add("activity_ids.date_deadline");
                args4.Add(">");
                args4.Add(DateTime.Now.ToString("yyyy-MM-dd"));
                if (filterTypes.Contains(InvoiceFilterType.LateActivities)) x++;
                if (filterTypes.Contains(InvoiceFilterType.TodayActivities)) x++;
                if (filterTypes.Contains(InvoiceFilterType.FutureActivities)) x++;

                if (x == 3)
                {
                    args.Add("|");
                    args.Add("|");
                }
                else if (x == 2)
                {
                    args.Add("|");
                }
                if (filterTypes.Contains(InvoiceFilterType.LateActivities))
                {
                    args.Add(args2);
                }
                if (filterTypes.Contains(InvoiceFilterType.TodayActivities))
                {
                    args.Add(args3);
                }
                if (filterTypes.Contains(InvoiceFilterType.FutureActivities))
                {
                    args.Add(args4);
                }
            }
            // param.Add spreads fields, so the field names are sent as a flat list. Both model and
            // fields are whatever the instance holds now, which earlier builder calls may have
            // changed.
            var param = new JArray();
            param.Add(fields);
            JObject parameterResult = new JObject();
            parameterResult.Add("model", model);
            parameterResult.Add("domain", args);
            parameterResult.Add("fields", param);
            payload.Add("params", parameterResult);
            return payload.ToString();
        }

        /// <summary>
        /// Builds an onchange call on account.invoice with args [[], values, "partner_id", spec].
        /// values sets type out_invoice, the partner id, and an empty payment term and due date.
        /// </summary>
        public string GetPaymentDueDatePayload(int PartnerId)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            var args2 = new JObject();
            args2.Add("type", "1");
            args2.Add("partner_id", "1");
            args2.Add("payment_term_id", "1");
            args2.Add("date_due", "");
            var param = new JObject();
            param.Add("partner_id", args2);
            var args = new JArray();
            JObject args3 = new JObject();
            args3.Add("type", "out_invoice");
            args3.Add("partner_id", PartnerId);
            args3.Add("payment_term_id", "");
            args3.Add("date_due", "");
            args.Add(new JArray());
            args.Add(args3);
            args.Add("partner_id");
            args.Add(args2);
            JObject parameterResult = new JObject();
            parameterResult.Add("model", "account.invoice");
            parameterResult.Add("method", "onchange");
            parameterResult.Add("args", args);
            parameterResult.Add("kwargs", new JObject());
            payload.Add("params", parameterResult);
            return payload.ToString();
        }
        /// <summary>
        /// Runs default_get on account.invoice.refund for five fields. invoiceId is passed as
        /// active_id and as the only active_ids entry, with active_model account.invoice.
        /// </summary>
        public string GetDefaultreason(int invoiceId)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
          JArray args = new JArray();
            JArray args2 = new JArray { "refund_only", "filter_refund", "description", "date_invoice", "date" };
            args.Add(args2);
            JObject kwargs = new JObject();
            JObject context = new JObject();
            context.Add("active_model", "account.invoice");
            context.Add("active_id", invoiceId);
            context.Add("active_ids", new JArray { invoiceId });
            kwargs.Add("context", context);
            JObject parameterResult = new JObject();
            parameterResult.Add("model", "account.invoice.refund");
            parameterResult.Add("method", "default_get");
            parameterResult.Add("args", args);
            parameterResult.Add("kwargs", kwargs);
            payload.Add("params", parameterResult);
            return payload.ToString();
        }

        /// <summary>
        /// Builds an onchange call on account.payment with five positional arguments: an empty id
        /// list, the current values, the eighteen field names, a spec keyed by those names, and an
        /// invoice context.
        /// </summary>
        public string GetRegisterOnChange(int invoiceID, RegisterPaymentRequest Register)
        {
            JObject payload = new JObject
            {
                {"jsonrpc","2.0"},
                { "method", "call" }
            };
            var param = new JArray();
            var args = new JArray();
            JObject args2 = new JObject();
            args2.Add("payment_type", "inbound");
            args2.Add("partner_type", "customer");
            JArray invoice = new JArray { invoiceID };
            // invoice_ids is sent as [[6, false, [invoiceID]]], the same shape
            // CreateInvoiceRequest uses for taxes, here holding one invoice.
            JArray invoiceid = new JArray { 6, false, invoice };
            JArray invoiceidenc = new JArray();
            invoiceidenc.Add(invoiceid);
            args2.Add("invoice_ids", invoiceidenc);
            args2.Add("partner_id", Register.PartnerId);
            args2.Add("state", "draft");
            args2.Add("amount", Register.Amount);
            args2.Add("currency_id", Register.CurrencyId);
            args2.Add("payment_date", Register.PaymentDate);
            args2.Add("payment_difference_handling", Register.PaymentDifferenceHandling);
            args2.Add("writeoff_label", Register.WriteoffLabel);
            // A zero journal, payment method, payment token or write-off account is sent as false
            // instead of 0. JournalId 0 gives journal_id false, while JournalId 8 gives 8.
            if (Register.JournalId == 0)
                args2.Add("journal_id", false);
            else
                args2.Add("journal_id", Register.JournalId);
            args2.Add("hide_payment_method", false);
            if (Register.PaymentMethodId == 0)
                args2.Add("payment_method_id", false);
            else
                args2.Add("payment_method_id", Register.PaymentMethodId);
            // payment_method_code is always false and payment_difference always 0, whatever
            // Register holds. communication appears in the field list and spec but is not set in
            // values.
            args2.Add("payment_method_code", false);
            if (Register.PaymentTokenId == 0)
                args2.Add("payment_token_id", false);
            else
                args2.Add("payment_token_id", Register.PaymentTokenId);
            args2.Add("payment_difference", 0);
            if (Register.WriteoffAccountId == 0)
                args2.Add("writeoff_account_id", false);
            else
                args2.Add("writeoff_account_id", Register.WriteoffAccountId);
            var param2 = new JArray{"payment_type","partner_type","invoice_ids","partner_id",
                    "state","amount","currency_id","journal_id",
                    "hide_payment_method","payment_method_id","payment_method_code",
                    "payment_token_id","payment_date","communication",
                    "payment_difference","payment_difference_handling","writeoff_account_id","writeoff_label"};
            var param3 = new JObject();
            param3.Add("payment_type", "1");
            param3.Add("partner_type", "1");
            param3.Add("invoice_ids", "1");
            param3.Add("partner_id", "1");
            param3.Add("state", "");
            param3.Add("amount", "1");
            param3.Add("currency_id", "1");
            param3.Add("journal_id", "1");
            param3.Add("hide_payment_method", "");
            param3.Add("payment_method_id", "1");
            param3.Add("payment_method_code", "");
            param3.Add("payment_token_id", "");
            param3.Add("payment_date", "1");
            param3.Add("communication", "");
            param3.Add("payment_difference", "");
            param3.Add("payment_difference_handling", "");
            param3.Add("writeoff_account_id", "");
            param3.Add("writeoff_label", "");
            var param4 = new JObject();
            param4.Add("type", "out_invoice");
            param4.Add("journal_type", "sale");
            param4.Add("active_model", "account.invoice");
            param4.Add("active_id", invoiceID);
            var param5 = new JArray { invoiceID };
            param4.Add("active_ids", param5);
            // In this context default_invoice_ids is the single array [4, invoiceID, null].
            var param6 = new JArray { 4, invoiceID, null };
            param4.Add("default_invoice_ids", param6);
            // The order of these five Add calls sets the positional order the server receives.
            // Swapping any two changes which argument each one becomes.
            args.Add(param);
            args.Add(args2);
            args.Add(param2);
            args.Add(param3);
            args.Add(param4);
            JObject parameterResult = new JObject();
            parameterResult.Add("args", args);
            parameterResult.Add("model", "account.payment");
            parameterResult.Add("method", "onchange");
            parameterResult.Add("kwargs", new JObject());
            payload.Add("params", parameterResult);
            return payload.ToString();
        }
    }
}
