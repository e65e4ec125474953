/*
 * Shows a full-screen list of filter choices and returns the user's picks to the calling activity.
 * OnCreate reads boolean extras that choose which filter set the FilterViewModel loads. It then
 * restores earlier selections from JSON extras and binds the shared lstFilter to a
 * ContactFilterAdapter. Taps toggle entries through UpdateSelectedItem, Clear resets them all, and
 * Apply serializes the selected enum values back under the same extra key before the screen
 * closes. Every list change goes through BindData, so the adapter and the view model always work
 * on the same list instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.Contacts;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.ViewModels;
using Newtonsoft.Json;

namespace GarteVel.Droid.Activity.Contacts
{
    /// <summary>
    /// Locked to portrait, so the activity is not recreated on rotation and the in-memory selection
    /// state in lstFilter survives.
    /// </summary>
    [Android.App.Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class ContactFilterActivity : BaseActivity
    {
        #region Widget GUI Parameters

        /// <summary>
        /// Apply, clear and close controls; their click handlers are attached only while the
        /// activity is resumed.
        /// </summary>
        private Button btnApply;
        TextView txtClear;
        ImageView imgClose;
        RecyclerView recyclerView;
        /// <summary>
        /// Created lazily by BindData on the first non-empty bind, then reused for every later
        /// refresh.
        /// </summary>
        ContactFilterAdapter _contactFilterAdapter;

        #endregion

        #region Variable Declaration

        /// <summary>
        /// Owns lstFilter, the single list that the adapter displays and that the restore, toggle,
        /// clear and apply steps read and change.
        /// </summary>
        FilterViewModel _filterViewModel;
        FilterType _filterType;

        /// <summary>
        /// Mode flags from the launching intent; the first true one in the order Invoice,
        /// InvoiceSale, InvoicePurchase, Contact, Lead, Quotation/Sales, Pipeline, Leave decides
        /// both which filters load and which extra key Apply writes.
        /// </summary>
        bool IsInvoice, IsInvoiceSale, IsInvoicePurchase, IsContact, IsLead, IsQuotation, IsSales, IsPipeline, IsLeave;

        #endregion

        #region Events
        /// <summary>
        /// Builds the screen, loads the filter set for the requested mode, and marks entries that
        /// were chosen before. Any exception is logged, and the rest of setup is skipped.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.fragment_contactfilter);
                var softwareToolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.softwareToolbar);
                var tvTitle = FindViewById<TextView>(Resource.Id.txt_title);

                // The title is shown through the custom TextView, so the action bar's own title is
                // blanked below to avoid showing it twice.
                SetUpActionBar(softwareToolbar, tvTitle, Resources.GetString(Resource.String.label_filters));

                tvTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                SupportActionBar.Title = string.Empty;
                SupportActionBar.SetHomeButtonEnabled(false);
                SupportActionBar.SetDisplayHomeAsUpEnabled(false);

                imgClose = FindViewById<ImageView>(Resource.Id.img_close);
                txtClear = FindViewById<TextView>(Resource.Id.txt_clear);
                btnApply = FindViewById<Button>(Resource.Id.btn_apply);
                recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
                recyclerView.SetLayoutManager(new LinearLayoutManager(this));

                txtClear.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                // Tints the button's state-list background with the top bar colour; SrcAtop keeps
                // the drawable's own shape and alpha, so only its visible pixels are recoloured.
                var bgShape = btnApply.Background as Android.Graphics.Drawables.StateListDrawable;
                bgShape.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                btnApply.Background = bgShape;

                btnApply.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                // Loading must finish before the restore blocks below, because they set IsSelected
                // on the items this call puts into lstFilter.
                _filterViewModel = new FilterViewModel();
                IsInvoice = Intent.GetBooleanExtra("IsInvoice", false);
                IsInvoiceSale = Intent.GetBooleanExtra("IsInvoiceSale", false);
                IsInvoicePurchase = Intent.GetBooleanExtra("IsInvoicePurchase", false);
                IsContact = Intent.GetBooleanExtra("IsContact", false);
                IsLead = Intent.GetBooleanExtra("IsLead", false);
                IsQuotation = Intent.GetBooleanExtra("IsQuotation", false);
                IsSales = Intent.GetBooleanExtra("IsSales", false);
                IsPipeline = Intent.GetBooleanExtra("IsPipeline", false);
                IsLeave = Intent.GetBooleanExtra("IsLeave", false);
                var _filterEnum = Intent.GetIntExtra("FilterEnum", 0);
                // The three invoice variants load the same filter set and differ only in which
                // extra key they read and write. If no flag is true, nothing is loaded, lstFilter
                // stays as the view model created it, and BindData shows nothing when it is empty.
                if (IsInvoice) _filterViewModel.GetInvoiceFilters();
                else if (IsInvoiceSale) _filterViewModel.GetInvoiceFilters();
                else if (IsInvoicePurchase) _filterViewModel.GetInvoiceFilters();
                else if (IsContact) _filterViewModel.GetContactFilters();
                else if (IsLead) _filterViewModel.GetLeadFilters();
                else if (IsQuotation || IsSales) _filterViewModel.GetQuotaionFilters(IsSales ? FilterType.sales : FilterType.Quotation);
                else if (IsPipeline) _filterViewModel.GetPipelineFilters();
                else if (IsLeave) _filterViewModel.GetLeaveFilters();
                // Previous selections arrive as JSON lists under one key per mode. These are the
                // same keys BtnApply_Click writes, so a caller can pass back the last result to
                // reopen with the same choices.
                var _invoiceFilter = Intent.GetStringExtra("ContactFilter");
                var _invoicefilter = Intent.GetStringExtra("InvoiceFilter");
                var _invoiceSalefilter = Intent.GetStringExtra("InvoiceSaleFilter");
                var _invoicePurchasefilter = Intent.GetStringExtra("InvoicePurchaseFilter");
                var _leadFilter = Intent.GetStringExtra("LeadFilter");
                var _quotaionFilter = Intent.GetStringExtra("QuotationFilter");
                var _pipelineFilter = Intent.GetStringExtra("PipelineFilter");
                var _leaveFilter = Intent.GetStringExtra("LeaveFilter");

                // Each restore block runs whenever its extra is present, whatever the mode flags
                // say. When several extras are present, they all apply to the same lstFilter, and
                // a later block overwrites the IsSelected values set by an earlier one.
                if (_invoiceFilter != null)
                {
                    var _filter = _invoiceFilter != null ? _invoiceFilter.Deserialize<List<Helpers.ContactFilterType>>() : null;
                    foreach (var item in _filterViewModel.lstFilter)
                    {
                        // An empty or null list leaves the default selection from the view model
                        // untouched. Otherwise every item is set from membership: with a saved
                        // list [A] and items A and B, A becomes selected and B is cleared.
                        if (_filter?.Count > 0)
                        {
                            // Contact mode compares against item.FilterType, while the other modes
                            // each compare their own typed property.
                            item.IsSelected = _filter.Contains(item.FilterType);
                        }
                    }
                }

                if (_invoicefilter != null)
                {
                    var _filter = _invoicefilter != null ? _invoicefilter.Deserialize<List<Helpers.InvoiceFilterType>>() : null;
                    foreach (var item in _filterViewModel.lstFilter)
                    {
                        if (_filter != null && _filter.Any())
                        {
                            item.IsSelected = _filter.Contains(item.InvoiceFilterType);
                        }
                    }
                }

                if (_invoiceSalefilter != null)
                {
                    var _filter = _invoiceSalefilter != null ? _invoiceSalefilter.Deserialize<List<Helpers.InvoiceFilterType>>() : null;
                    foreach (var item in _filterViewModel.lstFilter)
                    {
                        if (_filter != null && _filter.Any())
                        {
                            item.IsSelected = _filter.Contains(item.InvoiceFilterType);
                        }
                    }
                }

                if (_invoicePurchasefilter != null)
                {
                    var _filter = _invoicePurchasefilter != null ? _invoicePurchasefilter.Deserialize<List<Helpers.InvoiceFilterType>>() : null;
                    foreach (var item in _filterViewModel.lstFilter)
                    {
                        if (_filter != null && _filter.Any())
                        {
                            item.IsSelected = _filter.Contains(item.InvoiceFilterType);
                        }
                    }
                }

                if (_leadFilter != null)
                {
                    var _filter = _leadFilter != null ? _leadFilter.Deserialize<List<Helpers.LeadFilterType>>() : null;
                    foreach (var item in _filterViewModel.lstFilter)
                    {
                        if (_filter != null && _filter.Any())
                        {
                            item.IsSelected = _filter.Contains(item.LeadFilterType);
                        }
                    }
                }

                if (_quotaionFilter != null)
                {
                    // Unlike the sibling blocks, this one has no inner null check around
                    // Deserialize, but the outer null check already guarantees a string.
                    var _filter = _quotaionFilter.Deserialize<List<Helpers.QuotationFilterType>>();
                    foreach (var item in _filterViewModel.lstFilter)
                    {
                        if (_filter != null && _filter.Any())
                        {
                            item.IsSelected = _filter.Contains(item.QuotationFilterType);
                        }
                    }
                }

                if (_pipelineFilter != null)
                {
                    var _filter = _pipelineFilter != null ? _pipelineFilter.Deserialize<List<Helpers.PipelineFilterType>>() : null;
                    foreach (var item in _filterViewModel.lstFilter)
                    {
                        if (_filter != null && _filter.Any())
                        {
                            item.IsSelected = _filter.Contains(item.PipelineFilterType);
                        }
                    }
                }

                if (_leaveFilter != null)
                {
                    var _filter = _leaveFilter != null ? _leaveFilter.Deserialize<List<Helpers.LeaveFilterType>>() : null;
                    foreach (var item in _filterViewModel.lstFilter)
                    {
                        if (_filter != null && _filter.Any())
                        {
                            item.IsSelected = _filter.Contains(item.LeaveFilterType);
                        }
                    }
                }

                // Pushes the restored selections to the adapter, or creates it on the first run.
                BindData();

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handlers are attached here and detached in OnPause, so each resume adds exactly one
        /// subscription instead of stacking duplicates that would fire Apply or Clear twice.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                this.txtClear.Click += TxtClear_Click;
                this.imgClose.Click += ImgClose_Click;
                this.btnApply.Click += BtnApply_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                this.txtClear.Click -= TxtClear_Click;
                this.imgClose.Click -= ImgClose_Click;
                this.btnApply.Click -= BtnApply_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Resets every entry to unselected and redraws the list.
        /// </summary>
        private void TxtClear_Click(object sender, EventArgs e)
        {
            try
            {
                // The lambda assigns false to each item's IsSelected, and the assignment's value,
                // false, becomes the predicate result. So FindAll visits every item, clears it,
                // and returns an empty list that is discarded.
                _filterViewModel.lstFilter.FindAll((x) =>
                {
                    return x.IsSelected = false;
                });
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Closing takes the back path, so no result is set unless Apply already set one.
        /// </summary>
        private void ImgClose_Click(object sender, EventArgs e)
        {
            try
            {
                OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Finishes the activity and plays the exit animation, whether it was reached by back,
        /// close, the home button or Apply.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                this.Finish();
                Utils.ExitBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The toolbar home item behaves like back; other items go to the base handler, which is
        /// also used after a logged exception.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        this.OnBackPressed();
                        return true;
                }
                return base.OnOptionsItemSelected(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }
        /// <summary>
        /// Serializes the enum values of the selected items and returns them with Result.Ok.
        /// SetResult must run before OnBackPressed finishes the activity, or the caller will not
        /// receive the data.
        /// </summary>
        private void BtnApply_Click(object sender, EventArgs e)
        {
            try
            {
                // The branch order matches OnCreate, so the key written here is the same one this
                // mode restores from. With no items selected, the JSON is an empty array; on
                // reopening that leaves the defaults in place rather than clearing them. If no
                // flag is set, no result is recorded and the screen simply closes.
                if (IsInvoice)
                {
                    var _selectedSources = _filterViewModel.lstFilter.Where(x => x.IsSelected).Select(x => x.InvoiceFilterType).ToList();
                    var intent = new Intent();
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtra("InvoiceFilter", JsonConvert.SerializeObject(_selectedSources));
                    SetResult(Result.Ok, intent);
                }
                else if (IsInvoiceSale)
                {
                    var _selectedSources = _filterViewModel.lstFilter.Where(x => x.IsSelected).Select(x => x.InvoiceFilterType).ToList();
                    var intent = new Intent();
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtra("InvoiceSaleFilter", JsonConvert.SerializeObject(_selectedSources));
                    SetResult(Result.Ok, intent);
                }
                else if (IsInvoicePurchase)
                {
                    var _selectedSources = _filterViewModel.lstFilter.Where(x => x.IsSelected).Select(x => x.InvoiceFilterType).ToList();
                    var intent = new Intent();
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtra("InvoicePurchaseFilter", JsonConvert.SerializeObject(_selectedSources));
                    SetResult(Result.Ok, intent);
                }
                else if (IsContact)
                {
                    var _selectedSources = _filterViewModel.lstFilter.Where(x => x.IsSelected).Select(x => x.FilterType).ToList();
                    var intent = new Intent();
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtra("ContactFilter", JsonConvert.SerializeObject(_selectedSources));
                    SetResult(Result.Ok, intent);
                }
                else if (IsLead)
                {
                    var _selectedSources = _filterViewModel.lstFilter.Where(x => x.IsSelected).Select(x => x.LeadFilterType).ToList();
                    var intent = new Intent();
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtra("LeadFilter", JsonConvert.SerializeObject(_selectedSources));
                    SetResult(Result.Ok, intent);
                }
                else if (IsQuotation || IsSales)
                {
                    // Quotation and sales share the QuotationFilter key and the
                    // QuotationFilterType property.
                    var _selectedSources = _filterViewModel.lstFilter.Where(x => x.IsSelected).Select(x => x.QuotationFilterType).ToList();
                    var intent = new Intent();
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtra("QuotationFilter", JsonConvert.SerializeObject(_selectedSources));
                    SetResult(Result.Ok, intent);
                }
                else if (IsPipeline)
                {
                    var _selectedSources = _filterViewModel.lstFilter.Where(x => x.IsSelected).Select(x => x.PipelineFilterType).ToList();
                    var intent = new Intent();
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtra("PipelineFilter", JsonConvert.SerializeObject(_selectedSources));
                    SetResult(Result.Ok, intent);
                }
                else if (IsLeave)
                {
                    var _selectedSources = _filterViewModel.lstFilter.Where(x => x.IsSelected).Select(x => x.LeaveFilterType).ToList();
                    var intent = new Intent();
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtra("LeaveFilter", JsonConvert.SerializeObject(_selectedSources));
                    SetResult(Result.Ok, intent);
                }

                OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Refreshes the list view from lstFilter. An empty list skips the update entirely, so no
        /// adapter is created for it.
        /// </summary>
        public void BindData()
        {
            try
            {
                if (_filterViewModel.lstFilter.Any())
                {
                    if (_contactFilterAdapter == null)
                    {
                        _contactFilterAdapter = new ContactFilterAdapter(this, _filterViewModel.lstFilter);
                        recyclerView.SetAdapter(_contactFilterAdapter);
                    }
                    else
                    {
                        // Later calls hand the same list to the adapter instead of replacing it,
                        // which keeps the RecyclerView attached to one adapter.
                        _contactFilterAdapter.UpdateItem(_filterViewModel.lstFilter);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Flips the selection of the entry at the given index and rebinds. An index outside
        /// lstFilter throws, and the exception is caught and logged with no change made.
        /// </summary>
        public void UpdateSelectedItem(int position)
        {
            try
            {
                _filterViewModel.lstFilter[position].IsSelected = !_filterViewModel.lstFilter[position].IsSelected;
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
