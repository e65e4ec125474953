/*
 * Shows purchase invoices for one or more journals, either as one tab per journal in a ViewPager
 * or as a single fragment in a frame layout, chosen by Configuration.IsTaskTab. OnCreate groups
 * the records from the "invoicePurchase" extra by name into _purchaseDictionary, whose keys become
 * the tab headers, and restores any filters passed in. Each OnResume calls ApiCall, which loads
 * data for journalId through InvoicesPurchaseViewModel either unfiltered (LoadApi) or filtered
 * (LoadFilterApi); both end in BindData, which narrows the result by the search text and hands it
 * to the current fragment. Page changes and the filter screen change journalId or the filters used
 * by later loads.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Widget;
using GarteVel.Invoice;
using Android.Graphics;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using GarteVel.Helpers;
using Newtonsoft.Json;
using Android.Content;
using Plugin.CurrentActivity;
using Android.App;
using Android.OS;
using Android.Runtime;
using Plugin.FirebasePushNotification;
using Android.Content.PM;
using Android.Views;
using GarteVel.Droid.Adapter.Invoice;
using GarteVel.Droid.Fragments.Invoice;
using GarteVel.Models;
using Android.Support.V4.View;

namespace GarteVel.Droid.Activity.Invoice
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustNothing)]
    public class PurchaseActivity : BaseActivity
    {
        private LinearLayout lnrEmptyView;
        private LinearLayout lnrLoader;
        #region views
        private LinearLayout lnrSearch;
        private LinearLayout lnrTapToRetry;
        private ImageView imgFilter, imgSearch;
        private TextView txtTitleToolbar;
        public EditText edtSearchView;

        /// <summary>
        /// Tab titles, in the enumeration order of _purchaseDictionary; a page index maps to a
        /// journal through this list.
        /// </summary>
        public List<string> lstPurchaseHeader;
        /// <summary>
        /// position is the pager page last bound. journalId is the journal whose data is loaded,
        /// starting from the "invoicePurchaseId" extra and replaced on each page change.
        /// </summary>
        int position = 0, journalId = 0;
        /// <summary>
        /// Records grouped by their name; each key is one tab, and the first record in its list
        /// supplies the journal id for that tab.
        /// </summary>
        public Dictionary<string, List<InvoiceOpctionRecord>> _purchaseDictionary = new Dictionary<string, List<InvoiceOpctionRecord>>();
        /// <summary>
        /// Request code for the filter screen, matched in OnActivityResult.
        /// </summary>
        private const int invoiceSaleFilterViewCode = 1;
        private PurchaseTabAdapter _purchaseTabAdapter;
        /// <summary>
        /// Last list bound to a fragment. While it is empty, ApiCall shows the loader and awaits
        /// the load; otherwise it refreshes without waiting.
        /// </summary>
        List<InvoicePurchaseModel> _invoicePurchaseModelList = new List<InvoicePurchaseModel>();
        List<InvoiceOpctionRecord> _invoiceOpctionRecords = new List<InvoiceOpctionRecord>();
        private RelativeLayout rltNoInternet;
        private ProgressBar progress_bar;
        /// <summary>
        /// Held so the retry tap handler is added only once, however many offline loads run.
        /// </summary>
        private EventHandler retryClickHandler;
        private TabLayout _tabsPurchase;
        #endregion
        #region Overrides
        /// <summary>
        /// True when the caller passes filters in the "SlectedList" extra.
        /// </summary>
        bool isFromActivity;

        private InvoicesPurchaseViewModel _invoicesPurchaseViewModel;
        /// <summary>
        /// Active filters. A non-empty list routes every load through LoadFilterApi and makes
        /// LoadApi skip binding.
        /// </summary>
        List<InvoiceFilterType> _invoicePurchaseFilters;
        private ViewPager pagerPurchase;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.purchase_activity);
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                txtTitleToolbar = FindViewById<TextView>(Resource.Id.txtToolbarTitle);
                SetUpActionBar(toolbar, txtTitleToolbar, Resources.GetString(Resource.String.Invoice_Purchases));
                txtTitleToolbar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                imgFilter = FindViewById<ImageView>(Resource.Id.imgFilter);
                imgFilter.SetImageResource(Resource.Drawable.ic_filter);
                imgSearch = FindViewById<ImageView>(Resource.Id.imgSearch);
                lnrSearch = FindViewById<LinearLayout>(Resource.Id.lnrToolbarSearch);
                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrPurchaseEmptyView);
                #region no data
                var lblTitlePlaceHere = FindViewById<TextView>(Resource.Id.lblTitlePlaceHere);
                lblTitlePlaceHere.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                lblTitlePlaceHere.Text = Resources.GetString(Resource.String.Invoice_PurchaseNoData);
                #endregion
                #region loader
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                var progress = FindViewById<ProgressBar>(Resource.Id.lsPurchase);
                progress.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                #endregion
                #region No Internet
                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rltNoIntenternetLayout);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                #endregion
                #region Search View
                edtSearchView = FindViewById<EditText>(Resource.Id.edtToolbarsearch);
                #endregion

                imgSearch.Visibility = ViewStates.Visible;
                imgFilter.Visibility = ViewStates.Visible;
                _tabsPurchase = FindViewById<TabLayout>(Resource.Id.tabsPurchase);
                pagerPurchase = FindViewById<ViewPager>(Resource.Id.pagerPurchase);
                var frameLayout = FindViewById<FrameLayout>(Resource.Id.mainFrameLayout);

                _invoicesPurchaseViewModel = new InvoicesPurchaseViewModel();
                _invoiceOpctionRecords = Intent.GetStringExtra("invoicePurchase").Deserialize<List<InvoiceOpctionRecord>>();
                journalId = Intent.GetIntExtra("invoicePurchaseId", 0);
                // For example, records named A, B, A give keys A and B, with A holding both A
                // records in their original order.
                _purchaseDictionary = _invoiceOpctionRecords.GroupBy(x => x.name)
                    .ToDictionary(d => d.Key, d => d.Select(x => x).ToList());

                lstPurchaseHeader = new List<string>();
                foreach (var inv in _purchaseDictionary)
                {
                    lstPurchaseHeader.Add(inv.Key);
                }
                // Tabbed mode pages one fragment per journal; otherwise the single frame layout is
                // shown with one fragment in it and bound at once.
                if (Helpers.Configuration.IsTaskTab)
                {
                    frameLayout.Visibility = ViewStates.Gone;
                    _purchaseTabAdapter = new PurchaseTabAdapter(SupportFragmentManager, this, _purchaseDictionary);
                    pagerPurchase.Adapter = _purchaseTabAdapter;
                    _tabsPurchase.SetBackgroundColor(new Android.Graphics.Color(17170443));
                    _tabsPurchase.SetupWithViewPager(pagerPurchase);
                    // Each tab i takes header i, so the tab order follows lstPurchaseHeader.
                    for (int i = 0; i < lstPurchaseHeader.Count; i++)
                    {
                        _tabsPurchase.GetTabAt(i).SetText(lstPurchaseHeader[i]);
                    }

                    pagerPurchase.CurrentItem = 0;
                    _tabsPurchase.SetTabTextColors(Android.Support.V4.Content.ContextCompat.GetColor(this, Resource.Color.white), Utils.TopNavBackgroundColor);
                    _tabsPurchase.SetSelectedTabIndicatorColor(Utils.TopNavBackgroundColor.ToArgb());
                    _tabsPurchase.TabMode = TabLayout.ModeScrollable;
                    _tabsPurchase.Visibility = ViewStates.Visible;

                }
                else
                {
                    frameLayout.Visibility = ViewStates.Visible;
                    // The fragment is added with its type name as tag, which BindData uses to find
                    // it again. BindData runs here before any load, so the fragment first gets
                    // whatever the view model holds at this point.
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.mainFrameLayout, new InvoicePurchaseFragment(this, _invoiceOpctionRecords), nameof(InvoicePurchaseFragment)).Commit();
                    BindData(true);
                }

                // Filters start empty unless the caller passed some; the filter icon then shows
                // whether any are active.
                _invoicePurchaseFilters = new List<InvoiceFilterType>();
                isFromActivity = Intent.GetBooleanExtra("isFromActivity", false);
                if (isFromActivity)
                {
                    var _model = Intent.GetStringExtra("SlectedList").Deserialize<List<InvoiceFilterType>>();
                    _invoicePurchaseFilters = _model;
                }

                imgFilter.SetImageResource(_invoicePurchaseFilters.Count > 0 ? Resource.Drawable.ic_filter_active : Resource.Drawable.ic_filter);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// When returning from the filter screen, OnActivityResult runs before OnResume, so this
        /// load already uses the filters chosen there.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                imgSearch.Click += ImgSearch_Click;
                imgFilter.Click += ImgFilter_Click;
                // These three subscriptions are removed in OnPause, so resuming again does not add
                // duplicates.
                pagerPurchase.PageSelected += PagerPurchase_PageSelected;
                await ApiCall();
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
                imgSearch.Click -= ImgSearch_Click;
                imgFilter.Click -= ImgFilter_Click;
                pagerPurchase.PageSelected -= PagerPurchase_PageSelected;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                this.Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                    default:
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }
        #endregion

        #region Events
        private void ImgSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Closing search clears the text, hides the keyboard and brings back the title and
                // filter icon; opening search hides the title and filter icon instead.
                if (lnrSearch.Visibility == ViewStates.Visible)
                {
                    lnrSearch.Visibility = ViewStates.Gone;
                    txtTitleToolbar.Visibility = ViewStates.Visible;
                    edtSearchView.Text = string.Empty;
                    imgSearch.SetImageResource(Resource.Drawable.ic_search);
                    imgFilter.Visibility = ViewStates.Visible;
                    Utils.HideKeyboard(imgSearch);
                }
                else
                {
                    lnrSearch.Visibility = ViewStates.Visible;
                    txtTitleToolbar.Visibility = ViewStates.Gone;
                    imgSearch.SetImageResource(Resource.Drawable.ic_close_search);
                    imgFilter.Visibility = ViewStates.Gone;
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgFilter_Click(object sender, EventArgs e)
        {
            try
            {
                var intent = new Intent(this, typeof(Activity.Contacts.ContactFilterActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("IsInvoicePurchase", true);
                // The current filters go as JSON so the filter screen can show them;
                // OnActivityResult reads the new list back under the same key.
                intent.PutExtra("InvoicePurchaseFilter", Newtonsoft.Json.JsonConvert.SerializeObject(_invoicePurchaseFilters));
                StartActivityForResult(intent, invoiceSaleFilterViewCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void PagerPurchase_PageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            try
            {
                // The page index picks the tab header, and the journal comes from the first
                // record grouped under that header.
                journalId = _purchaseDictionary[lstPurchaseHeader[(sender as ViewPager).CurrentItem]][0].id;
                // With filters active, the filtered load runs without the loader; otherwise the
                // loader is shown, and LoadApi hides it on both its offline and online paths.
                if (_invoicePurchaseFilters.Count > 0)
                {
                    await LoadFilterApi(true, true);
                }
                else
                {
                    lnrLoader.Visibility = ViewStates.Visible;
                    await LoadApi(true);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Methods

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // Only an Ok result from the filter screen replaces the filters; any other return
                // keeps the old ones. A returned empty list switches later loads back to LoadApi.
                if (requestCode == invoiceSaleFilterViewCode && resultCode == Result.Ok)
                {
                    _invoicePurchaseFilters = data.GetStringExtra("InvoicePurchaseFilter").Deserialize<List<InvoiceFilterType>>();
                    imgFilter.SetImageResource(_invoicePurchaseFilters.Count > 0 ? Resource.Drawable.ic_filter_active : Resource.Drawable.ic_filter);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async Task ApiCall()
        {
            try
            {
                if (_invoicePurchaseFilters.Count > 0)
                {
                    await LoadFilterApi(true, true);
                }
                else
                {

                    // On the first load, while nothing has been bound, the loader is shown and the
                    // load awaited; after that LoadApi runs without waiting and refreshes the list
                    // in place.
                    if (_invoicePurchaseModelList.Count == 0)
                    {
                        lnrLoader.Visibility = ViewStates.Visible;
                        await LoadApi(true);
                    }
                    else
                        LoadApi(true);
                }
            }
            catch (Exception ex)
            {
                // If an exception reaches here, the loader is hidden so it does not stay on
                // screen.
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }
        #endregion

        #region APICalling

        public async Task LoadFilterApi(bool showLoader = true, bool IsPullTorefresh = true)
        {
            try
            {
                // Offline, the data already held is rebound instead of calling the filter
                // endpoint; online, data for journalId is fetched with the current filters and
                // bound with IsPullTorefresh.
                if (!Utils.IsNetworkAvailable)
                {
                    BindData(true);
                    return;
                }

                await _invoicesPurchaseViewModel.FilterAPIAsync(_invoicePurchaseFilters, journalId);
                BindData(IsPullTorefresh);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task LoadApi(bool IsPullTorefresh = true)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    // Offline shows the no-internet panel in place of the loader; online hides
                    // that panel before fetching.
                    lnrLoader.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // The Click handler is added once, by the first load that runs while offline,
                    // so a tap runs LoadApi once.
                    if (retryClickHandler == null)
                        lnrTapToRetry.Click += retryClickHandler = (sender1, e1) =>
                    {
                        // A retry tap shows the small progress bar for 2000 ms and starts LoadApi
                        // without awaiting it.
                        progress_bar.Visibility = ViewStates.Visible;
                        Action action = (() => { progress_bar.Visibility = ViewStates.Gone; });
                        Handler handler = new Handler();
                        handler.PostDelayed(action, 2000);
                        LoadApi();
                    };
                }
                else
                {
                    rltNoInternet.Visibility = ViewStates.Gone;
                    await _invoicesPurchaseViewModel.LoadAPIAsync(journalId);
                    lnrLoader.Visibility = ViewStates.Gone;
                    // When filters are active, this only refreshes the view model and leaves
                    // binding to LoadFilterApi.
                    if (_invoicePurchaseFilters.Count == 0)
                    {
                        BindData(IsPullTorefresh);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region UI Events

        public void BindData(bool IsPullTorefresh = true)
        {
            try
            {
                // position records the visible page so the data reaches that page's fragment.
                position = pagerPurchase.CurrentItem;
                // FilterData applies the search text, and FilterItems holds the result that
                // becomes the bound list.
                _invoicesPurchaseViewModel.FilterData(edtSearchView.Text);
                _invoicePurchaseModelList = _invoicesPurchaseViewModel.FilterItems;
                // InstantiateItem returns the fragment that already exists for this position, or
                // creates one. _purchaseTabAdapter is set only in tabbed mode; otherwise the
                // fragment in the frame layout gets the data.
                var _fragment = (InvoicePurchaseFragment)(_purchaseTabAdapter != null ? _purchaseTabAdapter.InstantiateItem(pagerPurchase, position) : SupportFragmentManager.FindFragmentByTag(nameof(InvoicePurchaseFragment)));
                _fragment.UpdateData(_invoicePurchaseModelList);
                #region empty
                // The empty view is shown for a null or empty list and hidden otherwise.
                lnrEmptyView.Visibility = _invoicePurchaseModelList != null && _invoicePurchaseModelList.Count > 0 ? ViewStates.Gone : ViewStates.Visible;

                #endregion
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
