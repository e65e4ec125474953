/*
 * Lists master products loaded from the API inside a fragment, filters them as the user types, and
 * marks the product whose Id matches the one passed to NewInstace. OnCreateView styles the views,
 * shows the loader and starts Init. Init either shows the empty panel when offline or loads the
 * products into SearchProductTaxViewModel and calls BindData. BindData asks the view model to
 * filter by the search text, then either feeds the result to a single MasterProductDialogAdapter
 * or shows the empty panel. AddProduct ends the host activity with the chosen product as a JSON
 * extra.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Adapter.CRM.Quotation;
using GarteVel.Droid.Helper;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments.CRM
{
    public class MasterProductDialogFragment : BaseFragment
    {
        public MasterProductDialogFragment()
        {
        }
        TextView txtDialogName;
        LinearLayout lnrSearch;
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltSearchBg;
        RelativeLayout rltList;
        RelativeLayout rltLoader;
        ListView lstCountrys;
        ImageView imgSearchCancel;
        /// <summary>
        /// Points at the view model's filtered list after each BindData, so it reflects only the
        /// current filter.
        /// </summary>
        List<BaseTitleModel> _lstProduct = new List<BaseTitleModel>();
        public BaseTitleModel selectedProductModel = new BaseTitleModel();
        MasterProductDialogAdapter adapter;
        SearchProductTaxViewModel _viewModel;
        public Action<BaseTitleModel> AddProductData;
        /// <summary>
        /// Id of the product to show as selected. A value that matches no loaded product leaves the
        /// selection unchanged.
        /// </summary>
        int _masterproductID;

        public static MasterProductDialogFragment NewInstace(int masterproductID)
        {
            // Use this instead of the constructor so the preselected product Id is set.
            return new MasterProductDialogFragment { _masterproductID = masterproductID };
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_master_product, container, false);
            try
            {
                txtDialogName = view.FindViewById<TextView>(Resource.Id.txtDialogName);
                lnrSearch = view.FindViewById<LinearLayout>(Resource.Id.lnrSearch);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                rltList = view.FindViewById<RelativeLayout>(Resource.Id.rltList);
                rltSearchBg = view.FindViewById<RelativeLayout>(Resource.Id.rltSearchBg);
                lstCountrys = view.FindViewById<ListView>(Resource.Id.lstCountrys);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                TextView txtNotFound = view.FindViewById<TextView>(Resource.Id.txtNotFound);
                txtNotFound.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtNotFound.Text = Resources.GetString(Resource.String.str_st_no_items);

                ProgressBar progressbar = view.FindViewById<ProgressBar>(Resource.Id.progressbar);
                progressbar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                // The loader stays visible until the product load finishes.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;

                lnrSearch.SetBackgroundColor(Utils.TopNavBackgroundColor);
                rltSearchBg.Background = DrawableUtils.CustomDrawable(Color.Transparent, 5, 0, (int)Color.White, false);

                _viewModel = new SearchProductTaxViewModel();
                txtDialogName.Text = Resources.GetString(Resource.String.str_st_title_product);
                edtSearch.Hint = Resources.GetString(Resource.String.str_st_state_country);
                edtSearch.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);

                // Starts the load without waiting; OnCreateView returns the view while the loader
                // is still visible.
                Init();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return view;
        }
        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Subscribed here and removed in OnPause, so repeated resumes do not stack
                // handlers and fire BindData more than once per keystroke.
                imgSearchCancel.Click += ImgSearchCancel_Click;
                edtSearch.TextChanged += EdtSearch_TextChanged;
            }
            catch (Exception ex)
            {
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

        private void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Any text change, including clearing the text to empty, shows the clear icon and
                // re-filters. Clearing the text through ImgSearchCancel_Click passes through here
                // and restores the full list.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();

            }
        }

        private async void Init()
        {
            try
            {
                // When offline, no load is tried: the loader is hidden and the empty panel is
                // shown in its place.
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    return;
                }
                await _viewModel.LoadMasterProductsApiAsync();
                // The loader is hidden only after a successful load. If the load throws, the
                // exception is logged and the loader stays visible.
                rltLoader.Visibility = ViewStates.Gone;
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
                // Two-step clear. The first tap empties the text, which raises TextChanged and
                // re-binds with an empty filter. A second tap on the empty field hides the icon
                // and the keyboard.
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

        private void BindData()
        {
            try
            {
                // Filtering happens inside the view model, and MasterProductFiltertems holds the
                // result that the rest of this method reads.
                _viewModel.MasterProductFilterData(edtSearch.Text);
                _lstProduct = _viewModel.MasterProductFiltertems;

                // Example: if _masterproductID is 7 and the item with Id 7 is at index 2 of the
                // filtered list, that item gets IsSelected = true. If the filter hides it,
                // FindIndex returns -1 and nothing is marked.
                var position = _viewModel.MasterProductFiltertems.FindIndex(x => x.Id == _masterproductID);
                if (position != -1)
                {
                    _viewModel.MasterProductFiltertems.FindAll(x => x.IsSelected = false);
                    _viewModel.MasterProductFiltertems[position].IsSelected = true;
                }
                if (_lstProduct.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstCountrys.Visibility = ViewStates.Visible;
                    // The adapter is created once and bound to the list view. Later filters only
                    // hand it the new list through UpdateItem, so the list view keeps the same
                    // adapter.
                    if (adapter == null)
                    {
                        adapter = new MasterProductDialogAdapter(Activity, _lstProduct, this);
                        lstCountrys.Adapter = adapter;
                    }
                    else
                    {
                        adapter.UpdateItem(_lstProduct, this);
                    }

                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstCountrys.Visibility = ViewStates.Gone;
                }

            }
            catch (Exception ex)
            {
                ex.LogException();

            }
        }

        public void AddProduct(BaseTitleModel product)
        {
            try
            {
                // Returns the pick to whichever activity started the host. The product goes under
                // the "MasterproductModel" key as a Newtonsoft JSON string, so the receiver must
                // deserialize it back to BaseTitleModel before Finish closes the host.
                Intent returnIntent = new Intent();
                returnIntent.AddFlags(ActivityFlags.ClearTop);
                returnIntent.PutExtra("MasterproductModel", Newtonsoft.Json.JsonConvert.SerializeObject(product));
                Activity.SetResult(Result.Ok, returnIntent);
                Activity.Finish();
              
            }
            catch (Exception ex)
            {
                ex.LogException();

            }
        }
    }
}
