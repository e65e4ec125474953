/*
 * Presents a dialog for choosing customer taxes from a list loaded through
 * CreateQuotationInvoiceViewModel, starting from the selection passed in the "CustomerTaxes"
 * argument. Init loads the taxes and calls BindData. BindData gives the current selection to the
 * view model, filters by the search text and binds the result. AddTaxes and RemoveTaxes edit the
 * selection and rebind, and search edits also rebind. Done dismisses the dialog and passes the
 * edited selection to Addcustomertaxes, while Cancel only dismisses. Event handlers stay attached
 * from OnResume to OnPause.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;
using GarteVel.Droid.Adapter.CRM.Quotation;
using GarteVel.Droid.Helper;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments.CRM
{
    public class CustomerTaxesDialogFragment : DialogFragment
    {
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;

        private ListView lstCustomerTaxes;
        private CustomerTaxesDialogAdapter customerTaxesAdapter;
        /// <summary>
        /// Receives the selection list when Done is tapped; Cancel never raises it.
        /// </summary>
        public Action<List<BaseTitleModel>> Addcustomertaxes;
        /// <summary>
        /// Created in OnCreateView; it holds the loaded taxes, the current selection and the
        /// filtered list that the adapter shows.
        /// </summary>
        public CreateQuotationInvoiceViewModel _createQuotationInvoiceViewModel;
        /// <summary>
        /// The current selection, read from the "CustomerTaxes" argument and edited by AddTaxes and
        /// RemoveTaxes. It stays null when no arguments were given, and those methods then throw
        /// and only log.
        /// </summary>
        List<BaseTitleModel> _lstCustomerTaxes;
        private TextView txtProjectDialogCancel;
        private TextView txtDone;

        public static CustomerTaxesDialogFragment NewInstace(Bundle bundle)
        {
            var frag = new CustomerTaxesDialogFragment { Arguments = bundle };
            return frag;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Runs after base.OnStart, when the dialog window exists. The window fills the screen
            // width and sizes its height to its content.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable d = new ColorDrawable(global::Android.Graphics.Color.Transparent);
            // A transparent background inset by 20 pixels on each side leaves a margin around the
            // dialog content.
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
                // The layout is the same one the income account dialog inflates, so the list is
                // found under its lstCountrys id.
                lstCustomerTaxes = view.FindViewById<ListView>(Resource.Id.lstCountrys);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                txtDone = view.FindViewById<TextView>(Resource.Id.txtDone);
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                txtDone.Visibility = ViewStates.Visible;
                txtDone.SetTextColor(Utils.TopNavBackgroundColor);
                var txtEmpty = view.FindViewById<TextView>(Resource.Id.txtEmpty);
                txtEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmpty.Text = Resources.GetString(Resource.String.alert_no_record);
                ProgressBar prgLoader = view.FindViewById<ProgressBar>(Resource.Id.prgLoader);
                prgLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                txtDialogName.Text = LocalizationResources.CustomerTaxes;
                edtSearch.Hint = Resources.GetString(Resource.String.dialog_search_hint);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                if (Arguments != null)
                {
                    // With no arguments this is skipped and _lstCustomerTaxes stays null.
                    _lstCustomerTaxes = Arguments?.GetString("CustomerTaxes").Deserialize<List<BaseTitleModel>>();
                }
                _createQuotationInvoiceViewModel = new CreateQuotationInvoiceViewModel();

                // Async void; the loader is hidden after BindData runs, in BindData's catch,
                // or in Init's catch.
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
                txtDone.Click += TxtDone_Click;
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
                txtDone.Click -= TxtDone_Click;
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
                // If loading throws, BindData never runs, so this catch hides the loader and
                // shows the empty view.
                await _createQuotationInvoiceViewModel.LoadTaxApiAsync();
                // Runs only after the load completes; BindData then hides the loader.
                BindData();
            }
            catch (System.Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                lnrPopupEmpty.Visibility = ViewStates.Visible;
                ex.LogException();
            }
        }

        private void BindData()
        {
            try
            {
                // The view model gets the current selection before it filters, on every bind,
                // including the binds that follow AddTaxes and RemoveTaxes.
                _createQuotationInvoiceViewModel.SelecteTaxIds = _lstCustomerTaxes;
                _createQuotationInvoiceViewModel.TaxFilterData(edtSearch.Text);
                if (_createQuotationInvoiceViewModel.TaxFilterList.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstCustomerTaxes.Visibility = ViewStates.Visible;
                    // Built on the first non-empty result; later binds pass the new filtered list
                    // to the same adapter.
                    if (customerTaxesAdapter == null)
                    {
                        customerTaxesAdapter = new CustomerTaxesDialogAdapter(Activity, _createQuotationInvoiceViewModel.TaxFilterList, this);
                        lstCustomerTaxes.Adapter = customerTaxesAdapter;
                    }
                    else
                    {
                        customerTaxesAdapter.UpdateItem(_createQuotationInvoiceViewModel.TaxFilterList, this);
                    }
                }
                else
                {
                    // With no matches the list is hidden and the notice shown; the adapter is kept
                    // for later non-empty results.
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstCustomerTaxes.Visibility = ViewStates.Gone;
                }
                // Runs for both the filled and the empty case, so the first bind that does not
                // throw clears the spinner.
                rltLoader.Visibility = ViewStates.Gone;
            }
            catch (System.Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Edts the search text changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event argument.</param>
        private void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Every edit refilters through BindData; the selection itself does not change.
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void AddTaxes(BaseTitleModel addTaxes)
        {
            try
            {
                // No duplicate check: adding an Id that is already selected puts a second entry in
                // the list.
                _lstCustomerTaxes.Add(addTaxes);
                BindData();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        public void RemoveTaxes(BaseTitleModel removeTaxes)
        {
            try
            {
                // Matches by Id, not by reference, and removes only the first match. An unknown Id
                // leaves the list unchanged but still rebinds.
                int indx = _lstCustomerTaxes.FindIndex(x => x.Id.Equals(removeTaxes.Id));
                if (indx != -1)
                {
                    _lstCustomerTaxes.RemoveAt(indx);
                }
                BindData();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private void TxtProjectDialogCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes without raising Addcustomertaxes, so edits made to the selection are not
                // reported.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void TxtDone_Click(object sender, EventArgs e)
        {
            try
            {
                // Dismisses first, then passes the selection to the callback, if one is set.
                Dialog.Dismiss();
                Addcustomertaxes?.Invoke(_lstCustomerTaxes);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }
    }
}
