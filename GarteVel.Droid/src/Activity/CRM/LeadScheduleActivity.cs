/*
 * Shows a list of schedule entries for a lead, or for an opportunity, quotation or invoice when
 * the starting intent sets IsOpportunity and names which one in WhichLead. OnCreate reads the
 * intent, builds a LeadScheduleViewModel keyed by the LeadDetail id and keeps the view model's
 * selected item to hand to the adapter. OnResume hooks the pull-to-refresh handler and calls
 * ApiCall, which binds any items the view model already holds and then fetches through LoadApi.
 * Every successful fetch ends in BindData, which shows either the list or the empty view, and the
 * adapter's ReloadData event starts another fetch.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.CRM;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Activity.CRM
{
    /// <summary>
    /// Portrait-only screen; each lifecycle and event method wraps its body in try/catch and logs
    /// through LogException.
    /// </summary>
    [Android.App.Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LeadScheduleActivity : BaseActivity
    {

        /// <summary>
        /// lnrLoader is the full-screen loading indicator, shown only when there is nothing to
        /// display yet; lnrEmptyView replaces the list when BindData finds no items.
        /// </summary>
        private LinearLayout lnrEmptyView, lnrLoader;
        private RecyclerView recyclerViewLeadHistory;
        private Android.Support.V4.Widget.SwipeRefreshLayout swipeRefreshLayoutLeadSchedule;
        /// <summary>
        /// Created on the first BindData that finds items and reused afterwards through
        /// UpdateItems, so the RecyclerView keeps one adapter.
        /// </summary>
        private LeadDetailsScheduleAdapter _leadDetailsScheduleAdapter;
        /// <summary>
        /// The four objXxxSchedule fields hold the view model's items after OnCreate and are the
        /// parent object passed to the adapter for the matching source.
        /// </summary>
        private LeadModel objLeadSchedule;
        public LeadScheduleViewModel _leadScheduleViewModel;
        /// <summary>
        /// Guards the swipe handler so a second pull while a load is running is ignored.
        /// </summary>
        private bool refreshInProgress;
        /// <summary>
        /// Chooses the branch used everywhere below; when false, leadType stays null and only the
        /// lead schedule lists are used.
        /// </summary>
        private bool isFromOpportunity;
        /// <summary>
        /// Expected to be "Opportunity", "Quotation" or "Invoice"; any other value matches no
        /// switch case, so no item is set and nothing is loaded for that source.
        /// </summary>
        private string leadType;
        private OpportunityModel objOpportunitydetails;
        private OpportunityModel objOpportunitySchedule;
        private QuotationModel objQuotationdetails;
        private QuotationModel objQuotationSchedule;
        private InvoiceModel objInvoice;
        private InvoiceModel objInvoiceSchedule;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.LeadSchedule);

                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView toolbar_title = FindViewById<TextView>(Resource.Id.toolbar_title);
                SetUpActionBar(toolbar, toolbar_title, Resources.GetString(Resource.String.ScheduleHeader));
                toolbar_title.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                recyclerViewLeadHistory = FindViewById<RecyclerView>(Resource.Id.recyclerView_feeds);
                swipeRefreshLayoutLeadSchedule = FindViewById<Android.Support.V4.Widget.SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout_leadHistory);
                swipeRefreshLayoutLeadSchedule.SetColorSchemeColors(Utils.colorSchemes);

                recyclerViewLeadHistory.SetLayoutManager(new LinearLayoutManager(this));

                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                TextView tvEmptyTitle = FindViewById<TextView>(Resource.Id.tvEmptyTitle);
                tvEmptyTitle.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                TextView tvEmptyDescription = FindViewById<TextView>(Resource.Id.tvEmptyDescription);
                // The empty view is reused from a shared layout, so its title text is replaced and
                // its description hidden.
                tvEmptyTitle.Text = Resources.GetString(Resource.String.NoScheduleAvailable);
                tvEmptyDescription.Visibility = ViewStates.Gone;

                ImageView ivEmptyImage = FindViewById<ImageView>(Resource.Id.img_emptyView);
                ivEmptyImage.SetColorFilter(Utils.TopNavBackgroundColor);

                // Id of the record whose schedule is shown; 0 when the extra is missing.
                int selectItem = Intent.GetIntExtra("LeadDetail", 0);

                isFromOpportunity = Intent.GetBooleanExtra("IsOpportunity", false);
                if (isFromOpportunity)
                {
                    leadType = Intent.GetStringExtra("WhichLead");
                    // Only the model named by WhichLead is read from its JSON extra; the other two
                    // stay null.
                    switch (leadType)
                    {
                        case "Opportunity":
                            objOpportunitydetails = Intent.GetStringExtra("objOpportunity").Deserialize<OpportunityModel>();
                            break;
                        case "Quotation":
                            objQuotationdetails = Intent.GetStringExtra("objQuotation").Deserialize<QuotationModel>();
                            break;
                        case "Invoice":
                            objInvoice = Intent.GetStringExtra("objInvoice").Deserialize<InvoiceModel>();
                            break;
                    }
                }

                // RefId is set for every source; the typed item below is attached only for the
                // matching leadType.
                _leadScheduleViewModel = new LeadScheduleViewModel() { RefId = selectItem };

                // With leadType null, as on the lead path, no case matches and only RefId is set.
                switch (leadType)
                {
                    case "Opportunity":
                        _leadScheduleViewModel.OpportunityItem = objOpportunitydetails;
                        break;
                    case "Quotation":
                        _leadScheduleViewModel.QuotationItem = objQuotationdetails;
                        break;
                    case "Invoice":
                        _leadScheduleViewModel.InvoiceItem = objInvoice;
                        break;
                }

                // Read back from the view model after assignment, so the adapter later receives
                // the view model's own item objects.
                objLeadSchedule = _leadScheduleViewModel.Item;
                objOpportunitySchedule = _leadScheduleViewModel.OpportunityItem;
                objQuotationSchedule = _leadScheduleViewModel.QuotationItem;
                objInvoiceSchedule = _leadScheduleViewModel.InvoiceItem;
            }
            catch (Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnPause keeps exactly one Refresh handler while
        /// the screen is visible, and a reload runs each time the screen returns.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                swipeRefreshLayoutLeadSchedule.Refresh += SwipeRefreshLayoutLeadSchedule_Refresh;
                // ApiCall runs after the handler is attached, so a pull during the first load is
                // already guarded by refreshInProgress.
                await ApiCall();
            }
            catch (Exception ex) { ex.LogException(); }
        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                swipeRefreshLayoutLeadSchedule.Refresh -= SwipeRefreshLayoutLeadSchedule_Refresh;
            }
            catch (Exception ex) { ex.LogException(); }
        }

        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                // Finish is called before the exit animation so the transition plays as the
                // activity closes.
                Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex) { ex.LogException(); }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                int id = item.ItemId;
                // The toolbar's up arrow behaves like the back button.
                if (id == Android.Resource.Id.Home)
                {
                    OnBackPressed();
                    return true;
                }
                return base.OnOptionsItemSelected(item);
            }
            catch (Exception ex) { ex.LogException(); return base.OnOptionsItemSelected(item); }
        }

        private async void SwipeRefreshLayoutLeadSchedule_Refresh(object sender, EventArgs e)
        {
            try
            {
                // A pull that arrives while refreshInProgress is true returns at once without
                // touching the spinner.
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayoutLeadSchedule.Refreshing = true;

                    // Offline, the list is rebound from what the view model already holds, so the
                    // spinner still stops and the empty view stays accurate.
                    if (Utils.IsNetworkAvailable)
                    {
                        await LoadApi();
                    }
                    else
                    {
                        BindData();
                    }

                    // The flag is cleared only after the load finishes, so the next pull can
                    // start.
                    refreshInProgress = false;
                    if (swipeRefreshLayoutLeadSchedule != null)
                        swipeRefreshLayoutLeadSchedule.Refreshing = false;
                }
            }
            catch (Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Chooses between a blocking first load and a show-then-refresh load. For example, when
        /// the quotation list already holds two items, they are bound at once and LoadApi runs in
        /// the background; when it holds none, the loader is shown and the call waits for LoadApi.
        /// </summary>
        private async Task ApiCall()
        {
            try
            {
                if (isFromOpportunity)
                {
                    switch (leadType)
                    {
                        case "Opportunity":
                            // Called before the count check so the count below reflects what the
                            // view model holds before any network fetch.
                            _leadScheduleViewModel.GetOpportunitySchedule();
                            if (_leadScheduleViewModel.OpportunityScheduleItems.Count == 0)
                            {
                                lnrLoader.Visibility = ViewStates.Visible;
                                await LoadApi();
                            }
                            else
                            {
                                BindData();
                                // Not awaited: ApiCall returns while the fetch runs, and LoadApi
                                // rebinds when it completes.
                                LoadApi();
                            }
                            break;

                        case "Quotation":
                            _leadScheduleViewModel.GetQuotationSchedule();
                            if (_leadScheduleViewModel.QuotationScheduleItems.Count == 0)
                            {
                                lnrLoader.Visibility = ViewStates.Visible;
                                await LoadApi();
                            }
                            else
                            {
                                BindData();
                                LoadApi();
                            }
                            break;

                        case "Invoice":
                            _leadScheduleViewModel.GetInvoiceSchedule();
                            if (_leadScheduleViewModel.InvoiceScheduleItems.Count == 0)
                            {
                                lnrLoader.Visibility = ViewStates.Visible;
                                await LoadApi();
                            }
                            else
                            {
                                BindData();
                                LoadApi();
                            }
                            break;
                    }
                }
                else
                {
                    // Lead path: no Get call is made first, so the check uses whatever
                    // LeadScheduleItems the view model already holds.
                    if (_leadScheduleViewModel.LeadScheduleItems.Count == 0)
                    {
                        lnrLoader.Visibility = ViewStates.Visible;
                        await LoadApi();
                    }
                    else
                    {
                        BindData();
                        LoadApi();
                    }
                }
            }
            catch (Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Offline it only hides the loader and leaves the current binding as it is. Online it
        /// awaits the load that matches the source, then hides the loader and rebinds. Any
        /// exception also hides the loader, so the screen is never left stuck loading.
        /// </summary>
        private async Task LoadApi()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    lnrLoader.Visibility = ViewStates.Gone;
                else
                {
                    if (isFromOpportunity)
                    {
                        switch (leadType)
                        {
                            case "Opportunity":
                                await _leadScheduleViewModel.LoadOpportunityScheduleAsync();
                                break;
                            case "Quotation":
                                await _leadScheduleViewModel.LoadQuotatioScheduleAsync();
                                break;
                            case "Invoice":
                                await _leadScheduleViewModel.LoadInvoiceScheduleAsync();
                                break;
                        }
                    }
                    else
                    {
                        await _leadScheduleViewModel.LoadScheduleAsync();
                    }

                    lnrLoader.Visibility = ViewStates.Gone;
                    BindData();
                }
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Shows the list when any schedule collection that applies has items, and the empty view
        /// otherwise. The first time it creates the adapter; after that it only passes the new
        /// items.
        /// </summary>
        private void BindData()
        {
            try
            {
                // The ?. makes a null collection count as empty, so a missing list shows the empty
                // view instead of throwing. The lead list is checked on both paths.
                if ((isFromOpportunity && _leadScheduleViewModel.OpportunityScheduleItems?.Count > 0) ||
                   (isFromOpportunity && _leadScheduleViewModel.QuotationScheduleItems?.Count > 0) ||
                   (isFromOpportunity && _leadScheduleViewModel.InvoiceScheduleItems?.Count > 0) ||
                   _leadScheduleViewModel.LeadScheduleItems?.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    recyclerViewLeadHistory.Visibility = ViewStates.Visible;

                    if (_leadDetailsScheduleAdapter == null)
                    {
                        if (isFromOpportunity)
                        {
                            switch (leadType)
                            {
                                case "Opportunity":
                                    // The final false argument is passed the same way for every
                                    // source.
                                    _leadDetailsScheduleAdapter = new LeadDetailsScheduleAdapter(this, _leadScheduleViewModel.OpportunityScheduleItems, objOpportunitySchedule, false);
                                    break;
                                case "Quotation":
                                    _leadDetailsScheduleAdapter = new LeadDetailsScheduleAdapter(this, _leadScheduleViewModel.QuotationScheduleItems, objQuotationSchedule, false);
                                    break;
                                case "Invoice":
                                    _leadDetailsScheduleAdapter = new LeadDetailsScheduleAdapter(this, _leadScheduleViewModel.InvoiceScheduleItems, objInvoiceSchedule, false);
                                    break;
                            }
                        }
                        else
                        {
                            _leadDetailsScheduleAdapter = new LeadDetailsScheduleAdapter(this, _leadScheduleViewModel.LeadScheduleItems, objLeadSchedule, false);
                        }
                        // Attached only when the adapter is first created; later calls change its
                        // items instead of swapping the adapter.
                        recyclerViewLeadHistory.SetAdapter(_leadDetailsScheduleAdapter);
                    }
                    else
                    {
                        if (isFromOpportunity)
                        {
                            switch (leadType)
                            {
                                case "Opportunity":
                                    _leadDetailsScheduleAdapter.UpdateItems(_leadScheduleViewModel.OpportunityScheduleItems);
                                    break;
                                case "Quotation":
                                    _leadDetailsScheduleAdapter.UpdateItems(_leadScheduleViewModel.QuotationScheduleItems);
                                    break;
                                case "Invoice":
                                    _leadDetailsScheduleAdapter.UpdateItems(_leadScheduleViewModel.InvoiceScheduleItems);
                                    break;
                            }
                        }
                        else
                        {
                            _leadDetailsScheduleAdapter.UpdateItems(_leadScheduleViewModel.LeadScheduleItems);
                        }
                    }

                    // BindData runs many times, so removing before adding keeps a single
                    // ReloadData subscription on the adapter.
                    _leadDetailsScheduleAdapter.ReloadData -= ReloadData;
                    _leadDetailsScheduleAdapter.ReloadData += ReloadData;
                }
                else
                {
                    // Reached when every collection that applies is null or empty, for example
                    // after a fetch that returns no schedule entries.
                    lnrEmptyView.Visibility = ViewStates.Visible;
                    recyclerViewLeadHistory.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Raised by the adapter; it starts LoadApi without awaiting, so the list is rebound when
        /// the fetch finishes rather than before this method returns.
        /// </summary>
        private void ReloadData()
        {
            try
            {
                LoadApi();
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }
}
