/*
 * Shows the sale invoices for the journal id passed in the intent, either as one flat RecyclerView
 * or, once a group-by option is chosen, as scrollable tabs in a ViewPager with one fragment per
 * group. OnResume attaches the event handlers, which OnPause removes, and then runs ApiCall.
 * ApiCall fetches through InvoicesSaleViewModel, and BindData then picks the flat or the tabbed
 * layout. Search text is filtered locally on each change. Filter and group-by choices round-trip
 * as JSON extras through two child screens and come back in OnActivityResult. BindDataSearch
 * refreshes only the visible tab and depends on state that an earlier tabbed BindData built.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.Invoice;
using GarteVel.Droid.Fragments.Invoice;
using GarteVel.Helpers;
using GarteVel.Invoice;
using GarteVel.Models;
using Newtonsoft.Json;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Android.Support.V4.View.ViewPager;
using static Android.Views.View;

namespace GarteVel.Droid.Activity.Invoice
{
    /// <summary>
    /// Portrait only; AdjustPan pans the window instead of resizing it when the keyboard opens for
    /// the search box.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class InvoiceListActivity : BaseActivity
    {
        /// <summary>
        /// BindData switches these containers between the empty state, the flat list and the tab
        /// container depending on whether group-by is active and whether any rows match.
        /// </summary>
        LinearLayout lnrEmptyView;
        LinearLayout lnrLoader;
        LinearLayout lnrListView;
        LinearLayout lnrTab;
        LinearLayout lnrTapToRetry;
        TabLayout tabsInvoice;
        ViewPager viewpagerInvoice;
        SwipeRefreshLayout invoiceSwipeRefreshLayout;

        /// <summary>
        /// Set when a swipe refresh starts and cleared after its load and bind finish, so a second
        /// swipe during a load is ignored.
        /// </summary>
        bool refreshInProgress;

        /// <summary>
        /// Tab titles taken from the group keys; index i is both the tab at i and the ViewPager
        /// page at i.
        /// </summary>
        List<string> lstInvoiceSaleHeader;

        //Search
        public EditText edtSearchView;
        public ImageView imgCloseSearch;
        ImageView imgSearch;

        //Filter
        ImageView imgFilter;

        RelativeLayout rltNoInternet;

        ProgressBar progress_bar;
        /// <summary>
        /// Keeps the retry delegate once it is attached, so later offline loads can see it already
        /// exists.
        /// </summary>
        EventHandler retryClickHandler;

        /// <summary>
        /// Owns the fetched invoices; FilterData and FilterByStage overwrite its FilterItems, which
        /// is the list the adapters receive.
        /// </summary>
        InvoicesSaleViewModel _invoicesSaleViewModel;

        //Adapter
        RecyclerView recyclerViewInvoice;
        /// <summary>
        /// Created on the first flat bind that has rows, then refreshed through UpdateItem rather
        /// than replaced.
        /// </summary>
        GarteVel.Droid.Adapter.Invoice.InvoicesSaleListAdapter invoicesSaleAdapter;

        /// <summary>
        /// Rows last pushed into the active tab. Only BindDataSearch assigns it, so while it stays
        /// empty ApiCall shows the full-screen loader.
        /// </summary>
        List<InvoiceSaleModel> _lstInvoiceSaleModel = new List<InvoiceSaleModel>();

        /// <summary>
        /// Request codes that pair each child screen with its branch in OnActivityResult.
        /// </summary>
        const int GroupByViewCode = 1400;
        const int FilterViewCode = 1100;
        /// <summary>
        /// Selected group-by options; an empty list means the flat list, and only the first
        /// element's GroupByType is ever read.
        /// </summary>
        public List<GroupByModel> _lstSelectedSaleGroupByItems = new List<GroupByModel>();
        /// <summary>
        /// Selected filters; when non-empty, refreshes go through FilterAPIAsync and the search
        /// icon switches to its filter variant.
        /// </summary>
        public List<InvoiceFilterType> _lstSelectedSaleFilterItems;

        /// <summary>
        /// Groups returned by GetListGroupBy; each entry's keys string becomes one tab title.
        /// </summary>
        List<GroupByDictionary> _saleDictionary = new List<GroupByDictionary>();

        /// <summary>
        /// Index of the tab whose group FilterByStage filters by; BindData resets it to 0 when it
        /// is out of range.
        /// </summary>
        int position;
        int _currentPosition;
        /// <summary>
        /// Read from the "invoiceSaleId" extra; a missing extra gives 0, which is passed unchanged
        /// to every view model load.
        /// </summary>
        int journalId;

        /// <summary>
        /// Rebuilt on every full tabbed bind; BindDataSearch asks it for the fragment of the
        /// current page.
        /// </summary>
        InvoiceSaleTabAdapter _invoiceSaleTabAdapter;

        /// <summary>
        /// Only finds and styles the views and creates the view model; handlers are attached and
        /// data is loaded in OnResume.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // Create your application here
                SetContentView(Resource.Layout.invoicelist_layout);

                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView txtToolbarTitle = FindViewById<TextView>(Resource.Id.toolbar_title);
                SetUpActionBar(toolbar, txtToolbarTitle, Resources.GetString(Resource.String.invoices));
                txtToolbarTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyState);
                TextView txtNoDataNotification = FindViewById<TextView>(Resource.Id.txtNoDataNotification);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                lnrListView = FindViewById<LinearLayout>(Resource.Id.lnrListView);
                invoiceSwipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.invoice_swipe_refresh_layout);
                invoiceSwipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);

                RelativeLayout rltEditSearch = FindViewById<RelativeLayout>(Resource.Id.rltEditSearch);
                edtSearchView = FindViewById<EditText>(Resource.Id.edtSearchView);
                imgCloseSearch = FindViewById<ImageView>(Resource.Id.imgCloseSearch);

                recyclerViewInvoice = FindViewById<RecyclerView>(Resource.Id.recyclerViewInvoice);
                recyclerViewInvoice.SetLayoutManager(new LinearLayoutManager(this));

                rltEditSearch.SetBackgroundColor(Utils.TopNavBackgroundColor);
                ImageView imgSearchIcon = FindViewById<ImageView>(Resource.Id.imgSearch);
                imgSearchIcon.SetColorFilter(Utils.TopNavBackgroundColor);


                txtNoDataNotification.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtNoDataNotification.Text = Resources.GetString(Resource.String.str_no_invoice_found);

                lnrTab = FindViewById<LinearLayout>(Resource.Id.lnrTab);
                tabsInvoice = FindViewById<TabLayout>(Resource.Id.tabs);
                viewpagerInvoice = FindViewById<ViewPager>(Resource.Id.viewpager);
                // Tabs stay hidden until a bind with group-by makes them visible.
                lnrTab.Visibility = ViewStates.Gone;

                imgFilter = FindViewById<ImageView>(Resource.Id.imgfilter);
                imgFilter.Visibility = ViewStates.Visible;
                imgFilter.SetImageResource(Resource.Mipmap.ic_group_by_new);

                imgSearch = FindViewById<ImageView>(Resource.Id.imgsearch);
                imgSearch.Visibility = ViewStates.Visible;
                imgSearch.SetImageResource(Resource.Mipmap.ic_search);

                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.noInternetLayout);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                ProgressBar progress_bar2 = FindViewById<ProgressBar>(Resource.Id.progress_bar2);
                progress_bar2.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                _invoicesSaleViewModel = new InvoicesSaleViewModel();

                journalId = Intent.GetIntExtra("invoiceSaleId", 0);

                // Starts empty, so the next line always picks the plain search icon;
                // OnActivityResult reuses the same expression after a filter result.
                _lstSelectedSaleFilterItems = new List<InvoiceFilterType>();

                imgSearch.SetImageResource(_lstSelectedSaleFilterItems.Count > 0 ? Resource.Mipmap.ic_search_filter : Resource.Mipmap.ic_search);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs again each time the screen returns, including from the filter and group-by screens.
        /// Android delivers OnActivityResult before OnResume, so the new selections are already
        /// stored when ApiCall reloads.
        /// </summary>
        protected async override void OnResume()
        {
            try
            {
                base.OnResume();
                invoiceSwipeRefreshLayout.Refresh += InvoiceSwipeRefreshLayout_Refresh;
                imgCloseSearch.Click += ImgCloseSearch_Click;
                edtSearchView.TextChanged += EdtSearchView_TextChanged;
                imgSearch.Click += ImgSearch_Click;
                imgFilter.Click += ImgFilter_Click;
                viewpagerInvoice.PageSelected += ViewpagerInvoice_PageSelected;
                await ApiCall();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Removes exactly the handlers OnResume adds; without this, each resume would add another
        /// copy and every event would fire once per resume.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                invoiceSwipeRefreshLayout.Refresh -= InvoiceSwipeRefreshLayout_Refresh;
                imgCloseSearch.Click -= ImgCloseSearch_Click;
                edtSearchView.TextChanged -= EdtSearchView_TextChanged;
                imgSearch.Click -= ImgSearch_Click;
                imgFilter.Click -= ImgFilter_Click;
                viewpagerInvoice.PageSelected -= ViewpagerInvoice_PageSelected;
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
                    // The toolbar Up arrow behaves like the back button, including its exit
                    // animation.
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

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // A cancelled result matches neither branch, so the previous selections stay as
                // they were.
                if (requestCode == FilterViewCode && resultCode == Result.Ok)
                {
                    // The child screen returns the complete filter list as JSON, which replaces
                    // the current list rather than merging with it.
                    _lstSelectedSaleFilterItems = JsonExtension.Deserialize<List<InvoiceFilterType>>(data.GetStringExtra("InvoiceSaleFilter"));
                    imgSearch.SetImageResource(_lstSelectedSaleFilterItems.Count > 0 ? Resource.Mipmap.ic_search_filter : Resource.Mipmap.ic_search);
                }
                else if (requestCode == GroupByViewCode && resultCode == Result.Ok)
                {
                    // Replaces the group-by choice; OnResume then reloads, and BindData switches
                    // to tabs when the list is non-empty.
                    _lstSelectedSaleGroupByItems = JsonExtension.Deserialize<List<GroupByModel>>(data.GetStringExtra("InvoiceGroupBy"));

                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        async void InvoiceSwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    invoiceSwipeRefreshLayout.Refreshing = true;
                    try
                    {
                        // Online, a filtered refresh passes false so the modal loader stays hidden
                        // while the swipe spinner is showing.
                        if (Utils.IsNetworkAvailable)
                        {
                            if (_lstSelectedSaleFilterItems.Count > 0)
                            {
                                await LoadFilterApi(false);
                            }
                            else
                            {
                                await LoadApi();
                            }
                        }
                        else
                        {
                            // Offline, cached data is rebound with the current search text, and
                            // the close icon is shown only while there is text.
                            imgCloseSearch.Visibility = string.IsNullOrEmpty(edtSearchView.Text) ? ViewStates.Gone : ViewStates.Visible;
                            // With group-by active, only the current tab's rows are refreshed
                            // instead of the tabs being rebuilt.
                            if (_lstSelectedSaleGroupByItems.Count <= 0)
                            {
                                BindData();
                            }
                            else
                            {
                                BindDataSearch();
                            }
                        }
                        // Reached only after the load or bind inside this try finishes; then the
                        // spinner stops and swipes are accepted again.
                        refreshInProgress = false;
                        if (invoiceSwipeRefreshLayout != null)
                        {
                            invoiceSwipeRefreshLayout.Refreshing = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Works in two steps. With text present it clears the text, which raises TextChanged and
        /// shows the icon again. With the box already empty it hides the keyboard and the icon.
        /// </summary>
        private void ImgCloseSearch_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(edtSearchView.Text))
                {
                    Utils.HideKeyboard(edtSearchView);
                    imgCloseSearch.Visibility = ViewStates.Gone;
                }
                else
                {
                    edtSearchView.Text = string.Empty;
                }
                // Rebinds in both cases so the list matches the cleared search.
                if (_lstSelectedSaleGroupByItems.Count <= 0)
                {
                    BindData();
                }
                else
                {
                    BindDataSearch();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs on every keystroke, including when the text is cleared, and filters the loaded data
        /// locally without a network call. The close icon is made visible even for empty text.
        /// </summary>
        private void EdtSearchView_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                imgCloseSearch.Visibility = ViewStates.Visible;
                if (_lstSelectedSaleGroupByItems.Count <= 0)
                {
                    BindData();
                }
                else
                {
                    BindDataSearch();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the shared contact filter screen in invoice-sale mode and passes the current
        /// filters as JSON; the result comes back under FilterViewCode.
        /// </summary>
        void ImgSearch_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(Contacts.ContactFilterActivity));
                intent.AddFlags(ActivityFlags.ReorderToFront);
                intent.PutExtra("IsInvoiceSale", true);
                intent.PutExtra("InvoiceSaleFilter", JsonConvert.SerializeObject(_lstSelectedSaleFilterItems));
                StartActivityForResult(intent, FilterViewCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Passes the current group-by choice as JSON; the result comes back under GroupByViewCode
        /// and is stored in OnActivityResult.
        /// </summary>
        private void ImgFilter_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(InvoiceGroupByActivity));
                intent.AddFlags(ActivityFlags.ReorderToFront);
                intent.PutExtra("isInvoice", true);
                intent.PutExtra("InvoiceGroupBy", JsonConvert.SerializeObject(_lstSelectedSaleGroupByItems));
                StartActivityForResult(intent, GroupByViewCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Switching pages refreshes only the newly selected page's fragment with that group's rows
        /// and the current search.
        /// </summary>
        private void ViewpagerInvoice_PageSelected(object sender, PageSelectedEventArgs e)
        {
            try
            {
                _currentPosition = e.Position;
                BindDataSearch();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Called from OnResume. With group-by set, it first loads the grouped data by the first
        /// option's type, then always runs the filtered or the plain load as well.
        /// </summary>
        async Task ApiCall()
        {
            try
            {
                if (_lstSelectedSaleGroupByItems.Count > 0)
                    await _invoicesSaleViewModel.LoadInvoicesSaleGroupByStagesApiAsync(_lstSelectedSaleGroupByItems[0].GroupByType, _lstSelectedSaleFilterItems, journalId);

                if (_lstSelectedSaleFilterItems.Count > 0)
                {
                    await LoadFilterApi();
                }
                else
                {
                    // The full-screen loader appears only while _lstInvoiceSaleModel is empty.
                    // Otherwise LoadApi is started without await, so ApiCall returns at once and
                    // LoadApi's own catch handles its errors.
                    if (_lstInvoiceSaleModel.Count == 0)
                    {
                        lnrLoader.Visibility = ViewStates.Visible;
                        await LoadApi();
                    }
                    else
                    {
                        LoadApi();
                    }
                }
            }
            catch (Exception ex)
            {
                // Hides the loader so a failed load does not leave it covering the screen.
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Method to load API
        /// </summary>

        public async Task LoadFilterApi(bool showLoader = true)
        {
            // Offline, it rebinds the cached data and returns. Online, it shows the modal loader
            // when showLoader is true, calls FilterAPIAsync with the filters and journal id, and
            // then rebinds.
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    BindData();
                    return;
                }

                if (showLoader)
                    LoadingIndicator.Instance.Show("Loading...");
                await _invoicesSaleViewModel.FilterAPIAsync(_lstSelectedSaleFilterItems, journalId);
                // Dismisses the loader only in the case where it was shown above, so Show and
                // Dismiss stay paired.
                if (showLoader)
                    LoadingIndicator.Instance.Dismiss();
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task LoadApi()
        {

            try
            {
                // Offline, it hides the loader, shows the no-internet layout and returns without
                // loading.
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // The retry handler is added once, by the first load that runs while offline.
                    if (retryClickHandler == null)
                        lnrTapToRetry.Click += retryClickHandler = delegate (object sender1, EventArgs e1)
                    {
                        // Each tap shows the small progress bar for 2000 ms on a timer that does
                        // not track the load, then calls LoadApi again. That call either loads or
                        // keeps the no-internet layout showing.
                        progress_bar.Visibility = ViewStates.Visible;
                        Action action = () =>
                        {
                            progress_bar.Visibility = ViewStates.Gone;
                        };
                        Handler handler = new Handler();
                        handler.PostDelayed(action, 2000);
                        LoadApi();
                    };
                    return;
                }
                else
                {
                    rltNoInternet.Visibility = ViewStates.Gone;
                }

                // The plain load runs even when filters are active, but it binds only without
                // filters; with filters, LoadFilterApi binds the filtered result.
                await _invoicesSaleViewModel.LoadAPIAsync(journalId);
                lnrLoader.Visibility = ViewStates.Gone;
                if (_lstSelectedSaleFilterItems.Count == 0)
                {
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
        /// Without group-by, it applies the search text through FilterData and shows the list or
        /// the empty state. With group-by, it rebuilds the tabs when IsPullTorefresh is true and
        /// otherwise only refreshes the current tab. Every call in this file uses the default true.
        /// </summary>
        public void BindData(bool IsPullTorefresh = true)
        {
            try
            {
                if (_lstSelectedSaleGroupByItems.Count <= 0)
                {
                    _invoicesSaleViewModel.FilterData(edtSearchView.Text);
                    if (_invoicesSaleViewModel.FilterItems.Count > 0)
                    {
                        lnrEmptyView.Visibility = ViewStates.Gone;
                        invoiceSwipeRefreshLayout.Visibility = ViewStates.Visible;
                        lnrListView.Visibility = ViewStates.Visible;
                        recyclerViewInvoice.Visibility = ViewStates.Visible;
                        lnrTab.Visibility = ViewStates.Gone;
                        if (invoicesSaleAdapter == null)
                        {
                            invoicesSaleAdapter = new InvoicesSaleListAdapter(this, _invoicesSaleViewModel.FilterItems);
                            recyclerViewInvoice.SetAdapter(invoicesSaleAdapter);
                        }
                        else
                        {
                            invoicesSaleAdapter.UpdateItem(_invoicesSaleViewModel.FilterItems);
                        }
                    }
                    else
                    {
                        lnrEmptyView.Visibility = ViewStates.Visible;
                        recyclerViewInvoice.Visibility = ViewStates.Gone;
                        lnrListView.Visibility = ViewStates.Gone;
                        // The swipe layout is hidden when the list is empty, and shown again above
                        // once rows match.
                        invoiceSwipeRefreshLayout.Visibility = ViewStates.Gone;
                        lnrTab.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    // The header list is rebuilt on each bind, so tabs follow the latest grouped
                    // data.
                    lstInvoiceSaleHeader = new List<string>();
                    if (_lstSelectedSaleGroupByItems.Count > 0)
                    {
                        _saleDictionary = _invoicesSaleViewModel.GetListGroupBy(_lstSelectedSaleGroupByItems[0].GroupByType);
                        foreach (var stage in _saleDictionary)
                            lstInvoiceSaleHeader.Add(stage.keys);
                    }

                    lnrListView.Visibility = ViewStates.Gone;
                    recyclerViewInvoice.Visibility = ViewStates.Gone;
                    lnrTab.Visibility = ViewStates.Visible;

                    // No groups at all gives the empty state with the tabs hidden, and nothing is
                    // bound.
                    if (lstInvoiceSaleHeader.Count <= 0)
                    {
                        lnrEmptyView.Visibility = ViewStates.Visible;
                        recyclerViewInvoice.Visibility = ViewStates.Gone;
                        lnrListView.Visibility = ViewStates.Gone;
                        lnrTab.Visibility = ViewStates.Gone;
                        return;
                    }

                    if (IsPullTorefresh)
                    {
                        // Keeps the selected tab if it still exists. For example, with 3 headers,
                        // CurrentItem 1 stays at 1, while CurrentItem 4 falls back to 0.
                        position = lstInvoiceSaleHeader.Count <= viewpagerInvoice.CurrentItem ? 0 : viewpagerInvoice.CurrentItem;

                        // With exactly one header, index 0 is used whatever position holds.
                        _invoicesSaleViewModel.FilterByStage(lstInvoiceSaleHeader.Count == 1 ? lstInvoiceSaleHeader[0] : lstInvoiceSaleHeader[position], edtSearchView.Text, _lstSelectedSaleGroupByItems[0].GroupByType);

                        // A new adapter is created from the current FilterItems each time,
                        // replacing the previous one and its pages.
                        _invoiceSaleTabAdapter = new InvoiceSaleTabAdapter(SupportFragmentManager, this, lstInvoiceSaleHeader, _invoicesSaleViewModel.FilterItems);

                        viewpagerInvoice.Adapter = _invoiceSaleTabAdapter;
                        tabsInvoice.SetBackgroundColor(new Android.Graphics.Color(17170443));
                        // SetupWithViewPager creates the tabs from the adapter; the loop below
                        // then sets each tab's text from the header at the same index.
                        tabsInvoice.SetupWithViewPager(viewpagerInvoice);

                        for (int i = 0; i < lstInvoiceSaleHeader.Count; i++)
                        {
                            tabsInvoice.GetTabAt(i).SetText(lstInvoiceSaleHeader[i]);
                        }
                        // Set after the new adapter is attached, so the restored page index
                        // applies to the rebuilt pages.
                        viewpagerInvoice.CurrentItem = position;

                        tabsInvoice.SetTabTextColors(Android.Graphics.Color.ParseColor("#000000"), Utils.TopNavBackgroundColor);
                        tabsInvoice.SetSelectedTabIndicatorColor(Utils.TopNavBackgroundColor.ToArgb());

                        // Scrollable mode lets any number of groups fit on one row.
                        tabsInvoice.TabMode = TabLayout.ModeScrollable;
                        tabsInvoice.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        BindDataSearch();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Precondition: a tabbed BindData has already set the headers and the tab adapter, and
        /// group-by is non-empty. It filters the current page's group by the search text and pushes
        /// the rows into that page's fragment.
        /// </summary>
        public void BindDataSearch()
        {
            try
            {
                position = viewpagerInvoice.CurrentItem;

                _invoicesSaleViewModel.FilterByStage(lstInvoiceSaleHeader.Count == 1 ? lstInvoiceSaleHeader[0] : lstInvoiceSaleHeader[position], edtSearchView.Text, _lstSelectedSaleGroupByItems[0].GroupByType);
                _lstInvoiceSaleModel = _invoicesSaleViewModel.FilterItems;
                // The fragment for the current page is fetched from the tab adapter, and the rows
                // are handed to it directly instead of rebuilding the adapter.
                var activeFragment = (InvoiceSaleTabFragment)_invoiceSaleTabAdapter.InstantiateItem(viewpagerInvoice, position);
                activeFragment.UpdateData(_lstInvoiceSaleModel);

                // The empty-state view shows when the current group has no rows matching the
                // search.
                lnrEmptyView.Visibility = _lstInvoiceSaleModel != null && _lstInvoiceSaleModel.Count > 0 ? ViewStates.Gone : ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }


}
