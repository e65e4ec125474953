/*
 * Backs a screen for building an invoice line: it loads products and taxes, filters them by search
 * text, and fetches details for a chosen product. Products and taxes come from the service layer
 * or the local DataManager store. InvoiceFiltertems and TaxFilterList are the visible subsets of
 * InvoiceItems and TaxList. Tax selection lives in SelecteTaxIds and is copied onto each shown
 * tax's IsSelected flag. Each network method first checks connectivity and returns with nothing
 * changed when it fails, shows the service message on an unsuccessful response, and logs and
 * swallows exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;
using GarteVel.ViewModels;

namespace GarteVel.CRM
{
    public class CreateInvoicelineViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing storage for ProductItem; both ProductSelected overloads replace it on a
        /// successful response.
        /// </summary>
        private Product _item { get; set; }

        public Product ProductItem
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
            }
        }

        /// <summary>
        /// Holds the domain part of the last QuotationService product response. It is set when
        /// IsUpdated is true, or when productArgs is "product_id".
        /// </summary>
        private Domain Productdomain {get;set;}

        public List<ProductModel> _InvoiceItems;
        /// <summary>
        /// Loads every stored ProductModel on first read. LoadProductsApiAsync refreshes the
        /// backing field directly, and assigning null makes the next read reload from the store.
        /// </summary>
        public List<ProductModel> InvoiceItems
        {
            get
            {
                if (_InvoiceItems == null)
                {
                    _InvoiceItems = DataManager<ProductModel>.Instance.GetAll().ToList();
                }
                return _InvoiceItems;
            }
            set
            {
                _InvoiceItems = value;
            }
        }

        /// <summary>
        /// Set only by CustomerFilterData. After an empty search it refers to the same list object
        /// as InvoiceItems, not a copy.
        /// </summary>
        public List<ProductModel> InvoiceFiltertems;
        /// <summary>
        /// Only the Id values of these entries are compared when TaxFilterData marks IsSelected.
        /// </summary>
        public List<BaseTitleModel> SelecteTaxIds;
        public List<BaseTitleModel> TaxList;
        public List<BaseTitleModel> TaxFilterList;

        /// <summary>
        /// The tax lists start empty so TaxFilterData can run before LoadTaxesApiAsync has loaded
        /// anything.
        /// </summary>
        public CreateInvoicelineViewModel()
        {
            SelecteTaxIds = new List<BaseTitleModel>();
            TaxList = new List<BaseTitleModel>();
            TaxFilterList = new List<BaseTitleModel>();
        }

        #region "Method"

        /// <summary>
        /// When InvoiceFiltertems is the same list as InvoiceItems, which happens after an empty
        /// search, both calls clear that one list.
        /// </summary>
        public void ClearData()
        {
            InvoiceItems.Clear();
            InvoiceFiltertems.Clear();
        }

        /// <summary>
        /// Matches a case-insensitive substring of Title and skips items whose Title is null or
        /// empty; an empty searchText keeps all of TaxList. For example, searchText "Vat" matches a
        /// tax titled "VAT 15%", because both sides are lowercased before comparing.
        /// </summary>
        public void TaxFilterData(string searchText = "")
        {
            try
            {
                if (!searchText.IsEmpty())
                {
                    TaxFilterList = TaxList.Where(x =>
                                    !string.IsNullOrEmpty(x.Title) &&
                                    x.Title.ToLower().Contains(searchText.ToLower())).ToList();
                }
                else
                {
                    TaxFilterList = TaxList;
                }

                // Re-derives IsSelected from SelecteTaxIds by Id for every shown item, so
                // selections made under one search stay marked under the next.
                TaxFilterList = TaxFilterList.Select(x => { x.IsSelected = SelecteTaxIds.Any(c => c.Id == x.Id); return x; }).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Uses the same matching rule as TaxFilterData, applied to product titles; there is no
        /// selection step here.
        /// </summary>
        public void CustomerFilterData(string searchText = "")
        {
            if (!searchText.IsEmpty())
            {
                InvoiceFiltertems = InvoiceItems.Where(x =>
                            !string.IsNullOrEmpty(x.Title) &&
                            x.Title.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                InvoiceFiltertems = InvoiceItems;
            }
        }

        /// <summary>
        /// This overload uses InvoiceService to fetch the product for model.Id, then fills
        /// ProductItem together with its TaxId and TaxIdList.
        /// </summary>
        public async System.Threading.Tasks.Task ProductSelected(BaseTitleModel model)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (var objUserService = new InvoiceService())
                {
                    var objServiceData = await objUserService.UpdateProduct(model.Id);
                    if (objServiceData != null)
                    {
                        if (objServiceData.Result != null && objServiceData.Status == StatusType.Success)
                        {
                            ProductItem = objServiceData.Result;
                            // TaxId is the first element of the first TaxIds entry. It is 0 when
                            // TaxIds is null or empty, because a null TaxIds makes the ?.Count
                            // comparison false.
                            ProductItem.TaxId = objServiceData.Result.TaxIds?.Count > 0 ? objServiceData.Result.TaxIds.FirstOrDefault().FirstOrDefault() : 0;

                            var taxIdList = new List<int>();
                            // Each InvoiceTaxIds entry is a sequence. Only entries whose first
                            // element is 4 contribute, and each adds its last element. For entries
                            // [4, 0, 7] and [6, 0, 9], TaxIdList becomes [7].
                            if (objServiceData.Result.InvoiceTaxIds?.Count > 0)
                            {
                                foreach (var taxId in objServiceData.Result.InvoiceTaxIds)
                                {
                                    if (taxId.FirstOrDefault() == 4)
                                    {
                                        taxIdList.Add(taxId.LastOrDefault());
                                    }
                                }
                            }

                            ProductItem.TaxIdList = taxIdList;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objServiceData.Message);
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
        /// The response is checked only for success. The products shown are re-read from the local
        /// store, and CustomerFilterData("") then shows all of them.
        /// </summary>
        public async System.Threading.Tasks.Task LoadProductsApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (var objUserService = new QuotationService())
                {
                    var objServiceData = await objUserService.GetProducts(null, false);
                    if (objServiceData != null)
                    {
                        if (objServiceData.Result != null && objServiceData.Status == StatusType.Success)
                        {
                            _InvoiceItems = DataManager<ProductModel>.Instance.GetAll();
                            CustomerFilterData("");
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objServiceData.Message);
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
        /// On success the service result replaces TaxList, and TaxFilterData("") rebuilds the
        /// visible list with the stored selections reapplied.
        /// </summary>
        public async System.Threading.Tasks.Task LoadTaxesApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (var objUserService = new QuotationService())
                {
                    var objServiceData = await objUserService.GetTaxes();
                    if (objServiceData != null)
                    {
                        if (objServiceData.Result != null && objServiceData.Status == StatusType.Success)
                        {
                            TaxList = objServiceData.Result;
                            TaxFilterData("");
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objServiceData.Message);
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
        /// This QuotationService overload sends the product Id together with the price list,
        /// quantity, unit price and discounts. With IsUpdated true, only Productdomain is refreshed
        /// and ProductItem keeps its current values.
        /// </summary>
        public async System.Threading.Tasks.Task ProductSelected(BaseTitleModel model, int pricelist, bool IsUpdated = false,int productQty = 1,double productUnitPrice = 0,int produtDiscount = 0,int productDiscountFixeed = 0,string productArgs = "product_id")
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (var objUserService = new QuotationService())
                {
                    var objServiceData = await objUserService.UpdateProduct(model.Id, pricelist, productQty, productUnitPrice, produtDiscount, productDiscountFixeed, 0, 0, 0, 0, "",productArgs);
                    if (objServiceData != null)
                    {
                        if (objServiceData.Result != null && objServiceData.Status == StatusType.Success)
                        {
                            if (IsUpdated)
                            {
                                Productdomain = objServiceData.Result.domain;
                            }
                            else
                            {
                                ProductItem = objServiceData.Result.value;
                                // For any other productArgs value, Productdomain keeps what an
                                // earlier call stored.
                                if (productArgs == "product_id")
                                {
                                    Productdomain = objServiceData.Result.domain;
                                }
                                
                                // Follows the same rule as the other overload, but reads
                                // value.TaxIds instead of InvoiceTaxIds. For example, an entry [4,
                                // 0, 3] adds 3.
                                var taxIdList = new List<int>();
                                if (objServiceData.Result.value.TaxIds?.Count > 0)
                                {
                                    foreach (var taxId in objServiceData.Result.value.TaxIds)
                                    {
                                        if (taxId.FirstOrDefault() == 4)
                                        {
                                            taxIdList.Add(taxId.LastOrDefault());
                                        }
                                    }
                                }

                                ProductItem.TaxIdList = taxIdList;
                            }
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objServiceData.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion
    }
}
