/*
 * Holds a list of purchase invoices and produces filtered and grouped views of it for display. The
 * three async loaders fetch data through InvoicePurchaseService: LoadAPIAsync and FilterAPIAsync
 * replace Items and reset FilterItems to it, and LoadInvoicesPurchaseGroupByStagesApiAsync stores
 * the group headers. FilterByStage and FilterData narrow Items into FilterItems. GetListGroupBy
 * buckets invoices under those headers, so the group load must succeed before it returns anything.
 * Every loader returns silently when there is no network, and every loader logs exceptions instead
 * of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;
using GarteVel.ViewModels;

namespace GarteVel.Invoice
{
    public class InvoicesPurchaseViewModel : BaseViewModel
    {
        public List<InvoicePurchaseModel> _items { get; set; }
        /// <summary>
        /// Never returns null: a null backing list is replaced by a new empty one on read, so
        /// assigning null and then reading gives an empty list.
        /// </summary>
        public List<InvoicePurchaseModel> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new List<InvoicePurchaseModel>();
                }
                return _items;
            }
            set
            {
                _items = value;
            }
        }
        /// <summary>
        /// Filled only by LoadInvoicesPurchaseGroupByStagesApiAsync; until that load succeeds,
        /// GetListGroupBy returns an empty list.
        /// </summary>
        public List<InvoicePurchaseGroupByStagesModel> _invoiceGroupByStagesitem { get; set; }
        /// <summary>
        /// Often holds the same list instance as Items rather than a copy, because several methods
        /// assign Items to it directly.
        /// </summary>
        public List<InvoicePurchaseModel> FilterItems { get; set; }

        public InvoicesPurchaseViewModel()
        {
            FilterItems = new List<InvoicePurchaseModel>();
        }

        /// <summary>
        /// Keeps invoices whose display value for the chosen grouping equals stage, ignoring case.
        /// user_id compares userName, so it filters by salesperson.
        /// </summary>
        public void FilterByStage(string stage, string searchText, GroupByType groupByType = GroupByType.stage_id)
        {
            try
            {
                // Starts from the full list on every call, so a previous stage or search result
                // never narrows the next one. A grouping with no branch below, such as the default
                // stage_id, gets no category filter and only the search applies.
                FilterItems = this.Items;
                if (groupByType == GroupByType.user_id)
                {
                    FilterItems = FilterItems.Where(x => x.userName.EqualsIgnoreCase(stage)).ToList();
                }
                if (groupByType == GroupByType.team_id)
                {
                    FilterItems = FilterItems.Where(x => x.teamName.EqualsIgnoreCase(stage)).ToList();
                }
                if (groupByType == GroupByType.commercial_partner_id)
                {
                    FilterItems = FilterItems.Where(x => x.commercialpartnerName.EqualsIgnoreCase(stage)).ToList();
                }
                if (groupByType == GroupByType.state)
                {
                    FilterItems = FilterItems.Where(x => x.state.EqualsIgnoreCase(stage)).ToList();
                }
                if (groupByType == GroupByType.date_invoice)
                {
                    FilterItems = FilterItems.Where(x => x.date_invoice1.EqualsIgnoreCase(stage)).ToList();
                }
                if (groupByType == GroupByType.date_due)
                {
                    FilterItems = FilterItems.Where(x => x.DueDate1.EqualsIgnoreCase(stage)).ToList();
                }

                // The search runs over the category result above, so both filters apply together.
                if (!searchText.IsEmpty())
                {
                    // The search is a case-insensitive substring match on PartnerName. If an
                    // exception is thrown partway, FilterItems keeps the last value assigned
                    // before it.
                    FilterItems = FilterItems.Where(x => x.PartnerName.ToLower().Contains(searchText.ToLower())).ToList();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public List<GroupByDictionary> GetListGroupBy(GroupByType groupByType)
        {
            List<GroupByDictionary> lstDic = new List<GroupByDictionary>();
            // If the groups have not been loaded yet, the result is empty even when Items has
            // data.
            if (_invoiceGroupByStagesitem == null) return lstDic;
            // Called with no search text, this resets FilterItems to all of Items, so any earlier
            // FilterByStage or search result is discarded before grouping.
            FilterData();
            List<InvoicePurchaseModel> _FilteredItems = this.FilterItems;
            // For user, team and partner groupings, each header's StateId is matched against the
            // invoice's id, with both sides compared as strings. For example, with headers {5,
            // "Ann"} and {7, "Bob"} and invoices with userId 5, 5 and 9, "Ann" gets two invoices
            // and "Bob" gets none. The invoice with userId 9 appears in no group.
            if (groupByType == GroupByType.user_id)
            {
                lstDic = _invoiceGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstInvoicePurchase = _FilteredItems.Where(x => x.userId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.team_id)
            {
                lstDic = _invoiceGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstInvoicePurchase = _FilteredItems.Where(x => x.teamId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.commercial_partner_id)
            {
                lstDic = _invoiceGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstInvoicePurchase = _FilteredItems.Where(x => x.commercialpartnerId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.state)
            {
                // State and date groupings instead match the header's StateName against the
                // invoice's text value with an ordinal, case-sensitive Equals, unlike the
                // ignore-case comparison in FilterByStage.
                lstDic = _invoiceGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstInvoicePurchase = _FilteredItems.Where(x => x.state.ToString().Equals(k.StateName.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.date_invoice)
            {
                lstDic = _invoiceGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstInvoicePurchase = _FilteredItems.Where(x => x.date_invoice1.ToString().Equals(k.StateName.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.date_due)
            {
                lstDic = _invoiceGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstInvoicePurchase = _FilteredItems.Where(x => x.DueDate1.ToString().Equals(k.StateName.ToString())).ToList()
                }).ToList();
            }
            // Headers with no matching invoice are dropped, as "Bob" is in the example above. A
            // grouping type with no branch leaves the list empty here.
            lstDic = lstDic.Where(x => x.lstInvoicePurchase.Count > 0).ToList();

            return lstDic;
        }

        /// <summary>
        /// With empty search text, FilterItems becomes the Items list itself. Otherwise it becomes
        /// a new list of invoices whose PartnerName contains the text, ignoring case.
        /// </summary>
        public void FilterData(string searchText = "")
        {
            if (!searchText.IsEmpty())
            {
                FilterItems = Items.Where(x => x.PartnerName.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                FilterItems = Items;
            }
        }

        public async Task LoadAPIAsync(int journal_id=0)
        {
            try
            {
                // With no network, the method returns without an alert, so Items and FilterItems
                // keep their previous contents.
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (InvoicePurchaseService objService = new InvoicePurchaseService())
                {
                    ServiceResult<List<InvoicePurchaseModel>> invoicesResult = await objService.GetInvoices(journal_id);
                    // A null result or a successful status with a null Result changes nothing and
                    // shows no alert. Only a non-success status shows the service message.
                    if (invoicesResult != null)
                    {
                        if (invoicesResult.Status.Equals(StatusType.Success))
                        {
                            if (invoicesResult.Result != null)
                            {
                                // FilterItems is reset together with Items, so any earlier filter
                                // or search is cleared by a reload.
                                this.Items = invoicesResult.Result;
                                this.FilterItems = Items;
                            }
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(invoicesResult.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task FilterAPIAsync(List<InvoiceFilterType> filterTypes, int journal_id = 0)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (InvoicePurchaseService objService = new InvoicePurchaseService())
                {
                    ServiceResult<List<InvoicePurchaseModel>> invoicesResult = await objService.FilterInvoice(filterTypes, journal_id);
                    if (invoicesResult != null)
                    {
                        if (invoicesResult.Status.Equals(StatusType.Success))
                        {
                            // Result is assigned without a null check. If it is null, the Items
                            // getter then creates an empty list, and FilterItems = Items leaves
                            // both referring to that same empty list.
                            this.Items = invoicesResult.Result;
                            this.FilterItems = Items;

                        }
                        else
                        {
                            NotifierHelper.ShowAlert(invoicesResult.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task LoadInvoicesPurchaseGroupByStagesApiAsync(GroupByType groupByType, List<InvoiceFilterType> _lstSelectedFilterItems, int journal_id)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
              
                using (InvoicePurchaseService objService = new InvoicePurchaseService())
                {
                    ServiceResult<List<InvoicePurchaseGroupByStagesModel>> invoicesResult = await objService.GetInvoicePurchaseGroupByStages(groupByType, journal_id, _lstSelectedFilterItems);
                    if (invoicesResult != null)
                    {
                        // A success status with a null Result also takes the alert branch. On any
                        // failure, the previously loaded headers stay in place.
                        if (invoicesResult.Result != null && invoicesResult.Status == StatusType.Success)
                        {

                            _invoiceGroupByStagesitem = invoicesResult.Result;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(invoicesResult.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

    }
}
