/*
 * Keeps the searchable lists behind a product, master product, tax and attribute-value picker.
 * Each Load…ApiAsync method returns early when there is no network. Otherwise it calls
 * QuotationService, stores the result on success or shows the service message on failure, and then
 * rebuilds the matching filter list by calling the Filter…Data method with empty text. Each filter
 * method narrows its source list by a case-insensitive title search, marks selected items and
 * sorts by title. The product filter marks the item whose Id equals SelectProductId. The tax and
 * attribute filters mark items whose Id appears in SelecteTaxIds. A branch product load first runs
 * the branch lookup, which fills SelectedBranchProductID for the product request.
 */
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarteVel.ViewModels
{
    public class SearchProductTaxViewModel : BaseViewModel
    {
        /// <summary>
        /// SelecteTaxIds holds the chosen items. Both TaxFilterData and AttributeValueFilterData
        /// compare item Ids against it to set IsSelected.
        /// </summary>
        public List<BaseTitleModel> SelecteTaxIds, TaxList, TaxFilterList;
        public List<ProductModel> _ProductItems, ProductFiltertems;
        public List<BaseTitleModel> MasterProductItems, MasterProductFiltertems;
        public List<BaseTitleModel> AttributeValueList;
        public List<BaseTitleModel> AttributeValueFilterList;

        /// <summary>
        /// Reads the local DataManager store on first access while the backing field is null. After
        /// that it returns the cached list until it is replaced.
        /// </summary>
        public List<ProductModel> ProductItems
        {
            get
            {
                if (_ProductItems == null)
                {
                    _ProductItems = DataManager<ProductModel>.Instance.GetAll().ToList();
                }
                return _ProductItems;
            }
            set { _ProductItems = value; }
        }



        public int SelectProductId { get; set; }

        /// <summary>
        /// Filled by LoadOnChangeBranchApiAsync and passed to GetProducts. When isBranch is false,
        /// it still carries whatever the last branch lookup left, or the empty list from
        /// construction.
        /// </summary>
        private List<int> SelectedBranchProductID = new List<int>();
        /// <summary>
        /// This constructor initialize the necessary variables
        /// </summary>
        public SearchProductTaxViewModel()
        {
            SelecteTaxIds = new List<BaseTitleModel>();
            TaxList = new List<BaseTitleModel>();
            TaxFilterList = new List<BaseTitleModel>();
            MasterProductItems = new List<BaseTitleModel>();
            MasterProductFiltertems = new List<BaseTitleModel>();
            AttributeValueList = new List<BaseTitleModel>();
            AttributeValueFilterList = new List<BaseTitleModel>();
        }



        /// <summary>
        /// This method help to filter products 
        /// </summary>
        /// <param name="searchText"></param>
        public void ProductFilterData(string searchText = "")
        {
            // A non-empty search keeps only items with a non-empty Title containing the text,
            // comparing both in lower case. For example, "tea" keeps "Green Tea".
            if (!searchText.IsEmpty())
            {
                ProductFiltertems = ProductItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                // With no search text, the filter list is the same list object as ProductItems. In
                // either branch the items are shared objects, so the IsSelected changes below are
                // also visible through ProductItems.
                ProductFiltertems = ProductItems;
            }
            // Marks change only when a selected Id is set and that product survives the filter.
            // Otherwise any existing IsSelected flags are left untouched.
            if (SelectProductId != 0)
            {
                var selectIndex = ProductFiltertems.FindIndex(x => x.Id == SelectProductId);
                if (selectIndex != -1)
                {
                    // The lambda assigns false and evaluates to false, so this clears IsSelected
                    // on every item. The returned empty list is discarded.
                    ProductFiltertems.FindAll(x => x.IsSelected = false);
                    ProductFiltertems[selectIndex].IsSelected = true;
                }
            }
            // Sorting runs last and keeps the same item objects, so the selection mark set above
            // survives the reorder.
            ProductFiltertems = ProductFiltertems.OrderBy(x => x.Title).ToList();
        }
        /// <summary>
        /// This method help to filter master products 
        /// </summary>
        /// <param name="searchText"></param>
        public void MasterProductFilterData(string searchText = "")
        {
            // Uses the same title filter as products but marks no selection.
            if (!searchText.IsEmpty())
            {
                MasterProductFiltertems = MasterProductItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                MasterProductFiltertems = MasterProductItems;
            }
            MasterProductFiltertems = MasterProductFiltertems.OrderBy(x => x.Title).ToList();
        }
        /// <summary>
        /// This method help to filter tax
        /// </summary>
        /// <param name="searchText"></param>
        public void TaxFilterData(string searchText = "")
        {
            try
            {
                if (!searchText.IsEmpty())
                {
                    TaxFilterList = TaxList.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
                }
                else
                {
                    TaxFilterList = TaxList;
                }
                // Sets each item's IsSelected to whether its Id is in SelecteTaxIds. For example,
                // with chosen Ids {3}, the tax with Id 3 is marked and the one with Id 5 is
                // cleared. This changes the shared objects in TaxList.
                TaxFilterList = TaxFilterList.Select(x =>
                {
                    x.IsSelected = SelecteTaxIds.Any(c => c.Id == x.Id);
                    return x;
                }).ToList();
                TaxFilterList = TaxFilterList.OrderBy(x => x.Title).ToList();
            }
            catch (Exception ex)
            {
                // On an exception, the filter list keeps whatever was last assigned to it before
                // the failure.
                ex.LogException();
            }
        }
        /// <summary>
        /// This method help to filter attribute value
        /// </summary>
        /// <param name="searchText"></param>
        public void AttributeValueFilterData(string searchText = "")
        {
            try
            {
                if (!searchText.IsEmpty())
                {
                    AttributeValueFilterList = AttributeValueList.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
                }
                else
                {
                    AttributeValueFilterList = AttributeValueList;
                }
                AttributeValueFilterList = AttributeValueFilterList.Select(x =>
                {
                    // Selection marks come from SelecteTaxIds, the same list TaxFilterData reads.
                    x.IsSelected = SelecteTaxIds.Any(c => c.Id == x.Id);
                    return x;
                }).ToList();
                AttributeValueFilterList = AttributeValueFilterList.OrderBy(x => x.Title).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// This method help to load product list from api
        /// </summary>
        /// <returns></returns>

        public async Task LoadProductsApiAsync(MasterDomain masterDomain = null, bool isBranch = false, int branchid = 0)
        {
            try
            {
                // Offline, the method returns without touching any list and without an alert.
                if (!ConnectivityHelper.IsNetworkAvailable()) return;


                using (var objUserService = new QuotationService())
                {
                    // The branch lookup has to finish before the product request so that
                    // SelectedBranchProductID holds that branch's warehouses. If the lookup fails,
                    // the list is empty.
                    if (isBranch)
                    {
                        await LoadOnChangeBranchApiAsync(branchid);

                    }
                    // On success, objResult.Result itself is not stored. The product list is
                    // re-read from the local DataManager store and then refiltered.
                    ServiceResult<List<ProductModel>> objResult = await objUserService.GetProducts(masterDomain, isBranch, SelectedBranchProductID);
                    if (objResult != null)
                    {
                        if (objResult.Result != null && objResult.Status == StatusType.Success)
                        {
                            _ProductItems = DataManager<ProductModel>.Instance.GetAll().ToList();
                            ProductFilterData("");
                        }
                        else
                        {
                            // The alert is shown only for a non-null result that failed or has no
                            // Result. A null result is ignored silently.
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
        /// <summary>
        /// This method help to load Master product list from api
        /// </summary>
        /// <returns></returns>
        public async Task LoadMasterProductsApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable()) return;

                using (var objUserService = new QuotationService())
                {
                    ServiceResult<List<BaseTitleModel>> objResult = await objUserService.GetMasterProducts();
                    if (objResult != null)
                    {
                        if (objResult.Result != null && objResult.Status == StatusType.Success)
                        {
                            // Replaces the whole master list. Filtering with empty text then
                            // rebuilds MasterProductFiltertems sorted by title.
                            this.MasterProductItems = objResult.Result;
                            MasterProductFilterData("");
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

        /// <summary>
        /// This method help to load the warehouse ids of a branch from api.
        /// </summary>
        public async Task LoadOnChangeBranchApiAsync(int branchid)
        {
            // Resetting the list before the connectivity check means an offline call also leaves
            // it empty.
            this.SelectedBranchProductID = new List<int>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable()) return;
                using (var objUserService = new QuotationService())
                {
                    ServiceResult<BranchProductResponse> objResult = await objUserService.ProductbranchOnchange(branchid);

                    if (objResult != null)
                    {
                        if (objResult.Result != null && objResult.Status == StatusType.Success)
                        {

                            // The reply is expected to hold a domain whose warehouse_id first
                            // entry is a list of at least three elements, the third being a JArray
                            // of ids. For example, a first entry of [a, b, [4, 7]] yields {4, 7}.
                            if (objResult.Result.domain != null && objResult.Result.domain.warehouse_id != null && objResult.Result.domain.warehouse_id.Count > 0)
                            {
                                var dynamicArray = objResult.Result.domain.warehouse_id[0];
                                if (dynamicArray != null && dynamicArray.Count >= 3)
                                {
                                    var warehouseIds = dynamicArray[2] as JArray;
                                    if (warehouseIds != null && warehouseIds.Count > 0)
                                    {
                                        // The list is cleared before the lookup, so an empty or
                                        // badly shaped reply leaves it empty.
                                        this.SelectedBranchProductID = new List<int>();
                                        foreach (var item in warehouseIds)
                                        {
                                            // Casting a JToken to int throws for a value that
                                            // cannot convert. The catch below logs it, and the
                                            // list keeps only the ids added before that element.
                                            this.SelectedBranchProductID.Add((int)item);
                                        }
                                    }
                                }
                            }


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
        /// <summary>
        /// This method help to load taxes list from api
        /// </summary>
        /// <returns></returns>
        public async Task LoadTaxesApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable()) return;

                using (var objUserService = new QuotationService())
                {
                    ServiceResult<List<BaseTitleModel>> objResult = await objUserService.GetTaxes();
                    if (objResult != null)
                    {
                        if (objResult.Result != null && objResult.Status == StatusType.Success)
                        {
                            // Replaces the tax list. TaxFilterData then reapplies the
                            // SelecteTaxIds marks to the new items.
                            this.TaxList = objResult.Result;
                            TaxFilterData("");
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
        /// <summary>
        /// This method help to load attribute value list from api
        /// </summary>
        /// <returns></returns>
        public async Task LoadAttributeValueApiAsync(List<List<object>> attributevalues)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable()) return;

                using (var objUserService = new QuotationService())
                {
                    // The caller's attributevalues are passed to the service unchanged.
                    ServiceResult<List<BaseTitleModel>> objResult = await objUserService.GetAttributeValue(attributevalues);
                    if (objResult != null)
                    {
                        if (objResult.Result != null && objResult.Status == StatusType.Success)
                        {
                            AttributeValueList = objResult.Result;
                            AttributeValueFilterData("");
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
    }
}
