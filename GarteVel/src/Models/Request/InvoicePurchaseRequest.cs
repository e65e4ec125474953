/*
 * Builds JSON-RPC 2.0 "call" request bodies for reading journals and invoices, and returns each
 * body as a JSON string. InvoiceOpctionRequest holds a fixed journal query in public properties.
 * InvoicePurchaseRequest has three methods, and each builds its own JObject tree for the invoice
 * model: a plain list of one journal's invoices, a filtered search, and a grouped read_group
 * request. The last two turn the selected InvoiceFilterType values into a prefix-notation domain,
 * where each "|" or "&" entry joins the two terms that follow it. Dates in those domains are taken
 * from the device clock when the payload is built, not when it is sent.
 */
using System;
using System.Collections.Generic;
using GarteVel.Helpers;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
   
        /// <summary>
        /// Carries a ready-made journal query: the constructor fills model, fields and domain, and
        /// callers can read or replace them through the public properties before use.
        /// </summary>
        public class InvoiceOpctionRequest
        {
            /*
            Prepares the request payload for reading the company's dashboard journals
            */
            public InvoiceOpctionRequest()
            {
                model = "account.journal";
                fields = new string[] { "id", "name", "type", "color" };
                // The two terms have no "|" before them, so a journal must both belong to the
                // company and be shown on the dashboard.
                domain = new object[]
                {
                    new object[] {"belongs_to_company", "=", true},
                    new object[] {"show_on_dashboard", "=", true}
                };
            }

            public string model { get; set; }
            public string[] fields { get; set; }
            public object[] domain { get; set; }

        }

        /// <summary>
        /// The methods below read no instance state and each builds a fresh object tree, so they
        /// can be called in any order and repeated.
        /// </summary>
        public class InvoicePurchaseRequest
        {
            /// <summary>
            /// Lists the invoices of one journal: the domain is the single journal term, fields
            /// names the columns to return, and limit 0 and an empty context are added to params.
            /// </summary>
            public string invoiceSalesRequestPayload(int journal_id, int offset)
            {
                JObject obj = new JObject();
                // If any Add throws, for example a duplicate key on a JObject, the exception is
                // logged and the partly filled obj is still serialized, so the caller gets a
                // string rather than an exception.
                try
                {
                    obj.Add("jsonrpc", "2.0");
                    obj.Add("method", "call");
                    JObject obj1 = new JObject();
                    obj1.Add("model", "account.invoice");
                    JArray paramArray = new JArray();
                    
                    
                    // A domain term is a three-element array of field, operator and value;
                    // journal_id 7 gives ["journal_id","=",7]. Wrapping it in paramArray makes the
                    // domain a list of terms.
                    JArray where = new JArray()
                    {
                        "journal_id",
                        "=",
                        journal_id

                    };
                    paramArray.Add(where);
                    
                    obj1.Add("domain", paramArray);
                    // Same columns as the SearchPayload list plus team_id.
                    JArray fieldsArray = new JArray()
                    {
                        "partner_id",
                        "date_invoice",
                        "number",
                        "commercial_partner_id",
                        "reference",
                        "name",
                        "journal_id",
                        "company_id",
                        "user_id",
                        "date_due",
                        "origin",
                        "amount_total_signed",
                        "residual_signed",
                        "currency_id",
                        "company_currency_id",
                        "state",
                        "type",
                        "team_id"

                    };

                    obj1.Add("fields", fieldsArray);
                    obj1.Add("limit", 0);
                    obj1.Add("context", new JObject());
                    obj.Add("params", obj1);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }

                return obj.ToString();
            }

            /* Model to be passed to */
            public string model { get; set; }
            /* filelds to retrieve data on */
            public string[] fields { get; set; }
            

        /*
        Prepares payload to hit the Search API
        Returns a payload string since payloads are to be send as JSON Strings
        */

        public string SearchPayload(List<InvoiceFilterType> filterTypes, int journal_id)
            {
                /*Final Payload*/
                JObject basePayload = new JObject()
                {
                    {"jsonrpc", "2.0"},
                    {"method", "call"}
                };

                /*Final Query*/
                JArray Query = new JArray();

                // The journal term always comes first, so even an empty filter list yields a
                // domain limited to that journal. filterTypes must not be null, because Contains
                // is called on it directly throughout.
                JArray _InnerQueryArray1 = new JArray()
                {
                    "journal_id",
                    "=",
                    journal_id

                };

                Query.Add(_InnerQueryArray1);

                // State filters are alternatives, so they are counted first and the needed "|"
                // entries are written before any state term.
                if(filterTypes.Contains(InvoiceFilterType.Draft) || filterTypes.Contains(InvoiceFilterType.Open) || filterTypes.Contains(InvoiceFilterType.Paid))
                {
                    JArray DraftQuery = new JArray();
                    DraftQuery.Add("state");
                    DraftQuery.Add("=");
                    DraftQuery.Add("draft");

                    JArray OpenQuery = new JArray();
                    OpenQuery.Add("state");
                    OpenQuery.Add("=");
                    OpenQuery.Add("open");

                    JArray PaidQuery = new JArray();
                    PaidQuery.Add("state");
                    PaidQuery.Add("=");
                    PaidQuery.Add("paid");

                    int DraftOpenPaidCount = 0;

                    if (filterTypes.Contains(InvoiceFilterType.Draft))
                    {
                        DraftOpenPaidCount++;
                    }

                    if (filterTypes.Contains(InvoiceFilterType.Open))
                    {
                        DraftOpenPaidCount++;
                    }

                    if (filterTypes.Contains(InvoiceFilterType.Paid))
                    {
                        DraftOpenPaidCount++;
                    }

                    // Three alternatives need two leading "|" and two need one; a single state
                    // term needs none. Draft and Paid give "|", draft, paid.
                    if (DraftOpenPaidCount == 3)
                    {
                        Query.Add("|");
                        Query.Add("|");   
                    }
                    else if (DraftOpenPaidCount == 2)
                    {
                        Query.Add("|");
                    }

                // This "|" is inside the state block, so it is added only when at least one state
                // filter is chosen; it joins the state alternatives to the overdue "&" group added
                // later. Draft, Paid and Overdue give "|", "|", draft, paid, "&",
                // due-before-today, open, read as (draft or paid) or (overdue and open).
                if (filterTypes.Contains(InvoiceFilterType.Overdue))
                {
                        Query.Add("|");
                }
                    

                    // Terms are appended in the fixed order draft, open, paid, whatever the order
                    // of filterTypes; a value listed twice changes nothing because Contains only
                    // answers yes or no.
                    if (filterTypes.Contains(InvoiceFilterType.Draft))
                    {
                        Query.Add(DraftQuery);
                    }
                  
                    if (filterTypes.Contains(InvoiceFilterType.Open))
                    {
                        Query.Add(OpenQuery);
                    }
                
                    if (filterTypes.Contains(InvoiceFilterType.Paid))
                    {
                        Query.Add(PaidQuery);
                    }
                }


            

                // Overdue means two terms under "&": due date before today and state open. The
                // comparison is strict, so an invoice due today is not yet overdue.
                if (filterTypes.Contains(InvoiceFilterType.Overdue))
                {
               

                    JArray OverdueQuery1 = new JArray();
                    OverdueQuery1.Add("date_due");
                    OverdueQuery1.Add("<");
                    OverdueQuery1.Add(DateTime.Now.ToString("yyyy-MM-dd"));

                    JArray OverdueQuery2 = new JArray()
                    {
                        "state",
                        "=",
                        "open"
                    };

                    Query.Add("&");
                    Query.Add(OverdueQuery1);
                    Query.Add(OverdueQuery2);
                }

                // User terms have no operator before them, so they must hold in addition to
                // everything else; Settings.UserId is read when the payload is built.
                if (filterTypes.Contains(InvoiceFilterType.MyInvoices))
                {
                    JArray QueryMyInvoices = new JArray()
                    {
                        "user_id",
                        "=",
                        Settings.UserId

                    };

                    Query.Add(QueryMyInvoices);

                }

                if (filterTypes.Contains(InvoiceFilterType.MyActivities))
                {
                    JArray QueryMyActivities = new JArray()
                    {
                        "activity_ids.user_id",
                        "=",
                         Settings.UserId

                    };

                    Query.Add(QueryMyActivities);

                }

            // Deadline filters use the same counting scheme as states: two chosen give one "|",
            // three give two. Late and Future give "|", deadline-before-today,
            // deadline-after-today.
            if (filterTypes.Contains(InvoiceFilterType.LateActivities) || filterTypes.Contains(InvoiceFilterType.TodayActivities) || filterTypes.Contains(InvoiceFilterType.FutureActivities))
            {

                int LateTodayFutureCount = 0;
                    // Each term compares against today's local date as yyyy-MM-dd, so Late, Today
                    // and Future cover strictly before, equal and strictly after.
                    JArray QueryLateActivities = new JArray()
                    {
                        "activity_ids.date_deadline",
                        "<",
                        DateTime.Now.ToString("yyyy-MM-dd")

                    };

                    JArray QueryTodayActivities = new JArray()
                    {
                        "activity_ids.date_deadline",
                        "=",
                        DateTime.Now.ToString("yyyy-MM-dd")

                    };


                JArray QueryFutureActivities = new JArray()
                {
                    "activity_ids.date_deadline",
                    ">",
                    DateTime.Now.ToString("yyyy-MM-dd")

                };

                if(filterTypes.Contains(InvoiceFilterType.LateActivities))
                {
                    LateTodayFutureCount++;
                }
                if (filterTypes.Contains(InvoiceFilterType.TodayActivities))
                {
                    LateTodayFutureCount++;
                }

                if (filterTypes.Contains(InvoiceFilterType.FutureActivities))
                {
                    LateTodayFutureCount++;
                }

                if (LateTodayFutureCount == 3)
                {
                    Query.Add("|");
                    Query.Add("|");
                }
                else if (LateTodayFutureCount == 2)
                {
                    Query.Add("|");
                }

                if (filterTypes.Contains(InvoiceFilterType.LateActivities))
                {
                    Query.Add(QueryLateActivities);

                }

                if (filterTypes.Contains(InvoiceFilterType.TodayActivities))
                {
                    Query.Add(QueryTodayActivities);

                }

                if (filterTypes.Contains(InvoiceFilterType.FutureActivities))
                {
                    Query.Add(QueryFutureActivities);

                }



            }


            // Same columns as invoiceSalesRequestPayload without team_id; unlike that method, no
            // limit or context is added to params.
            JArray fieldsArray = new JArray()
                    {
                        "partner_id",
                        "date_invoice",
                        "number",
                        "commercial_partner_id",
                        "reference",
                        "name",
                        "journal_id",
                        "company_id",
                        "user_id",
                        "date_due",
                        "origin",
                        "amount_total_signed",
                        "residual_signed",
                        "currency_id",
                        "company_currency_id",
                        "state",
                        "type"

                    };

                /*Params*/
                JObject Params = new JObject();

            // params carries only model, domain and fields; jsonrpc and method already sit in
            // basePayload from its initializer.
            Params.Add("model", "account.invoice");
            Params.Add("domain", Query);
            Params.Add("fields", fieldsArray);


            basePayload.Add("params", Params);



            return basePayload.ToString();
            }


        /// <summary>
        /// Builds a read_group request: args is an empty array and everything else goes by name in
        /// kwargs. The domain follows the same prefix scheme as SearchPayload, but the "|" counts
        /// come from loops over a computed count rather than if/else chains.
        /// </summary>
        public string InvoicePurchaseGroupByStagesPayload(string strGroupByType, int journal_id, List<InvoiceFilterType> _lstSelectedFilterItems)
        {
            JObject basePayload = new JObject();
            basePayload.Add("jsonrpc", "2.0");
            basePayload.Add("method", "call");

            JObject Params = new JObject();

            Params.Add("args", new JArray());

            Params.Add("model", "account.invoice");

            Params.Add("method", "read_group");

            JObject kwargs = new JObject();

            JArray domain = new JArray();

            // The same variable is reused for every term, but a new JArray is assigned before each
            // one, so terms already added to domain are not altered.
            JArray projectQueryArray = new JArray();
            projectQueryArray.Add("journal_id");
            projectQueryArray.Add("=");
            projectQueryArray.Add(journal_id);

            domain.Add(projectQueryArray);

            // State terms are alternatives, so n of them need n-1 leading "|" entries; with Overdue
            // one more "|" joins the state group to the overdue "&" group that follows.
            int stateCount = (_lstSelectedFilterItems.Contains(InvoiceFilterType.Draft) ? 1 : 0) + (_lstSelectedFilterItems.Contains(InvoiceFilterType.Open) ? 1 : 0) + (_lstSelectedFilterItems.Contains(InvoiceFilterType.Paid) ? 1 : 0);
            // Open and Paid with Overdue give stateCount 2: the loop adds one "|" and the check
            // below adds another, giving "|", "|", open, paid, "&", due-before-today, open.
            for (int i = 1; i < stateCount; i++)
                domain.Add("|");
            if (stateCount > 0 && _lstSelectedFilterItems.Contains(InvoiceFilterType.Overdue))
                domain.Add("|");
            if (_lstSelectedFilterItems.Contains(InvoiceFilterType.Draft))
            {

                projectQueryArray = new JArray();
                projectQueryArray.Add("state");
                projectQueryArray.Add("=");
                projectQueryArray.Add("draft");

                domain.Add(projectQueryArray);

            }

            if (_lstSelectedFilterItems.Contains(InvoiceFilterType.Open))
            {

                projectQueryArray = new JArray();
                projectQueryArray.Add("state");
                projectQueryArray.Add("=");
                projectQueryArray.Add("open");

                domain.Add(projectQueryArray);

            }

            if (_lstSelectedFilterItems.Contains(InvoiceFilterType.Paid))
            {

                projectQueryArray = new JArray();
                projectQueryArray.Add("state");
                projectQueryArray.Add("=");
                projectQueryArray.Add("paid");

                domain.Add(projectQueryArray);

            }

            if (_lstSelectedFilterItems.Contains(InvoiceFilterType.Overdue))
            {
                // "&" binds the next two entries, so the date term and the state term must follow
                // it directly, with nothing added between them.
                domain.Add("&");
                projectQueryArray = new JArray();
                projectQueryArray.Add("date_due");
                projectQueryArray.Add("<");
                projectQueryArray.Add(DateTime.Now.ToString("yyyy-MM-dd"));

                domain.Add(projectQueryArray);

                projectQueryArray = new JArray();
                projectQueryArray.Add("state");
                projectQueryArray.Add("=");
                projectQueryArray.Add("open");

                domain.Add(projectQueryArray);

            }

            // No operator precedes this term, so it narrows the result rather than adding
            // alternatives.
            if (_lstSelectedFilterItems.Contains(InvoiceFilterType.MyInvoices))
            {

                JArray QueryMyInvoices = new JArray()
                    {
                        "user_id",
                        "=",
                        Settings.UserId

                    };

                domain.Add(QueryMyInvoices);

            }

            // Deadline terms are alternatives too, so n of them need n-1 leading "|" entries.
            int deadlineCount = (_lstSelectedFilterItems.Contains(InvoiceFilterType.LateActivities) ? 1 : 0) + (_lstSelectedFilterItems.Contains(InvoiceFilterType.TodayActivities) ? 1 : 0) + (_lstSelectedFilterItems.Contains(InvoiceFilterType.FutureActivities) ? 1 : 0);
            // With one deadline filter, i starts at 1 and 1 < 1 fails, so no "|" is added; with
            // none, the count is 0 and the loop is also skipped.
            for (int i = 1; i < deadlineCount; i++)
                domain.Add("|");
            if (_lstSelectedFilterItems.Contains(InvoiceFilterType.LateActivities))
            {

                JArray QueryMyInvoices = new JArray()
                    {
                        "activity_ids.date_deadline",
                        "<",
                        DateTime.Now.ToString("yyyy-MM-dd")

                    };

                domain.Add(QueryMyInvoices);

            }

            if (_lstSelectedFilterItems.Contains(InvoiceFilterType.TodayActivities))
            {

                JArray QueryMyInvoices = new JArray()
                    {
                        "activity_ids.date_deadline",
                        "=",
                        DateTime.Now.ToString("yyyy-MM-dd")

                    };

                domain.Add(QueryMyInvoices);

            }

            if (_lstSelectedFilterItems.Contains(InvoiceFilterType.FutureActivities))
            {

                JArray QueryMyInvoices = new JArray()
                    {
                        "activity_ids.date_deadline",
                        ">",
                        DateTime.Now.ToString("yyyy-MM-dd")

                    };

                domain.Add(QueryMyInvoices);

            }

            kwargs.Add("domain", domain);

            // These are the columns read for each group; the list differs from both lists used by
            // the other methods.
            JArray fields = new JArray(new object[] { "commercial_partner_id", "user_id", "state", "team_id", "date_invoice", "date_due" });
            kwargs.Add("fields", fields);

            // groupby holds exactly one entry, strGroupByType, passed through as given.
            JArray groupby = new JArray();
            groupby.Add(strGroupByType);

            kwargs.Add("groupby", groupby);
            kwargs.Add("orderby", "");

            // orderby is sent as an empty string and lazy as true, and then kwargs is nested under
            // params beside args, model and method.
            kwargs.Add("lazy", true);
            Params.Add("kwargs", kwargs);
            basePayload.Add("params", Params);
       
            return basePayload.ToString();

        }
    }
}
