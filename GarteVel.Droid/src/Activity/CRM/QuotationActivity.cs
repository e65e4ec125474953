/*
 * Shows a list of quotations, or sales orders when the IsSalesOrder extra is set, and lets the
 * user search, filter, group and open or create records. OnCreate reads the intent extras that set
 * the context (contact, pipeline, preselected filters) and finds the views. Each OnResume attaches
 * the UI handlers and calls ApiCall, which loads through the view model and ends in BindData.
 * BindData shows either a sticky-header list or, when a group-by is chosen, a tab per group key,
 * and BindDataSearch refreshes only the selected tab. Filter and group-by choices return through
 * OnActivityResult into two public lists and are applied by the reload in the OnResume that
 * follows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Clans.Fab;
using GarteVel.Droid.Adapter.CRM;
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.ViewModels;
using Newtonsoft.Json;
using static Android.Widget.AbsListView;
using static GarteVel.Droid.Fragments.CRM.QuotationFragment;

namespace GarteVel.Droid.Activity.CRM
{

    /// <summary>
    /// Locked to portrait. The class is its own item-click listener for the sticky list and its own
    /// click listener for the floating action menu button, which opens the create screen.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class QuotationActivity : BaseActivity, AdapterView.IOnItemClickListener, View.IOnClickListener
    {
        #region "Fields"

        private SwipeRefreshLayout swipeRefreshLayoutQuotation;
        /// <summary>
        /// Set while a pull-to-refresh run is active so a second refresh gesture returns at once
        /// instead of starting an overlapping load.
        /// </summary>
        private bool refreshInProgress = false;

        /// <summary>
        /// lnrListView holds the sticky list used when no group-by is chosen, and lnrTab holds the
        /// tabs and pager used when one is.
        /// </summary>
        private LinearLayout lnrLoader, lnrEmptyView, lnrAttendanceMain, lnrTab;
        private TabLayout tabsQuotation;
        private ViewPager viewpagerQuotation;

        private com.refractored.components.stickylistheaders.StickyListHeadersListView stickyListHeadersListView;
        private EditText edtSearchView;
        public ImageView imgClose;
        private ImageView imgSearch;
        private ImageView imgFilter;
        private RelativeLayout lnrListView;


        private QuotationViewModel _quotationViewModel;
        private QuotationTabAdapter _quotationTabAdapter;
        private QuotationAdapter _quotationadapter;
        /// <summary>
        /// Flattened rows, each a header key plus a quotation, built by BindData. Item clicks index
        /// straight into it, so it must match what the adapter shows.
        /// </summary>
        private List<QuotationItem> _lstQuotation;
        /// <summary>
        /// Updated on every search text change and passed to FilterByStage when tabs are shown.
        /// </summary>
        public string searchText = string.Empty;
        private List<GroupByDictionary> _quotationDictionary = new List<GroupByDictionary>();

        /// <summary>
        /// Items of the selected tab, taken from the view model's FilterItems in BindDataSearch and
        /// handed to that tab's fragment.
        /// </summary>
        private List<QuotationModel> _quotations = new List<QuotationModel>();

        /// <summary>
        /// Tab titles, one per group key, built in the grouped branch of BindData. BindDataSearch
        /// indexes into it with the pager's current item.
        /// </summary>
        private List<string> lstQuotationHeader;

        /// <summary>
        /// Created with the activity, so delayed posts run on that thread's looper. Used to reveal
        /// the FAB after resume.
        /// </summary>
        Handler mUiHandler = new Handler();

        private bool IsFromActivity;
        private bool IsContact;
        private bool IsPipeline;

        private int _pipelineId;
        private int _contactId;
        private int _patnerId;
        /// <summary>
        /// Index of the tab whose data is filtered and pushed to a fragment. Set from the pager's
        /// current item in BindData and BindDataSearch.
        /// </summary>
        private int _position;
        private int _currentPosition;

        /// <summary>
        /// Hidden without create permission. Its menu button routes clicks to OnClick.
        /// </summary>
        public FloatingActionMenu fabQuotation;
        public bool IsSalesOrder;
        /// <summary>
        /// Selected filters and group-by choices. Each is serialized to JSON for its child screen
        /// and replaced by that screen's result. Only the first group-by entry is ever read.
        /// </summary>
        public List<QuotationFilterType> _lstQuotationSelectedFilterItems = new List<QuotationFilterType>();
        public List<GroupByModel> _lstQuotationSelectedGroupByItems = new List<GroupByModel>();

        #endregion

        #region "Constants"

        /// <summary>
        /// Request codes that tell OnActivityResult whether the filter screen or the group-by
        /// screen returned.
        /// </summary>
        const int FilterViewCode = 1200;
        const int GroupByViewCode = 1400;
        /// <summary>
        /// Used as the toolbar title only in sales-order mode.
        /// </summary>
        private string quotationTitle;
        /// <summary>
        /// Not used for loading here. It is only forwarded to the create screen.
        /// </summary>
        private bool isFromQuotation;

        #endregion




        #region "Override Event"

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // The layout must be set before any FindViewById call below, or those lookups have
                // nothing to search.
                SetContentView(Resource.Layout.activity_Quotation);


                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                // The title starts empty and is set just below from the mode extras.
                SetUpActionBar(toolbar, txtTitle, "");
                txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                IsSalesOrder = this.Intent.GetBooleanExtra("IsSalesOrder", false);
                quotationTitle = this.Intent.GetStringExtra("QuotationTitle");
                IsFromActivity = this.Intent.GetBooleanExtra("isFromActivity", false);
                // Sales-order mode shows the caller's title. Otherwise the raw isFromActivity
                // extra picks the opportunities label over the quotation label. This runs before
                // IsFromActivity is narrowed further down, so the title follows the extra even if
                // no filter list arrives.
                if (IsSalesOrder)
                {
                    txtTitle.Text = quotationTitle;
                }
                else
                {
                    txtTitle.Text = IsFromActivity ? Resources.GetString(Resource.String.lblOpportunities) : Resources.GetString(Resource.String.lblQuotation);
                }

                stickyListHeadersListView = FindViewById<com.refractored.components.stickylistheaders.StickyListHeadersListView>(Resource.Id.sticky_list_header);
                swipeRefreshLayoutQuotation = FindViewById<SwipeRefreshLayout>(Resource.Id.pullToRefreshQuotation);
                swipeRefreshLayoutQuotation.SetColorSchemeColors(Utils.colorSchemes);

                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                lnrAttendanceMain = FindViewById<LinearLayout>(Resource.Id.lnrAttendanceMain);
                lnrListView = FindViewById<RelativeLayout>(Resource.Id.lnrListView);
                imgClose = FindViewById<ImageView>(Resource.Id.imgClose);
                edtSearchView = FindViewById<EditText>(Resource.Id.edtSearchView);
                ProgressBar circleProgress = FindViewById<ProgressBar>(Resource.Id.circleProgress);
                circleProgress.IndeterminateTintList = global::Android.Content.Res.ColorStateList.ValueOf(Utils.TopNavBackgroundColor);


                RelativeLayout lnrSearch = FindViewById<RelativeLayout>(Resource.Id.lnrSearch);
                lnrSearch.SetBackgroundColor(Utils.TopNavBackgroundColor);
                imgSearch = FindViewById<ImageView>(Resource.Id.imgSearch);
                imgSearch.SetImageResource(Resource.Mipmap.search_black);
                imgSearch.Visibility = ViewStates.Visible;
                imgFilter = FindViewById<ImageView>(Resource.Id.imgFilter);
                imgFilter.SetImageResource(Resource.Mipmap.group_down_black);
                imgFilter.Visibility = ViewStates.Visible;

                lnrTab = FindViewById<LinearLayout>(Resource.Id.lnrTab);
                tabsQuotation = FindViewById<TabLayout>(Resource.Id.tabsQuotation);
                viewpagerQuotation = FindViewById<ViewPager>(Resource.Id.viewpagerQuotationStages);
                // The tab area stays hidden until BindData runs its grouped branch.
                lnrTab.Visibility = ViewStates.Gone;

                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                var txtEmptyTitle = FindViewById<TextView>(Resource.Id.txtEmptyTitle);
                var txtEmpty = FindViewById<TextView>(Resource.Id.txtEmpty);
                var imgEmpty = FindViewById<ImageView>(Resource.Id.imgEmpty);
                imgEmpty.SetColorFilter(Utils.TopNavBackgroundColor);

                fabQuotation = FindViewById<FloatingActionMenu>(Resource.Id.fabQuotation);
                fabQuotation.Visibility = ModulePermission.CRMQuotation.CanCreate ? ViewStates.Visible : ViewStates.Gone;

                fabQuotation.SetOnMenuButtonClickListener(this);

                fabQuotation.MenuButtonColorNormal = (Utils.TopNavBackgroundColor).ToArgb();
                fabQuotation.MenuButtonColorPressed = (Utils.TopNavBackgroundColor).ToArgb();
                // Hidden here and revealed by the delayed post in OnResume.
                fabQuotation.HideMenuButton(false);

                txtEmptyTitle.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtEmpty.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                txtEmptyTitle.Text = Resources.GetString(Resource.String.msgEmptyQuotationTitle);
                txtEmpty.Text = Resources.GetString(Resource.String.msgEmptyQuotation);

                edtSearchView.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                IsContact = Intent.GetBooleanExtra("IsContact", false);
                IsPipeline = Intent.GetBooleanExtra("IsPipeline", false);
                isFromQuotation = Intent.GetBooleanExtra("IsFromQuotation", false);
                // A caller opening this screen from another activity may pass a preselected filter
                // list as JSON under "SlectedList". IsFromActivity stays true only if that list
                // deserializes to non-null. Otherwise the list is reset to empty, so the Count
                // checks below and in ApiCall operate on a list.
                if (IsFromActivity)
                {
                    _lstQuotationSelectedFilterItems = JsonExtension.Deserialize<List<QuotationFilterType>>(Intent.GetStringExtra("SlectedList"));
                    IsFromActivity = _lstQuotationSelectedFilterItems != null;
                    if (!IsFromActivity)
                    {
                        _lstQuotationSelectedFilterItems = new List<QuotationFilterType>();
                    }
                }

                _quotationViewModel = new QuotationViewModel();
                // In contact mode the contact id scopes the view model through RefId. In pipeline
                // mode the partner id is only stored and later forwarded to the create screen.
                if (IsContact)
                {
                    _contactId = this.Intent.GetIntExtra("ContactId", 0);
                    _quotationViewModel.RefId = _contactId;
                }
                else if (IsPipeline)
                {
                    _patnerId = this.Intent.GetIntExtra("PatnerId", 0);

                }


                // The search icon's image signals whether any filter is active. It is updated
                // again when the filter screen returns.
                imgSearch.SetImageResource(_lstQuotationSelectedFilterItems.Count > 0 ? Resource.Mipmap.search : Resource.Mipmap.search_black);

                _pipelineId = this.Intent.GetIntExtra("PipeLineId", 0);


                // The pipeline id goes to the view model. LoadApi also passes _pipelineId > 0 as a
                // flag, so 0 means no pipeline scope.
                _quotationViewModel.PipelineID = _pipelineId;


                // The main area stays hidden until data is bound.
                lnrAttendanceMain.Visibility = ViewStates.Gone;

                stickyListHeadersListView.OnItemClickListener = this;
                if (ModulePermission.CRMQuotation.CanCreate)
                {
                    // Scroll tracking that moves the FAB is attached only when the FAB can be
                    // shown at all.
                    stickyListHeadersListView.Scroll += (object o, ScrollEventArgs e) =>
                    {
                        Utils.ListScroll(stickyListHeadersListView, fabQuotation);
                    };
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the activity stays open with whatever
                // views were set up before the failure.
                ex.LogException();
            }
        }


        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                int wait = 400;
                // Reveals the FAB menu button 400 ms after each resume, posted on the UI handler.
                mUiHandler.PostDelayed(() =>
                {
                    fabQuotation.ShowMenuButton(ModulePermission.CRMQuotation.CanCreate);
                }, wait);
                wait = wait + 150;

                // Handlers are attached on every resume and detached in OnPause. Without the
                // matching removal, coming back to this screen would subscribe each handler again
                // and every event would fire more than once.
                swipeRefreshLayoutQuotation.Refresh += SwipeRefreshLayoutQuotation_Refresh;
                imgClose.Click += ImgClose_Click;
                edtSearchView.TextChanged += EdtSearchView_TextChanged;
                imgFilter.Click += ImgFilter_Click;
                imgSearch.Click += ImgSearch_Click;
                viewpagerQuotation.PageSelected += ViewpagerQuotation_PageSelected;


                // Loads on every resume. This also applies filter or group-by selections that
                // OnActivityResult stored just before.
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
                swipeRefreshLayoutQuotation.Refresh -= SwipeRefreshLayoutQuotation_Refresh;
                imgClose.Click -= ImgClose_Click;
                edtSearchView.TextChanged -= EdtSearchView_TextChanged;
                imgFilter.Click -= ImgFilter_Click;
                imgSearch.Click -= ImgSearch_Click;
                viewpagerQuotation.PageSelected -= ViewpagerQuotation_PageSelected;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Picks the load path. With a group-by chosen, it first asks the view model for group-by
        /// stages with the current filters. With filters active it runs the filtered load.
        /// Otherwise it shows the loader and awaits a full load when nothing is cached. If items
        /// are cached, it binds them immediately and then starts a reload that this method does not
        /// wait for. Example: on a second resume with 20 cached items, those 20 appear at once and
        /// LoadApi replaces them when it finishes.
        /// </summary>
        private async Task ApiCall()
        {
            try
            {
                if (_lstQuotationSelectedGroupByItems.Count > 0)
                {
                    await _quotationViewModel.LoadQuotationGroupByStagesApiAsync(_lstQuotationSelectedGroupByItems[0].GroupByType, _lstQuotationSelectedFilterItems);
                }
                if (_lstQuotationSelectedFilterItems.Count > 0)
                {
                    await LoadFilterApi();
                }
                else
                {
                    if (_quotationViewModel.Items == null || _quotationViewModel.Items.Count == 0)
                    {
                        lnrLoader.Visibility = ViewStates.Visible;
                        lnrEmptyView.Visibility = ViewStates.Gone;
                        await LoadApi();
                    }
                    else
                    {
                        lnrLoader.Visibility = ViewStates.Visible;
                        lnrAttendanceMain.Visibility = ViewStates.Visible;
                        BindData();
                        LoadApi();
                    }
                }

            }
            catch (Exception ex)
            {
                // The loader is hidden on failure so the screen does not stay stuck on the
                // spinner.
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void ViewpagerQuotation_PageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            try
            {
                // BindDataSearch reads the pager's current item itself. The new position is also
                // stored here.
                _currentPosition = e.Position;
                BindDataSearch();

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Pull-to-refresh. When online it reloads through the filtered or unfiltered API, matching
        /// ApiCall's choice. When offline it only re-binds the data already held, using the list or
        /// the current tab depending on whether a group-by is chosen. The spinner and the guard
        /// flag are then cleared.
        /// </summary>
        private async void SwipeRefreshLayoutQuotation_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (refreshInProgress)
                {
                    return;
                }

                refreshInProgress = true;
                swipeRefreshLayoutQuotation.Refreshing = true;
                try
                {
                    if (Utils.IsNetworkAvailable)
                    {
                        if (_lstQuotationSelectedFilterItems.Count > 0)
                        {
                            await LoadFilterApi();
                        }
                        else
                        {
                            await LoadApi();
                        }

                    }
                    else
                    {
                        if (_lstQuotationSelectedGroupByItems.Count <= 0)
                        {
                            BindData();
                        }
                        else
                        {
                            BindDataSearch();
                        }

                    }

                    refreshInProgress = false;
                    if (swipeRefreshLayoutQuotation != null)
                        swipeRefreshLayoutQuotation.Refreshing = false;
                    return;
                }

                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion



        #region "OnClick"

        public void OnClick(View v)
        {
            try
            {
                // Opens the create screen and forwards the context ids and mode flags, so the new
                // record is created in the same contact, partner, pipeline and sales-order
                // context.
                var intent = new Intent(this, typeof(CreateQuotationActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("IsContact", IsContact);
                intent.PutExtra("ContactId", _contactId);
                intent.PutExtra("PatnerId", _patnerId);
                intent.PutExtra("PipelineId", _pipelineId);
                intent.PutExtra("IsSalesOrder", IsSalesOrder);
                intent.PutExtra("IsFromQuotation", isFromQuotation);
                base.StartActivity(intent);
                Utils.EnterAnim(this);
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
                // Finishes explicitly and plays the exit animation after the default back
                // handling.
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
                int id = item.ItemId;
                // The toolbar's home arrow behaves like the back button.
                if (id == global::Android.Resource.Id.Home)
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

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);

                // Only OK results change state. A cancelled child screen leaves the current
                // selections untouched. The data itself is reloaded by the OnResume that follows.
                if (requestCode == FilterViewCode && resultCode == Result.Ok)
                {

                    // The filter list is replaced wholesale from the returned JSON, and the search
                    // icon is updated to show whether any filter remains.
                    _lstQuotationSelectedFilterItems = JsonExtension.Deserialize<List<QuotationFilterType>>(data.GetStringExtra("QuotationFilter"));
                    imgSearch.SetImageResource(_lstQuotationSelectedFilterItems.Count > 0 ? Resource.Mipmap.search : Resource.Mipmap.search_black);

                }
                else if (requestCode == GroupByViewCode && resultCode == Result.Ok)
                {
                    // Replacing this list switches BindData between list mode (empty) and tab mode
                    // (non-empty) on the next bind.
                    _lstQuotationSelectedGroupByItems = JsonExtension.Deserialize<List<GroupByModel>>(data.GetStringExtra("QuotationGroupBy"));
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        #endregion


        #region "UI Events"

        private void ImgSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Despite the icon's name, this opens the shared filter screen. The extra key
                // tells it which module it serves, and the current filters are sent as JSON so it
                // can show them preselected. The result comes back under FilterViewCode.
                Intent intent = new Intent(this, typeof(Contacts.ContactFilterActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra(IsSalesOrder ? "IsSales" : "IsQuotation", true);
                intent.PutExtra("QuotationFilter", JsonConvert.SerializeObject(_lstQuotationSelectedFilterItems));
                StartActivityForResult(intent, FilterViewCode);
                Utils.EnterBottomAnim(this);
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
                // The funnel-style icon opens the group-by screen with the current grouping. Its
                // result comes back under GroupByViewCode.
                Intent intent = new Intent(this, typeof(QuotationGroupByActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isQuotation", true);
                intent.PutExtra("QuotationGroupBy", JsonConvert.SerializeObject(_lstQuotationSelectedGroupByItems));
                StartActivityForResult(intent, GroupByViewCode);
                Utils.EnterBottomAnim(this);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgClose_Click(object sender, EventArgs e)
        {
            try
            {
                // Two-step close. With text present it only clears the text, which also raises
                // TextChanged. With the box already empty it hides the keyboard and the close
                // icon. Either way the view is re-bound afterwards. Example: "acme" → first tap
                // clears it, second tap hides the keyboard.
                if (string.IsNullOrEmpty(edtSearchView.Text))
                {
                    Utils.HideKeyboard(edtSearchView);
                    imgClose.Visibility = ViewStates.Gone;
                }
                else
                {
                    edtSearchView.Text = string.Empty;
                }
                if (_lstQuotationSelectedGroupByItems.Count <= 0)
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

        private void EdtSearchView_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // Runs on every change, including the programmatic clear in ImgClose_Click. It
                // shows the close icon, stores the text and re-binds the list or current tab with
                // it.
                imgClose.Visibility = ViewStates.Visible;
                searchText = edtSearchView.Text;
                if (_lstQuotationSelectedGroupByItems.Count <= 0)
                {
                    // Makes sure the FAB is showing again while the user types, but only when
                    // creation is allowed.
                    if (ModulePermission.CRMQuotation.CanCreate)
                    {
                        fabQuotation.ShowMenu(true);
                    }
                    BindData();
                }
                else
                {
                    if (ModulePermission.CRMQuotation.CanCreate)
                    {
                        fabQuotation.ShowMenuButton(true);
                    }
                    BindDataSearch();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion


        #region "Logic"
        /// <summary>
        /// filter api
        /// </summary>
        public async Task LoadFilterApi(bool showLoader = true)
        {
            try
            {
                // Offline, it binds whatever the view model already holds and skips the request.
                // showLoader controls a modal loading indicator, which the catch also dismisses so
                // a failure cannot leave it on screen. The filter request carries the filters and
                // the IsFromActivity and IsSalesOrder flags, and the result is bound in list or
                // tab form by BindData.
                if (!Utils.IsNetworkAvailable)
                {
                    BindData();
                    return;
                }
                if (showLoader)
                {
                    LoadingIndicator.Instance.Show("Loading...");
                }
                await _quotationViewModel.FilterAPIAsync(_lstQuotationSelectedFilterItems, IsFromActivity, IsSalesOrder);

                if (showLoader)
                {
                    LoadingIndicator.Instance.Dismiss();
                }
                BindData();
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// with no filter api
        /// </summary>
        public async Task LoadApi()
        {
            try
            {
                // Offline, it binds what is held and returns without touching the loader views.
                if (!Utils.IsNetworkAvailable)
                {
                    BindData();
                    return;
                }
                await _quotationViewModel.LoadApiAsync(IsFromActivity, _pipelineId > 0, _lstQuotationSelectedFilterItems, IsSalesOrder);

                // Hides the loader and reveals the main area once the load completes.
                lnrLoader.Visibility = ViewStates.Gone;
                lnrAttendanceMain.Visibility = ViewStates.Visible;
                // Binds only when no filter is active. With filters, the filtered load is the path
                // that binds.
                if (_lstQuotationSelectedFilterItems.Count == 0)
                {
                    BindData();
                }
            }
            catch (Exception ex)
            {
                // On failure the loader is replaced by the empty view.
                lnrLoader.Visibility = ViewStates.Gone;
                EmptyView();
                ex.LogException();
            }
        }

        /// <summary>
        /// Chooses between two layouts. Without a grouping field it shows a single sticky-header
        /// list grouped by order day. With one it shows a tab per group key. IsPullTorefresh
        /// rebuilds the tabs; when false, only the current tab's data is refreshed.
        /// </summary>
        public void BindData(bool IsPullTorefresh = true)
        {
            try
            {
                // No group-by chosen: list mode. Otherwise tab mode.
                if (_lstQuotationSelectedGroupByItems.Count <= 0)
                {

                    // Grouping by order day and applying the search text yield the section
                    // headers for the sticky list.
                    _quotationDictionary = _quotationViewModel.GetListGroupBy(GroupByType.default_type, edtSearchView.Text);
                    // The decision uses the view model's FilterItems count, not the grouped
                    // dictionary, to choose between the list and the empty view.
                    if (_quotationViewModel.FilterItems.Count > 0)
                    {
                        // Flattens the groups into one row list, each row tagged with its group
                        // key for the sticky headers. Example: groups A with 3 items and B with 1
                        // give 4 rows, keyed A, A, A, B.
                        _lstQuotation = new List<QuotationItem>();
                        foreach (var item in _quotationDictionary)
                        {
                            for (int i = 0; i < item.lstQuotation.Count; i++)
                            {
                                _lstQuotation.Add(new QuotationItem { HeaderKey = item.keys, quotation = item.lstQuotation[i] });
                            }
                        }
                        lnrAttendanceMain.Visibility = ViewStates.Visible;
                        // The adapter is created on the first bind and reused afterwards, so later
                        // binds only swap its rows.
                        if (_quotationadapter == null)
                        {
                            _quotationadapter = new QuotationAdapter(this, _lstQuotation);
                            stickyListHeadersListView.Adapter = _quotationadapter;
                        }
                        else
                        {
                            _quotationadapter.updateItem(_lstQuotation);
                        }

                        lnrEmptyView.Visibility = ViewStates.Gone;
                        stickyListHeadersListView.Visibility = ViewStates.Visible;
                        lnrListView.Visibility = ViewStates.Visible;
                        lnrTab.Visibility = ViewStates.Gone;

                    }
                    else
                    {
                        EmptyView();
                    }
                }
                else
                {
                    // Tab titles come from grouping with an empty search text, so the set of tabs
                    // does not shrink while the user searches.
                    lstQuotationHeader = new List<string>();
                    if (_lstQuotationSelectedGroupByItems.Count > 0)
                    {
                        _quotationDictionary = _quotationViewModel.GetListGroupBy(_lstQuotationSelectedGroupByItems[0].GroupByType, "");

                        foreach (var item in _quotationDictionary)
                        {
                            lstQuotationHeader.Add(item.keys);
                        }
                    }

                    lnrAttendanceMain.Visibility = ViewStates.Gone;
                    stickyListHeadersListView.Visibility = ViewStates.Gone;
                    lnrListView.Visibility = ViewStates.Gone;
                    lnrTab.Visibility = ViewStates.Visible;
                    if (lstQuotationHeader.Count > 0)
                    {
                        if (IsPullTorefresh)
                        {
                            // Keeps the selected tab if it still exists, else falls back to 0.
                            // Example: on tab 4 with only 3 groups left, _position becomes 0.
                            _position = lstQuotationHeader.Count <= viewpagerQuotation.CurrentItem ? 0 : viewpagerQuotation.CurrentItem;
                            // With a single group its key is used directly. Otherwise the key at
                            // _position selects the items shown.
                            _quotationViewModel.FilterByStage(lstQuotationHeader.Count == 1 ? lstQuotationHeader[0] : lstQuotationHeader[_position], searchText, _lstQuotationSelectedGroupByItems[0].GroupByType);
                            // A fresh adapter is built on each full rebind with the tab titles and
                            // the current tab's items.
                            _quotationTabAdapter = new QuotationTabAdapter(this.SupportFragmentManager, this, lstQuotationHeader, _quotationViewModel.FilterItems);
                            viewpagerQuotation.Adapter = _quotationTabAdapter;
                            tabsQuotation.SetBackgroundColor(new Color(17170443));
                            // Linking the tab strip to the pager creates one tab per page. Titles
                            // are then set explicitly from the group keys.
                            tabsQuotation.SetupWithViewPager(viewpagerQuotation);
                            for (int i = 0; i < lstQuotationHeader.Count; i++)
                            {
                                tabsQuotation.GetTabAt(i).SetText(lstQuotationHeader[i]);
                            }
                            // Restores the selected tab after the adapter swap, which would
                            // otherwise reset the pager to the first page.
                            viewpagerQuotation.CurrentItem = _position;
                            // Unselected tab text is black, and the selected tab uses the
                            // top-navigation color.
                            tabsQuotation.SetTabTextColors((int)Color.ParseColor("#000000"), (int)Utils.TopNavBackgroundColor);
                            tabsQuotation.SetSelectedTabIndicatorColor((Utils.TopNavBackgroundColor).ToArgb());
                            tabsQuotation.TabMode = TabLayout.ModeScrollable;
                            tabsQuotation.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            // Without a full rebuild, only the current tab's data is refreshed.
                            BindDataSearch();
                        }
                    }
                    else
                    {
                        EmptyView();
                    }

                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindDataSearch()
        {
            try
            {

                // Works only in tab mode, after BindData's grouped branch has built
                // lstQuotationHeader and _quotationTabAdapter and a group-by is selected. It
                // filters the view model by the selected tab's key and the search text, then
                // pushes the result into that tab's fragment.
                _position = viewpagerQuotation.CurrentItem;
                _quotationViewModel.FilterByStage(lstQuotationHeader.Count == 1 ? lstQuotationHeader[0] : lstQuotationHeader[_position], searchText, _lstQuotationSelectedGroupByItems[0].GroupByType);
                _quotations = _quotationViewModel.FilterItems;
                // The fragment for the current position is obtained from the tab adapter and
                // updated in place rather than rebuilding the pager.
                var quotationFragment = (QuotationFragment)_quotationTabAdapter.InstantiateItem(viewpagerQuotation, _position);
                quotationFragment.UpdateData(_quotations);
                // The shared empty view is toggled to match the current tab's result. A null or
                // empty list shows it.
                if (_quotations != null && _quotations.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;
                }
                else
                {
                    lnrEmptyView.Visibility = ViewStates.Visible;
                }
                
            }

            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// list empty view
        /// </summary>
        private void EmptyView()
        {
            try
            {
                // Shows the empty message and hides both the list and the tab area, whichever mode
                // was active.
                lnrEmptyView.Visibility = ViewStates.Visible;
                stickyListHeadersListView.Visibility = ViewStates.Gone;
                lnrListView.Visibility = ViewStates.Gone;
                lnrTab.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        #endregion



        void AdapterView.IOnItemClickListener.OnItemClick(AdapterView parent, View view, int position, long id)
        {
            try
            {
                // Opens the details screen for the tapped row, with SingleTop. The sales-order
                // flag is passed along so the details screen opens in the same mode.
                var intent = new Intent(this, typeof(QuotationDetailsActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                // The clicked position is used as an index into the flattened, grouped and searched
                // list bound to the sticky list to pick the record id passed to the details screen.
                intent.PutExtra("QuotationId", _lstQuotation[position].quotation.Id);
                intent.PutExtra("IsSalesOrder", IsSalesOrder);
                base.StartActivity(intent);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
