/*
 * Shows a searchable, single-choice list of fiscal positions in a dialog and returns the picked
 * item through a callback. The caller creates it with NewInstace and must set
 * AddFiscalPositionData before it is shown. OnCreateView finds the views, creates a fresh
 * CreateQuotationViewModel and starts Init, which awaits the fiscal position load, hides the
 * loader and runs BindData. BindData filters the loaded list by the search text and either feeds
 * the adapter or shows the empty panel; every text change runs it again. A selection comes in
 * through AddFiscalPosition, which closes the dialog and hands the item to the callback.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Models;
using GarteVel.ViewModels;
using System;

namespace GarteVel.Droid.Fragments
{
    public class FiscalPositionDialogFragment : DialogFragment
    {
        #region Variables
        TextView txtOrderLineCancel;
        LinearLayout lnrPopupEmpty;
        RelativeLayout rltLoader;
        EditText edtSearch;
        ImageView imgSearchCancel;
        ListView lstFiscalPostion;
        /// <summary>
        /// Receives the chosen item from AddFiscalPosition; a null value here makes OnCreateView
        /// dismiss the dialog.
        /// </summary>
        public System.Action<BaseTitleModel> AddFiscalPositionData;
        /// <summary>
        /// Created on the first BindData pass that finds items and reused afterwards through
        /// UpdateItem, so the ListView keeps one adapter instance.
        /// </summary>
        FiscalPositionDialogAdapter paymentTermsDialogAdapter;
        /// <summary>
        /// Replaced with a new instance in each OnCreateView; it holds both the loaded list and the
        /// filtered QuotationFiltertems that BindData reads.
        /// </summary>
        public CreateQuotationViewModel _createQuotationViewModel;
        /// <summary>
        /// Copied into the view model's SelectQuotationId before every filter pass in BindData.
        /// </summary>
        private int _fiscalPositionId;
        #endregion
        /// <summary>
        /// The id lives only in this field and is lost if the system recreates the fragment; a
        /// recreated picker closes itself.
        /// </summary>
        public static FiscalPositionDialogFragment NewInstace(int fiscalPositionId)
        {
            var dialogFragment = new FiscalPositionDialogFragment { _fiscalPositionId = fiscalPositionId };
            return dialogFragment;
        }
        #region Override Methods
        public override void OnStart()
        {
            base.OnStart();
            // Set in OnStart because the dialog window exists by then: full screen width, height
            // fitted to the content.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            Color backgroundColor = new Color();
            // A default Color is already all zero; with alpha 0 the window background is fully
            // transparent.
            backgroundColor.A = 0;
            ColorDrawable colorDrawable = new ColorDrawable(backgroundColor);
            // The transparent drawable is inset by 20 pixels on each side, leaving a see-through
            // margin around the dialog content.
            InsetDrawable insetDrawable = new InsetDrawable(colorDrawable, 20);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(2131427463, container, false);
            try
            {
                // A recreated dialog has lost its AddFiscalPositionData callback, so it closes itself.
                if (AddFiscalPositionData == null) Dismiss();
                // Dismiss does not leave this method, so the view lookups below and Init still
                // run.
                TextView titleTxt = view.FindViewById<TextView>(2131231853);
                txtOrderLineCancel = view.FindViewById<TextView>(2131232007);
                RelativeLayout titleLayout = view.FindViewById<RelativeLayout>(2131231585);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(2131231297);
                edtSearch = view.FindViewById<EditText>(2131230946);
                imgSearchCancel = view.FindViewById<ImageView>(2131231122);
                RelativeLayout rltSearch = view.FindViewById<RelativeLayout>(2131231543);
                lstFiscalPostion = view.FindViewById<ListView>(2131231363);
                rltLoader = view.FindViewById<RelativeLayout>(2131231544);
                // The loader stays visible and the empty panel hidden until Init finishes, so no
                // empty state shows during loading.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                TextView txtNodata = view.FindViewById<TextView>(2131231884);
                txtNodata.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtNodata.Text = Resources.GetString(2131624067);
                ProgressBar progressbar = view.FindViewById<ProgressBar>(2131231410);
                // Multiply tints the spinner's drawable with the app's top-bar colour.
                progressbar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                _createQuotationViewModel = new CreateQuotationViewModel();
                titleTxt.Text = LocalizeStrings.LocalizationResources.FiscalPosition;
                edtSearch.Hint = Resources.GetString(2131624517);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                // Init is async void and returns at its first await, so the view is returned while
                // the load is still running.
                Init();
            }
            catch (Exception ex)
            {
                // Setup failures are only logged; the view is still returned, possibly with some
                // fields unset.
                ex.LogException();
            }
            return view;
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Handlers are attached here and removed in OnPause, so a resumed dialog holds one
                // subscription per handler and gets no events while paused.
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
        /// The code after the await resumes on the UI thread, so it may touch views. The loader is
        /// hidden on success and on failure, but BindData runs only on success; a failed load
        /// leaves the list and empty panel as OnCreateView set them.
        /// </summary>
        private async void Init()
        {
            try
            {
                await _createQuotationViewModel.LoadFiscalPositionApiAsync();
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
        /// Two-step cancel: with text present it only clears the box, which raises TextChanged,
        /// re-shows this icon and rebinds the unfiltered list; a second tap on the empty box hides
        /// the keyboard and the icon.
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
        /// Runs on every edit, including clearing to empty, so each change shows the cancel icon
        /// and refilters.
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
        /// Filters the loaded items by the search text and shows either the list or the empty
        /// panel. For example, a search that matches nothing gives a Count of 0: the list is hidden
        /// and the empty panel shown, while the adapter keeps its previous items until the next
        /// non-empty result.
        /// </summary>
        private void BindData()
        {
            try
            {
                // Set on every pass so the view model has the id before it builds the filtered
                // list.
                _createQuotationViewModel.SelectQuotationId = _fiscalPositionId;
                _createQuotationViewModel.CustomerFilterData(edtSearch.Text);
                if (_createQuotationViewModel.QuotationFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstFiscalPostion.Visibility = ViewStates.Visible;
                    if (paymentTermsDialogAdapter == null)
                    {
                        // The fragment passes itself to the adapter together with the filtered
                        // items.
                        paymentTermsDialogAdapter = new FiscalPositionDialogAdapter(Activity, _createQuotationViewModel.QuotationFiltertems, this);
                        lstFiscalPostion.Adapter = paymentTermsDialogAdapter;
                    }
                    else
                    {
                        paymentTermsDialogAdapter.UpdateItem(_createQuotationViewModel.QuotationFiltertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstFiscalPostion.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Dismisses before invoking the callback, so the callback runs while the dialog is already
        /// closing; the null-conditional call skips it when no callback is set.
        /// </summary>
        public void AddFiscalPosition(BaseTitleModel addFiscalPosition)
        {
            try
            {
                Dialog.Dismiss();
                AddFiscalPositionData?.Invoke(addFiscalPosition);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Closes the dialog without calling AddFiscalPositionData, so the caller gets no result.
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
