/*
 * Shows taxes loaded through the search view model as a filterable list and keeps the user's
 * selection in the public _lstAddCustomerTaxes list. NewInstace stores only the argument bundle.
 * OnCreateView reads the starting selection from its "Taxes" JSON, creates the view model and
 * starts Init, which loads the taxes and binds once. While resumed, typing rebinds the list and
 * the cancel icon clears the search. AddTaxes and RemoveTaxes edit the selection in place and
 * rebind so the view model filters against the change.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Helper;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments.CRM
{
    public class OrderLineTaxesDialogFragment : BaseFragment
    {
        #region view
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ListView lstTaxes;
        ImageView imgSearchCancel;
        GarteVel.Droid.Adapter.CRM.OrderLineTaxesDialogAdapter orderLineTaxesDialogAdapter;
        SearchProductTaxViewModel _searchProductTaxViewModel;
        #endregion

        #region variable
        public Action<List<BaseTitleModel>> AddTaxesData;
        /// <summary>
        /// Public and edited in place. It starts as the "Taxes" argument and is null when no bundle
        /// is given, in which case AddTaxes and RemoveTaxes only reach their catch blocks.
        /// </summary>
        public List<BaseTitleModel> _lstAddCustomerTaxes;
        #endregion

        #region init
        public static OrderLineTaxesDialogFragment NewInstace(Bundle bundle)
        {
            // Only Arguments is set, so a recreated fragment rebuilds its state from the same
            // bundle.
            var dialogFragment = new OrderLineTaxesDialogFragment { Arguments = bundle };
            return dialogFragment;
        }
        #endregion


        #region override
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = null;
            // Reuses the product-list layout; the tax list is the view with id lstTaxes, and the
            // title is switched to the tax label below.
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
                lstTaxes = view.FindViewById<ListView>(Resource.Id.lstTaxes);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                TextView txtEmptyNote = view.FindViewById<TextView>(Resource.Id.txtEmptyNote);
                txtEmptyNote.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmptyNote.Text = Resources.GetString(Resource.String.there_are_no_taxes_currently);
                ProgressBar prgsLoading = view.FindViewById<ProgressBar>(Resource.Id.prgsLoading);
                prgsLoading.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                /***********Set Layout color************/
                rltLoader.Visibility = ViewStates.Visible;
                // The loader starts visible and the empty panel hidden; Init swaps them once the
                // load ends or is skipped.
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                topNavSellectProductTaxesMain.SetBackgroundColor(Utils.TopNavBackgroundColor);
                filtersListMain.Background = GarteVel.Droid.Helper.DrawableUtils.CustomDrawable(Color.Transparent, 5, 0, (int)Color.White, false);
                _searchProductTaxViewModel = new SearchProductTaxViewModel();

                txtTitle.Text = Resources.GetString(Resource.String.Tax_Label);
                edtSearch.Hint = Resources.GetString(Resource.String.enter_the_name_or_ref_here);
                edtSearch.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);
                if (Arguments != null)
                {
                    // Without a bundle the selection stays null, and later edits to it fail and
                    // are logged.
                    _lstAddCustomerTaxes = Arguments?.GetString("Taxes").Deserialize<List<BaseTitleModel>>();
                }
                // Init is async void and runs without being awaited, so the view is returned at
                // once and the list appears when the load completes.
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
                // Paired with the removals in OnPause, so each resume leaves exactly one handler
                // per event instead of stacking them.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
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
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Api Methods
        async void Init()
        {
            try
            {
                // Offline the empty panel is shown without binding, so the starting selection is
                // not listed.
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    return;
                }
                // If the load throws, the catch below hides the loader but the empty panel stays
                // hidden as set in OnCreateView, so neither a list nor the note appears.
                await _searchProductTaxViewModel.LoadTaxesApiAsync();
                rltLoader.Visibility = ViewStates.Gone;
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
                // Any text change, clearing included, shows the cancel icon before the list is
                // rebound with the new text.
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
                // For text "vat", the first tap empties the box, and the resulting TextChanged
                // rebinds the full list with the icon still shown. A second tap hides the icon and
                // closes the keyboard.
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
                // Reassigned before each filter so the view model always works with the selection
                // as currently edited.
                _searchProductTaxViewModel.SelecteTaxIds = _lstAddCustomerTaxes;
                _searchProductTaxViewModel.TaxFilterData(edtSearch.Text);
                if (_searchProductTaxViewModel.TaxFilterList.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstTaxes.Visibility = ViewStates.Visible;
                    // The adapter is created on the first non-empty result and reused through
                    // UpdateItem afterwards.
                    if (orderLineTaxesDialogAdapter == null)
                    {
                        orderLineTaxesDialogAdapter = new GarteVel.Droid.Adapter.CRM.OrderLineTaxesDialogAdapter(Activity, _searchProductTaxViewModel.TaxFilterList, this);
                        lstTaxes.Adapter = orderLineTaxesDialogAdapter;
                    }
                    else
                    {
                        orderLineTaxesDialogAdapter.UpdateItem(_searchProductTaxViewModel.TaxFilterList, this);
                    }
                }
                else
                {
                    // No matches hides the list and shows the note, keeping the adapter for a
                    // later non-empty bind.
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstTaxes.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region public method
        public void AddTaxes(BaseTitleModel addTaxes)
        {
            try
            {
                // Duplicates are not checked, so adding the same tax twice leaves two entries with
                // one Id.
                _lstAddCustomerTaxes.Add(addTaxes);
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void RemoveTaxes(BaseTitleModel removeTaxes)
        {
            try
            {
                // Removal matches by Id and drops only the first match. For Ids [2, 5, 5],
                // removing Id 5 leaves [2, 5]. An unknown Id changes nothing, and the list is
                // rebound in both cases.
                int SelectedIndex = _lstAddCustomerTaxes.FindIndex(x => x.Id.Equals(removeTaxes.Id));
                if (SelectedIndex != -1)
                {
                    _lstAddCustomerTaxes.RemoveAt(SelectedIndex);
                }
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
