/*
 * Shows a searchable list of products and returns the chosen one as the host activity's result.
 * NewInstance stores the selected product id, the attribute and branch flags, and an argument
 * bundle; OnCreateView reads a JSON master-domain list from that bundle. OnResume wires the search
 * box and cancel icon, then runs LoadApi, which fetches products through the view model and calls
 * BindData. OnPause unwires them. BindData filters the loaded products by the search text and
 * either feeds the list adapter or shows the empty panel. AddProduct writes the product as JSON
 * into the result intent and finishes the activity.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Helper;
using GarteVel.Models;
using GarteVel.ViewModels;
using Newtonsoft.Json;

namespace GarteVel.Droid.Fragments.CRM
{
    public class InvoiceLineProductDialogFragment : BaseFragment
    {

        #region view
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ListView lstProduct;
        ImageView imgSearchCancel;
        /// <summary>
        /// Created on the first non-empty bind and afterwards only refreshed through UpdateItem, so
        /// the ListView keeps a single adapter instance.
        /// </summary>
        GarteVel.Droid.Adapter.CRM.InvoiceLineProductDialogAdapter invoiceLineDialogAdapter;
        /// <summary>
        /// Holds both the loaded products and their filtered subset. Because it survives pause and
        /// resume, OnResume can bind from it before reloading.
        /// </summary>
        SearchProductTaxViewModel _searchProductTaxViewModel;
        #endregion

        #region variable
        public Action<ProductModel> AddProductData;
        /// <summary>
        /// Handed to the view model as SelectProductId on every bind; 0 unless NewInstance sets it.
        /// </summary>
        int _productID = 0;
        int _branchId;
        /// <summary>
        /// When true, the product load gets a null master domain instead of the first entry of
        /// _masterDomain.
        /// </summary>
        bool _isProductAttribute = false;
        bool _isBranchShow;
        private List<MasterDomain> _masterDomain;
        #endregion

        #region init 
        /// <summary>
        /// Only Arguments is restored if Android recreates the fragment; the fields set here go
        /// back to their defaults on a recreated instance.
        /// </summary>
        public static InvoiceLineProductDialogFragment NewInstance(int productId, bool isProductAttribute,int branchId,bool isBranchShow, Bundle bundle)
        {
            var dialogFragment = new InvoiceLineProductDialogFragment
            {
                _productID = productId,
                _isProductAttribute = isProductAttribute,
                Arguments = bundle,
                _isBranchShow = isBranchShow,
                _branchId = branchId
            };
            return dialogFragment;
        }

        public override void OnStart()
        {
            base.OnStart();
        }
        #endregion

        #region override
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = null;
            // The inflate sits outside the try, so a failure in any later lookup still returns
            // this view with whatever was set up before the failure.
            view = inflater.Inflate(Resource.Layout.SelectProductTaxesListLayout, container, false);
            try
            {

                /*---- Variables ------*/
                TextView txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
                LinearLayout topNavSellectProductTaxesMain = view.FindViewById<LinearLayout>(Resource.Id.topNavSellectProductTaxesMain);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                RelativeLayout rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                RelativeLayout filtersListMain = view.FindViewById<RelativeLayout>(Resource.Id.filtersListMain);
                lstProduct = view.FindViewById<ListView>(Resource.Id.lstTaxes);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                TextView txtEmptyNote = view.FindViewById<TextView>(Resource.Id.txtEmptyNote);
                txtEmptyNote.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmptyNote.Text = Resources.GetString(Resource.String.there_are_no_product_currently);
                ProgressBar prgsLoading = view.FindViewById<ProgressBar>(Resource.Id.prgsLoading);
                prgsLoading.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                /***********Set Layout color************/
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                topNavSellectProductTaxesMain.SetBackgroundColor(Utils.TopNavBackgroundColor);
                filtersListMain.Background = GarteVel.Droid.Helper.DrawableUtils.CustomDrawable(Color.Transparent, 5, 0, (int)Color.White, false);
                _searchProductTaxViewModel = new SearchProductTaxViewModel();
                txtTitle.Text = Resources.GetString(Resource.String.Product_Label);
                edtSearch.Hint = Resources.GetString(Resource.String.enter_the_name_or_ref_here);
                edtSearch.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);
                if (Arguments != null)
                {
                    // LoadApi uses only the first entry of this list, and only when
                    // _isProductAttribute is false.
                    _masterDomain = JsonConvert.DeserializeObject<List<MasterDomain>>(Arguments?.GetString("isMasterDomain"));

                }

            }
            catch (Exception ex)
            {
                // Setup errors are logged and the partly configured view is still returned.
                ex.LogException();
            }
            return view;
        }

        public override async void OnResume()
        {
            try
            {
                base.OnResume();
                // Handlers are attached here and detached in OnPause, so each event has exactly
                // one subscription. Without that pairing, every resume would add another handler
                // and BindData would run several times per keystroke.
                imgSearchCancel.Click += ImgSearchCancel_Click;
                edtSearch.TextChanged += EdtSearch_TextChanged;
                // Products kept from an earlier load are shown at once and refreshed in the
                // background. With none kept, the loader covers the list until the first load
                // ends.
                if (_searchProductTaxViewModel.ProductItems.Count > 0)
                {
                    BindData();
                    // This is not awaited. The view updates in LoadApi after the load resume on
                    // the UI thread, and errors there are only logged.
                    _ = LoadApi();
                }
                else
                {
                    rltLoader.Visibility = ViewStates.Visible;
                    await LoadApi();
                }
            }
            catch (Exception ex)
            {
                // LoadApi and BindData catch their own errors, so this handler mainly sees
                // failures from base.OnResume or the event wiring.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }



        public override void OnPause()
        {
            try
            {
                base.OnPause();
                imgSearchCancel.Click -= ImgSearchCancel_Click;
                edtSearch.TextChanged -= EdtSearch_TextChanged;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region api method
        /// <summary>
        /// Without network nothing is loaded; the loader is hidden and what is already held is
        /// bound.
        /// </summary>
        async Task LoadApi()
        {
            try
            {
                // With nothing loaded yet, the offline bind shows the empty panel.
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    BindData();
                    return;
                }
                // Needs _masterDomain to hold at least one entry whenever _isProductAttribute is
                // false; otherwise the index throws into the catch below, which hides the loader
                // and logs.
                await _searchProductTaxViewModel.LoadProductsApiAsync(_isProductAttribute ? null : _masterDomain[0], _isBranchShow, _branchId);
                rltLoader.Visibility = ViewStates.Gone;
                // Binding after the await applies the current search text, so text typed during
                // the load still filters the result.
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }
        #endregion

        #region UI Event
        private void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Any change, including clearing the box, shows the cancel icon; only a tap on the
                // icon while the box is empty hides it.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancel works in two taps. For text "ab", the first tap sets the text to empty,
                // which fires TextChanged and rebinds the full list with the icon still shown. The
                // second tap hides the icon and the keyboard.
                if (string.IsNullOrEmpty(edtSearch.Text))
                {
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    Utils.HideKeyboard(edtSearch);
                }
                else
                {
                    edtSearch.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region private method
        void BindData()
        {
            try
            {

                // Set before filtering so the filter call below runs with the current selected
                // product id.
                _searchProductTaxViewModel.SelectProductId = _productID;
                _searchProductTaxViewModel.ProductFilterData(edtSearch.Text);

                if (_searchProductTaxViewModel.ProductFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstProduct.Visibility = ViewStates.Visible;
                    if (invoiceLineDialogAdapter == null)
                    {
                        invoiceLineDialogAdapter = new GarteVel.Droid.Adapter.CRM.InvoiceLineProductDialogAdapter(Activity, _searchProductTaxViewModel.ProductFiltertems, this);
                        lstProduct.Adapter = invoiceLineDialogAdapter;
                    }
                    else
                    {
                        invoiceLineDialogAdapter.UpdateItem(_searchProductTaxViewModel.ProductFiltertems, this);
                    }
                }
                else
                {
                    // An empty result hides the list but keeps the adapter for the next non-empty
                    // bind to update.
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstProduct.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region public method
        public void AddProduct(ProductModel addProduct)
        {
            try
            {
                Intent intent = new Intent();
                intent.AddFlags(ActivityFlags.ClearTop);
                // The product travels to the calling activity as JSON under the "productModel"
                // extra, with result code Ok.
                intent.PutExtra("productModel", JsonConvert.SerializeObject(addProduct));
                Activity.SetResult(Result.Ok, intent);
                Activity.Finish();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
