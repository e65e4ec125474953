/*
 * Shows a searchable list of sales people in a dialog and hands the chosen one back to the caller.
 * OnCreateView binds the views, shows the loader and starts Init, which loads sales people through
 * CreateInvoiceViewModel before the first BindData. While the fragment is resumed, each edit of
 * the search box reruns BindData, which filters by the box's text and shows either the list or the
 * empty panel. A selection goes through AddSalesPerson, which closes the dialog and then calls the
 * AddSalesPersonData callback that the caller sets.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.Invoice;
using GarteVel.Models;
using GarteVel.ViewModels;
using System;

namespace GarteVel.Droid.Fragments.Invoice
{
    public class InvoicesSalesPersonDialogFragment : DialogFragment
    {
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstSalePerson;
        private InvoicesSalesPersonDialogAdapter invoicesSalesPersonDialogAdapter;
        /// <summary>
        /// Created anew in every OnCreateView, so loaded and filtered data do not outlive the view.
        /// </summary>
        public CreateInvoiceViewModel _createinvoiceViewModel;

        public static InvoicesSalesPersonDialogFragment NewInstace()
        {
            return new InvoicesSalesPersonDialogFragment();
        }

        public override void OnStart()
        {
            base.OnStart();
            // The window spans the full width and takes the height of its content.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);
            // A transparent background inset by 20 pixels on every side replaces the default
            // dialog frame, leaving a see-through margin around the layout.
            var d = new ColorDrawable(Color.Transparent);
            var insetDrawable = new InsetDrawable(d, 20);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.layout_popup_invoice_sales_person_header, container, false);
            try
            {
                var lblPopupTitle = view.FindViewById<TextView>(Resource.Id.txtPopupTitle);
                var lnrPopup = view.FindViewById<LinearLayout>(Resource.Id.lnrPopup);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                var lnrSearch = view.FindViewById<RelativeLayout>(Resource.Id.lnrpop);
                lstSalePerson = view.FindViewById<ListView>(Resource.Id.lstsalesperson);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                var spinkit = view.FindViewById<ProgressBar>(Resource.Id.spin_kit);
                spinkit.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                var txtOrderLineEmpty = view.FindViewById<TextView>(Resource.Id.txtOrderLineEmpty);
                txtOrderLineEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtOrderLineEmpty.Text = Resources.GetString(Resource.String.invoice_empty_sales_person);
                edtSearch.Hint = Resources.GetString(Resource.String.Search);
                _createinvoiceViewModel = new CreateInvoiceViewModel();
                // The loader stays visible until Init's load ends, whether it succeeds or throws.
                rltLoader.Visibility = ViewStates.Visible;
                // Init is async void, so it returns at its first await and the view is handed back
                // while sales people are still loading.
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
                // Added here and removed in OnPause, so exactly one subscription exists while
                // resumed; without the removal each resume would add another and BindData would
                // run once per subscription.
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
                edtSearch.TextChanged -= EdtSearch_TextChanged;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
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
                _createinvoiceViewModel.ClearData();
                await _createinvoiceViewModel.LoadSalePersonApiAsync();
                // The loader is hidden on success and on failure, but BindData runs only after a
                // successful load.
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void BindData()
        {
            try
            {
                // Filters the view model's sales people by the current search text; the result is
                // then read from SalePersonFiltertems.
                _createinvoiceViewModel.SalepersonFilterData(edtSearch.Text);
                // For example, three matches show the list and hide the empty panel, while zero
                // matches show the empty panel and hide the list.
                if (_createinvoiceViewModel.SalePersonFiltertems.Count > 0)
                {
                    // The adapter is built and attached once; later binds pass the new filtered
                    // list and this fragment to UpdateItem instead of replacing it.
                    if (invoicesSalesPersonDialogAdapter == null)
                    {
                        invoicesSalesPersonDialogAdapter = new InvoicesSalesPersonDialogAdapter(Activity, _createinvoiceViewModel.SalePersonFiltertems, this);
                        lstSalePerson.Adapter = invoicesSalesPersonDialogAdapter;
                    }
                    else
                    {
                        invoicesSalesPersonDialogAdapter.UpdateItem(_createinvoiceViewModel.SalePersonFiltertems, this);
                    }
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstSalePerson.Visibility = ViewStates.Visible;
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstSalePerson.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Set by the caller; if left null, AddSalesPerson only closes the dialog.
        /// </summary>
        public Action<SalePersonModel> AddSalesPersonData;
        public void AddSalesPerson(SalePersonModel addSalesPerson)
        {
            try
            {
                // Dismissal is requested before the callback runs, so the caller's handler runs
                // with the dialog already closing.
                Dialog.Dismiss();
                AddSalesPersonData?.Invoke(addSalesPerson);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
