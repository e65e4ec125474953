/*
 * Builds the JSON-RPC 2.0 read request for one account.invoice record. A single call asks for its
 * state, amounts, partner, dates, lines, followers and messages.
 */
using GarteVel.Helpers;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
    public class InvoiceDetailRequest
    {
        public InvoiceDetailRequest()
        {
            model = "account.invoice";
        }
        public string model { get; set; }
        public string[] fields { get; set; }

        public string InvoiceRequestPayload(int invoiceId)
        {
            JObject obj = new JObject();
            obj.Add("jsonrpc", "2.0");
            obj.Add("method", "call");
            
            // fields is overwritten on every call, so any list set on the property beforehand is
            // discarded, and after the call the property holds this list.
            fields = new[]
            {
                "state","has_outstanding","number", "type", "partner_id", "partner_shipping_id", "payment_term_id",
                "date_invoice", "date_due", "user_id", "team_id", "currency_id", "company_currency_id",
                "invoice_line_ids", "amount_untaxed", "amount_tax", "amount_total", "residual", "reconciled",
                "comment", "account_id", "company_id", "name", "message_follower_ids", "activity_ids","message_ids","display_name", "commercial_partner_id"

            };
            // The args take the shape [[invoiceId], [field names...]], the same read layout as the
            // employee request; for example, id 12 gives [[12], ["state", "has_outstanding",
            // ...]].
            var args = new JArray();
            var newArr = new JArray();
            newArr.Add(invoiceId);
            args.Add(newArr);
            var fieldCollection = new JArray();
            fieldCollection.Add(fields);
            args.Add(fieldCollection);
            var paramInnerObj = new JObject();
            paramInnerObj.Add("model", "account.invoice");
            paramInnerObj.Add("method", "read");
            paramInnerObj.Add("args", args);
            paramInnerObj.Add("kwargs", new JObject());
            obj.Add("params", paramInnerObj);
            return obj.ToString();
        }
    }
}
