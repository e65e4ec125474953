/*
 * Holds the quotation list for the sales screens, fills it from the server or the local store, and
 * builds the filtered, sorted and grouped views the UI reads. Items is the source. FilterData and
 * FilterByStage rebuild FilterItems from it on each call, and GetListGroupBy builds kanban columns
 * from FilterItems and _quotationGroupByStagesitem. LoadApiAsync and FilterAPIAsync replace the
 * source from the server, and LoadQuotationGroupByStagesApiAsync fetches the columns, which
 * grouping by user, partner or month needs first. Every server call returns early without touching
 * state when the connectivity check fails, and logs exceptions instead of rethrowing them.
 */
#region IMPORTS

using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

#endregion IMPORTS

namespace GarteVel.ViewModels
{
    public class QuotationViewModel : BaseViewModel
    {
        #region PROPERTIES

        /// <summary>
        /// Non-zero selects pipeline mode: the server calls send it, and the Items getter stops
        /// reading the local store.
        /// </summary>
        public int PipelineID { get; set; }
        /// <summary>
        /// Kanban column definitions whose StateId or StateName GetListGroupBy matches against
        /// quotations; null until LoadQuotationGroupByStagesApiAsync succeeds.
        /// </summary>
        public List<QuotationGroupByStagesModel> _quotationGroupByStagesitem { get; set; }
        /// <summary>
        /// Backing list for Items; setting it to null makes the next Items read apply the getter's
        /// fallback again.
        /// </summary>
        public List<QuotationModel> _quotationitems { get; set; }

        public List<QuotationModel> Items
        {
            get
            {
                // The local store is read only when nothing was loaded and no pipeline is set;
                // with a pipeline the list is empty until the server fills it.
                if (_quotationitems == null && PipelineID == 0)
                {
                    _quotationitems = DataManager<QuotationModel>.Instance.GetAll();
                }
                // The fallback list is not stored, so each read on a null backing field returns a
                // new empty list and edits to it are lost.
                return _quotationitems ?? new List<QuotationModel>();
            }
            set
            {
                _quotationitems = value;
            }
        }

        /// <summary>
        /// Derived view rebuilt by the filter methods; the constructor starts it empty so it can be
        /// read before any load.
        /// </summary>
        public List<QuotationModel> FilterItems;

        #endregion PROPERTIES

        #region METHODS

        public QuotationViewModel()
        {
            FilterItems = new List<QuotationModel>();
        }

        /// <summary>
        /// Keeps items whose Name contains the search text ignoring case, then orders newest
        /// DateOrder first with Id breaking ties. Example: search "ab" keeps "Abc" and "Slab" and
        /// drops unnamed items. The final ToList gives FilterItems its own list, so later changes
        /// to it never touch Items.
        /// </summary>
        public void FilterData(string searchText = "")
        {
            FilterItems = Items;

            //FILTER BY SEARCH TEXT
            if (!searchText.IsEmpty())
            {
                FilterItems = FilterItems.Where(x => !string.IsNullOrEmpty(x.Name) &&
                                                     x.Name.ToLower().Contains(searchText.ToLower())).ToList();
            }
            FilterItems = FilterItems.OrderByDescending(x => x.DateOrder)
                .ThenBy(x => x.Id).ToList();
        }

