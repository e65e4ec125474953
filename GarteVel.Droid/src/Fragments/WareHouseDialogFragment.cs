/*
 * Lets the user pick a warehouse from a searchable dialog and returns it through AddWareHouseData.
 * The caller creates it with NewInstace and sets the callback before showing it. Unlike a
 * standalone picker, it takes the quotation view model from the hosting CreateQuotationActivity,
 * so loading and filtering act on the activity's own object. Init awaits the warehouse load, hides
 * the loader and runs BindData, which filters by the search text and fills a single adapter or
 * shows the empty panel. A pick comes in through AddWareHouse, which closes the dialog and
 * forwards the item.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Adapter;
using GarteVel.Models;
using GarteVel.ViewModels;
using System;

namespace GarteVel.Droid.Fragments
{
    public class WareHouseDialogFragment : DialogFragment
    {
        #region Variables
        TextView txtOrderLineCancel;
        LinearLayout lnrPopupEmpty;
        ImageView imgSearchCancel;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ListView lstWareHouse;
        /// <summary>
        /// Receives the selected warehouse from AddWareHouse; if null when the view is created, the
        /// dialog dismisses itself.
        /// </summary>
        public System.Action<BaseTitleModel> AddWareHouseData;
        /// <summary>
        /// Created on the first BindData that finds items, then updated in place through
        /// UpdateItem.
        /// </summary>
        WareHouseDialogAdapter warehouseDialogAdapter;
        /// <summary>
        /// Points to the host activity's view model after OnCreateView, so its loaded list,
        /// SelectQuotationId and QuotationFiltertems are the same object the activity holds.
        /// </summary>
        public CreateQuotationViewModel _createQuotationWarehouseViewModel;
        /// <summary>
        /// Copied into the shared view model's SelectQuotationId before every filter pass.
        /// </summary>
        private int _warehouseId;
        #endregion
        /// <summary>
        /// The id is stored only in this field, so a fragment the system recreates starts with
        /// zero and closes itself.
        /// </summary>
        public static WareHouseDialogFragment NewInstace(int warehouseId)
        {
            var dialogFragment = new WareHouseDialogFragment { _warehouseId = warehouseId };
            return dialogFragment;
        }
        #region Override Methods
        public override void OnStart()
        {
            base.OnStart();
            // Done in OnStart, once the dialog window exists: full width, height wrapped to the
            // content.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            Color backgroundColor = new Color();
            // Zero alpha on a default Color makes the window background transparent.
            backgroundColor.A = 0;
            ColorDrawable colorDrawable = new ColorDrawable(backgroundColor);
            // The transparent background is inset 20 pixels on each side, giving the dialog a
            // clear margin.
            InsetDrawable insetDrawable = new InsetDrawable(colorDrawable, 20);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(2131427463, container, false);
            try
            {
                // A recreated dialog has lost its AddWareHouseData callback, so it closes itself.
                if (AddWareHouseData == null) Dismiss();
                // Dismiss does not return from this method; setup and Init continue below it.
                TextView titleTxt = view.FindViewById<TextView>(2131231853);
                txtOrderLineCancel = view.FindViewById<TextView>(2131232007);
                RelativeLayout titleLayout = view.FindViewById<RelativeLayout>(2131231585);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(2131231297);
                edtSearch = view.FindViewById<EditText>(2131230946);
                imgSearchCancel = view.FindViewById<ImageView>(2131231122);
                RelativeLayout rltSearch = view.FindViewById<RelativeLayout>(2131231543);
                lstWareHouse = view.FindViewById<ListView>(2131231363);
                rltLoader = view.FindViewById<RelativeLayout>(2131231544);
                // Loader visible and empty panel hidden until Init completes, so no empty state
                // shows while loading.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                TextView txtNodata = view.FindViewById<TextView>(2131231884);
                txtNodata.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtNodata.Text = Resources.GetString(2131624067);
                ProgressBar progressbar = view.FindViewById<ProgressBar>(2131231410);
                // The spinner drawable is tinted with the top-bar colour through Multiply.
                progressbar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                // The instance created here is replaced by the next assignment.
                _createQuotationWarehouseViewModel = new CreateQuotationViewModel();
                // The host must be a CreateQuotationActivity; otherwise the as-cast yields null,
                // the member access throws, the catch logs it and Init never starts.
                _createQuotationWarehouseViewModel = (Activity as CreateQuotationActivity)._createQuotationViewModel;
                titleTxt.Text = LocalizeStrings.LocalizationResources.Warehouse;
                edtSearch.Hint = Resources.GetString(2131624517);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                // Init is async void, so OnCreateView returns the view while the warehouse load is
                // still in progress.
                Init();
            }
            catch (Exception ex)
            {
                // Errors during setup are only logged; the view is returned anyway.
                ex.LogException();
            }
            return view;
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Attached here and detached in OnPause, so each handler is subscribed once per
                // resume and does not fire while paused.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                txtOrderLineCancel.Click += TxtOrderLineCancel_Click;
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
                txtOrderLineCancel.Click -= TxtOrderLineCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// The continuation runs on the UI thread, so views can be changed after the await. The
        /// loaded warehouses land in the activity's shared view model. The loader is hidden whether
        /// or not the load throws, but only success calls BindData.
        /// </summary>
        private async void Init()
        {
            try
            {
                await _createQuotationWarehouseViewModel.LoadWarehouseApiAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }
        /// <summary>
        /// First tap with text clears the box, which raises TextChanged, shows this icon again and
        /// rebinds the unfiltered list; a tap on the empty box hides the keyboard and the icon.
        /// </summary>
        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(edtSearch.Text))
                {
                    Utils.HideKeyboard(edtSearch);
                    imgSearchCancel.Visibility = ViewStates.Gone;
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

        /// <summary>
        /// Every edit, including clearing the box, shows the cancel icon and refilters.
        /// </summary>
        private void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Filters warehouses by the search text on the shared view model and switches the list or
        /// empty panel into view. For example, a search with no match leaves
        /// QuotationFiltertems.Count at 0, hiding the list and showing the panel, while the adapter
        /// keeps its last items until a later match updates them.
        /// </summary>
        private void BindData()
        {
            try
            {
                // Because the view model is shared, this write also changes SelectQuotationId on
                // the activity's object.
                _createQuotationWarehouseViewModel.SelectQuotationId = _warehouseId;
                _createQuotationWarehouseViewModel.CustomerFilterData(edtSearch.Text);
                if (_createQuotationWarehouseViewModel.QuotationFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstWareHouse.Visibility = ViewStates.Visible;
                    if (warehouseDialogAdapter == null)
                    {
                        // The adapter receives this fragment with the filtered list.
                        warehouseDialogAdapter = new WareHouseDialogAdapter(Activity, _createQuotationWarehouseViewModel.QuotationFiltertems, this);
                        lstWareHouse.Adapter = warehouseDialogAdapter;
                    }
                    else
                    {
                        warehouseDialogAdapter.UpdateItem(_createQuotationWarehouseViewModel.QuotationFiltertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstWareHouse.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Dismisses first and then invokes the callback, which is skipped when null.
        /// </summary>
        public void AddWareHouse(BaseTitleModel addWareHouse)
        {
            try
            {
                Dialog.Dismiss();
                AddWareHouseData?.Invoke(addWareHouse);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Closes the dialog without calling AddWareHouseData, so no warehouse is reported.
        /// </summary>
        private void TxtOrderLineCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

    }
}
