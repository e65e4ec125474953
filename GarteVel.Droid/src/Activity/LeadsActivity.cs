/*
 * Shows the CRM lead list, either as one searchable list or, once a group-by choice exists, as
 * scrollable tabs with one page per group key. OnResume attaches the view handlers and calls
 * ApiCall, which loads data through LeadViewModel and then binds it; OnPause detaches the same
 * handlers. BindData and BindDataSearch share the selected filter and group-by lists, the search
 * text and the view model's FilterItems, and switch the screen between the flat list, the tabs and
 * the empty view. The filter and group-by screens return their choices as JSON extras to
 * OnActivityResult, which Android calls before OnResume, so the next ApiCall already uses them.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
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
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Fragments;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.ViewModels;
using Newtonsoft.Json;
using static Android.Widget.AbsListView;

namespace GarteVel.Droid.Activity
{
    /// <summary>
    /// Locked to portrait, and AdjustPan keeps the search box visible above the soft keyboard
    /// without resizing the layout.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class LeadsActivity : BaseActivity, View.IOnClickListener
    {
        #region Private Member
        /// <summary>
        /// Posts the delayed showing of the floating menu button in OnResume, on the UI thread.
        /// </summary>
        private Handler mUiHandler = new Handler();
        private LinearLayout lnrEmptyView, lnrLoader, lnrListView, lnrTab;
        private TabLayout tabsLead;
        private ViewPager viewpagerLead;
        private SwipeRefreshLayout swipeRefreshLayout;
        /// <summary>
        /// Set while a swipe refresh is running, so a second Refresh event that arrives meanwhile
        /// returns at once instead of starting another load.
        /// </summary>
        private bool refreshInProgress = false;
        private List<LeadModel> _lstLeads;
        /// <summary>
        /// Group-by choice returned by LeadGroupByActivity. Only the first entry's GroupByType is
        /// read, and an empty list means the flat, ungrouped list is shown.
        /// </summary>
        public List<GroupByModel> _lstSelectedGroupByItems = new List<GroupByModel>();
        /// <summary>
        /// Group buckets from the view model. Each entry's keys value becomes one tab title in
        /// lstHeader.
        /// </summary>
        private List<GroupByDictionary> _leadsDictionary = new List<GroupByDictionary>();
        /// <summary>
        /// Tab titles in page order. Created only when BindData takes the grouped branch, and
        /// BindDataSearch indexes it by the pager position.
        /// </summary>
        private List<string> lstHeader;
        public EditText searchText;
        public ImageView imgCloseSearch;
        private ImageView imgSearch, imgFilter;
        private RelativeLayout rltNoInternet;
        private LinearLayout lnrTapToRetry;
        /// <summary>
        /// Holds the current tap-to-retry delegate so that LoadApi can detach it before attaching a
        /// new one.
        /// </summary>
        private EventHandler tapToRetryHandler;
        private ProgressBar progress_bar;
        private LeadViewModel _leadViewModel;
        private RecyclerView RecyclerLead;
        private LeadRecyclerAdapter leadRecyclerAdapter;
        public Clans.Fab.FloatingActionMenu fabLead;
        /// <summary>
        /// Request codes passed to StartActivityForResult; OnActivityResult tells the two returning
        /// screens apart by them.
        /// </summary>
        const int GroupByViewCode = 1400, FilterViewCode = 1100;
        /// <summary>
        /// Filter choice returned by ContactFilterActivity. A non-empty list routes loading through
        /// LoadFilterApi and switches the filter icon to its selected image.
        /// </summary>
        public List<LeadFilterType> _lstSelectedFilterItems;
        /// <summary>
        /// Tab index shared by BindData and BindDataSearch; it picks the stage to filter by and the
        /// fragment to update.
        /// </summary>
        int position;
        /// <summary>
        /// Records the page index from the last PageSelected event.
        /// </summary>
        int _currentPosition;
        /// <summary>
        /// Tab adapter built by the grouped branch of BindData. BindDataSearch gets the visible
        /// page's fragment from it, so a grouped bind must have run first.
        /// </summary>
        LeadTabAdapter _leadTabAdapter;
        #endregion

        #region Override Method
        /// <summary>
        /// Raises the create event.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Any failure while inflating or styling is logged and swallowed, so the activity can
            // stay open with part of its setup missing.
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_leads);
                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.tool_bar);
                TextView txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                SetUpActionBar(toolbar, txtTitle, Resources.GetString(Resource.String.Menu_Leads));
                txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), Android.Graphics.TypefaceStyle.Normal);
                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                TextView txtEmptyHeader = FindViewById<TextView>(Resource.Id.txtEmptyHeader);
                TextView txtEmptyDesc = FindViewById<TextView>(Resource.Id.txtEmptyDesc);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                lnrListView = FindViewById<LinearLayout>(Resource.Id.lnrListView);
                swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
                swipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);
                RelativeLayout rltSearch = FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                searchText = FindViewById<EditText>(Resource.Id.searchText);
                imgCloseSearch = FindViewById<ImageView>(Resource.Id.imgCloseSearch);
                RecyclerLead = FindViewById<RecyclerView>(Resource.Id.RecyclerLead);
                RecyclerLead.SetLayoutManager(new LinearLayoutManager(this));
                rltSearch.SetBackgroundColor(Utils.TopNavBackgroundColor);
                ImageView img_arrow_take_leave = FindViewById<ImageView>(Resource.Id.img_arrow_take_leave);
                img_arrow_take_leave.SetColorFilter(Utils.TopNavBackgroundColor);
                fabLead = FindViewById<Clans.Fab.FloatingActionMenu>(Resource.Id.fabLead);
                txtEmptyHeader.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtEmptyDesc.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtEmptyHeader.Text = Resources.GetString(Resource.String.No_Leads_Available);
                txtEmptyDesc.Text = Resources.GetString(Resource.String.Click_to_Add_Your_Leads);
                lnrTab = FindViewById<LinearLayout>(Resource.Id.lnrTab);
                tabsLead = FindViewById<TabLayout>(Resource.Id.tabsLead);
                viewpagerLead = FindViewById<ViewPager>(Resource.Id.viewpagerLead);
                lnrTab.Visibility = ViewStates.Gone;
                // The view with id imgFilter is stored as imgSearch and, in ImgSearch_Click, opens
                // the filter screen; the view with id imgGridView is stored as imgFilter and opens
                // the group-by screen.
                imgSearch = FindViewById<ImageView>(Resource.Id.imgFilter);
                imgSearch.Visibility = ViewStates.Visible;
                imgSearch.SetImageResource(Resource.Drawable.ic_search);
                imgFilter = FindViewById<ImageView>(Resource.Id.imgGridView);
                imgFilter.SetImageResource(Resource.Drawable.ic_filter);
                imgFilter.Visibility = ViewStates.Visible;
                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                // Multiply tints the spinner drawables with the top bar colour so the loaders
                // match the theme.
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                ProgressBar ProgLoader = FindViewById<ProgressBar>(Resource.Id.ProgLoader);
                ProgLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                _leadViewModel = new LeadViewModel();
                // The add-lead menu is shown only to users allowed to create leads.
                fabLead.Visibility = ModulePermission.CRMLead.CanCreate ? ViewStates.Visible : ViewStates.Gone;
                fabLead.SetOnMenuButtonClickListener(this);
                fabLead.MenuButtonColorNormal = Utils.TopNavBackgroundColor.ToArgb();
                fabLead.MenuButtonColorPressed = Utils.TopNavBackgroundColor.ToArgb();
                // Starts with the menu button hidden; OnResume shows it again after a delay.
                fabLead.HideMenuButton(false);
                _lstSelectedFilterItems = new List<LeadFilterType>();
                // The filter list was just created empty, so this always sets the search icon at
                // this point. OnActivityResult sets the same icon once filters come back.
                imgSearch.SetImageResource(_lstSelectedFilterItems.Count > 0 ? Resource.Drawable.filter_selected_ic : Resource.Drawable.ic_search);
                if (ModulePermission.CRMLead.CanCreate)
                {
                    // The scroll listener gets the floating menu only when it can be seen, meaning
                    // the user may create leads.
                    RecyclerLead.AddOnScrollListener(new ScrollFabMenu(fabLead));
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Raises the resume event.
        /// </summary>
        protected async override void OnResume()
        {
            // The method is async void, so an exception after the await is caught here and logged
            // rather than crashing the app.
            try
            {
                base.OnResume();
                // 400 ms delay before the floating menu button reappears after resume.
                var MenuButtonHideDelay = 300 + 100;
                mUiHandler.PostDelayed(() =>
                {
                    // Shows the menu button, passing the create permission as the argument.
                    fabLead.ShowMenuButton(ModulePermission.CRMLead.CanCreate);
                }, MenuButtonHideDelay);
                MenuButtonHideDelay += 150;
                // Handlers are attached on every resume and detached in OnPause. Without that
                // pairing, a second resume would run each handler twice per event.
                swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
                imgCloseSearch.Click += ImgCloseSearch_Click;
                searchText.TextChanged += SearchText_TextChanged;
                imgSearch.Click += ImgSearch_Click;
                imgFilter.Click += ImgFilter_Click;
                viewpagerLead.PageSelected += ViewpagerLead_PageSelected;
                // Reloads leads on every resume, including the return from the filter, group-by
                // and create screens, so their results appear.
                await ApiCall();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Raises the pause event.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                swipeRefreshLayout.Refresh -= SwipeRefreshLayout_Refresh;
                imgCloseSearch.Click -= ImgCloseSearch_Click;
                searchText.TextChanged -= SearchText_TextChanged;
                imgSearch.Click -= ImgSearch_Click;
                imgFilter.Click -= ImgFilter_Click;
                // Mirrors the subscriptions made in OnResume one for one.
                viewpagerLead.PageSelected -= ViewpagerLead_PageSelected;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Raises the back pressed event.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                // Finish is called so that the exit animation from Utils.ExitAnim runs for this
                // activity.
                Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Raises the options item selected event.
        /// </summary>
        /// <param name="item">Item.</param>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    // The toolbar's home or up arrow behaves like the back button.
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                }
                return base.OnOptionsItemSelected(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
                // Even when the handler throws, the base class still gets a chance to handle the
                // item.
                return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Raises the activity result event.
        /// </summary>
        /// <param name="requestCode">Request code.</param>
        /// <param name="resultCode">Result code.</param>
        /// <param name="data">Data.</param>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // A cancelled result leaves the previous selections unchanged. Only Result.Ok
                // replaces them.
                if (requestCode == FilterViewCode)
                {
                    if (resultCode == Result.Ok)
                    {
                        // The filter screen returns its selection as a JSON string under the same
                        // "LeadFilter" key this activity sent.
                        _lstSelectedFilterItems = data.GetStringExtra("LeadFilter").Deserialize<List<LeadFilterType>>();
                        // Switches the icon to its selected image when at least one filter is
                        // active, and back to the plain search icon when the returned list is
                        // empty.
                        imgSearch.SetImageResource(_lstSelectedFilterItems.Count > 0 ? Resource.Drawable.filter_selected_ic : Resource.Drawable.ic_search);
                    }
                }
                else if (requestCode == GroupByViewCode)
                {
                    if (resultCode == Result.Ok)
                    {
                        // Replaces the group-by choice. The OnResume that follows binds grouped
                        // tabs when this list is non-empty and the flat list when it is empty.
                        _lstSelectedGroupByItems = data.GetStringExtra("LeadGroupBy").Deserialize<List<GroupByModel>>();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Custom Method
        /// <summary>
        /// Handles the viewpager lead page selected event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void ViewpagerLead_PageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            try
            {
                // Records the new page before BindDataSearch, which itself reads the pager's
                // CurrentItem to choose the stage.
                _currentPosition = e.Position;
                BindDataSearch();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handles the swipe refresh layout refresh event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                // Claims the refresh guard and shows the spinner; a refresh that is already
                // running makes this call return.
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayout.Refreshing = true;
                }
                else
                    return;
                try
                {
                    if (Utils.IsNetworkAvailable)
                    {
                        // Active filters are reloaded through the filter endpoint with showLoader
                        // false, because the swipe spinner already shows progress.
                        if (_lstSelectedFilterItems.Count > 0)
                            await LoadFilterApi(false);
                        else
                            await LoadApi();
                    }
                    else
                    {
                        // Offline, cached data is rebound, and the close icon stays visible only
                        // while search text exists.
                        imgCloseSearch.Visibility = string.IsNullOrEmpty(searchText.Text) ? ViewStates.Gone : ViewStates.Visible;
                        // With no group-by the flat list is rebound; otherwise only the visible
                        // tab's fragment is refreshed.
                        if (_lstSelectedGroupByItems.Count <= 0)
                            BindData(true);
                        else
                            BindDataSearch();
                    }
                    // Clears the guard and stops the spinner so that the next pull can start a new
                    // refresh.
                    refreshInProgress = false;
                    if (swipeRefreshLayout != null)
                        swipeRefreshLayout.Refreshing = false;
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

        private void ImgSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the shared contact filter screen in lead mode and passes the current
                // filter list as JSON so that it opens with those choices set.
                Intent intent = new Intent(this, typeof(Contacts.ContactFilterActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("IsLead", true);
                intent.PutExtra("LeadFilter", Newtonsoft.Json.JsonConvert.SerializeObject(_lstSelectedFilterItems));
                // The result comes back to OnActivityResult under FilterViewCode.
                StartActivityForResult(intent, FilterViewCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Function to handle the group by click event
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">event arguments.</param>
        void ImgFilter_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the group-by screen with the current choice as JSON; the result returns
                // under GroupByViewCode.
                Intent intent = new Intent(this, typeof(LeadGroupByActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isLead", true);
                intent.PutExtra("LeadGroupBy", Newtonsoft.Json.JsonConvert.SerializeObject(_lstSelectedGroupByItems));
                StartActivityForResult(intent, GroupByViewCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handles the popup menu menu item click event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Menu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            try
            {
                // Each choice opens its CRM screen with NoHistory, so that screen is not kept on
                // the back stack after the user leaves it.
                switch (e.Item.ItemId)
                {
                    case Resource.Id.menu_opportunities:
                        Intent intentOpp = new Intent(this, typeof(Activity.CRM.LeadOpportunityActivity));
                        intentOpp.AddFlags(ActivityFlags.NoHistory);
                        // IsBack set to true is passed only to the opportunity screen.
                        intentOpp.PutExtra("IsBack", true);
                        StartActivity(intentOpp);
                        Utils.EnterAnim(this);
                        break;

                    case Resource.Id.menu_quotation:
                        Intent intentQuote = new Intent(this, typeof(Activity.CRM.QuotationActivity));
                        intentQuote.AddFlags(ActivityFlags.NoHistory);
                        StartActivity(intentQuote);
                        Utils.EnterAnim(this);
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handles the image close search click event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void ImgCloseSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Two-step close: the first tap clears the text, which fires TextChanged and
                // rebinds; a tap with the box already empty hides the keyboard and the close icon.
                if (string.IsNullOrEmpty(searchText.Text))
                {
                    Utils.HideKeyboard(searchText);
                    imgCloseSearch.Visibility = ViewStates.Gone;
                }
                else
                {
                    searchText.Text = string.Empty;
                }
                // Rebinds for the now-empty search, the flat list without group-by and the current
                // tab with it.
                if (_lstSelectedGroupByItems.Count <= 0)
                    BindData(true);
                else
                    BindDataSearch();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handles the search text changed event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Shown on every change, including one that clears the text; ImgCloseSearch_Click
                // hides it again.
                imgCloseSearch.Visibility = ViewStates.Visible;
                if (_lstSelectedGroupByItems.Count <= 0)
                {
                    if (ModulePermission.CRMLead.CanCreate)
                    {
                        // Typing in the flat list opens the floating menu, while in grouped mode
                        // only its button is shown.
                        fabLead.ShowMenu(true);
                    }
                    // Rebinds the flat list filtered by the new search text.
                    BindData();
                }
                else
                {
                    if (ModulePermission.CRMLead.CanCreate)
                    {
                        fabLead.ShowMenuButton(true);
                    }
                    // In grouped mode only the visible tab is filtered by the new text, without
                    // rebuilding the tabs.
                    BindDataSearch();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Function to call The Leads API
        /// </summary>
        /// <returns>The call.</returns>
        private async Task ApiCall()
        {
            try
            {
                // Grouped data is fetched first, by the first group-by type and the current
                // filters, so that later binds can build tabs from it.
                if (_lstSelectedGroupByItems.Count > 0)
                {
                    await _leadViewModel.LoadLeadGroupByStagesApiAsync(_lstSelectedGroupByItems[0].GroupByType, _lstSelectedFilterItems);
                }

                if (_lstSelectedFilterItems.Count > 0)
                {
                    await LoadFilterApi();
                }
                else
                {
                    // Without filters, cached data is bound at once so the screen is not blank
                    // while LoadApi fetches fresh data and binds again.
                    BindData();
                    LoadApi();
                }
            }
            catch (Exception ex)
            {
                // If loading fails, the loader is hidden so the screen does not keep spinning.
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Reloads leads through the filter endpoint. Offline, it only rebinds whatever the view
        /// model already holds. showLoader chooses whether to show the modal loading indicator
        /// around the call.
        /// </summary>
        public async Task LoadFilterApi(bool showLoader = true)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    BindData(true);
                    return;
                }

                // Show and Dismiss are both conditional on showLoader, so a refresh-driven call
                // never opens the modal indicator.
                if (showLoader)
                    LoadingIndicator.Instance.Show("Loading...");
                await _leadViewModel.FilterAPIAsync(_lstSelectedFilterItems);
                if (showLoader)
                    LoadingIndicator.Instance.Dismiss();
                // BindData with true rebuilds the tabs when a group-by is active, so filtered
                // results reach the grouped view too.
                BindData(true);
            }
            catch (Exception ex)
            {
                // Dismissed on failure even when showLoader was false.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Fetches all leads. Offline, it shows the no-internet panel with a tap-to-retry action;
        /// online, it hides the panel, loads and binds the flat list if no filters are active.
        /// </summary>
        public async Task LoadApi()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // The previous retry handler is removed before a new one is added, so one tap
                    // starts a single load.
                    lnrTapToRetry.Click -= tapToRetryHandler;
                    // Each tap shows the small progress bar for 2000 ms and calls LoadApi again.
                    // If still offline, that call replaces this handler with a new one.
                    tapToRetryHandler = (sender1, e1) =>
                    {
                        progress_bar.Visibility = ViewStates.Visible;
                        Action action = () =>
                        {
                            progress_bar.Visibility = ViewStates.Gone;
                        };
                        Handler handler = new Handler();
                        handler.PostDelayed(action, 2000);
                        LoadApi();
                    };
                    lnrTapToRetry.Click += tapToRetryHandler;
                    return;
                }
                // Hides the no-internet panel that an earlier offline attempt may have shown.
                rltNoInternet.Visibility = ViewStates.Gone;
                await _leadViewModel.LoadAPIAsync();
                lnrLoader.Visibility = ViewStates.Gone;
                // With filters active, binding is left to LoadFilterApi so that the unfiltered
                // fetch does not decide what is shown.
                if (_lstSelectedFilterItems.Count == 0)
                {
                    BindData(true);
                }
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Function to Bind Lead Data to RecyclerView
        /// </summary>
        public void BindData(bool IsPullTorefresh = true)
        {
            try
            {
                // Resets to the list state first; the branches below show the empty view again
                // when there is nothing to display.
                lnrEmptyView.Visibility = ViewStates.Gone;
                swipeRefreshLayout.Visibility = ViewStates.Visible;
                if (_lstSelectedGroupByItems.Count <= 0)
                {
                    // Narrows the view model's data by the search text; FilterItems then holds
                    // what the list shows.
                    _leadViewModel.FilterData(searchText.Text);
                    if (_leadViewModel.FilterItems.Count > 0)
                    {
                        lnrListView.Visibility = ViewStates.Visible;
                        RecyclerLead.Visibility = ViewStates.Visible;
                        lnrTab.Visibility = ViewStates.Gone;
                        // The recycler adapter is created once and then fed new items, which keeps
                        // the same adapter on the RecyclerView.
                        if (leadRecyclerAdapter == null)
                        {
                            leadRecyclerAdapter = new Adapter.LeadRecyclerAdapter(this, _leadViewModel.FilterItems);
                            RecyclerLead.SetAdapter(leadRecyclerAdapter);
                        }
                        else
                        {
                            leadRecyclerAdapter.UpdateItem(_leadViewModel.FilterItems);
                        }
                    }
                    else
                    {
                        // With no match, the empty view replaces the list and the swipe layout, so
                        // pull-to-refresh is also unavailable until a later bind.
                        lnrEmptyView.Visibility = ViewStates.Visible;
                        RecyclerLead.Visibility = ViewStates.Gone;
                        lnrListView.Visibility = ViewStates.Gone;
                        swipeRefreshLayout.Visibility = ViewStates.Gone;
                        lnrTab.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    lstHeader = new List<string>();
                    // This check is always true here, since the else branch runs only when the
                    // group-by list is non-empty.
                    if (_lstSelectedGroupByItems.Count > 0)
                    {
                        // Buckets are made by the first group-by type only; each bucket key
                        // becomes one tab header.
                        _leadsDictionary = _leadViewModel.GetListGroupBy(_lstSelectedGroupByItems[0].GroupByType);
                        foreach (var group in _leadsDictionary)
                        {
                            lstHeader.Add(group.keys);
                        }
                    }
                    lnrListView.Visibility = ViewStates.Gone;
                    RecyclerLead.Visibility = ViewStates.Gone;
                    lnrTab.Visibility = ViewStates.Visible;
                    if (lstHeader.Count > 0)
                    {
                        if (IsPullTorefresh)
                        {
                            // Keeps the current tab when it still exists, otherwise falls back to
                            // the first. For example, with 3 headers and CurrentItem 5, the page
                            // is 0; with CurrentItem 1, the page stays 1.
                            if (lstHeader.Count <= viewpagerLead.CurrentItem)
                                position = 0;
                            else
                                position = viewpagerLead.CurrentItem;
                            // Filters the view model to the leads of the chosen tab's key and the
                            // search text, so the new adapter starts with that tab's items.
                            _leadViewModel.FilterByStage(lstHeader.Count == 1 ? lstHeader[0] : lstHeader[position], searchText.Text,
                                 _lstSelectedGroupByItems[0].GroupByType);
                            // A new adapter is made on each full bind so that tabs match the
                            // current header list, which may have changed after a reload.
                            _leadTabAdapter = new LeadTabAdapter(SupportFragmentManager, this, lstHeader,
                                _leadViewModel.FilterItems);
                            viewpagerLead.Adapter = _leadTabAdapter;
                            tabsLead.SetBackgroundColor(Android.Graphics.Color.White);
                            // SetupWithViewPager creates one tab per adapter page, so GetTabAt(i)
                            // exists for each header index in the loop below.
                            tabsLead.SetupWithViewPager(viewpagerLead);
                            for (int i = 0; i < lstHeader.Count; i++)
                            {
                                tabsLead.GetTabAt(i).SetText(lstHeader[i]);
                            }
                            // Restores the tab computed above after the new adapter is attached.
                            viewpagerLead.CurrentItem = position;
                            tabsLead.SetTabTextColors(Android.Graphics.Color.ParseColor("#000000"), Utils.TopNavBackgroundColor);
                            tabsLead.SetSelectedTabIndicatorColor(Utils.TopNavBackgroundColor.ToArgb());
                            // Scrollable mode lets any number of group keys fit in a row of tabs.
                            tabsLead.TabMode = TabLayout.ModeScrollable;
                            tabsLead.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            BindDataSearch();
                        }
                    }
                    else
                    {
                        // No group keys means nothing to show, so the empty view replaces the
                        // tabs.
                        lnrEmptyView.Visibility = ViewStates.Visible;
                        RecyclerLead.Visibility = ViewStates.Gone;
                        lnrListView.Visibility = ViewStates.Gone;
                        swipeRefreshLayout.Visibility = ViewStates.Gone;
                        lnrTab.Visibility = ViewStates.Gone;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Function to bind the searched leads of the selected tab
        /// </summary>
        public void BindDataSearch()
        {
            try
            {
                position = viewpagerLead.CurrentItem;
                // With a single header, index 0 is used regardless of the pager position.
                _leadViewModel.FilterByStage(lstHeader.Count == 1 ? lstHeader[0] : lstHeader[position],
                               searchText.Text, _lstSelectedGroupByItems[0].GroupByType);
                _lstLeads = _leadViewModel.FilterItems;
                // InstantiateItem returns the fragment for the current page, which is then updated
                // in place without rebuilding the tabs.
                var view = (LeadFragment)_leadTabAdapter.InstantiateItem(viewpagerLead, position);
                view.UpdateData(_lstLeads);
                // Shows the empty view when the selected tab has no matching leads, and hides it
                // otherwise.
                lnrEmptyView.Visibility = (_lstLeads != null && _lstLeads.Count > 0) ? ViewStates.Gone : ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handles the on click event.
        /// </summary>
        /// <param name="v">V.</param>
        public void OnClick(View v)
        {
            try
            {
                // Tapping the floating menu button opens the create-lead screen. OnResume reloads
                // the list when the user returns.
                Intent intent = new Intent(this, typeof(CreateLeadActivity));
                StartActivity(intent);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
