/*
 * Presents a searchable dialog of income accounts loaded through CreateQuotationInvoiceViewModel
 * and reports one chosen account. Init loads the accounts and calls BindData, which filters them
 * by the search text and binds them to the list through a single adapter. Unlike
 * CustomerTaxesDialogFragment, it takes no arguments and wires no Done button. A choice is
 * reported through AddIncomeAccount, which closes the dialog and passes the account to
 * AddIncomeamount. Search and Cancel handlers are attached in OnResume and removed in OnPause.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.CRM.Quotation;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments.CRM
{
    public class IncomeAccountDialogFragment : DialogFragment
    {
        TextView txtProjectDialogCancel;
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstIncomeAccount;
        private IncomeAccountDialogAdapter incomeAccountDialogAdapter;
        /// <summary>
        /// Receives the one chosen account; only AddIncomeAccount raises it.
        /// </summary>
        public Action<BaseTitleModel> AddIncomeamount;
        private CreateQuotationInvoiceViewModel _createQuotationInvoiceViewModel;

        /// <summary>
        /// No bundle is needed, because all data comes from the view model's load in Init.
        /// </summary>
        public static IncomeAccountDialogFragment NewInstace()
        {
            var frag = new IncomeAccountDialogFragment();
            return frag;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Full-width, content-height window with a transparent background inset by 20 pixels,
            // set after base.OnStart when the dialog window exists.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable d = new ColorDrawable(global::Android.Graphics.Color.Transparent);
            InsetDrawable inset = new InsetDrawable(d, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.crm_quotation_income_account_dialog, container, false);
            try
            {
                var txtDialogName = view.FindViewById<TextView>(Resource.Id.txtDialogName);
                txtProjectDialogCancel = view.FindViewById<TextView>(Resource.Id.txtProjectDialogCancel);
                var lnrSearch = view.FindViewById<LinearLayout>(Resource.Id.lnrSearch);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                var rltList = view.FindViewById<RelativeLayout>(Resource.Id.rltList);
                // The same layout as the customer taxes dialog, so the list view is found under
                // the lstCountrys id.
                lstIncomeAccount = view.FindViewById<ListView>(Resource.Id.lstCountrys);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);

                // The spinner stays until BindData or the catch in Init hides it.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;

                var txtEmpty = view.FindViewById<TextView>(Resource.Id.txtEmpty);
                txtEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmpty.Text = Resources.GetString(Resource.String.alert_no_record);
                ProgressBar prgLoader = view.FindViewById<ProgressBar>(Resource.Id.prgLoader);
                prgLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                txtDialogName.Text = LocalizationResources.IncomeAccount;
                edtSearch.Hint = Resources.GetString(Resource.String.dialog_search_hint);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                _createQuotationInvoiceViewModel = new CreateQuotationInvoiceViewModel();
                // Async void: the view is returned while the load is still running.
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
                edtSearch.TextChanged += EdtSearch_TextChanged;
                txtProjectDialogCancel.Click += TxtProjectDialogCancel_Click;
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
                txtProjectDialogCancel.Click -= TxtProjectDialogCancel_Click;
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
                await _createQuotationInvoiceViewModel.LoadIncomeApiAsync();
                BindData();
            }
            catch (Exception ex)
            {
                // A failed load hides the spinner but leaves the empty notice hidden, as
                // OnCreateView set it.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void BindData()
        {
            try
            {
                _createQuotationInvoiceViewModel.IncomeFilterData(edtSearch.Text);
                // The null-conditional makes a null filtered list count as empty, which shows the
                // notice.
                if (_createQuotationInvoiceViewModel.IncomeFiltertems?.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstIncomeAccount.Visibility = ViewStates.Visible;
                    // One adapter per dialog; later binds pass it the new filtered list.
                    if (incomeAccountDialogAdapter == null)
                    {
                        incomeAccountDialogAdapter = new IncomeAccountDialogAdapter(Activity, _createQuotationInvoiceViewModel.IncomeFiltertems, this);
                        lstIncomeAccount.Adapter = incomeAccountDialogAdapter;
                    }
                    else
                    {
                        incomeAccountDialogAdapter.UpdateItem(_createQuotationInvoiceViewModel.IncomeFiltertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstIncomeAccount.Visibility = ViewStates.Gone;
                }
                // Runs after either branch, so the spinner is gone after the first bind that does
                // not throw.
                rltLoader.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Each edit rebinds with the new search text.
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void TxtProjectDialogCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes without raising AddIncomeamount, so no account is reported.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void AddIncomeAccount(BaseTitleModel addIncomeAccount)
        {
            try
            {
                // Closes the dialog before reporting the account. When no callback is set, the
                // call only closes the dialog.
                Dialog.Dismiss();
                AddIncomeamount?.Invoke(addIncomeAccount);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
