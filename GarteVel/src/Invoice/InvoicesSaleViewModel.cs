/*
 * Holds sale invoices fetched from InvoiceSaleService and builds filtered and grouped views of
 * them for display. Items is the fetched set and FilterItems is the view. LoadAPIAsync or
 * FilterAPIAsync replaces both. FilterData and FilterByStage narrow FilterItems from Items, and
 * GetListGroupBy splits the items into named buckets. The bucket list comes from
 * LoadInvoicesSaleGroupByStagesApiAsync, which must run with the same grouping before
 * GetListGroupBy can return anything. The load methods return early when the connectivity check
 * fails, log exceptions, and show the service message on a non-success status.
 */
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;
using GarteVel.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarteVel.Invoice
{
    public class InvoicesSaleViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing store for Items; it stays null until it is first read or assigned. It is public,
        /// so callers can set it without going through the lazy default.
        /// </summary>
        public List<InvoiceSaleModel> _items { get; set; }
        public List<InvoiceSaleModel> Items
        {
            get
            {
                // Lazily creates an empty list, so Items never returns null, even after Items has
                // been set to null.
                if (_items == null)
                {
                    _items = new List<InvoiceSaleModel>();
                }
                return _items;
            }
            set
            {
                _items = value;
            }
        }
        /// <summary>
        /// Bucket list, each entry a StateName and StateId, from the last successful
        /// LoadInvoicesSaleGroupByStagesApiAsync. It is null until then and is left unchanged when
        /// a later load fails.
        /// </summary>
        public List<InvoiceSaleGroupByStagesModel> _invoiceGroupByStagesitem { get; set; }

        /// <summary>
        /// The list shown after filtering. After a load or an empty search it is the same list
        /// object as Items, not a copy.
        /// </summary>
        public List<InvoiceSaleModel> FilterItems { get; set; }
        public InvoicesSaleViewModel()
        {
            FilterItems = new List<InvoiceSaleModel>();
        } 
       
        /// <summary>
        /// For the user_id grouping, stage is compared against userName; each other grouping
        /// compares its own display text.
        /// </summary>
        public void FilterByStage(string stage, string searchText, GroupByType groupByType = GroupByType.stage_id)
        {
            try
            {
                // Each call starts again from the full set, so earlier stage or search filters do
                // not build up.
                FilterItems = Items;
                // Only one grouping value is passed, so at most one of these branches runs. For
                // stage_id, the default, none of them runs and only the search applies.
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
                // A non-empty search narrows the bucket filter above.
                if (!string.IsNullOrEmpty(searchText))
                {
                    // Case-insensitive substring match on partner name; for example, "acme" keeps
                    // a partner named "ACME Traders".
                    FilterItems = FilterItems.Where(x => x.PartnerName.ToLower().Contains(searchText.ToLower())).ToList();
                }

                FilterItems = FilterItems;
            }
            catch (Exception ex)
            {
                // On an exception, FilterItems keeps whatever the last completed step assigned,
                // and no alert is shown.
                ex.LogException();
            }

        }

        /// <summary>
        /// Needs LoadInvoicesSaleGroupByStagesApiAsync to have run first; with the bucket list
        /// still null, an empty list is returned.
        /// </summary>
        public List<GroupByDictionary> GetListGroupBy(GroupByType groupByType)
        {
            List<GroupByDictionary> itemsDict = new List<GroupByDictionary>();
            if (_invoiceGroupByStagesitem == null) return itemsDict;
            var _lststages = _invoiceGroupByStagesitem.Select(x => x.StateName);
            // Resets FilterItems to all Items, dropping any filter set by FilterByStage or a
            // search, so the buckets are built from the full set.
            FilterData("");
            var values = FilterItems;
            // Id groupings match an invoice's id against the bucket's StateId, with both compared
            // as strings. For example, a bucket with StateId 7 named "Sales" collects the invoices
            // whose userId is 7.
            if (groupByType == GroupByType.user_id)
            {
                itemsDict = _invoiceGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstInvoiceSale = values.Where(x => x.userId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.team_id)
            {
                itemsDict = _invoiceGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstInvoiceSale = values.Where(x => x.teamId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            if (groupByType == GroupByType.commercial_partner_id)
            {
                itemsDict = _invoiceGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstInvoiceSale = values.Where(x => x.commercialpartnerId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            // Text groupings match the invoice's field against the bucket's StateName instead of
            // an id.
            if (groupByType == GroupByType.state)
            {
                itemsDict = _invoiceGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstInvoiceSale = values.Where(x => x.state.ToString().Equals(k.StateName.ToString())).ToList()
                }).ToList();
            }
            if (groupByType == GroupByType.date_invoice)
            {
                itemsDict = _invoiceGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstInvoiceSale = values.Where(x => x.date_invoice1.ToString().Equals(k.StateName.ToString())).ToList()
                }).ToList();
            }
            if (groupByType == GroupByType.date_due)
            {
                itemsDict = _invoiceGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstInvoiceSale = values.Where(x =>x.DueDate1.ToString().Equals(k.StateName.ToString())).ToList()
                }).ToList();
            }

            // Buckets with no matching invoice are dropped. For example, buckets A (id 3) and B
            // (id 5) with two invoices whose userId is 3 yield only A, holding both invoices. A
            // stage_id request reaches this line with an empty list and returns it.
            itemsDict = itemsDict.Where(x => x.lstInvoiceSale.Count > 0).ToList();
            return itemsDict;
        }

        /// <summary>
        /// Unlike FilterByStage, this ignores the grouping and filters only by partner name. Empty
        /// or null text makes FilterItems the same list as Items.
        /// </summary>
        public void FilterData(string searchText = "")
        {
            if (!string.IsNullOrEmpty(searchText))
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
                // With no network the method returns before the service is created, leaving Items
                // and FilterItems as they were.
                if (!ConnectivityHelper.IsNetworkAvailable(true)) return;

                // The service is disposed when the block exits, including when the await throws.
                using (var objService = new InvoiceSaleService())
                {
                    var objResult = await objService.GetInvoices(journal_id);
                    if (objResult != null)
                    {
                        if (objResult.Status.Equals(StatusType.Success))
                        {
                            // A successful response with a null result leaves the current lists
                            // untouched.
                            if (objResult.Result != null)
                            {
                                Items = objResult.Result;
                                FilterItems = Items;
                            }
                        }
                        else
                        {
                            // A null response shows nothing. A non-success status shows the
                            // service message and keeps the old lists.
                            NotifierHelper.ShowAlert(objResult.Message);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task FilterAPIAsync(List<InvoiceFilterType> filterTypes,int journal_id=0)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true)) return;

                using (var objService = new InvoiceSaleService())
                {
                    var objResult = await objService.FilterInvoice(filterTypes, journal_id);
                    if (objResult != null)
                    {
                        if (objResult.Status.Equals(StatusType.Success))
                        {
                            // Unlike LoadAPIAsync, this assigns a null Result as well. Reading
                            // Items then yields a fresh empty list, so both lists end up empty.
                            Items = objResult.Result;
                            FilterItems = Items;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objResult.Message);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task LoadInvoicesSaleGroupByStagesApiAsync(GroupByType groupByType, List<InvoiceFilterType> _lstSelectedFilterItems, int journal_id)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true)) return;

                using (var objService = new InvoiceSaleService())
                {
                    var result = await objService.GetInvoiceSaleGroupByStages(groupByType, journal_id, _lstSelectedFilterItems);
                    if (result != null)
                    {
                        // A successful status with a null result is handled like a failure, and
                        // the message is shown.
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            _invoiceGroupByStagesitem = result.Result;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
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
