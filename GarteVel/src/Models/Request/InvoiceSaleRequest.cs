/*
 * Builds JSON-RPC 2.0 "call" request bodies, returned as strings, for reading account.invoice
 * records of one journal. Each builder starts from a fresh JObject, puts a journal_id term first
 * in the domain and returns the serialized text, so calls share no state.
 * invoiceSalesRequestPayload asks for a fixed field list with that single term. SearchPayload and
 * InvoiceSaleGroupByStagesPayload turn a list of InvoiceFilterType flags into prefix-notation
 * domain terms, and the latter wraps them in read_group kwargs. The date filters read DateTime.Now
 * at call time, so the same flags give different payloads on different days.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using GarteVel.Helpers;

namespace GarteVel.Models.Request
{
	public class InvoiceSaleRequest
	{
		/// <summary>
		/// Any exception while building is logged through ExceptionExtension.LogException, and the
		/// partly built rootObj is still serialized and returned, so the caller gets a string
		/// rather than an exception.
		/// </summary>
		public string invoiceSalesRequestPayload(int journal_id, int offset)
		{
			JObject rootObj = new JObject();

			try
			{
				rootObj.Add("jsonrpc", "2.0");
				rootObj.Add("method", "call");

				JObject param = new JObject();

                param.Add("model", "account.invoice");

                JArray arrFilter = new JArray();
                // Each domain term is a three-element [field, operator, value] array, and
                // arrFilter holds the list of terms; journal_id 3 gives [["journal_id","=",3]].
                JArray partnerFilter = new JArray("journal_id", "=", journal_id);
                arrFilter.Add(partnerFilter);

                param.Add("domain", arrFilter);


                // The same 18 field names are repeated in SearchPayload, so the two result shapes
                // match only while both lists are edited together.
                JArray arrFields = new JArray(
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
                );

                param.Add("fields", arrFields);


                param.Add("limit", 0);
				param.Add("context", new JObject());

				rootObj.Add("params", param);
			}
			catch (Exception ex)
			{
				ExceptionExtension.LogException(ex);
			}
            return rootObj.ToString();
		}

		public string model { get; set; }
		public string[] fields { get; set; }



		/// <summary>
		/// Unlike invoiceSalesRequestPayload, these params carry no limit or context keys.
		/// filterTypes must not be null, since every branch calls Contains on it, and an empty list
		/// yields only the journal term.
		/// </summary>
		public string SearchPayload(List<InvoiceFilterType> filterTypes, int journal_id)
		{
            JObject rootObj = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            // Terms use prefix notation: "|" or "&" applies to the two operands that follow it,
            // and terms with no operator between them are ANDed, so the journal term restricts
            // every branch below.
            JArray arrFilter = new JArray();
            JArray partnerFilter = new JArray("journal_id", "=", journal_id);
            arrFilter.Add(partnerFilter);


            {

                // This branch runs only when Draft, Open or Paid is present; Overdue alone skips
                // it and later adds just its "&" pair, which is then ANDed with the journal term.
                if (filterTypes.Contains(InvoiceFilterType.Draft) ||
                    filterTypes.Contains(InvoiceFilterType.Open) ||
                    filterTypes.Contains(InvoiceFilterType.Paid)
                    )
                {
                    int nCountOfStatusFilter = 0;
                    JArray stateDraftFilter = new JArray("state", "=", "draft");
                    JArray stateOpenFilter = new JArray("state", "=", "open");
                    JArray stateClosedFilter = new JArray("state", "=", "paid");

                    if (filterTypes.Contains(InvoiceFilterType.Draft))
                    {
                        nCountOfStatusFilter++;
                    }
                    if (filterTypes.Contains(InvoiceFilterType.Open))
                    {
                        nCountOfStatusFilter++;
                    }
                    if (filterTypes.Contains(InvoiceFilterType.Paid))
                    {
                        nCountOfStatusFilter++;
                    }

                    // n chosen states need n-1 leading "|" operators; Draft and Paid give count 2,
                    // one "|", then the draft and paid terms, meaning draft OR paid.
                    if (nCountOfStatusFilter == 3)
                    {
                        arrFilter.Add("|");
                        arrFilter.Add("|");
                    }
                    else if (nCountOfStatusFilter == 2)
                    {
                        arrFilter.Add("|");
                    }


                    // Overdue adds one more "|" so that its "&" pair below becomes another
                    // alternative: Draft, Paid and Overdue emit "|", "|", draft, paid, "&",
                    // date_due, open, read as draft OR paid OR (due before today AND open).
                    if (filterTypes.Contains(InvoiceFilterType.Overdue))
                    {
                        arrFilter.Add("|");
                    }

                    if (filterTypes.Contains(InvoiceFilterType.Draft))
                    {
                        arrFilter.Add(stateDraftFilter);
                    }
                    if (filterTypes.Contains(InvoiceFilterType.Open))
                    {
                        arrFilter.Add(stateOpenFilter);
                    }
                    if (filterTypes.Contains(InvoiceFilterType.Paid))
                    {
                        arrFilter.Add(stateClosedFilter);
                    }
                }

                if (filterTypes.Contains(InvoiceFilterType.Overdue))
                {
                    // The due date is compared with today's local date as yyyy-MM-dd text, and
                    // only open invoices qualify, so a paid invoice past its due date is not
                    // counted as overdue.
                    JArray filter1 = new JArray("date_due", "<", DateTime.Now.ToString("yyyy-MM-dd"));
                    JArray filter2 = new JArray("state", "=", "open");

                    arrFilter.Add("&");
                    arrFilter.Add(filter1);
                    arrFilter.Add(filter2);
                }

                // MyInvoices and MyActivities each add a plain term that is ANDed with everything
                // before it; both use Settings.UserId as read at call time.
                if (filterTypes.Contains(InvoiceFilterType.MyInvoices))
                {
                    JArray filter = new JArray("user_id", "=", Settings.UserId);
                    arrFilter.Add(filter);
                }


                if (filterTypes.Contains(InvoiceFilterType.MyActivities))
                {
                    JArray filter = new JArray("activity_ids.user_id", "=", Settings.UserId);
                    arrFilter.Add(filter);
                }
                // Same n-1 "|" scheme as the states, applied to less-than, equal-to and
                // greater-than comparisons with today; Late and Future give "|", then the < and >
                // terms, meaning any deadline other than today.
                if (filterTypes.Contains(InvoiceFilterType.LateActivities) ||
                   filterTypes.Contains(InvoiceFilterType.TodayActivities) ||
                   filterTypes.Contains(InvoiceFilterType.FutureActivities)
               )
                {
                    JArray filter1 = new JArray("activity_ids.date_deadline", "<", DateTime.Now.ToString("yyyy-MM-dd"));
                    JArray filter2 = new JArray("activity_ids.date_deadline", "=", DateTime.Now.ToString("yyyy-MM-dd"));
                    JArray filter3 = new JArray("activity_ids.date_deadline", ">", DateTime.Now.ToString("yyyy-MM-dd"));

                    int tempCount = 0;
                    if (filterTypes.Contains(InvoiceFilterType.LateActivities))
                    {
                        tempCount++;
                    }
                    if (filterTypes.Contains(InvoiceFilterType.TodayActivities))
                    {
                        tempCount++;
                    }
                    if (filterTypes.Contains(InvoiceFilterType.FutureActivities))
                    {
                        tempCount++;
                    }

                    if (tempCount == 3)
                    {
                        arrFilter.Add("|");
                        arrFilter.Add("|");
                    }
                    else if (tempCount == 2)
                    {
                        arrFilter.Add("|");
                    }

                    if (filterTypes.Contains(InvoiceFilterType.LateActivities))
                    {
                        arrFilter.Add(filter1);
                    }
                    if (filterTypes.Contains(InvoiceFilterType.TodayActivities))
                    {
                        arrFilter.Add(filter2);
                    }
                    if (filterTypes.Contains(InvoiceFilterType.FutureActivities))
                    {
                        arrFilter.Add(filter3);
                    }
                }
            }

            JArray arrFields = new JArray(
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
            );

            // params holds only model, domain and fields, and the journal term is always the first
            // domain entry.
            JObject param = new JObject();
            param.Add("model", "account.invoice");
            param.Add("domain", arrFilter);
            param.Add("fields", arrFields);

            rootObj.Add("params", param);

            return rootObj.ToString();
		}


		/// <summary>
		/// Builds a read_group call grouped by strGroupByType. The state terms (with Overdue) and the
		/// activity-date terms are ORed within their group, as in SearchPayload; the groups are ANDed.
		/// </summary>
		public string InvoiceSaleGroupByStagesPayload(string strGroupByType, int journal_id, List<InvoiceFilterType> _lstSelectedFilterItems)
		{
			// There is no try/catch here, unlike invoiceSalesRequestPayload, so a null filter list
			// throws NullReferenceException out of this method.
			JObject rootObj = new JObject();
                rootObj.Add("jsonrpc", "2.0");
                rootObj.Add("method", "call");

                JObject param = new JObject();
                {
                    // read_group gets its inputs as keyword arguments, so args stays an empty
                    // array and everything else goes into kwargs.
                    param.Add("args", new JArray());
                    param.Add("model", "account.invoice");
                    param.Add("method", "read_group");

                    JObject kwargs = new JObject();
                    {
                        JArray domain = new JArray();

                        JArray activeDomain = new JArray("journal_id", "=", journal_id);
                        domain.Add(activeDomain);


                        // Draft, Open, Paid and the Overdue group are ORed together: n terms need
                        // n-1 leading "|" operators.
                        int nCountOfStatusFilter = 0;
                        if (_lstSelectedFilterItems.Contains(InvoiceFilterType.Draft)) nCountOfStatusFilter++;
                        if (_lstSelectedFilterItems.Contains(InvoiceFilterType.Open)) nCountOfStatusFilter++;
                        if (_lstSelectedFilterItems.Contains(InvoiceFilterType.Paid)) nCountOfStatusFilter++;
                        if (_lstSelectedFilterItems.Contains(InvoiceFilterType.Overdue)) nCountOfStatusFilter++;
                        // Draft, Open and Overdue give count 3, so the loop runs for i = 1 and 2
                        // and adds two "|", while Overdue alone adds none; counting Overdue here
                        // gives the same number of "|" as SearchPayload, which adds it separately.
                        for (int i = 1; i < nCountOfStatusFilter; i++)
                        {
                            domain.Add("|");
                        }

                        if (_lstSelectedFilterItems.Contains(InvoiceFilterType.Draft))
                        {
                            // activeDomain is only a scratch reference: each new JArray is a
                            // separate object once added, so reassigning the variable leaves terms
                            // already in domain unchanged.
                            activeDomain = new JArray("state", "=", "draft");
                            domain.Add(activeDomain);
                        }

                        if (_lstSelectedFilterItems.Contains(InvoiceFilterType.Open))
                        {
                            activeDomain = new JArray("state", "=", "open");
                            domain.Add(activeDomain);
                        }

                        if (_lstSelectedFilterItems.Contains(InvoiceFilterType.Paid))
                        {
                            activeDomain = new JArray("state", "=", "paid");
                            domain.Add(activeDomain);
                        }

                        if (_lstSelectedFilterItems.Contains(InvoiceFilterType.Overdue))
                        {
                            // "&" pairs the next two terms into one operand, so that the "|"
                            // above treats them as a single alternative.
                            domain.Add("&");

                            activeDomain = new JArray("date_due", "<", DateTime.Now.ToString("yyyy-MM-dd"));
                            domain.Add(activeDomain);

                            activeDomain = new JArray("state", "=", "open");
                            domain.Add(activeDomain);
                        }


                        // MyInvoices adds a plain user_id term ANDed with the rest; no
                        // MyActivities term is built here, unlike in SearchPayload.
                        if (_lstSelectedFilterItems.Contains(InvoiceFilterType.MyInvoices))
                        {
                            activeDomain = new JArray("user_id", "=", Settings.UserId);
                            domain.Add(activeDomain);
                        }

                        // The Late, Today and Future activity terms are ORed: n terms need n-1
                        // leading "|".
                        int tempCount = 0;
                        if (_lstSelectedFilterItems.Contains(InvoiceFilterType.LateActivities)) tempCount++;
                        if (_lstSelectedFilterItems.Contains(InvoiceFilterType.TodayActivities)) tempCount++;
                        if (_lstSelectedFilterItems.Contains(InvoiceFilterType.FutureActivities)) tempCount++;
                        // Late and Today give tempCount 2, so one "|" is added, then the < and =
                        // deadline terms, meaning a deadline on or before today.
                        for (int i = 1; i < tempCount; i++)
                        {
                            domain.Add("|");
                        }

                        if (_lstSelectedFilterItems.Contains(InvoiceFilterType.LateActivities))
                        {
                            activeDomain = new JArray("activity_ids.date_deadline", "<", DateTime.Now.ToString("yyyy-MM-dd"));
                            domain.Add(activeDomain);
                        }

                        if (_lstSelectedFilterItems.Contains(InvoiceFilterType.TodayActivities))
                        {
                            activeDomain = new JArray("activity_ids.date_deadline", "=", DateTime.Now.ToString("yyyy-MM-dd"));
                            domain.Add(activeDomain);
                        }

                        if (_lstSelectedFilterItems.Contains(InvoiceFilterType.FutureActivities))
                        {
                            activeDomain = new JArray("activity_ids.date_deadline", ">", DateTime.Now.ToString("yyyy-MM-dd"));
                            domain.Add(activeDomain);
                        }

                        kwargs.Add("domain", domain);

                        // Only these six fields are requested for each group; unlike the search
                        // payloads, no amount field is included.
                        JArray fields = new JArray("commercial_partner_id", "user_id", "state", "team_id", "date_invoice", "date_due");
                        kwargs.Add("fields", fields);

                        JArray groupby = new JArray();
                        // strGroupByType is sent as the single groupby entry, so it must be a
                        // field name the model accepts; orderby is sent empty and lazy is true.
                        groupby.Add(strGroupByType);
                        kwargs.Add("groupby", groupby);
                        kwargs.Add("orderby", "");
                        kwargs.Add("lazy", true);
                    }
                    param.Add("kwargs", kwargs);
                }

                rootObj.Add("params", param);
        
			return rootObj.ToString();

		}


	}
}
