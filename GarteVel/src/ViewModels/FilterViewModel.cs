/*
 * Builds the option lists shown in filter pickers for contacts, leads, invoices, quotations or
 * sales orders, leaves and the pipeline. Each method replaces the shared lstFilter field with a
 * fresh list and then sorts it by Name, so callers must run the matching Get method before reading
 * lstFilter, and the last call wins. Each entry sets only the one enum property that fits its
 * list, which tells the consumer what kind of filter it is. Names come from LocalizationResources
 * except for contacts, so the order on screen follows the current language's text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;

namespace GarteVel.ViewModels
{
    public class FilterViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds only the list built by the most recent Get call, and stays null until one of them
        /// runs.
        /// </summary>
        public List<FilterModel> lstFilter;
        /// <summary>
        /// Names here are fixed English strings, so after sorting the order is Companies,
        /// Customers, My Partners, Persons, Vendors. Only FilterType is set on each entry.
        /// </summary>
        public void GetContactFilters()
        {
            try
            {
                // If anything in this block throws, the exception is logged. lstFilter then keeps
                // its earlier value, or an unsorted new list if only the sort failed.
                lstFilter = new List<FilterModel>()
                {
                    new FilterModel(){ Name = "My Partners" , FilterType = ContactFilterType.MyPartners},
                    new FilterModel(){ Name = "Persons" , FilterType = ContactFilterType.Person},
                    new FilterModel(){ Name = "Companies" , FilterType = ContactFilterType.Companies},
                    new FilterModel(){ Name = "Customers" , FilterType = ContactFilterType.Customers},
                    new FilterModel(){ Name = "Vendors" , FilterType = ContactFilterType.Vendors}
                };

                // OrderBy without a comparer uses the default culture-sensitive string comparison.
                // The final order is therefore alphabetical by label, not the order written above.
                lstFilter = lstFilter.OrderBy(x => x.Name).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Builds ten lead entries, each tagged with a LeadFilterType. Their final order depends on
        /// the localized Name strings.
        /// </summary>
        public void GetLeadFilters()
        {
            lstFilter = new List<FilterModel>()
            {
                new FilterModel(){ Name = LocalizationResources.MyLeads , LeadFilterType = LeadFilterType.MyLeads } ,
                new FilterModel(){ Name = LocalizationResources.UnAssigned , LeadFilterType = LeadFilterType.UnAssigned } ,
                new FilterModel(){ Name = LocalizationResources.UnreadMessage , LeadFilterType = LeadFilterType.UnReadMessage } ,
                new FilterModel(){ Name = LocalizationResources.Archived , LeadFilterType = LeadFilterType.Archived } ,
                new FilterModel(){ Name = LocalizationResources.ExcludeOptOut , LeadFilterType = LeadFilterType.ExcludeOptOut } ,
                new FilterModel(){ Name = LocalizationResources.MyActivities , LeadFilterType = LeadFilterType.MyActivities } ,
                new FilterModel(){ Name = LocalizationResources.LateActivities , LeadFilterType = LeadFilterType.LateActivities } ,
                new FilterModel(){ Name = LocalizationResources.TodayActivities , LeadFilterType = LeadFilterType.TodayActivities } ,
                new FilterModel(){ Name = LocalizationResources.FutureActivities7days , LeadFilterType = LeadFilterType.FutureActivities7Days } ,
                new FilterModel(){ Name = LocalizationResources.FutureActivitiesAll , LeadFilterType = LeadFilterType.FutureActivitiesAll }
            };

            lstFilter = lstFilter.OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Builds nine invoice entries, each tagged with an InvoiceFilterType and sorted by
        /// localized name.
        /// </summary>
        public void GetInvoiceFilters()
        {
            lstFilter = new List<FilterModel>()
            {
                new FilterModel(){ Name = LocalizationResources.Draft , InvoiceFilterType = InvoiceFilterType.Draft } ,
                new FilterModel(){ Name = LocalizationResources.Open , InvoiceFilterType = InvoiceFilterType.Open } ,
                new FilterModel(){ Name = LocalizationResources.Paid , InvoiceFilterType = InvoiceFilterType.Paid } ,
                new FilterModel(){ Name = LocalizationResources.Overdue , InvoiceFilterType = InvoiceFilterType.Overdue } ,
                new FilterModel(){ Name = LocalizationResources.MyInvoices , InvoiceFilterType = InvoiceFilterType.MyInvoices } ,
                new FilterModel(){ Name = LocalizationResources.MyActivities , InvoiceFilterType = InvoiceFilterType.MyActivities } ,
                new FilterModel(){ Name = LocalizationResources.LateActivities , InvoiceFilterType = InvoiceFilterType.LateActivities } ,
                new FilterModel(){ Name = LocalizationResources.TodayActivities , InvoiceFilterType = InvoiceFilterType.TodayActivities } ,
                new FilterModel(){ Name = LocalizationResources.FutureActivities , InvoiceFilterType = InvoiceFilterType.FutureActivities }
            };

            lstFilter = lstFilter.OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Builds nine common entries, then adds either two quotation-only or three sales-only
        /// entries, giving 11 or 12 in all. Each entry is tagged with a QuotationFilterType.
        /// </summary>
        public void GetQuotaionFilters(FilterType filterType = FilterType.sales)
        {
            lstFilter = new List<FilterModel>()
            {
                new FilterModel(){ Name = LocalizationResources.MyOrders , QuotationFilterType = QuotationFilterType.MyOrders } ,
                new FilterModel(){ Name = LocalizationResources.UnreadMessage , QuotationFilterType = QuotationFilterType.UnReadMessage } ,
                new FilterModel(){ Name = LocalizationResources.MyActivities , QuotationFilterType = QuotationFilterType.MyActivities } ,
                new FilterModel(){ Name = LocalizationResources.LateActivities , QuotationFilterType = QuotationFilterType.LateActivities } ,
                new FilterModel(){ Name = LocalizationResources.TodayActivities , QuotationFilterType = QuotationFilterType.TodayActivities } ,
                new FilterModel(){ Name = LocalizationResources.FutureActivities , QuotationFilterType = QuotationFilterType.FutureActivities } ,
                new FilterModel(){ Name = LocalizationResources.ConfirmedOrders , QuotationFilterType = QuotationFilterType.ConfirmedOrders } ,
                new FilterModel(){ Name = LocalizationResources.FromWebsite , QuotationFilterType = QuotationFilterType.FromWebsite } ,
                new FilterModel(){ Name = LocalizationResources.RecoveryEmailToSend , QuotationFilterType = QuotationFilterType.RecoveryEmailToSend } ,
            };

            // Only FilterType.Quotation takes this branch; the default sales value and every other
            // value go to the else. For example, GetQuotaionFilters() with no argument yields the
            // nine common entries plus Sales, ToInvoice and Upselling.
            if (filterType == FilterType.Quotation)
            {
                lstFilter.Add(new FilterModel() { Name = LocalizationResources.QuotationTitle, QuotationFilterType = QuotationFilterType.Quotations });
                lstFilter.Add(new FilterModel() { Name = LocalizationResources.QuotationSent, QuotationFilterType = QuotationFilterType.QuotationSent });
            }
            else
            {
                lstFilter.Add(new FilterModel() { Name = LocalizationResources.Sales, QuotationFilterType = QuotationFilterType.Sales });
                lstFilter.Add(new FilterModel() { Name = LocalizationResources.ToInvoice, QuotationFilterType = QuotationFilterType.ToInvoice });
                lstFilter.Add(new FilterModel() { Name = LocalizationResources.Upselling, QuotationFilterType = QuotationFilterType.Upselling });
            }

            // Sorting runs after the extra entries are added, so they are placed alphabetically
            // among the common ones rather than appended at the end.
            lstFilter = lstFilter.OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Builds nine leave entries, each tagged with a LeaveFilterType and sorted by localized
        /// name like the other lists.
        /// </summary>
        public void GetLeaveFilters()
        {
            lstFilter = new List<FilterModel>()
            {
                new FilterModel(){ Name = LocalizationResources.ToApprove , LeaveFilterType = LeaveFilterType.ToApprove } ,
                new FilterModel(){ Name = LocalizationResources.ApprovedLeaves , LeaveFilterType = LeaveFilterType.ApprovedLeaves } ,
                new FilterModel(){ Name = LocalizationResources.ActiveType , LeaveFilterType = LeaveFilterType.ActiveTypes } ,
                new FilterModel(){ Name = LocalizationResources.UnreadMessage , LeaveFilterType = LeaveFilterType.UnreadMessages } ,
                new FilterModel(){ Name = LocalizationResources.ToReportinPayslip , LeaveFilterType = LeaveFilterType.ToReportinPayslip } ,
                new FilterModel(){ Name = LocalizationResources.ToDo , LeaveFilterType = LeaveFilterType.ToDo } ,
                new FilterModel(){ Name = LocalizationResources.CurrentYear , LeaveFilterType = LeaveFilterType.CurrentYear },
                new FilterModel(){ Name = LocalizationResources.Leaves , LeaveFilterType = LeaveFilterType.Leaves } ,
                new FilterModel(){ Name = LocalizationResources.Allocations , LeaveFilterType = LeaveFilterType.Allocations }
            };

            lstFilter = lstFilter.OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Builds ten pipeline entries tagged with PipelineFilterType and sorted by localized name.
        /// Labels such as LateActivities also appear in the lead and invoice lists but map to a
        /// different enum here.
        /// </summary>
        public void GetPipelineFilters()
        {
            lstFilter = new List<FilterModel>()
            {
                new FilterModel(){ Name = LocalizationResources.UnreadMessage , PipelineFilterType = PipelineFilterType.UnReadMessage } ,
                new FilterModel(){ Name = LocalizationResources.MyPipeline , PipelineFilterType = PipelineFilterType.MyPipeline } ,
                new FilterModel(){ Name = LocalizationResources.UnAssigned , PipelineFilterType = PipelineFilterType.UnAssigned } ,
                new FilterModel(){ Name = LocalizationResources.ActivitiesTodo , PipelineFilterType = PipelineFilterType.ActivitiesTodo } ,
                new FilterModel(){ Name = LocalizationResources.LateActivities , PipelineFilterType = PipelineFilterType.LateActivities } ,
                new FilterModel(){ Name = LocalizationResources.TodayActivities , PipelineFilterType = PipelineFilterType.TodayActivities } ,
                new FilterModel(){ Name = LocalizationResources.FutureActivities, PipelineFilterType = PipelineFilterType.FutureActivities } ,
                new FilterModel(){ Name = LocalizationResources.OverdueOpportunities , PipelineFilterType = PipelineFilterType.OverdueOpportunities } ,
                new FilterModel(){ Name = LocalizationResources.Lost , PipelineFilterType = PipelineFilterType.Lost } ,
                new FilterModel(){ Name = LocalizationResources.Won , PipelineFilterType = PipelineFilterType.Won }
            };

            lstFilter = lstFilter.OrderBy(x => x.Name).ToList();
        }
    }
}
