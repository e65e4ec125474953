/*
 * Shows a dialog of taxes to search and select, then returns the selection through the
 * AddTaxesData callback. The starting selection arrives as JSON under the "Taxes" argument and is
 * held in _lstInvoiceLineTaxes. AddTaxes and RemoveTaxes edit that list, and BindData passes it to
 * the view model before each filter. OnCreateView starts Init, which loads the taxes and binds
 * once; while resumed, each search change rebinds. Done dismisses the dialog and passes the edited
 * list to the callback.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.CRM;
using GarteVel.Droid.Helper;
using GarteVel.Models;

namespace GarteVel.Droid.Fragments.CRM
{
    public class InvoiceLineTaxesDialogFragment : Android.Support.V4.App.DialogFragment
    {
        #region view
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ListView lstTaxes;
        GarteVel.Droid.Adapter.CRM.InvoiceLineTaxesDialogAdapter invoiceLineTaxesDialogAdapter;
        CreateInvoicelineViewModel _createInvoicelineViewModel;
        TextView txtDone;
        #endregion

        #region variable
        public Action<List<BaseTitleModel>> AddTaxesData;
        /// <summary>
        /// Edited in place by AddTaxes and RemoveTaxes; this same list object is what TxtDone_Click
        /// hands to AddTaxesData.
        /// </summary>
        List<BaseTitleModel> _lstInvoiceLineTaxes;
        #endregion

        #region init
        public static InvoiceLineTaxesDialogFragment NewInstance(Bundle bundle)
        {
            // Only the bundle is stored, so all input comes from Arguments, which Android restores
            // if it recreates the fragment.
            var dialogFragment = new InvoiceLineTaxesDialogFragment { Arguments = bundle };
            return dialogFragment;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Edit the width of the Fragment dialog
            Dialog.Window.SetLayout(-1, -2);
            // With the layout set above (-1 matches the parent width, -2 wraps the content
            // height), a transparent background inset by 20 pixels on each side leaves a margin
            // around the full-width dialog.
            ColorDrawable d = new ColorDrawable(Color.Transparent);
            InsetDrawable backgroundDrawable = new InsetDrawable(d,20);
            Dialog.Window.SetBackgroundDrawable(backgroundDrawable);
        }

        #endregion

        #region override
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = null;
            view = inflater.Inflate(Resource.Layout.SelectTaxesListLayout, container, false);
            try
            {
                /*---- Variables ------*/
                TextView txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
                LinearLayout topNavSelectTaxesMain = view.FindViewById<LinearLayout>(Resource.Id.topNavSelectTaxesMain);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                RelativeLayout rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                lstTaxes = view.FindViewById<ListView>(Resource.Id.lstTaxes);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                txtDone = view.FindViewById<TextView>(Resource.Id.txtDone);
                TextView txtEmptyNote = view.FindViewById<TextView>(Resource.Id.txtEmptyNote);
                txtEmptyNote.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmptyNote.Text = Resources.GetString(Resource.String.there_are_no_taxes_currently);
                ProgressBar prgsLoading = view.FindViewById<ProgressBar>(Resource.Id.prgsLoading);
                prgsLoading.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                /***********Set Layout color************/
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                // Done is visible from the start, so the user can confirm before the taxes load or
                // while offline.
                txtDone.Visibility = ViewStates.Visible;
                _createInvoicelineViewModel = new CreateInvoicelineViewModel();
                txtTitle.Text = Resources.GetString(Resource.String.Tax_Label);
                edtSearch.Hint = Resources.GetString(Resource.String.enter_the_name_or_ref_here);
                if (Arguments != null)
                {
                    // Without a bundle this list stays null, and AddTaxes and RemoveTaxes then
                    // only reach their catch blocks and log.
                    _lstInvoiceLineTaxes = Arguments?.GetString("Taxes").Deserialize<List<BaseTitleModel>>();

                }
                // Not awaited. The view returns first and binds when the taxes arrive.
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
                // Attached here and detached in OnPause, so each event keeps a single handler
                // across pause and resume.
                edtSearch.TextChanged += EdtSearch_TextChanged;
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
                txtDone.Click -= TxtDone_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
        #region api method
        async void Init()
        {
            try
            {
                // Offline nothing is bound: the empty panel shows even when a selection was passed
                // in, and Done returns that selection unchanged.
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    return;
                }
                // The bind after the load applies whatever has been typed into the search box in
                // the meantime.
                await _createInvoicelineViewModel.LoadTaxesApiAsync();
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
                // Every text change rebinds; the filtering itself runs in the view model against
                // the loaded taxes.
                BindData();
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
                // Reassigned on every bind so the filter below works with the selection as it
                // stands after the latest AddTaxes or RemoveTaxes call.
                _createInvoicelineViewModel.SelecteTaxIds = _lstInvoiceLineTaxes;
                _createInvoicelineViewModel.TaxFilterData(edtSearch.Text);
                if (_createInvoicelineViewModel.TaxFilterList.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstTaxes.Visibility = ViewStates.Visible;

                    // The first non-empty result creates the adapter, which is given this
                    // fragment; later binds refresh it through UpdateItem.
                    if (invoiceLineTaxesDialogAdapter == null)
                    {
                        invoiceLineTaxesDialogAdapter = new GarteVel.Droid.Adapter.CRM.InvoiceLineTaxesDialogAdapter(Activity, _createInvoicelineViewModel.TaxFilterList, this);
                        lstTaxes.Adapter = invoiceLineTaxesDialogAdapter;
                    }
                    else
                    {
                        invoiceLineTaxesDialogAdapter.UpdateItem(_createInvoicelineViewModel.TaxFilterList, this);
                    }
                }
                else
                {
                    // An empty filter result hides the list but keeps the adapter for the next
                    // non-empty bind.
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
                // There is no check for an existing Id, so two calls for the same tax add it
                // twice, and RemoveTaxes then removes only one copy.
                _lstInvoiceLineTaxes.Add(addTaxes);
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
                // Matching is by Id, not by reference. For Ids [3, 7], removing a tax with Id 7
                // finds index 1 and leaves [3]. An unknown Id leaves the list as is, and the list
                // is rebound either way.
                int SelectedIndex = _lstInvoiceLineTaxes.FindIndex(x => x.Id.Equals(removeTaxes.Id));
                if (SelectedIndex != -1)
                {
                    _lstInvoiceLineTaxes.RemoveAt(SelectedIndex);
                }
                BindData();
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
                // The dialog closes before the callback runs; if no callback is set, the edited
                // selection is simply not passed on.
                Dialog.Dismiss();
                AddTaxesData?.Invoke(_lstInvoiceLineTaxes);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
