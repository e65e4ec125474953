/*
 * Builds the JSON-RPC request bodies for the partner ledger report wizard. The first three methods
 * wrap a call in the same envelope: default_get for the wizard's default values, name_search over
 * account.journal, and create on account.report.partner.ledger. The nested
 * CreatePartnerLedgerRequest supplies the filter values. The two print methods return bare
 * objects, with no envelope, that carry the id of an existing wizard record.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
    public class PartnerLedgerRequest
    {
        public PartnerLedgerRequest()
        {
        }

        public string model { get; set; }
        public string[] fields { get; set; }
        public object[] domain { get; set; }

        public string DefaultPartnerLedgerPayload()
        {
            // Standard JSON-RPC 2.0 "call" envelope; the target model, method and arguments all go
            // under params.
            var jsondata = new JObject { { "jsonrpc", "2.0" }, { "method", "call" } };

            var param = new JObject();
            var args = new JArray();
            // This inner array is default_get's single positional argument: the list of wizard
            // fields whose defaults are wanted.
            var ar = new JArray();
            ar.Add("company_id");
            ar.Add("target_move");
            ar.Add("result_selection");
            ar.Add("reconciled");
            ar.Add("date_from");
            ar.Add("date_to");
            ar.Add("journal_ids");
            args.Add(ar);
            param.Add("args", args);
            param.Add("model", "account.report.partner.ledger");
            param.Add("method", "default_get");
            param.Add("kwargs", new JObject());

            jsondata.Add("params", param);
            return jsondata.ToString();
        }
        public string journalsPartnerLedgerPayload()
        {
            var jsondata = new JObject { { "jsonrpc", "2.0" }, { "method", "call" } };
            var param = new JObject();

            // Empty args and kwargs leave the search term and limit to name_search's own defaults.
            param.Add("args", new JArray());
            param.Add("model", "account.journal");
            param.Add("method", "name_search");
            param.Add("kwargs", new JObject());


            jsondata.Add("params", param);
            return jsondata.ToString();
        }
        public string CreatePartnerLedgerRequestPayload(CreatePartnerLedgerRequest PatnerLedgerContact)
        {
            var jsondata = new JObject { { "jsonrpc", "2.0" }, { "method", "call" } };

            var param = new JObject();
            var args = new JArray();
            // The filter object is serialized and parsed back so it can sit in args as a JSON
            // object. JObject.Parse throws if that output is not a JSON object.
            var db = JObject.Parse(PatnerLedgerContact.Serialize());
            args.Add(db);
            param.Add("args", args);
            param.Add("model", "account.report.partner.ledger");
            param.Add("method", "create");
            param.Add("kwargs", new JObject());
            jsondata.Add("params", param);
            return jsondata.ToString();
        }
        public string printoptionPartnerLedgerRequestPayload(CreatePartnerLedgerRequest PatnerLedgerContact, int id)
        {
            var ar2 = new JArray();
            // A null partner_ids or journal_ids list throws here; an empty list yields [].
            foreach (int i in PatnerLedgerContact.partner_ids)
            {
                ar2.Add(i);
            }
            var ar3 = new JArray();
            foreach (int i in PatnerLedgerContact.journal_ids)
            {
                ar3.Add(i);
            }

            // This object is returned without the jsonrpc/method/params envelope, unlike the
            // payloads above.
            var param = new JObject { { "ids", new JArray() }, { "model", "ir.ui.menu" } };
            var form = new JObject();
            form.Add("result_selection", PatnerLedgerContact.result_selection);
            form.Add("target_move", PatnerLedgerContact.target_move);

            var used_context = new JObject();
            // strict_range is false only when both dates are null or empty. If only date_to is
            // set, it is true.
            used_context.Add("strict_range", string.IsNullOrEmpty(PatnerLedgerContact.date_to) && string.IsNullOrEmpty(PatnerLedgerContact.date_from) ? false : true);
            used_context.Add("state", PatnerLedgerContact.target_move);
            used_context.Add("partner_ids", ar2);
            used_context.Add("journal_ids", ar3);
            // A missing date is written as "" rather than left out, so date_from and date_to are
            // always present. The same holds for the form below.
            if (!string.IsNullOrEmpty(PatnerLedgerContact.date_from))
            {
                used_context.Add("date_from", PatnerLedgerContact.date_from);
            }
            else
            {
                used_context.Add("date_from", "");
            }
            if (!string.IsNullOrEmpty(PatnerLedgerContact.date_to))
            {
                used_context.Add("date_to", PatnerLedgerContact.date_to);
            }
            else
            {
                used_context.Add("date_to", "");
            }


            form.Add("used_context", used_context);
            form.Add("reconciled", PatnerLedgerContact.reconciled);
            if (!string.IsNullOrEmpty(PatnerLedgerContact.date_from))
            {
                form.Add("date_from", PatnerLedgerContact.date_from);
            }
            else
            {
                form.Add("date_from", "");
            }
            // id is the wizard record id passed in by the caller, such as the id the create call
            // returns.
            form.Add("id", id);
            // This is a fixed false; the request's own amount_currency field is sent only through
            // the create payload.
            form.Add("amount_currency", false);
            // The same partner and journal arrays are reused, so the output lists identical ids
            // under form and under used_context.
            form.Add("partner_ids", ar2);
            form.Add("journal_ids", ar3);
            if (!string.IsNullOrEmpty(PatnerLedgerContact.date_to))
            {
                form.Add("date_to", PatnerLedgerContact.date_to);
            }
            else
            {
                form.Add("date_to", "");
            }

            param.Add("form", form);

            return param.ToString();
        }
        /// <summary>
        /// Only id is used here; the filter object is not read.
        /// </summary>
        public string printcontexPartnerLedgerRequestPayload(CreatePartnerLedgerRequest PatnerLedgerContact, int id)
        {
            var param = new JObject();

            var datas = new JObject();
            datas.Add("action", "269");
            param.Add("params", datas);

            param.Add("active_model", "account.report.partner.ledger");
            // The record id goes out both as active_id and as the single element of active_ids.
            param.Add("active_id", id);
            var activeIds = new JArray();
            activeIds.Add(id);
            param.Add("active_ids", activeIds);
            param.Add("discard_logo_check", true);
            param.Add("search_disable_custom_filters", true);
            return param.ToString();
        }

        /// <summary>
        /// Public fields, not properties, each mapped to the wire key used by the create payload.
        /// The print options payload reads them directly.
        /// </summary>
        public class CreatePartnerLedgerRequest
        {

            [JsonProperty("target_move")]
            public string target_move;
            [JsonProperty("result_selection")]
            public string result_selection;
            [JsonProperty("journal_ids")]
            public List<int> journal_ids;
            [JsonProperty("amount_currency")]
            public bool amount_currency;
            [JsonProperty("partner_ids")]
            public List<int> partner_ids;
            [JsonProperty("reconciled")]
            public bool reconciled;
            [JsonProperty("date_from")]
            public string date_from;
            [JsonProperty("date_to")]
            public string date_to;
        }
    }
}
