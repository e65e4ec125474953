/*
 * Presents a searchable payment journal picker that owns its own RegisterPaymentViewModel, so it
 * does not depend on the host activity's type. OnCreateView builds the view, creates the view
 * model and starts Init, which loads journals with a false flag and then binds them. BindData
 * reapplies the selected id and the search text to the view model and shows either
 * PaymentFilterJournalItems or the empty view. Create it through NewInstace and set
 * PaymentJournals before showing it, because the dialog closes itself when the callback is
 * missing. AddPaymentJounral dismisses the dialog and hands the chosen record to PaymentJournals.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;

using GarteVel.Droid.Adapter.Invoice;
using Android.Graphics.Drawables;
using GarteVel.Models;
using Android.Text;
using Android.Graphics;

namespace GarteVel.Droid.Fragments.Invoice
{
    public class PaymentJournalDialogFragment : Android.Support.V4.App.DialogFragment
    {
        TextView txtOrderLineCancel;
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        ImageView imgSearchCancel;
        RelativeLayout rltLoader;
        ListView lstPaymentJournal;
        public Action<BaseTitleModel> PaymentJournals;
        PaymentJournalDialogAdapter paymentJournalDialogAdapter;
        /// <summary>
        /// Public, but replaced with a new instance in OnCreateView, so a value assigned before the
        /// view is created does not survive.
        /// </summary>
        public GarteVel.ViewModels.RegisterPaymentViewModel _registerPaymentViewModel;
        /// <summary>
        /// Id of the currently selected journal, passed to the view model on every BindData call.
        /// </summary>
        int _paymentJounralId;
        /// <summary>
        /// The id is kept only on the instance, not in Arguments, so it is lost if the system
        /// recreates the fragment; a recreated picker closes itself.
        /// </summary>
        public static PaymentJournalDialogFragment NewInstace(int paymentJounralId)
        {
            PaymentJournalDialogFragment orderLineSelectTaxFragment = new PaymentJournalDialogFragment();
            orderLineSelectTaxFragment._paymentJounralId = paymentJounralId;
            return orderLineSelectTaxFragment;
        }
        public override void OnStart()
        {
            base.OnStart();
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable dw = new ColorDrawable(Color.Transparent);
            InsetDrawable back = new InsetDrawable(dw, 20);
            // Full width and content height, on a transparent background inset 20 pixels per side.
            Dialog.Window.SetBackgroundDrawable(back);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.layout_orderline_tax, container, false);
            try
            {
                // A recreated dialog has lost its PaymentJournals callback, so it closes itself.
                if (PaymentJournals == null) Dismiss();
                TextView txtOrderLineTitle = view.FindViewById<TextView>(Resource.Id.txtOrderLineTitle);
                txtOrderLineCancel = view.FindViewById<TextView>(Resource.Id.txtOrderLineCancel);
                RelativeLayout rltOrderLineSelectTax = view.FindViewById<RelativeLayout>(Resource.Id.rltOrderLineSelectTax);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id._edtSearch);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                RelativeLayout rltSelectTaxSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSelectTaxSearch);
                lstPaymentJournal = view.FindViewById<ListView>(Resource.Id.lstOrderLineSelectTax);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                TextView txtLoading = view.FindViewById<TextView>(Resource.Id.txtLoading);
                txtLoading.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtLoading.Text = Resources.GetString(Resource.String.Cloud_List_Data_Loading);
                ProgressBar pgLoader = view.FindViewById<ProgressBar>(Resource.Id.pgLoader);
                pgLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                // Created before Init runs, because Init loads into it and BindData reads only
                // from it.
                _registerPaymentViewModel = new ViewModels.RegisterPaymentViewModel();
                txtOrderLineTitle.Text = LocalizeStrings.LocalizationResources.PaymentJournal;

                edtSearch.Hint = Resources.GetString(Resource.String.Cloud_Search);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                // Init returns at its first await, so the line below runs while journals are still
                // loading.
                Init();
                rltOrderLineSelectTax.Visibility = ViewStates.Visible;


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
                edtSearch.TextChanged += EdtSearch_TextChanged;
                txtOrderLineCancel.Click += TxtOrderLineCancel_Click;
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
                txtOrderLineCancel.Click -= TxtOrderLineCancel_Click;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        async void Init()
        {
            try
            {
                // The flag is false here whatever the caller's context; the loader is hidden on
                // both success and failure.
                await _registerPaymentViewModel.LoadJournalApiAsync(false);
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }
        void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Any change, clearing included, shows the cancel icon and rebinds with the new
                // text.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // With text present, the first tap clears it, which raises TextChanged and rebinds
                // with an empty search. With the box already empty, a tap hides the keyboard and
                // the icon.
                if (String.IsNullOrEmpty(edtSearch.Text))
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
        void TxtOrderLineCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Dismisses without invoking PaymentJournals, so no record is passed back.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        void BindData()
        {
            try
            {
                _registerPaymentViewModel.SelectPaymentId = _paymentJounralId;
                _registerPaymentViewModel.CustomerPaymentJournalFilterData(edtSearch.Text);
                // Zero filtered items show lnrPopupEmpty and hide the list. Otherwise one adapter
                // is created on the first non-empty result and refreshed through UpdateItem
                // afterwards.
                if (_registerPaymentViewModel.PaymentFilterJournalItems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstPaymentJournal.Visibility = ViewStates.Visible;
                    if (paymentJournalDialogAdapter == null)
                    {
                        paymentJournalDialogAdapter = new PaymentJournalDialogAdapter(Activity, _registerPaymentViewModel.PaymentFilterJournalItems, this);
                        lstPaymentJournal.Adapter = paymentJournalDialogAdapter;
                    }
                    else
                    {
                        paymentJournalDialogAdapter.UpdateItem(_registerPaymentViewModel.PaymentFilterJournalItems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstPaymentJournal.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public void AddPaymentJounral(BaseTitleModel addPaymentJournal)
        {
            try
            {
                // The dialog is dismissed first and then the callback runs; if PaymentJournals is
                // null, the chosen record is dropped after closing.
                Dialog.Dismiss();
                PaymentJournals?.Invoke(addPaymentJournal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
