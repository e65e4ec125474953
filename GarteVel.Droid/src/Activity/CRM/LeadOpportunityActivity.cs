/*
 * Shows CRM opportunities either as a tabbed pager with one tab per group key, or as a
 * sticky-header list when IsStickyList is set. OnCreate finds the views and seeds the filter and
 * group-by selections from the intent. OnResume attaches the handlers and calls ApiCall, which
 * asks OpportunityViewModel to load data; BindData then turns the view model's grouped result into
 * headers and flattened rows. Typing in search, changing tab and closing search re-filter the view
 * model in memory through BindData or BindDataSearch. Filter and group-by choices come back from
 * child screens in OnActivityResult, which Android runs before OnResume, so the next ApiCall uses
 * them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using com.refractored.components.stickylistheaders;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Adapter.CRM;
using GarteVel.Droid.Activity.Contacts;
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.ViewModels;
using Newtonsoft.Json;

namespace GarteVel.Droid.Activity.CRM
{
    /// <summary>
    /// The screen is locked to portrait, and AdjustPan pans the window when the keyboard opens
    /// instead of resizing the layout, so the search field stays in view.
    /// </summary>
    [Android.App.Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class LeadOpportunityActivity : BaseActivity, View.IOnClickListener, AdapterView.IOnItemClickListener
    {
        private LinearLayout lnrEmptyView;
        private LinearLayout lnrLoader;
        private LinearLayout lnrListView;
        private LinearLayout lnrTapToRetry;
        private LinearLayout lnrTab;
        private StickyListHeadersListView stickyListheaderListView;
        private SwipeRefreshLayout swipeRefreshLayoutLeadOpportunity;
        /// <summary>
        /// Guards the swipe-refresh handler so a second pull is ignored while an async load from
        /// the first is still running.
        /// </summary>
        private bool refreshInProgress = false;
        /// <summary>
        /// Flattened rows, one per opportunity and tagged with its header key, in header order;
        /// OnItemClick indexes this list by the clicked position, so it must match what the sticky
        /// adapter was given.
        /// </summary>
        List<LeadsOpportunityItems> _lstLeadsOpportunity;
        /// <summary>
        /// Group keys in the order GetListGroupBy returns them; tab i of the pager shows header i,
        /// and BindDataSearch indexes this list by the pager's current item.
        /// </summary>
        List<string> lstLeadOpportunityHeader;
        private LeadOpportunityAdapter _leadOpportunityAdapter;
        public EditText searchText;
        public ImageView imgCloseSearch;
        private RelativeLayout rltNoInternet;
        private ProgressBar progress_bar;
        /// <summary>
        /// Holds the list most recently pushed into the current tab's fragment by BindDataSearch;
        /// the empty view is shown when it is null or empty.
        /// </summary>
        List<OpportunityModel> _leadsOpportunityFilter = new List<OpportunityModel>();
        OpportunityViewModel _opportunityViewModel;
        /// <summary>
        /// Stays 0 unless the screen was opened with IsContact; it goes to the view model as RefId
        /// and to the create screen.
        /// </summary>
        private int _contactId = 0;
        /// <summary>
        /// Tab index chosen by BindData or BindDataSearch when narrowing the view model to one
        /// group key.
        /// </summary>
        private int position = 0;
        private int _currentPosition = 0;
        /// <summary>
        /// Set only when the intent carries isFromActivity and its SlectedList extra parses; it is
        /// passed to both view model load calls.
        /// </summary>
        private bool IsFromActivity;
        /// <summary>
        /// Set from the intent; when true, the contact id is read and used to scope the view model.
        /// </summary>
        private bool IsContact;
        /// <summary>
        /// Selects the sticky-header list layout; when false, BindData builds the tab pager and
        /// searches update only the current tab.
        /// </summary>
        private bool IsStickyList;
        /// <summary>
        /// Decides what back does: just finish, or return to CRMActivity.
        /// </summary>
        private bool IsBack;
        List<GroupByDictionary> _leadsOpportunityDictionary = new List<GroupByDictionary>();

        public Clans.Fab.FloatingActionMenu fabOppertunity;
        /// <summary>
        /// A Handler created with the activity, so delayed actions posted to it run on the thread
        /// that built the activity, here the UI thread.
        /// </summary>
        Android.OS.Handler mUiHandler = new Android.OS.Handler();

        TabLayout tabsPipeline;
        ViewPager viewpagerPipeline;
        private ImageView imgFilter;
        private ImageView imgSearch;
        /// <summary>
        /// Current filter selection; it is serialized to JSON for the filter screen and replaced by
        /// that screen's result.
        /// </summary>
        public List<PipelineFilterType> _lstPipelineSelectedFilterItems = new List<PipelineFilterType>();
        /// <summary>
        /// Current group-by selection; it is sent to and replaced by the group-by screen, and only
        /// its first entry is used for grouping.
        /// </summary>
        public List<GroupByModel> _lstPipelineSelectedGroupByItems = new List<GroupByModel>();

        private PipeLineTabAdapter _pipelineTabAdapter;

        /// <summary>
        /// Request code that marks the result coming back from the filter screen.
        /// </summary>
        const int FilterViewCode = 1300;
        /// <summary>
        /// Request code that marks the result coming back from the group-by screen.
        /// </summary>
        const int GroupByViewCode = 1400;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.LeadOpportunity);
                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.actionBar);
                TextView tv = FindViewById<TextView>(Resource.Id.ToolbarTitle);
                SetUpActionBar(toolbar, tv, Resources.GetString(Resource.String.lblOpportunities));
                tv.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                // Despite its name, this icon shows the settings drawable and its click opens the
                // group-by screen.
                imgFilter = FindViewById<ImageView>(Resource.Id.imgFilter);
                imgFilter.Visibility = ViewStates.Visible;
                imgFilter.SetImageResource(Resource.Drawable.settings_icon);

                // This icon opens the filter screen; its drawable switches between filled and
                // outline once the selection is known.
                imgSearch = FindViewById<ImageView>(Resource.Id.imgSearch);
                imgSearch.Visibility = ViewStates.Visible;
                imgSearch.SetImageResource(Resource.Drawable.filter_icon);

                stickyListheaderListView = FindViewById<StickyListHeadersListView>(Resource.Id.StickyListheaderListView);
                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                TextView txtCongo = FindViewById<TextView>(Resource.Id.txtCongo);

                TextView txtMessage1 = FindViewById<TextView>(Resource.Id.txtMessage1);

                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                lnrListView = FindViewById<LinearLayout>(Resource.Id.lnrListView);

                swipeRefreshLayoutLeadOpportunity = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayoutLeadOpportunity);
                swipeRefreshLayoutLeadOpportunity.SetColorSchemeColors(Utils.colorSchemes);

                RelativeLayout rlTopNav = FindViewById<RelativeLayout>(Resource.Id.rlTopNav);
                searchText = FindViewById<EditText>(Resource.Id.searchText);
                imgCloseSearch = FindViewById<ImageView>(Resource.Id.imgCloseSearch);

                stickyListheaderListView.OnItemClickListener = this;


                rlTopNav.SetBackgroundColor(Utils.TopNavBackgroundColor);
                ImageView imgSearchCross = FindViewById<ImageView>(Resource.Id.imgCross);
                imgSearchCross.SetColorFilter(Utils.TopNavBackgroundColor);

                txtCongo.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtMessage1.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtCongo.Text = Resources.GetString(Resource.String.oops);
                txtMessage1.Text = Resources.GetString(Resource.String.lblSorryNoOpportunity);

                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                ProgressBar Pooler = FindViewById<ProgressBar>(Resource.Id.Pooler);
                Pooler.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                tabsPipeline = FindViewById<TabLayout>(Resource.Id.tabsPipeline);
                viewpagerPipeline = FindViewById<ViewPager>(Resource.Id.viewpagerPipeline);
                lnrTab = FindViewById<LinearLayout>(Resource.Id.lnrTab);
                // The tabbed layout is shown first and the flat list is hidden; BindData swaps
                // them when IsStickyList is set.
                lnrTab.Visibility = ViewStates.Visible;
                lnrListView.Visibility = ViewStates.Gone;

                fabOppertunity = FindViewById<Clans.Fab.FloatingActionMenu>(Resource.Id.fabOppertunity);
                // The floating create button appears only for users allowed to create CRM leads.
                fabOppertunity.Visibility = ModulePermission.CRMLead.CanCreate ? ViewStates.Visible : ViewStates.Gone;
                fabOppertunity.SetOnMenuButtonClickListener(this);
                fabOppertunity.MenuButtonColorNormal = Utils.TopNavBackgroundColor.ToArgb();
                fabOppertunity.MenuButtonColorPressed = Utils.TopNavBackgroundColor.ToArgb();
                // The button starts hidden without animation; OnResume reveals it after a short
                // delay.
                fabOppertunity.HideMenuButton(false);

                IsBack = Intent.GetBooleanExtra("IsBack", false);
                IsContact = Intent.GetBooleanExtra("IsContact", false);
                IsFromActivity = Intent.GetBooleanExtra("isFromActivity", false);

                // When launched with a preselected filter, the JSON list from the intent replaces
                // the default. If parsing throws, the error is logged, the selection becomes empty
                // and IsFromActivity drops to false, so the loads run as if no preset was given.
                if (IsFromActivity)
                {
                    List<PipelineFilterType> SelectedFilter = null;
                    try
                    {
                        SelectedFilter = JsonExtension.Deserialize<List<PipelineFilterType>>(Intent.GetStringExtra("SlectedList"));
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                    _lstPipelineSelectedFilterItems = SelectedFilter ?? new List<PipelineFilterType>();
                    IsFromActivity = SelectedFilter != null;
                }
                else
                {
                    // Without a preset, the screen starts filtered to the user's own pipeline, so
                    // the filter icon appears filled.
                    _lstPipelineSelectedFilterItems.Add(PipelineFilterType.MyPipeline);
                }


                // Grouping by stage is the default; BindData and BindDataSearch read index 0 of
                // this list.
                _lstPipelineSelectedGroupByItems.Add(new GroupByModel() { GroupByType = GroupByType.stage_id, Name = "Stage", IsSelected = true });

                // A filled icon signals that at least one filter is active.
                imgSearch.SetImageResource(_lstPipelineSelectedFilterItems.Count > 0 ? Resource.Drawable.icon_filter_fill : Resource.Drawable.filter_icon);

                _opportunityViewModel = new OpportunityViewModel();

                // For a contact-scoped screen, the contact id read here is handed to the view
                // model and later to the create screen.
                if (IsContact)
                {
                    _contactId = Intent.GetIntExtra("ContactId", 0);
                    _opportunityViewModel.RefId = _contactId;
                }

                // The scroll listener that hides and shows the button is attached only when the
                // button is visible.
                if (ModulePermission.CRMLead.CanCreate)
                {
                    stickyListheaderListView.Scroll += (o, e) =>
                    {
                        Utils.ListScroll(stickyListheaderListView, fabOppertunity);
                    };
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override async void OnResume()
        {
            try
            {
                base.OnResume();

                // The button is revealed 400 ms after resume, with animation, if the user may
                // create leads.
                int delay = 400;
                mUiHandler.PostDelayed(new Action(() =>
                {
                    fabOppertunity.ShowMenuButton(ModulePermission.CRMLead.CanCreate);
                }), delay);
                delay += 150;

                // Handlers are attached on every resume and detached in OnPause, so each one is
                // registered only once while the screen is in front.
                imgFilter.Click += ImgFilter_Click;
                viewpagerPipeline.PageSelected += ViewpagerPipeline_PageSelected;

                imgSearch.Click += ImgSearch_Click;
                swipeRefreshLayoutLeadOpportunity.Refresh += SwipeRefreshLayoutLeadOpportunity_Refresh;
                imgCloseSearch.Click += ImgCloseSearch_Click;
                searchText.TextChanged += SearchText_TextChanged;
                // The data is reloaded on every resume, which also applies any filter or group-by
                // result that came back just before.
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
                // Removes exactly the handlers OnResume added, so the next resume does not
                // register them a second time.
                base.OnPause();
                imgFilter.Click -= ImgFilter_Click;
                viewpagerPipeline.PageSelected -= ViewpagerPipeline_PageSelected;
                swipeRefreshLayoutLeadOpportunity.Refresh -= SwipeRefreshLayoutLeadOpportunity_Refresh;
                imgCloseSearch.Click -= ImgCloseSearch_Click;
                searchText.TextChanged -= SearchText_TextChanged;
                imgSearch.Click -= ImgSearch_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ViewpagerPipeline_PageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            try
            {
                // Remembers the selected tab, then re-filters that tab's fragment for the search
                // text.
                _currentPosition = e.Position;
                BindDataSearch();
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
                // When IsBack is set, the screen simply closes. Otherwise it opens CRMActivity
                // with ClearTop, which clears any activities above an existing CRMActivity in the
                // task, and then closes itself.
                base.OnBackPressed();

                if (IsBack)
                {
                    Finish();
                    Utils.ExitAnim(this);
                }
                else
                {
                    Intent i = new Intent(this, typeof(CRMActivity));
                    i.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(i);
                    Finish();
                    Utils.ExitAnim(this);
                }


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
                // The toolbar's home arrow follows the same route as the hardware back button.
                if (itemId == Android.Resource.Id.Home)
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
                // A filter result replaces the selection and updates the icon; the reload happens
                // in the OnResume that follows. If data is null, the exception is caught and
                // logged and the selections stay as they were.
                base.OnActivityResult(requestCode, resultCode, data);
                if (requestCode == FilterViewCode && resultCode == Result.Ok)
                {
                    _lstPipelineSelectedFilterItems = JsonExtension.Deserialize<List<PipelineFilterType>>(data.GetStringExtra("PipelineFilter"));
                    imgSearch.SetImageResource(_lstPipelineSelectedFilterItems.Count > 0 ? Resource.Drawable.icon_filter_fill : Resource.Drawable.filter_icon);
                }
                else if (requestCode == GroupByViewCode && resultCode == Result.Ok)
                {
                    // The returned group-by list replaces the current one, and BindData reads its
                    // first entry. A cleared list goes back to the Stage default that OnCreate adds.
                    _lstPipelineSelectedGroupByItems = JsonExtension.Deserialize<List<GroupByModel>>(data.GetStringExtra("LeadOpportunityGroupBy"));
                    if (_lstPipelineSelectedGroupByItems.Count == 0)
                        _lstPipelineSelectedGroupByItems.Add(new GroupByModel() { GroupByType = GroupByType.stage_id, Name = "Stage", IsSelected = true });
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void ImgSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the shared contact filter screen in pipeline mode and passes the current
                // selection as JSON; the result comes back under FilterViewCode.
                Intent i = new Intent(this, typeof(ContactFilterActivity));
                i.AddFlags(ActivityFlags.ClearTop);
                i.PutExtra("IsPipeline", true);
                i.PutExtra("PipelineFilter", JsonConvert.SerializeObject(_lstPipelineSelectedFilterItems));
                StartActivityForResult(i, FilterViewCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void ImgFilter_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the group-by screen with the current choice as JSON; the result comes back
                // under GroupByViewCode.
                Intent i = new Intent(this, typeof(LeadOpportunityGroupByActivity));
                i.AddFlags(ActivityFlags.ClearTop);
                i.PutExtra("isLeadOpportunity", true);
                i.PutExtra("LeadOpportunityGroupBy", JsonConvert.SerializeObject(_lstPipelineSelectedGroupByItems));
                StartActivityForResult(i, GroupByViewCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void OnClick(View v)
        {
            try
            {
                // The floating button's click opens the create screen, passing the contact scope
                // so a new opportunity can be tied to that contact.
                Intent intent = new Intent(this, typeof(CreateOpportunityActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("IsContact", IsContact);
                intent.PutExtra("ContactId", _contactId);
                StartActivity(intent);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void SwipeRefreshLayoutLeadOpportunity_Refresh(object sender, EventArgs e)
        {
            try
            {
                // Ignores a pull while an earlier one is still running; the flag and the spinner
                // are cleared only after the awaited load or rebind finishes.
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayoutLeadOpportunity.Refreshing = true;
                    try
                    {
                        // When online, the data is fetched again from the server, through the
                        // filtered load if any filter is selected. When offline, the data already
                        // held is rebound with the current search text.
                        if (Utils.IsNetworkAvailable)
                        {
                            if (_lstPipelineSelectedFilterItems.Count > 0)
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
                            imgCloseSearch.Visibility = string.IsNullOrEmpty(searchText.Text) ? ViewStates.Gone : ViewStates.Visible;
                            // OnCreate and OnActivityResult keep at least one group-by entry, so
                            // the offline path normally updates only the current tab.
                            if (_lstPipelineSelectedGroupByItems.Count <= 0)
                            {
                                BindData();
                            }
                            else
                            {
                                BindDataSearch();
                            }
                        }

                        refreshInProgress = false;
                        if (swipeRefreshLayoutLeadOpportunity != null)
                        {
                            swipeRefreshLayoutLeadOpportunity.Refreshing = false;
                        }
                    }
                    catch (Exception exInner)
                    {
                        exInner.LogException();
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

                // With no text, the click just hides the keyboard and the close icon. With text,
                // clearing it raises TextChanged, which rebinds and shows the icon again; the view
                // is then rebound once more below.
                if (string.IsNullOrEmpty(searchText.Text))
                {
                    Utils.HideKeyboard(searchText);
                    imgCloseSearch.Visibility = ViewStates.Gone;
                }
                else
                {
                    searchText.Text = string.Empty;
                }

                if (IsStickyList)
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

        private void SearchText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // Every edit re-filters the data already loaded in the view model, so the server
                // is not contacted while typing.
                imgCloseSearch.Visibility = ViewStates.Visible;
                if (IsStickyList)
                {
                    // In list mode the create menu is expanded on edit; in tab mode only its
                    // button is shown.
                    if (ModulePermission.CRMLead.CanCreate)
                    {
                        fabOppertunity.ShowMenu(true);
                    }
                    BindData();
                }
                else
                {
                    if (ModulePermission.CRMLead.CanCreate)
                    {
                        fabOppertunity.ShowMenuButton(true);
                    }
                    BindDataSearch();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task LoadFilterApi(bool showLoader = true)
        {
            try
            {
                // When offline, the data already held is bound with the search text instead of
                // failing.
                if (!Utils.IsNetworkAvailable)
                {
                    BindData();
                    return;
                }

                // Loads server data for the selected filters, then hides the loader and binds. On
                // error, the loader and the loading indicator are both dismissed so the screen
                // does not stay blocked.
                await _opportunityViewModel.FilterAPIAsync(_lstPipelineSelectedFilterItems, IsFromActivity);

                lnrLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        async Task ApiCall()
        {
            try
            {
                // Group keys for the first group-by choice are loaded first, so that later binds
                // can build headers from them.
                if (_lstPipelineSelectedGroupByItems.Count > 0)
                {
                    await _opportunityViewModel.LoadOpportunityGroupByStagesApiAsync(_lstPipelineSelectedGroupByItems[0].GroupByType);
                }
                if (_lstPipelineSelectedFilterItems.Count > 0)
                {
                    // With filters selected, the filtered load is awaited and binds on completion.
                    lnrLoader.Visibility = ViewStates.Visible;

                    await LoadFilterApi();
                }
                else
                {
                    // Without filters, whatever the view model already holds is bound at once.
                    // LoadApi is then started without being awaited, so ApiCall returns early, and
                    // LoadApi binds again when its data arrives.
                    lnrLoader.Visibility = ViewStates.Visible;

                    BindData();
                    LoadApi();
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
                // Offline, the loader is replaced by the no-internet panel. The retry handler is
                // removed before it is added, so repeated offline calls leave exactly one handler
                // attached.
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    lnrTapToRetry.Click -= LnrTapToRetry_Click;
                    lnrTapToRetry.Click += LnrTapToRetry_Click;
                    return;
                }

                rltNoInternet.Visibility = ViewStates.Gone;

                // Fetches the opportunities, scoped by IsFromActivity and the current filters.
                await _opportunityViewModel.LoadOpportunityApiAsync(IsFromActivity, _lstPipelineSelectedFilterItems);

                lnrLoader.Visibility = ViewStates.Gone;

                // With filters, binding is left to LoadFilterApi, so the view is bound only once
                // per load.
                if (_lstPipelineSelectedFilterItems.Count == 0)
                    BindData();
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;

                ex.LogException();
            }
        }

        private void LnrTapToRetry_Click(object sender1, EventArgs e1)
        {
            // The retry spinner is shown for a fixed 2000 ms, however long the load takes, while
            // LoadApi runs again.
            progress_bar.Visibility = ViewStates.Visible;
            Action action = () =>
            {
                progress_bar.Visibility = ViewStates.Gone;
            };
            Android.OS.Handler handler = new Android.OS.Handler();
            handler.PostDelayed(action, 2000);
            LoadApi();
        }

        public void BindData(bool IsPullTorefresh = true)
        {
            try
            {
                // Applies the search text in the view model first; both the grouping and the empty
                // check below read the filtered items.
                _opportunityViewModel.FilterOpportunityData(searchText.Text);

                if (_opportunityViewModel.FilterOpportunityItems.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    stickyListheaderListView.Visibility = ViewStates.Visible;
                    swipeRefreshLayoutLeadOpportunity.Visibility = ViewStates.Visible;


                    // The groups are flattened into headers and rows. For example, groups
                    // New:[a,b] and Won:[c] give headers [New, Won] and rows (New,a), (New,b),
                    // (Won,c).
                    lstLeadOpportunityHeader = new List<string>();
                    // Only the first group-by entry drives grouping. OnCreate adds one, and a cleared
                    // list returned from the group-by screen gets it back in OnActivityResult.
                    _leadsOpportunityDictionary = _opportunityViewModel.GetListGroupBy(_lstPipelineSelectedGroupByItems[0].GroupByType);
                    _lstLeadsOpportunity = new List<LeadsOpportunityItems>();
                    foreach (GroupByDictionary _lead in _leadsOpportunityDictionary)
                    {
                        lstLeadOpportunityHeader.Add(_lead.keys);
                        for (int i = 0; i < _lead.lstOpportunity.Count; i++)
                        {
                            _lstLeadsOpportunity.Add(new LeadsOpportunityItems() { HeaderKey = _lead.keys, Opportunity = _lead.lstOpportunity[i] });
                        }
                    }

                    if (IsStickyList)
                    {

                        lnrListView.Visibility = ViewStates.Visible;
                        lnrTab.Visibility = ViewStates.Gone;
                        // The sticky adapter is created once and then updated in place, so the
                        // list keeps its adapter across rebinds.
                        if (_leadOpportunityAdapter == null)
                        {
                            _leadOpportunityAdapter = new LeadOpportunityAdapter(this, _lstLeadsOpportunity);
                            stickyListheaderListView.Adapter = _leadOpportunityAdapter;
                        }
                        else
                        {
                            _leadOpportunityAdapter.UpdateItem(_lstLeadsOpportunity);
                        }
                    }
                    else
                    {
                        if (lstLeadOpportunityHeader.Count > 0)
                        {
                            lnrListView.Visibility = ViewStates.Gone;
                            lnrTab.Visibility = ViewStates.Visible;
                            if (IsPullTorefresh)
                            {
                                // Keeps the user's tab when it still exists and falls back to the
                                // first tab otherwise. With 3 headers, a current item of 1 stays
                                // 1, while a current item of 4 becomes 0.
                                position = lstLeadOpportunityHeader.Count <= viewpagerPipeline.CurrentItem ? 0 : viewpagerPipeline.CurrentItem;
                                // The view model is narrowed to the chosen key before the adapter
                                // is built, so the tab adapter receives that key's items.
                                _opportunityViewModel.FilterByStage(lstLeadOpportunityHeader.Count == 1 ? lstLeadOpportunityHeader[0] : lstLeadOpportunityHeader[position], searchText.Text, _lstPipelineSelectedGroupByItems[0].GroupByType);
                                // A new adapter is built on every full bind, so the tabs always
                                // match the current header list.
                                _pipelineTabAdapter = new PipeLineTabAdapter(SupportFragmentManager, this, lstLeadOpportunityHeader, _opportunityViewModel.FilterOpportunityItems);
                                viewpagerPipeline.Adapter = _pipelineTabAdapter;
                                tabsPipeline.SetBackgroundColor(Android.Graphics.Color.White);
                                tabsPipeline.SetupWithViewPager(viewpagerPipeline);

                                // Each tab's text is set explicitly from the header list after
                                // SetupWithViewPager has created the tabs.
                                for (int i = 0; i < lstLeadOpportunityHeader.Count; i++)
                                {
                                    TabLayout.Tab tabOne = tabsPipeline.GetTabAt(i);
                                    tabOne.SetText(lstLeadOpportunityHeader[i]);
                                }
                                // Reselects the tab chosen above after the new adapter has been
                                // attached.
                                viewpagerPipeline.CurrentItem = position;
                                tabsPipeline.SetTabTextColors(Android.Graphics.Color.Black, (Android.Graphics.Color)Utils.TopNavBackgroundColor);
                                tabsPipeline.SetSelectedTabIndicatorColor(Utils.TopNavBackgroundColor.ToArgb());
                                tabsPipeline.TabMode = TabLayout.ModeScrollable;

                                tabsPipeline.Visibility = ViewStates.Visible;
                            }
                            else
                            {
                                // For a bind that is not a full one, only the current tab's
                                // fragment is refreshed and the tabs stay as they are.
                                BindDataSearch();
                            }
                        }
                        else
                        {
                            // No group keys means nothing to show in tabs, so the empty view
                            // replaces both layouts.
                            lnrEmptyView.Visibility = ViewStates.Visible;
                            stickyListheaderListView.Visibility = ViewStates.Gone;
                            swipeRefreshLayoutLeadOpportunity.Visibility = ViewStates.Gone;
                            lnrListView.Visibility = ViewStates.Gone;
                            lnrTab.Visibility = ViewStates.Gone;
                        }
                    }
                }
                else
                {
                    lnrEmptyView.Visibility = ViewStates.Visible;
                    stickyListheaderListView.Visibility = ViewStates.Gone;
                    swipeRefreshLayoutLeadOpportunity.Visibility = ViewStates.Gone;
                    lnrListView.Visibility = ViewStates.Gone;
                    lnrTab.Visibility = ViewStates.Gone;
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
                // Refreshes only the fragment of the current tab. It needs the header list and tab
                // adapter from an earlier full BindData; if they are missing or the index is out
                // of range, the exception is caught and logged.
                position = viewpagerPipeline.CurrentItem;
                _opportunityViewModel.FilterByStage(lstLeadOpportunityHeader.Count == 1 ? lstLeadOpportunityHeader[0] : lstLeadOpportunityHeader[position], searchText.Text, _lstPipelineSelectedGroupByItems[0].GroupByType);
                _leadsOpportunityFilter = _opportunityViewModel.FilterOpportunityItems;
                // Gets that tab's fragment from the tab adapter and pushes the narrowed list into
                // it instead of rebuilding the pager.
                PipeLineFragment pipeLineFragment = (PipeLineFragment)_pipelineTabAdapter.InstantiateItem(viewpagerPipeline, position);
                pipeLineFragment.UpdateData(_leadsOpportunityFilter);

                // The empty view follows the current tab's result, so an empty tab shows it even
                // when other tabs have items.
                lnrEmptyView.Visibility = _leadsOpportunityFilter != null && _leadsOpportunityFilter.Count > 0 ? ViewStates.Gone : ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            try
            {
                Intent i = new Intent(this, typeof(LeadsOpportunityDetailActivity));
                i.AddFlags(ActivityFlags.SingleTop);
                // The clicked position indexes the flattened rows built by BindData, and only the
                // opportunity's id goes to the detail screen.
                i.PutExtra("OpportunityDetail", _lstLeadsOpportunity[position].Opportunity.Id);
                StartActivity(i);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

    }

}
