/*
 * Backs the screen that builds one order line: it loads products, taxes, units of measure and
 * attribute values through QuotationService, keeps the product state the server returns, and
 * filters the loaded lists by search text. Every async method first checks connectivity and
 * returns quietly when there is no network. It then opens a QuotationService for a single awaited
 * request, stores the result only when the status is Success and the result is not null, and logs
 * any exception instead of rethrowing it. Several methods depend on state left by earlier calls:
 * ProductSelected sets Productdomain, which LoadUOMApiAsync reads, and MasterProductSelected sets
 * MasterProductdomain, which LoadAttributeValueApiAsync uses by default. Each load method reruns
 * its filter with an empty search, so the filtered list matches the new data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Services;
using GarteVel.ViewModels;

namespace GarteVel.CRM
{
    public class CreateOrderlineViewModel : BaseViewModel
    {
        #region Option Filters

        /// <summary>
        /// Attribute items loaded by LoadAttributesApiAsync, and the subset of them that matches
        /// the current attribute search.
        /// </summary>
        public List<BaseTitleModel> SelecteAttributeIds;
        public List<BaseTitleModel> SelecteAttributeIdsFilterList;
        /// <summary>
        /// Backing list for QuotationItems. It stays null until the getter first reads it, and
        /// LoadProductsApiAsync overwrites it.
        /// </summary>
        public List<ProductModel> _QuotationItems;
        public List<ProductModel> QuotationFiltertems;
        /// <summary>
        /// Each source list is paired with the filtered list the UI shows. With an empty search the
        /// filtered list is the same list object as its source.
        /// </summary>
        public List<BaseTitleModel> UOMItems;
        public List<BaseTitleModel> UOMFiltertems;
        /// <summary>
        /// Taxes the user has picked. TaxFilterData marks a tax as selected when its Id appears in
        /// this list.
        /// </summary>
        public List<BaseTitleModel> SelecteTaxIds;
        public List<BaseTitleModel> TaxList;
        public List<BaseTitleModel> TaxFilterList;

        #endregion Option Filters

        #region Declarations

        /// <summary>
        /// Backing field for ProductItem. Each successful product, unit-price or multi-discount
        /// call replaces the whole object rather than updating fields in it.
        /// </summary>
        Product _item { get; set; }

        /// <summary>
        /// Set by ProductSelected. LoadUOMApiAsync reads product_uom from it, so it must be set
        /// before units are loaded.
        /// </summary>
        Domain Productdomain { get; set; }

        /// <summary>
        /// Set by MasterProductSelected. LoadAttributeValueApiAsync uses its AttributeValue when
        /// the caller passes no list.
        /// </summary>
        public MasterDomain MasterProductdomain { get; set; }
        /// <summary>
        /// Domain and value returned by AttributeValueSelected. The domain starts as an empty
        /// MasterDomain from the constructor.
        /// </summary>
        public MasterDomain AttributeValuedomain { get; set; }
        public MasterValue ProductAttributeValue { get; set; }

        public Product ProductItem
        {
            get { return _item; }
            set
            {
                _item = value;
            }
        }

        public List<ProductModel> QuotationItems
        {
            get
            {
                // Lazy load: the first read pulls every cached ProductModel from DataManager and
                // sorts it by Title. Later reads return the same list until the setter or
                // LoadProductsApiAsync replaces it.
                if (_QuotationItems == null)
                {
                    _QuotationItems = DataManager<ProductModel>.Instance.GetAll().OrderBy(x => x.Title).ToList<ProductModel>();
                }
                return _QuotationItems;
            }
            set
            {
                _QuotationItems = value;
            }
        }

        /// <summary>
        /// Id of the chosen unit of measure, where 0 means none is chosen. UOMFilterData uses it to
        /// mark the matching item.
        /// </summary>
        public int SelectUOMId { get; set; }

        #endregion Declarations

        #region Constructors

        public CreateOrderlineViewModel()
        {
            // Creating these lists up front lets the filter and ClearData methods run before any
            // data has loaded. The product lists are left null, and CustomerFilterData fills the
            // filtered one.
            UOMItems = new List<BaseTitleModel>();
            UOMFiltertems = new List<BaseTitleModel>();
            TaxList = new List<BaseTitleModel>();
            TaxFilterList = new List<BaseTitleModel>();
            SelecteTaxIds = new List<BaseTitleModel>();
            SelecteAttributeIds = new List<BaseTitleModel>();
            SelecteAttributeIdsFilterList = new List<BaseTitleModel>();
            AttributeValuedomain = new MasterDomain();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Empties both unit lists in place, so any other holder of the same list objects also sees
        /// them empty. When the filtered list is the source list, the second Clear does nothing
        /// more.
        /// </summary>
        public void ClearData()
        {
            UOMItems.Clear();
            UOMFiltertems.Clear();
        }

        public void TaxFilterData(string searchText = "")
        {
            try
            {
                // The search is a case-insensitive substring match on Title, and items with a null
                // or empty Title are dropped. For example, "vat" keeps "VAT 25%". With an empty
                // search every item is kept, blank titles included.
                if ((!StringExtension.IsEmpty(searchText)))
                {
                    TaxFilterList = TaxList.Where(x => (!string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower()))).ToList();
                }
                else
                {
                    TaxFilterList = TaxList;
                }

                // Flags each shown tax as selected when its Id is in SelecteTaxIds. The new list
                // holds the same objects as TaxList, so these flags also change on the TaxList
                // items.
                TaxFilterList = TaxFilterList.Select(x =>
                {
                    //check item match currennt item
                    x.IsSelected = SelecteTaxIds.Any(c => c.Id == x.Id);
                    //return item for select query
                    return x;
                }
                ).ToList<BaseTitleModel>();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Filters products the same way as taxes, but marks nothing as selected. Reading
        /// QuotationItems here can trigger the lazy load from DataManager.
        /// </summary>
        public void CustomerFilterData(string searchText = "")
        {
            if ((!StringExtension.IsEmpty(searchText)))
            {
                QuotationFiltertems = QuotationItems.Where(x => (!string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower()))).ToList();
            }
            else
            {
                QuotationFiltertems = QuotationItems;
            }
        }

        public void AttributeFilterData(string searchText = "")
        {
            try
            {
                // Same Title match as TaxFilterData, applied to the loaded attribute items.
                if ((!StringExtension.IsEmpty(searchText)))
                {
                    SelecteAttributeIdsFilterList = SelecteAttributeIds.Where(x => (!string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower()))).ToList();
                }
                else
                {
                    SelecteAttributeIdsFilterList = SelecteAttributeIds;
                }

                SelecteAttributeIdsFilterList = SelecteAttributeIdsFilterList.Select(x =>
                {
                    //check item match currennt item
                    x.IsSelected = SelecteTaxIds.Any(c => c.Id == x.Id);
                    //return item for select query
                    return x;
                }
                ).ToList<BaseTitleModel>();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Sends the current line values to the server for product model.Id and stores what comes
        /// back. The current ProductItem.PriceUnit is passed along, or 0 when no product has been
        /// chosen yet.
        /// </summary>
        public async Task ProductSelected(ProductModel model, int pricelist, bool IsUpdated = false, double productQty = 1, double productUnitPrice = 0
            , double produtDiscount = 0, double productDiscountFixeed = 0, double ALTQuantity = 0, int UMO2 = 0, string Multidiscount = "", double edtUnitprice = 0, string productArgs = "product_id", bool isPriceUnit = false, double addedUnitPrice = 0, int umo = 0)
        {
            try
            {
                // With no network the method returns at once, so ProductItem and Productdomain
                // keep their earlier values.
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (QuotationService objUserService = new QuotationService())
                {
                    ServiceResult<ProductResponse> resultObj = await objUserService.UpdateProduct(model.Id, pricelist,productQty, productUnitPrice, produtDiscount,
                        productDiscountFixeed, ALTQuantity, UMO2,umo,ProductItem?.PriceUnit??0, Multidiscount, productArgs, isPriceUnit, edtUnitprice, addedUnitPrice);
                    if (resultObj != null)
                    {
                        if (resultObj.Result != null && resultObj.Status == StatusType.Success)
                        {
                            // An update refreshes only Productdomain and leaves ProductItem and
                            // its tax list as they were.
                            if(IsUpdated)
                            {
                                Productdomain = resultObj.Result.domain;
                                return;
                            }
                            ProductItem = resultObj.Result.value;
                            // The domain is replaced only when the call is keyed on "product_id";
                            // calls with other productArgs keep the previous Productdomain.
                            if (productArgs == "product_id")
                            {
                                Productdomain = resultObj.Result.domain;
                            }
                            List<int> lsttax = new List<int>();

                            // TaxIds is a list of sequences. Only sequences whose first element is
                            // 4 contribute their last element. For example, [[4,12],[3,9]] gives
                            // TaxIdList [12], and an empty or null TaxIds gives an empty list.
                            if (resultObj.Result.value.TaxIds?.Count > 0)
                            {
                                foreach (var item in resultObj.Result.value.TaxIds)
                                {
                                    if (item.FirstOrDefault() == 4)
                                        lsttax.Add(item.LastOrDefault());
                                }
                            } 
                            // Both the tax list and ProductItem come from the same response, so
                            // this assignment lands on the object stored just above.
                            ProductItem.TaxIdList = lsttax;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(resultObj.Message, "", "", null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public async Task LoadProductsApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (QuotationService objUserService = new QuotationService())
                {
                    ServiceResult<List<ProductModel>> resultObj = await objUserService.GetProducts();
                    if (resultObj != null)
                    {
                        if (resultObj.Result != null && resultObj.Status == StatusType.Success)
                        {
                            // The returned list is only checked for null and success. The items
                            // stored come from DataManager, and unlike the QuotationItems getter
                            // they are not sorted by Title.
                            _QuotationItems = DataManager<ProductModel>.Instance.GetAll();
                            // An empty search makes QuotationFiltertems the same list object as
                            // _QuotationItems.
                            CustomerFilterData("");
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(resultObj.Message, "", "", null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public async Task LoadTaxesApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (QuotationService objUserService = new QuotationService())
                {
                    ServiceResult<List<BaseTitleModel>> resultObj = await objUserService.GetTaxes();
                    if (resultObj != null)
                    {
                        if (resultObj.Result != null && resultObj.Status == StatusType.Success)
                        {
                            // Replaces the whole tax list, then refilters so the selection flags
                            // match SelecteTaxIds again.
                            TaxList = resultObj.Result;
                            TaxFilterData("");
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(resultObj.Message, "", "", null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public void UOMFilterData(string searchText = "")
        {
            if ((!StringExtension.IsEmpty(searchText)))
            {
                UOMFiltertems = UOMItems.Where(x => (!string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower()))).ToList();
            }
            else
            {
                UOMFiltertems = UOMItems;
            }

            // When a unit is chosen and it appears in the filtered list, that unit becomes the
            // only one marked. If it is not in the list, the existing flags stay as they are.
            if (SelectUOMId != 0)
            {
                int index = UOMFiltertems.FindIndex(x => x.Id == SelectUOMId);
                if (index != -1)
                {
                    // The predicate assigns false to each item's IsSelected as it visits it, so
                    // every item is unmarked. The list FindAll returns is not used.
                    UOMFiltertems.FindAll(x => x.IsSelected = false);
                    UOMFiltertems[index].IsSelected = true;
                }
            }
        }

        public async Task LoadUOMApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;
                
                using (QuotationService objUserService = new QuotationService())
                {
                    // If ProductSelected has not yet set Productdomain, this line throws. The
                    // catch below logs the exception and the unit lists stay unchanged.
                    ServiceResult<List<BaseTitleModel>> resultObj = await objUserService.GetUOM(Productdomain.product_uom);
                    if (resultObj != null)
                    {
                        if (resultObj.Result != null && resultObj.Status == StatusType.Success)
                        {
                            UOMItems = resultObj.Result;
                            UOMFilterData("");
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(resultObj.Message, "", "", null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public async Task MasterProductSelected(int MasterProductId)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (QuotationService objUserService = new QuotationService())
                {
                    // The loading indicator surrounds only the awaited request. The catch
                    // dismisses it too, so an exception from the request does not leave it on
                    // screen.
                    LoadingIndicator.Show("Loading...");
                    ServiceResult<MasterProductResponse> resultObj = await objUserService.MasterUpdateProduct(MasterProductId);
                    LoadingIndicator.Dismiss();

                    if (resultObj != null)
                    {
                        if (resultObj.Result != null && resultObj.Status == StatusType.Success)
                        {
                            MasterProductdomain = resultObj.Result.domain;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(resultObj.Message, "", "", null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoadingIndicator.Dismiss();
                e.LogException();
            }
        }

        /// <summary>
        /// Returns true only when the server answers with at least one attribute value. The values
        /// themselves are not stored, and a failure shows no alert and returns false.
        /// </summary>
        public async Task<bool> LoadAttributeValueApiAsync(List<List<object>> attributevalues = null)
        {
            bool isAttributes = false;
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return false;

                using (QuotationService objUserService = new QuotationService())
                {
                    // A null argument falls back to MasterProductdomain.AttributeValue, so
                    // MasterProductSelected must have succeeded first, or the catch logs the
                    // exception and the method returns false.
                    ServiceResult<List<BaseTitleModel>> resultObj = await objUserService.GetAttributeValue(attributevalues == null ? MasterProductdomain.AttributeValue : attributevalues);
                    if (resultObj != null)
                    {
                        if (resultObj.Result != null && resultObj.Status == StatusType.Success)
                        {
                            isAttributes = resultObj.Result.Count > 0;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
            return isAttributes;
        }

        public async Task AttributeValueSelected(int MasterProductId, List<int> _lstAttributeIds)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (QuotationService objUserService = new QuotationService())
                {
                    LoadingIndicator.Show("Loading...");
                    ServiceResult<MasterProductResponse> resultObj = await objUserService.AttributeValueUpdate(MasterProductId, _lstAttributeIds);
                    LoadingIndicator.Dismiss();

                    if (resultObj != null)
                    {
                        if (resultObj.Result != null && resultObj.Status == StatusType.Success)
                        {
                            // Both the domain and the value come from one response, so they always
                            // describe the same selection of attribute values.
                            AttributeValuedomain = resultObj.Result.domain;
                            ProductAttributeValue = resultObj.Result.value;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(resultObj.Message, "", "", null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoadingIndicator.Dismiss();
                e.LogException();
            }
        }

        /// <summary>
        /// Recomputes the line for model.Id using the unit of measure already on ProductItem, so a
        /// product must already be chosen, and on success replaces ProductItem.
        /// </summary>
        public async Task UnitPriceSelected(BaseTitleModel model, int pricelist, double productQty = 1, double productUnitPrice = 0, 
            double produtDiscount = 0, double productDiscountFixeed = 0, double ALTQuantity = 0, string discount2 = "")
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (QuotationService objUserService = new QuotationService())
                {
                    ServiceResult<ProductResponse> resultObj = await objUserService.UpdateUnitPriceProduct(model.Id, pricelist, productQty, 
                        productUnitPrice, produtDiscount, productDiscountFixeed, ALTQuantity, ProductItem.UOMId, discount2);
                    if (resultObj != null)
                    {
                        if (resultObj.Result != null && resultObj.Status == StatusType.Success)
                        {
                            ProductItem = resultObj.Result.value;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(resultObj.Message, "", "", null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public async Task MultiDiscountSelected(BaseTitleModel model, int pricelist, double productQty = 1, double productUnitPrice = 0, 
            double produtDiscount = 0, double productDiscountFixeed = 0, double ALTQuantity = 0, string MultiDiscount = "", double edtUnitPrice = 0)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                // Checks the comma-separated discount text before calling the server. For example,
                // "10,5" passes, while ",10", "10," and "10,,5" each show the invalid-discount
                // alert and stop. An empty string skips the check.
                if (MultiDiscount.Length > 0)
                {
                    char[] cValue = MultiDiscount.ToCharArray();
                    if (cValue[0] == ',' || cValue[cValue.Length - 1] == ',')
                    {
                        NotifierHelper.ShowAlert(LocalizationResources.MultiDiscountInvalied, "", "", null);
                        return;
                    }
                    else
                    {
                        if(MultiDiscount.Contains(",,"))
                        {
                            NotifierHelper.ShowAlert(LocalizationResources.MultiDiscountInvalied, "", "", null);
                            return;
                        }
                    }
                }

                // Sends the current unit of measure and price unit from ProductItem along with the
                // discounts. On success the returned product replaces ProductItem.
                using (QuotationService objUserService = new QuotationService())
                {
                    LoadingIndicator.Show("Loading...");
                    ServiceResult<ProductResponse> resultObj = await objUserService.MultiDiscountProduct(model.Id, pricelist, productQty, 
                        productUnitPrice, produtDiscount, productDiscountFixeed, ALTQuantity, ProductItem.UOMId, MultiDiscount, ProductItem.PriceUnit, edtUnitPrice);
                    LoadingIndicator.Dismiss();

                    if (resultObj != null)
                    {
                        if (resultObj.Result != null && resultObj.Status == StatusType.Success)
                        {
                            ProductItem = resultObj.Result.value;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(resultObj.Message, "", "", null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoadingIndicator.Dismiss();
                e.LogException();
            }
        }

        public async Task LoadAttributesApiAsync(List<int> AttributesID)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (QuotationService objUserService = new QuotationService())
                {
                    LoadingIndicator.Show("Loading...");
                    ServiceResult<List<BaseTitleModel>> resultObj = await objUserService.GetAttributesByID(AttributesID);
                    LoadingIndicator.Dismiss();

                    if (resultObj != null)
                    {
                        if (resultObj.Result != null && resultObj.Status == StatusType.Success)
                        {
                            // Replaces the attribute list, then refilters it with an empty search
                            // so the filtered list shows every loaded attribute.
                            SelecteAttributeIds = resultObj.Result;
                            AttributeFilterData("");
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(resultObj.Message, "", "", null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoadingIndicator.Dismiss();
                e.LogException();
            }
        }
        #endregion Methods
    }
}
