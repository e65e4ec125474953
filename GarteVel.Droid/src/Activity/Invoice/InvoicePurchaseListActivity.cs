/*
 * Shows the purchase invoices for one journal, either as one searchable list or, when a group-by
 * option is chosen, as scrollable tabs with one tab per group. OnResume attaches the UI handlers
 * and runs ApiCall. ApiCall picks the group-by, filter or plain load on InvoicesPurchaseViewModel,
 * and then BindData or BindDataSearch copies the view model's FilterItems into the list adapter or
 * into the fragment of the current tab. The filter and group-by choices are edited in separate
 * screens started for a result. They come back through OnActivityResult as JSON and are held in
 * the two public selection lists that every load and bind reads. The search box, pull-to-refresh
 * and page swipes all rebind from data the view model already holds, so going offline still shows
 * cached invoices.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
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
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarteVel.Droid.Activity.Invoice
{
    /// <summary>
    /// Portrait-only screen; AdjustNothing keeps the layout from being resized or panned when the
    /// search keyboard opens.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustNothing)]
    public class InvoicePurchaseListActivity : BaseActivity
    {
        #region Declaration
        private LinearLayout lnrEmptyView, lnrLoader, lnrListView, lnrTab, lnrTapToRetry;
        private TabLayout tabsInvoicePurchase;
        private ViewPager viewpagerInvoicePurchase;
        private SwipeRefreshLayout invoicePurchaseSwipeRefreshLayout;
        /// <summary>
        /// Set while a pull-to-refresh is awaiting its load, so further refresh events are ignored
        /// until it finishes.
        /// </summary>
        private bool refreshInProgress = false;
        /// <summary>
        /// Tab titles built by BindData from the keys of the group-by dictionary, one per tab;
        /// BindDataSearch indexes it by the pager position.
        /// </summary>
        private List<string> lstInvoicePurchaseHeader;
        /// <summary>
        /// Items shown in the current tab, assigned in BindDataSearch; ApiCall checks whether it is
        /// empty to decide whether to show the full-screen loader.
        /// </summary>
        private List<InvoicePurchaseModel> _lstInvoicePurchaseModel = new List<InvoicePurchaseModel>();
        public EditText edtSearchView;
        public ImageView imgCloseSearch;
        private ImageView imgSearch, imgFilter;
        private RelativeLayout rltNoInternet;
        private ProgressBar progress_bar;
        /// <summary>
        /// Kept so the tap-to-retry handler is attached only once across repeated offline calls to
        /// LoadApi.
        /// </summary>
        private EventHandler retryClickHandler;
        private InvoicesPurchaseViewModel _invoicesPurchaseViewModel;
        private RecyclerView recyclerViewPurchase;
        private InvoicesPurchaseListAdapter invoicesPurchaseListAdapter;
        /// <summary>
        /// Request codes that let OnActivityResult tell the group-by screen's result from the
        /// filter screen's result.
        /// </summary>
        private const int GroupByViewCode = 1400;
        private const int FilterViewCode = 1100;
        /// <summary>
        /// Group-by choices from the group-by screen; only the first entry's GroupByType is used,
        /// and an empty list means plain list mode.
        /// </summary>
        public List<GroupByModel> _lstSelectedPurchaseGroupByItems = new List<GroupByModel>();
        /// <summary>
        /// Filter choices from the filter screen; a non-empty list sends loads through
        /// FilterAPIAsync instead of LoadAPIAsync.
        /// </summary>
        public List<InvoiceFilterType> _lstSelectedPurchaseFilterItems;
        /// <summary>
        /// Tab index used by the last group-by bind, clamped into range by BindData.
        /// </summary>
        int position;
        int _currentPosition;
        /// <summary>
        /// Journal whose invoices are loaded, read once in OnCreate and passed to every view-model
        /// request.
        /// </summary>
        int journalId;
        private InvoicePuchaseTabAdapter _invoicePuchaseTabAdapter;
        /// <summary>
        /// Group-by result from the view model; only its keys are read here, as tab titles.
        /// </summary>
        List<GroupByDictionary> _purchaseDictionary = new List<GroupByDictionary>();
        #endregion

        #region Events
        /// <summary>
        /// Only finds, styles and hides views and reads the journal id; no handler is attached and
        /// nothing is loaded until OnResume.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_invoice_list);
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

                var toolbarTitle = FindViewById<TextView>(Resource.Id.toolbar_title);
                SetUpActionBar(toolbar, toolbarTitle, this.Resources.GetString(Resource.String.invoice));
                toolbarTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                TextView txtNoRecord = FindViewById<TextView>(Resource.Id.txtNoRecord);

                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                lnrListView = FindViewById<LinearLayout>(Resource.Id.lnrListView);
                invoicePurchaseSwipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.invoicePurchaseSwipeRefreshLayout);
                invoicePurchaseSwipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);
                RelativeLayout rltTitle = FindViewById<RelativeLayout>(Resource.Id.rltTitle);
                edtSearchView = FindViewById<EditText>(Resource.Id.edtSearchView);
                imgCloseSearch = FindViewById<ImageView>(Resource.Id.imgCloseSearch);
                //invoice
                recyclerViewPurchase = FindViewById<RecyclerView>(Resource.Id.recyclerViewPurchase);
                recyclerViewPurchase.SetLayoutManager(new LinearLayoutManager(this));

                rltTitle.SetBackgroundColor(Utils.TopNavBackgroundColor);
                ImageView imgBack = FindViewById<ImageView>(Resource.Id.imgBack);
                imgBack.SetColorFilter(Utils.TopNavBackgroundColor);

                txtNoRecord.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtNoRecord.Text = this.Resources.GetString(Resource.String.no_invoice_found);

                lnrTab = FindViewById<LinearLayout>(Resource.Id.lnrTab);
                tabsInvoicePurchase = FindViewById<TabLayout>(Resource.Id.tabsInvoicePurchase);
                viewpagerInvoicePurchase = FindViewById<ViewPager>(Resource.Id.viewpagerInvoicePurchase);
                // The tab strip stays hidden until BindData runs in group-by mode.
                lnrTab.Visibility = ViewStates.Gone;

                imgFilter = FindViewById<ImageView>(Resource.Id.imgFilter);
                imgFilter.Visibility = ViewStates.Visible;
                imgFilter.SetImageResource(Resource.Drawable.ic_filter);

                imgSearch = FindViewById<ImageView>(Resource.Id.imgSearch);
                imgSearch.Visibility = ViewStates.Visible;
                imgSearch.SetImageResource(Resource.Drawable.ic_information_search);

                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                ProgressBar progress_loader = FindViewById<ProgressBar>(Resource.Id.progress_loader);
                progress_loader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                _invoicesPurchaseViewModel = new InvoicesPurchaseViewModel();
                // Falls back to 0 when the starting intent has no "invoicePurchaseId" extra.
                journalId = Intent.GetIntExtra("invoicePurchaseId", 0);
                _lstSelectedPurchaseFilterItems = new List<InvoiceFilterType>();
                // The filter list was just created empty, so this sets the plain icon;
                // OnActivityResult uses the same expression to switch to the red one.
                imgSearch.SetImageResource(_lstSelectedPurchaseFilterItems.Count > 0 ? Resource.Drawable.ic_information_search_red : Resource.Drawable.ic_information_search);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }
        /// <summary>
        /// Each attach here is matched by a detach in OnPause, so a handler is never attached
        /// twice. Android calls OnActivityResult before OnResume when a started screen returns, so
        /// ApiCall already sees the new filter or group-by choice.
        /// </summary>
        protected async override void OnResume()
        {
            try
            {
                base.OnResume();
                invoicePurchaseSwipeRefreshLayout.Refresh += InvoicePurchaseSwipeRefreshLayout_Refresh;
                imgCloseSearch.Click += ImgCloseSearch_Click;
                edtSearchView.TextChanged += EdtSearchView_TextChanged;
                imgSearch.Click += ImgSearch_Click;
                imgFilter.Click += ImgFilter_Click;
               viewpagerInvoicePurchase.PageSelected += ViewpagerInvoicePurchase_PageSelected;
                // This is an async void override, so exceptions from the load are caught and
                // logged here instead of reaching the caller.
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
                invoicePurchaseSwipeRefreshLayout.Refresh -= InvoicePurchaseSwipeRefreshLayout_Refresh;
                imgCloseSearch.Click -= ImgCloseSearch_Click;
                edtSearchView.TextChanged -= EdtSearchView_TextChanged;
                imgSearch.Click -= ImgSearch_Click;
                imgFilter.Click -= ImgFilter_Click;
                viewpagerInvoicePurchase.PageSelected -= ViewpagerInvoicePurchase_PageSelected;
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
                // The base call already finishes the activity; Finish and the exit animation
                // follow it.
                base.OnBackPressed();
                Finish();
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
                int itemId = item.ItemId;
                // The toolbar's up arrow goes through OnBackPressed so it plays the same exit
                // animation as the hardware back key.
                if (itemId == Android.Resource.Id.Home)
                {
                    OnBackPressed();
                    return true;
                }
                else
                {
                    return base.OnOptionsItemSelected(item);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }

        }


        /// <summary>
        /// Handles the Refresh event of the InvoiceSwipeRefreshLayout control.
        /// get all data and re-binds the grid.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void InvoicePurchaseSwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    invoicePurchaseSwipeRefreshLayout.Refreshing = true;
                    try
                    {
                        if (Utils.IsNetworkAvailable)
                        {
                            // With filters active the filter API is reloaded without the loading
                            // dialog, because the swipe spinner already shows progress.
                            if (_lstSelectedPurchaseFilterItems.Count > 0)
                            {
                                await LoadFilterApi(false);
                            }
                            else
                                await LoadApi();
                        }
                        else
                        {

                            // Offline, nothing is fetched: the view rebinds from what the view
                            // model already holds, and the close icon follows whether search text
                            // exists.
                            imgCloseSearch.Visibility = string.IsNullOrEmpty(edtSearchView.Text) ? ViewStates.Gone : ViewStates.Visible;
                            if (_lstSelectedPurchaseGroupByItems.Count <= 0)
                                BindData();
                            else
                                BindDataSearch();
                        }
                        // Both are reset only after the awaited load, so a second pull during a
                        // slow request is dropped rather than queued.
                        refreshInProgress = false;
                        if (invoicePurchaseSwipeRefreshLayout != null)
                        {
                            invoicePurchaseSwipeRefreshLayout.Refreshing = false;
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

        private void ImgCloseSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // A tap with text clears it; a tap on empty text hides the keyboard and the icon.
                // So closing search fully takes two taps.
                if (String.IsNullOrEmpty(edtSearchView.Text))
                {
                    Utils.HideKeyboard(edtSearchView);
                    imgCloseSearch.Visibility = ViewStates.Gone;
                }
                else
                {
                    // Setting the text raises TextChanged, which rebinds and shows the close icon
                    // again, so the icon stays until the second tap.
                    edtSearchView.Text = string.Empty;
                }
                // Rebinds on both taps so the list reflects the empty search text.
                if (_lstSelectedPurchaseGroupByItems.Count <= 0)
                    BindData();
                else
                    BindDataSearch();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        private void EdtSearchView_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // The icon is shown on every change, including a change to empty text;
                // ImgCloseSearch_Click is what hides it.
                imgCloseSearch.Visibility = ViewStates.Visible;
                if (_lstSelectedPurchaseGroupByItems.Count <= 0)
                    BindData();
                else
                    BindDataSearch();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

           
        }


        #endregion
        #region search filter

        /// <summary>
        /// The search icon opens the filter screen in invoice-purchase mode. It passes the current
        /// filters as JSON so they can be preselected, and the reply arrives in OnActivityResult
        /// under FilterViewCode.
        /// </summary>
        private void ImgSearch_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(Contacts.ContactFilterActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("IsInvoicePurchase", true);
                intent.PutExtra("InvoicePurchaseFilter", JsonConvert.SerializeObject(_lstSelectedPurchaseFilterItems));
                StartActivityForResult(intent, FilterViewCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// The filter icon opens the group-by screen and passes the current group-by choice as
        /// JSON; the reply arrives under GroupByViewCode.
        /// </summary>
        private void ImgFilter_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(Activity.Invoice.InvoiceGroupByActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isInvoice", true);
                intent.PutExtra("InvoiceGroupBy", JsonConvert.SerializeObject(_lstSelectedPurchaseGroupByItems));
                StartActivityForResult(intent, GroupByViewCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// Handles the PageSelected event of the ViewpagerInvoice control.
        /// this event raise when user swipes screen to get data based the stage selected.
        /// </summary> 
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ViewPager.PageSelectedEventArgs"/> instance containing the event data.</param>
        private void ViewpagerInvoicePurchase_PageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            try
            {
                // Only stored; BindDataSearch reads the pager's CurrentItem itself.
                _currentPosition = e.Position;
                // This event fires only after BindData has given the pager a tab adapter, so the
                // headers and adapter that BindDataSearch needs already exist.
                BindDataSearch();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // A cancelled result, or any other request code, leaves the current selections
                // unchanged.
                if (requestCode == FilterViewCode && resultCode == Result.Ok)
                {
                    // Replaces the whole filter list; the red icon marks that at least one filter
                    // is active.
                    _lstSelectedPurchaseFilterItems = JsonExtension.Deserialize<List<InvoiceFilterType>>(data.GetStringExtra("InvoicePurchaseFilter"));

                    imgSearch.SetImageResource(_lstSelectedPurchaseFilterItems.Count > 0 ? Resource.Drawable.ic_information_search_red : Resource.Drawable.ic_information_search);
                }
                else if (requestCode == GroupByViewCode && resultCode == Result.Ok)
                {
                    // The new grouping is applied by ApiCall when OnResume runs next.
                    _lstSelectedPurchaseGroupByItems = JsonExtension.Deserialize<List<GroupByModel>>(data.GetStringExtra("InvoiceGroupBy"));
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }
        #endregion

        #region Load data
        /// <summary>
        /// Calls the api.
        /// if group by selected, load data by calling group by api.
        /// if filter selected, call function to filter data
        /// if no data yet, show loader and load data from api, else reload it without waiting
        /// </summary>
        /// <returns></returns>
        private async Task ApiCall()
        {
            try
            {
                // The group-by stage request runs first and is awaited, and then the filter or
                // plain load below also runs.
                if (_lstSelectedPurchaseGroupByItems.Count > 0)
                    await _invoicesPurchaseViewModel.LoadInvoicesPurchaseGroupByStagesApiAsync(_lstSelectedPurchaseGroupByItems[0].GroupByType, _lstSelectedPurchaseFilterItems,journalId);

                if (_lstSelectedPurchaseFilterItems.Count > 0)
                {
                    await LoadFilterApi();
                }
                else
                {
                    // If _lstInvoicePurchaseModel is empty, the full-screen loader is shown and
                    // the load is awaited. Otherwise the load runs without being awaited, and the
                    // data already on screen stays visible until LoadApi binds.
                    if (_lstInvoicePurchaseModel.Count == 0)
                    {
                        lnrLoader.Visibility = ViewStates.Visible;
                        await LoadApi();
                    }
                    else
                        LoadApi();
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
        /// Loads the filter API.
        /// if network is not available, bind data, else show loader if requested and filter data
        /// </summary>
        public async Task LoadFilterApi(bool showLoader = true)
        {
            try
            {
                // Offline, it rebinds from data already held instead of requesting filtered
                // results.
                if (!Utils.IsNetworkAvailable)
                {
                    BindData();
                    return;
                }
                // Pull-to-refresh passes false because the swipe spinner already shows progress.
                if (showLoader)
                    LoadingIndicator.Instance.Show("Loading...");
                await _invoicesPurchaseViewModel.FilterAPIAsync(_lstSelectedPurchaseFilterItems,journalId);
                if (showLoader)
                    LoadingIndicator.Instance.Dismiss();
                // Binding happens here for filtered loads, which is why LoadApi skips binding
                // while filters are active.
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Loads the API.
        /// if network not available, show no internet view with tap to retry
        /// if data available, bind data
        /// </summary>
        public async Task LoadApi()
        {
            try
            {
                // Offline, the loader gives way to the no-internet view, and nothing is bound.
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // The click handler is attached once, by the first offline call, so one tap
                    // runs LoadApi once.
                    if (retryClickHandler == null)
                        lnrTapToRetry.Click += retryClickHandler = (sender1, e1) =>
                    {
                        // The retry spinner is shown for a fixed 2000 ms through a delayed post,
                        // however long the new attempt takes.
                        progress_bar.Visibility = ViewStates.Visible;
                        Action action = () =>
                            {
                                progress_bar.Visibility = ViewStates.Gone;
                            };
                        Handler handler = new Handler();
                        handler.PostDelayed(action, 2000);
                        // Not awaited; if still offline, the call shows the no-internet view again
                        // and adds no second handler, because retryClickHandler is already set.
                        LoadApi();
                    };
                    return;
                }
                // Online, the no-internet view from any earlier failure is hidden before loading.
                rltNoInternet.Visibility = ViewStates.Gone;
                await _invoicesPurchaseViewModel.LoadAPIAsync(journalId);
                lnrLoader.Visibility = ViewStates.Gone;
                // With filters active, LoadFilterApi does the binding, so the list is not first
                // bound with unfiltered data.
                if (_lstSelectedPurchaseFilterItems.Count == 0)
                    BindData();
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Binds the data.
        /// if group by selected then filter data based on stages and bind it else bind data without group by concept.
        /// </summary>
        /// <param name="IsPullTorefresh">if set to <c>true</c> [is pull torefresh].</param>
        public void BindData(bool IsPullTorefresh = true)
        {
            try
            {
                // Plain list mode when no group-by is chosen; tab mode otherwise.
                if (_lstSelectedPurchaseGroupByItems.Count <= 0)
                {
                    // Narrows the view model's invoices by the search text into FilterItems, which
                    // the rest of this branch reads.
                    _invoicesPurchaseViewModel.FilterData(edtSearchView.Text);
                    if(_invoicesPurchaseViewModel.FilterItems.Count>0)
                    {
                        lnrEmptyView.Visibility = ViewStates.Gone;
                        invoicePurchaseSwipeRefreshLayout.Visibility = ViewStates.Visible;
                        lnrListView.Visibility = ViewStates.Visible;
                        recyclerViewPurchase.Visibility = ViewStates.Visible;
                        lnrTab.Visibility = ViewStates.Gone;
                        // The adapter is created and attached on the first bind and only given new
                        // items afterwards.
                        if (invoicesPurchaseListAdapter == null)
                        {
                            invoicesPurchaseListAdapter = new InvoicesPurchaseListAdapter(this, _invoicesPurchaseViewModel.FilterItems);

                            recyclerViewPurchase.SetAdapter(invoicesPurchaseListAdapter);
                        }
                        else
                        {
                            invoicesPurchaseListAdapter.UpdateItem(_invoicesPurchaseViewModel.FilterItems);
                        }
                    }
                    else
                    {
                        // No match: the empty view replaces the list and the refresh layout.
                        lnrEmptyView.Visibility = ViewStates.Visible;
                        recyclerViewPurchase.Visibility = ViewStates.Gone;
                        lnrListView.Visibility = ViewStates.Gone;
                        invoicePurchaseSwipeRefreshLayout.Visibility = ViewStates.Gone;
                        lnrTab.Visibility = ViewStates.Gone;
                    }
                    
                }
                else
                {
                    // Headers are rebuilt on every bind from the current group-by result, one tab
                    // per dictionary key.
                    lstInvoicePurchaseHeader = new List<string>();
                    if (_lstSelectedPurchaseGroupByItems.Count > 0)
                    {
                        _purchaseDictionary = _invoicesPurchaseViewModel.GetListGroupBy(_lstSelectedPurchaseGroupByItems[0].GroupByType);
                        foreach (var item in _purchaseDictionary)
                        {
                            lstInvoicePurchaseHeader.Add(item.keys);
                        }
                    }
                    lnrListView.Visibility = ViewStates.Gone;
                    recyclerViewPurchase.Visibility = ViewStates.Gone;
                    lnrTab.Visibility = ViewStates.Visible;
                    // No groups means nothing to tab, so the empty view is shown and binding
                    // stops.
                    if (lstInvoicePurchaseHeader.Count <= 0)
                    {
                        lnrEmptyView.Visibility = ViewStates.Visible;
                        recyclerViewPurchase.Visibility = ViewStates.Gone;
                        lnrListView.Visibility = ViewStates.Gone;
                        lnrTab.Visibility = ViewStates.Gone;
                        return;
                    }

                    if (IsPullTorefresh)
                    {
                        // Keeps the selected tab if it still exists: with 3 headers, a current
                        // item of 1 stays 1, but a current item of 4 becomes 0.
                        position = lstInvoicePurchaseHeader.Count <= viewpagerInvoicePurchase.CurrentItem ? 0 : viewpagerInvoicePurchase.CurrentItem;
                        // With one header the index is forced to 0; FilterItems then holds the
                        // invoices of the chosen stage that match the search text.
                        _invoicesPurchaseViewModel.FilterByStage(lstInvoicePurchaseHeader.Count == 1 ? lstInvoicePurchaseHeader[0] : lstInvoicePurchaseHeader[position], edtSearchView.Text, _lstSelectedPurchaseGroupByItems[0].GroupByType);

                       // A new tab adapter is built on every bind, so the tab count follows the
                       // header list; it gets the items of the selected tab.
                       _invoicePuchaseTabAdapter = new InvoicePuchaseTabAdapter(this.SupportFragmentManager, this, lstInvoicePurchaseHeader, _invoicesPurchaseViewModel.FilterItems);
                       viewpagerInvoicePurchase.Adapter = _invoicePuchaseTabAdapter;

                        tabsInvoicePurchase.SetBackgroundColor(new Android.Graphics.Color(17170443));
                        // Linking the tabs to the pager creates one tab per adapter page; the loop
                        // below then sets each tab's text to its header key.
                        tabsInvoicePurchase.SetupWithViewPager(viewpagerInvoicePurchase);
                        for (int i = 0; i < lstInvoicePurchaseHeader.Count; i++)
                        {
                            tabsInvoicePurchase.GetTabAt(i).SetText(lstInvoicePurchaseHeader[i]);
                        }
                        // Restores the clamped tab after the new adapter is set.
                        viewpagerInvoicePurchase.CurrentItem = position;
                        tabsInvoicePurchase.SetTabTextColors(Android.Graphics.Color.ParseColor("#000000"), Utils.TopNavBackgroundColor);
                        tabsInvoicePurchase.SetSelectedTabIndicatorColor(Utils.TopNavBackgroundColor.ToArgb());
                        tabsInvoicePurchase.TabMode = TabLayout.ModeScrollable;
                        tabsInvoicePurchase.Visibility = ViewStates.Visible;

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
        /// Rebinds only the visible tab's fragment and keeps the tab adapter. It needs the headers,
        /// adapter and group-by choice from an earlier group-by BindData; without them an exception
        /// is thrown, caught and logged here.
        /// </summary>
        public void BindDataSearch()
        {
            try
            {
                position = viewpagerInvoicePurchase.CurrentItem;
                _invoicesPurchaseViewModel.FilterByStage(lstInvoicePurchaseHeader.Count == 1 ? lstInvoicePurchaseHeader[0] : lstInvoicePurchaseHeader[position], edtSearchView.Text, _lstSelectedPurchaseGroupByItems[0].GroupByType);
                _lstInvoicePurchaseModel = _invoicesPurchaseViewModel.FilterItems;

                // InstantiateItem on the tab adapter gives the fragment for the current position;
                // the cast expects that adapter to hand back an InvoicePurchaseTabFragment.
                InvoicePurchaseTabFragment fragment = (InvoicePurchaseTabFragment)_invoicePuchaseTabAdapter.InstantiateItem(viewpagerInvoicePurchase, position);
                fragment.UpdateData(_lstInvoicePurchaseModel);
                // The empty view is shown over the tabs when the selected stage has no matching
                // invoices.
                lnrEmptyView.Visibility = _lstInvoicePurchaseModel != null && _lstInvoicePurchaseModel.Count > 0 ? ViewStates.Gone : ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }

}