        /// <summary>
        /// Narrows items to one kanban column, then applies FilterData's search and ordering. stage
        /// is the column label: a salesperson name, partner name or month text compared ignoring
        /// case. Other group types, including the stage_id default, leave the list whole before the
        /// search. An exception is logged and FilterItems keeps whichever step it had reached.
        /// </summary>
        public void FilterByStage(string stage, string searchText, GroupByType groupByType = GroupByType.stage_id)
        {
            try
            {
                FilterItems = Items;
                if (groupByType == GroupByType.user_id)
                {
                    FilterItems = FilterItems.Where(x => x.SalePersonName.EqualsIgnoreCase(stage)).ToList();
                }
                if (groupByType == GroupByType.partner_id)
                {
                    FilterItems = FilterItems.Where(x => x.PartnerName.EqualsIgnoreCase(stage)).ToList();
                }
                
                if (groupByType == GroupByType.date_order)
                {
                    // The label must equal the order date written with this format string, the one
                    // GetListGroupBy uses for month columns.
                    FilterItems = FilterItems.Where(x => x.DateOrder.ToString("MMMMM yyyy").EqualsIgnoreCase(stage)).ToList();
                }

                //FILTER BY SEARCH TEXT
                if (!searchText.IsEmpty())
                {
                    FilterItems = FilterItems.Where(x => !string.IsNullOrEmpty(x.Name) &&
                                                         x.Name.ToLower().Contains(searchText.ToLower())).ToList();
                }
                FilterItems = FilterItems.OrderByDescending(x => x.DateOrder)
                    .ThenBy(x => x.Id).ToList();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Filters by Search, then builds one entry per column. For user, partner and month
        /// grouping the columns come from _quotationGroupByStagesitem in server order, and
        /// quotations match a column by ids or month text compared as strings; quotations matching
        /// no column appear nowhere. default_type groups by calendar day instead, and any other
        /// type yields an empty list.
        /// </summary>
        public List<GroupByDictionary> GetListGroupBy(GroupByType groupByType, string Search = "")
        {
            FilterData(Search);
            // Basic condition for KANBAN VIEW
            var grByStages = new List<GroupByDictionary>();
            var filter = FilterItems.OrderByDescending(x => x.DateOrder).ThenBy(x =>x.Id).ToList();
            if (groupByType == GroupByType.user_id)
            {
                grByStages = _quotationGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstQuotation = filter.Where(x => x.SalePersonId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.partner_id)
            {
                grByStages = _quotationGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstQuotation = filter.Where(x => x.PartnerId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.date_order)
            {
                grByStages = _quotationGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstQuotation = filter.Where(x => x.DateOrder.ToString("MMMMM yyyy").Equals(k.StateName.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.default_type)
            {
                // GroupBy keeps first-appearance order over the newest-first list, and its keys
                // are unique, so ToDictionary cannot meet a duplicate. Two quotations on one day
                // and one on another give two entries with 2 and 1 items.
                grByStages = FilterItems.GroupBy(x => x.DateOrder.ToString("dd MMM yyyy")).ToDictionary(t => t.Key,
                    t => t.Select(x => x).ToList()).Select((k, i) => new GroupByDictionary
                    {
                        keys = k.Key,
                        lstQuotation = k.Value
                    }).ToList();
            }
            // Columns with no matching quotation are dropped.
            grByStages = grByStages.Where(x => x.lstQuotation.Count > 0).ToList();
            return grByStages;
        }

        /// <summary>
        /// Loads by PipelineID when isFromPipeline is set, otherwise by RefId with the given
        /// filters, then resets FilterItems to the full sorted list. A null response changes
        /// nothing and shows no alert.
        /// </summary>
        public async Task LoadApiAsync(bool isFromActivity = false, bool isFromPipeline = false,
            List<QuotationFilterType> lstFilterType = null, bool isFromsales = true)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                using (QuotationService objService = new QuotationService())
                {
                    ServiceResult<List<QuotationModel>> response;

                    if (isFromPipeline)
                    {
                        response = await objService.GetQuotationbyPipelineService(PipelineID, isFromsales);
                    }
                    else
                    {
                        response = await objService.GetQuotationService(RefId, isFromActivity, lstFilterType, isFromsales);
                    }

                    if (response != null)
                    {
                        // Storing a null Result would send Items back to its fallback, which this
                        // check keeps from happening.
                        if (response.Result != null && response.Status == StatusType.Success)
                        {
                            Items = response.Result;
                            FilterData("");
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(response.Message, "");
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the items with a server-filtered set. Result goes straight into the backing
        /// field, so a null result leaves Items to its getter's fallback. FilterItems becomes a
        /// copy in server order, without FilterData's sort.
        /// </summary>
        public async Task FilterAPIAsync(List<QuotationFilterType> filterTypes, bool isFromActivity = false, bool isFromSales = true)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                using (QuotationService objService = new QuotationService())
                {
                    var response = await objService.FilterQuotation(filterTypes, isFromActivity, PipelineID, isFromSales);
                    if (response != null)
                    {
                        if (response.Status.Equals(StatusType.Success))
                        {
                            _quotationitems = response.Result;
                            FilterItems = Items.ToList();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(response.Message, "");
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Only a successful, non-null result replaces the columns; a failure keeps the previous
        /// ones, or null if none were ever loaded.
        /// </summary>
        public async Task LoadQuotationGroupByStagesApiAsync(GroupByType groupByType, 
            List<QuotationFilterType> _lstSelectedFilterItems)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                using (QuotationService objService = new QuotationService())
                {
                    var response = await objService.GetQuotationGroupByStages(groupByType, _lstSelectedFilterItems);

                    if (response != null)
                    {
                        if (response.Result != null && response.Status == StatusType.Success)
                        {
                            _quotationGroupByStagesitem = response.Result;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(response.Message, "");
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion METHODS
    }
}
