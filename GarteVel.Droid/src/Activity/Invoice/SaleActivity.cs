/*
 * Shows the sale invoice records handed over in the intent, either as one scrollable tab per
 * record name or as a single fragment in a frame, and refreshes them through
 * InvoicesSaleViewModel. OnCreate deserializes the records, builds the tabs or the fragment, and
 * reads any preselected filters. OnResume attaches the click and page handlers and calls ApiCall,
 * which picks a filtered or an unfiltered load for the current journalId. Both load paths end in
 * BindData, which applies the search text and pushes the view model's FilterItems into the
 * fragment on screen. Handlers attached in OnResume are detached in OnPause, and filter changes
 * come back through OnActivityResult before the next OnResume reloads.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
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
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace GarteVel.Droid.Activity.Invoice
{
    /// <summary>
    /// Portrait only, and AdjustNothing keeps the layout from resizing or panning when the soft
    /// keyboard opens for the search box.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = Android.Views.SoftInput.AdjustNothing)]
    public class SaleActivity : BaseActivity
    {
        private LinearLayout lnrEmptyView;
        private LinearLayout lnrLoader;
        private LinearLayout lnrSearch;
        private LinearLayout lnrTapToRetry;
        private ImageView imgFilter;
        private ImageView imgSearch;
        /// <summary>
        /// Holds the list last bound by BindData; ApiCall uses its emptiness to decide whether to
        /// show the full-screen loader and await the first load.
        /// </summary>
        private List<InvoiceSaleModel> _invoiceSaleModelList = new List<InvoiceSaleModel>();
        /// <summary>
        /// Records deserialized from the "invoiceSale" extra; the tab grouping and the non-tab
        /// fragment are both built from this list.
        /// </summary>
        private List<InvoiceOpctionRecord> _invoiceOpctionRecords = new List<InvoiceOpctionRecord>();
        private TextView txtTitleToolbar;
        public EditText edtSearchView;
        /// <summary>
        /// Maps each record name to its records; lstSaleHeader is filled by enumerating it, and
        /// PagerSale_PageSelected maps a page index back through lstSaleHeader into this
        /// dictionary.
        /// </summary>
        public Dictionary<string, List<InvoiceOpctionRecord>> _saleDictionary = new Dictionary<string, List<InvoiceOpctionRecord>>();
        public List<string> lstSaleHeader;
        /// <summary>
        /// Pager index captured by BindData to pick which page's fragment receives the data.
        /// </summary>
        private int position;
        /// <summary>
        /// Journal passed to both view model loads; starts from the "invoiceSaleId" extra (0 when
        /// absent) and is replaced whenever a tab is selected.
        /// </summary>
        private int journalId;
        /// <summary>
        /// Request code for the filter screen, matched in OnActivityResult.
        /// </summary>
        private const int invoiceSaleFilterViewCode = 1;
        private SaleTabAdapter _saleTabAdapter;
        private RelativeLayout rltNoInternet;
        private ProgressBar progress_bar;
        /// <summary>
        /// Kept so the retry tap handler is attached only once.
        /// </summary>
        private EventHandler retryClickHandler;
        private TabLayout _tabsSale;
        private FrameLayout frame;
        /// <summary>
        /// When true, the initial filters are read from the "SlectedList" extra.
        /// </summary>
        private bool IsFromActivity;
        private InvoicesSaleViewModel _invoicesSaleViewModel;
        /// <summary>
        /// Active filters; a non-empty list routes loads through FilterAPIAsync and switches the
        /// filter icon to its filled form.
        /// </summary>
        private List<InvoiceFilterType> _invoiceSaleFilters;
        private ViewPager pagerSale;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_saleactivity);

                Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
                txtTitleToolbar = FindViewById<TextView>(Resource.Id.txtTitleToolbar);
                SetUpActionBar(toolbar, txtTitleToolbar, Resources.GetString(Resource.String.title_activity_invoice));
                txtTitleToolbar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                imgFilter = FindViewById<ImageView>(Resource.Id.imgFilter);
                imgFilter.SetImageResource(Resource.Drawable.ActionbarFilterEmpty);

                imgSearch = FindViewById<ImageView>(Resource.Id.imgSearch);
                lnrSearch = FindViewById<LinearLayout>(Resource.Id.lnrSearch);


                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                TextView txtNoInvoice = FindViewById<TextView>(Resource.Id.txtNoInvoice);
                txtNoInvoice.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtNoInvoice.Text = Resources.GetString(Resource.String.no_records_found);

                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                ProgressBar progressBarMain = FindViewById<ProgressBar>(Resource.Id.progressBarMain);
                progressBarMain.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                edtSearchView = FindViewById<EditText>(Resource.Id.edtSearchView);

                imgSearch.Visibility = Android.Views.ViewStates.Visible;
                imgFilter.Visibility = Android.Views.ViewStates.Visible;
                _tabsSale = FindViewById<TabLayout>(Resource.Id.tabsSale);
                pagerSale = FindViewById<ViewPager>(Resource.Id.pagerSale);
                frame = FindViewById<FrameLayout>(Resource.Id.frame);
                _invoicesSaleViewModel = new InvoicesSaleViewModel();
                // Everything below groups or displays this list.
                _invoiceOpctionRecords = Intent.GetStringExtra("invoiceSale").Deserialize<List<InvoiceOpctionRecord>>();
                journalId = Intent.GetIntExtra("invoiceSaleId", 0);
                lstSaleHeader = new List<string>();
                // With tabs enabled, each journal gets its own page. Otherwise one fragment in the
                // frame is bound directly from the view model.
                if (Configuration.IsTaskTab)
                {
                    lnrEmptyView.Visibility = Android.Views.ViewStates.Gone;
                    // Records sharing a name share one tab. For example, names A, B, A give two
                    // keys: A with two records and B with one.
                    _saleDictionary = _invoiceOpctionRecords.GroupBy(x => x.name).ToDictionary(d => d.Key, d => d.Select(x => x).ToList());
                    foreach (var item in _saleDictionary)
                    {
                        lstSaleHeader.Add(item.Key);
                    }
                    frame.Visibility = Android.Views.ViewStates.Gone;

                    // The adapter receives the same dictionary, so page i corresponds to
                    // lstSaleHeader[i].
                    _saleTabAdapter = new SaleTabAdapter(SupportFragmentManager, this, _saleDictionary);
                    pagerSale.Adapter = _saleTabAdapter;
                    _tabsSale.SetBackgroundColor(new Android.Graphics.Color(Android.Resource.Color.White));
                    // SetupWithViewPager creates the tabs from the adapter, so titles must be set
                    // after this call; the loop below overwrites them with the header names.
                    _tabsSale.SetupWithViewPager(pagerSale);
                    //Add Tabs

                    for (int i = 0; i < lstSaleHeader.Count; i++)
                    {
                        _tabsSale.GetTabAt(i).SetText(lstSaleHeader[i]);
                    }
                    pagerSale.CurrentItem = 0;

                    // Unselected tabs use the cloud color, the selected tab the top navigation
                    // color.
                    _tabsSale.SetTabTextColors(Android.Support.V4.Content.ContextCompat.GetColor(this, Resource.Color.cloud), (int)Utils.TopNavBackgroundColor);
                    _tabsSale.SetSelectedTabIndicatorColor(Utils.TopNavBackgroundColor.ToArgb());
                    _tabsSale.TabMode = TabLayout.ModeScrollable;
                    _tabsSale.Visibility = Android.Views.ViewStates.Visible;

                }
                else
                {
                    frame.Visibility = Android.Views.ViewStates.Visible;
                    // Registered under the tag nameof(InvoiceSaleFragment), which BindData uses to
                    // find this fragment when there is no tab adapter.
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frame, new InvoiceSaleFragment(this, _invoiceOpctionRecords), nameof(InvoiceSaleFragment)).Commit();
                    // Binds whatever the view model currently holds with the current search text;
                    // OnResume then loads from the API.
                    BindData();
                }
                // Starts empty, meaning no filters, unless the caller supplied a list.
                _invoiceSaleFilters = new List<Helpers.InvoiceFilterType>();
                IsFromActivity = Intent.GetBooleanExtra("isFromActivity", false);
                if (IsFromActivity)
                {
                    List<InvoiceFilterType> t = Intent.GetStringExtra("SlectedList").Deserialize<List<InvoiceFilterType>>();
                    _invoiceSaleFilters = t;
                }
                // Filled icon when any filter is active, empty icon otherwise.
                imgFilter.SetImageResource(_invoiceSaleFilters.Count > 0 ? Resource.Drawable.ActionbarFilter : Resource.Drawable.ActionbarFilterEmpty);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// async void because it overrides a lifecycle method; every exception is caught here so
        /// none escapes the event loop.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                // Attached on each resume and removed in OnPause, so the handlers never stack
                // across resume cycles.
                imgSearch.Click += ImgSearch_Click;
                imgFilter.Click += ImgFilter_Click;

                pagerSale.PageSelected += PagerSale_PageSelected;

                // Runs on every resume, including the return from the filter screen, by which
                // point OnActivityResult has already stored the new filters.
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
                pagerSale.PageSelected -= PagerSale_PageSelected;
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
                Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            try
            {
                int id = item.ItemId;
                // Home is the toolbar's up button, handled the same as the back key.
                if (id == Android.Resource.Id.Home)
                {
                    OnBackPressed();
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

        private void ImgSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Toggles search mode: closing clears the text, restores the title and filter
                // icon, and hides the keyboard.
                if (lnrSearch.Visibility == Android.Views.ViewStates.Visible)
                {
                    lnrSearch.Visibility = Android.Views.ViewStates.Gone;
                    txtTitleToolbar.Visibility = Android.Views.ViewStates.Visible;
                    edtSearchView.Text = string.Empty;
                    imgSearch.SetImageResource(Resource.Drawable.ActionbarSearch);
                    imgFilter.Visibility = Android.Views.ViewStates.Visible;

                    Utils.HideKeyboard(imgSearch);
                }
                else
                {
                    // Opening search hides the title and the filter icon so the search row
                    // replaces them, and the search icon becomes a close icon.
                    lnrSearch.Visibility = Android.Views.ViewStates.Visible;
                    txtTitleToolbar.Visibility = Android.Views.ViewStates.Gone;
                    imgSearch.SetImageResource(Resource.Drawable.ActionbarClose);
                    imgFilter.Visibility = Android.Views.ViewStates.Gone;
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
                // The contact filter screen is reused with the IsInvoiceSale flag; the current
                // filters are sent as JSON so that screen receives the existing selection.
                Intent intent = new Intent(this, typeof(Contacts.ContactFilterActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("IsInvoiceSale", true);
                intent.PutExtra("InvoiceSaleFilter", JsonConvert.SerializeObject(_invoiceSaleFilters));
                // The result returns to OnActivityResult under invoiceSaleFilterViewCode.
                StartActivityForResult(intent, invoiceSaleFilterViewCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // Only an OK result from the filter request replaces the filters; a cancel keeps
                // the previous selection. No reload happens here, because OnResume follows and
                // calls ApiCall.
                if (requestCode == invoiceSaleFilterViewCode && resultCode == Result.Ok)
                {
                    _invoiceSaleFilters = data.GetStringExtra("InvoiceSaleFilter").Deserialize<List<InvoiceFilterType>>();
                    imgFilter.SetImageResource(_invoiceSaleFilters.Count > 0 ? Resource.Drawable.ActionbarFilter : Resource.Drawable.ActionbarFilterEmpty);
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
                // Active filters always use the filtered load. Otherwise the first load shows the
                // loader and is awaited, while later refreshes run without the loader and without
                // awaiting, so OnResume returns at once; LoadApi catches its own exceptions.
                if (_invoiceSaleFilters.Count > 0)
                {
                    await LoadFilterApi();
                }
                else
                {
                    if (_invoiceSaleModelList.Count == 0)
                    {
                        lnrLoader.Visibility = Android.Views.ViewStates.Visible;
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
                // Hides the loader so a failure does not leave the screen blocked.
                lnrLoader.Visibility = Android.Views.ViewStates.Gone;
                ex.LogException();
            }
        }


        /// <summary>
        /// Load filter API for invoice sale fragments
        /// </summary>
        public async Task LoadFilterApi(bool showLoader = true, bool IsPullTorefresh = true)
        {
            try
            {
                // Offline, the data already in the view model is rebound with no network call;
                // online, the filters and current journal are sent to FilterAPIAsync before
                // binding.
                if (!Utils.IsNetworkAvailable)
                {
                    BindData();
                }
                else
                {
                    await _invoicesSaleViewModel.FilterAPIAsync(_invoiceSaleFilters, journalId);
                    BindData(IsPullTorefresh);
                }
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
                // Offline, the loader gives way to the no-internet panel with its retry tap
                // target.
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = Android.Views.ViewStates.Gone;
                    rltNoInternet.Visibility = Android.Views.ViewStates.Visible;
                    // This handler is added once, by the first load that runs while offline.
                    if (retryClickHandler == null)
                        lnrTapToRetry.Click += retryClickHandler = delegate
                    {
                        // A retry shows the small progress bar for a fixed 2000 ms regardless of
                        // how the reload goes, and calls LoadApi without awaiting it. The handler
                        // stays attached, so every later tap retries again.
                        progress_bar.Visibility = Android.Views.ViewStates.Visible;
                        Action action = () =>
                        {
                            progress_bar.Visibility = Android.Views.ViewStates.Gone;
                        };
                        new Android.OS.Handler().PostDelayed(action, 2000);
                        LoadApi();
                    };
                }
                else
                {
                    // Online, the no-internet panel is hidden before loading the current journal,
                    // and the loader is hidden once the load returns.
                    rltNoInternet.Visibility = Android.Views.ViewStates.Gone;
                    await _invoicesSaleViewModel.LoadAPIAsync(journalId);
                    lnrLoader.Visibility = Android.Views.ViewStates.Gone;
                    // Checked after the await, so if filters became active during the load, the
                    // unfiltered result is not bound over them.
                    if (_invoiceSaleFilters.Count == 0)
                    {
                        BindData(IsPullTorefresh);
                    }
                }
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = Android.Views.ViewStates.Gone;
                ex.LogException();
            }
        }
        private async void PagerSale_PageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            try
            {
                // The selected page index picks the tab header, and the journal comes from the
                // first record grouped under that header.
                journalId = _saleDictionary[lstSaleHeader[(sender as ViewPager).CurrentItem]][0].id;
                // For example, with headers A and B and page 1 selected, journalId becomes the id
                // of the first record named B. Filtered loads then run without the full-screen
                // loader, while unfiltered loads show it until LoadApi hides it.
                if (_invoiceSaleFilters.Count > 0)
                {
                    await LoadFilterApi();
                }
                else
                {
                    lnrLoader.Visibility = Android.Views.ViewStates.Visible;
                    await LoadApi();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Bind data from invoices sale view model to fragment
        /// </summary>
        public void BindData(bool IsPullTorefresh = true)
        {
            try
            {
                // In frame mode the pager still reports its index, and it is ignored because no
                // adapter exists.
                position = pagerSale.CurrentItem;
                // The view model narrows its loaded items by the search text, and FilterItems
                // holds the result.
                _invoicesSaleViewModel.FilterData(edtSearchView.Text);
                // Stored so ApiCall can tell whether anything has been bound yet.
                _invoiceSaleModelList = _invoicesSaleViewModel.FilterItems;
                // InstantiateItem returns the fragment the adapter already holds for this
                // position, or creates one, so the update reaches the page currently on screen.
                // Without tabs there is no adapter, and the fragment in the frame gets the data.
                var fragment = (InvoiceSaleFragment)(_saleTabAdapter != null ? _saleTabAdapter.InstantiateItem(pagerSale, position) : SupportFragmentManager.FindFragmentByTag(nameof(InvoiceSaleFragment)));
                fragment.UpdateData(_invoiceSaleModelList);
                // The empty view shows whenever the bound list is null or has no items.
                lnrEmptyView.Visibility = _invoiceSaleModelList != null && _invoiceSaleModelList.Count > 0 ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
