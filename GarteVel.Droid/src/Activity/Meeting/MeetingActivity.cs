/*
 * Shows a list of meetings grouped under start-date headers in a sticky-header list, with search
 * filtering, pull-to-refresh, an offline panel with tap-to-retry, and a floating menu button that
 * opens the meeting creation screen. OnCreate finds and styles the views and copies the intent
 * extras (contact name, opportunity id and name, follower ids, add flags) into local fields and
 * the view model. OnResume attaches the event handlers and loads data, and OnPause detaches them.
 * LoadApi fetches through the view model when the network is up. BindData then filters by the
 * search text, groups the results by formatted start date and flattens them into header-keyed
 * items for the adapter.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Clans.Fab;
using GarteVel.Droid.Adapter.Meeting;
using GarteVel.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarteVel.Droid.Activity.Meeting
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class MeetingActivity : BaseActivity, View.IOnClickListener
    {
        #region Fields
        EditText searchText;
        ImageView imgCloseSearch;
        LinearLayout lnrEmptyView;
        LinearLayout lnrLoader;
        LinearLayout lnrTapToRetry;
        RelativeLayout rltNoInternet;
        SwipeRefreshLayout swipeRefreshLayout;
        RecyclerView recyclerView;

        ProgressBar progress_bar;
        FloatingActionMenu fabMeeting;

        /// <summary>
        /// Keeps a second pull-to-refresh from starting another load; set before the await in
        /// SwipeRefreshLayout_Refresh and cleared after it.
        /// </summary>
        bool refreshInProgress;
        /// <summary>
        /// Created with the activity and used in OnResume to post the delayed reveal of the menu
        /// button.
        /// </summary>
        Android.OS.Handler mUiHandler = new Android.OS.Handler();

        /// <summary>
        /// Read from the "IsAddContact" extra; in OnClick it selects forwarding the "IsMeetingName"
        /// title model.
        /// </summary>
        bool IsMeetingName;
        /// <summary>
        /// Read from "IsAddPipeline"; OnClick checks it only when IsMeetingName is false.
        /// </summary>
        bool IsPipelineName;
        string contactName;
        string _opportunityName;
        GarteVel.Invoice.MeetingsViewModel viewModel;
        int _opportunityId;
        /// <summary>
        /// Follower ids deserialized from the "FollowerList" JSON extra; stays null when that extra
        /// is absent.
        /// </summary>
        List<int> _followers;
        /// <summary>
        /// Maps each formatted start date to that day's meetings; BindData rebuilds it whenever
        /// filtered items exist.
        /// </summary>
        Dictionary<string, List<Models.MeetingModel>> _meetingDictionary = new Dictionary<string, List<Models.MeetingModel>>();
        com.refractored.components.stickylistheaders.StickyListHeadersListView stickyMeeting;

        /// <summary>
        /// Flat list of header key and meeting pairs given to the sticky adapter.
        /// </summary>
        List<MeetingStickyItem> _lstMeetting;
        /// <summary>
        /// Created on the first non-empty bind and reused through UpdateItem after that.
        /// </summary>
        MeetingStickyAdapter mettingStickyAdapter;
        #endregion

        #region Protected
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Any exception during setup is logged and swallowed, so a failure part way leaves
            // later views unconfigured instead of crashing the activity.
            try
            {
                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.activity_meeting);

                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView txtvw_title = FindViewById<TextView>(Resource.Id.toolbar_title);
                SetUpActionBar(toolbar, txtvw_title, Resources.GetString(Resource.String.ScreenTitle_Meeting));
                txtvw_title.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.rltEmpty);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                var rltSearch = FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                searchText = FindViewById<EditText>(Resource.Id.edttxtSearch);
                imgCloseSearch = FindViewById<ImageView>(Resource.Id.crossIcon);
                fabMeeting = FindViewById<FloatingActionMenu>(Resource.Id.fabMeeting);
                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.tapToRetryOuter);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                // Tints the retry spinner with the navigation colour so it matches the toolbar.
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                stickyMeeting = FindViewById<com.refractored.components.stickylistheaders.StickyListHeadersListView>(Resource.Id.stickyMeeting);

                rltSearch.SetBackgroundColor(Utils.TopNavBackgroundColor);
                searchText.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_refresh_layout);
                swipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);

                TextView txtEmpTitle = FindViewById<TextView>(Resource.Id.txtEmpTitle);
                TextView txtEmpSubT = FindViewById<TextView>(Resource.Id.txtEmpSubT);

                txtEmpTitle.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtEmpSubT.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                txtEmpTitle.Text = Resources.GetString(Resource.String.label_start_your_business);
                txtEmpSubT.Text = Resources.GetString(Resource.String.label_add_meeting);

                ImageView imgNoInternet = FindViewById<ImageView>(Resource.Id.iv_nointernet);
                imgNoInternet.SetColorFilter(Utils.TopNavBackgroundColor);

                ProgressBar progress_bar_list = FindViewById<ProgressBar>(Resource.Id.progress_bar_list);
                progress_bar_list.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
                recyclerView.SetLayoutManager(new LinearLayoutManager(this));

                fabMeeting.MenuButtonColorNormal = Utils.TopNavBackgroundColor.ToArgb();
                fabMeeting.MenuButtonColorPressed = Utils.TopNavBackgroundColor.ToArgb();
                // The menu button exists only for users with create permission; it is then hidden
                // here and revealed later in OnResume.
                fabMeeting.Visibility = GarteVel.Helpers.ModulePermission.Meeting.CanCreate ? ViewStates.Visible : ViewStates.Gone;
                fabMeeting.HideMenuButton(false);

                viewModel = new GarteVel.Invoice.MeetingsViewModel();
                contactName = Intent.GetStringExtra("ContactName");
                _opportunityId = Intent.GetIntExtra("OpportunityId", 0);
                _opportunityName = Intent.GetStringExtra("OpportunityName");
                string followers = Intent.GetStringExtra("FollowerList");
                IsMeetingName = Intent.GetBooleanExtra("IsAddContact", false);
                IsPipelineName = Intent.GetBooleanExtra("IsAddPipeline", false);

                // Follower ids reach the view model only when the extra is present; otherwise
                // PipelineFollowerIds keeps whatever value the view model already has.
                if (followers != null)
                {
                    _followers = JsonExtension.Deserialize<List<int>>(followers);
                    viewModel.PipelineFollowerIds = _followers;
                }
                // _opportunityId is 0 when the extra is missing, which LoadApi turns into false
                // through its > 0 check.
                viewModel.PipelineID = _opportunityId;
                // The loader stays visible until LoadApi finishes, fails or finds no network.
                lnrLoader.Visibility = ViewStates.Visible;

                // The activity itself is the click listener, so a tap on the menu button arrives
                // in OnClick.
                fabMeeting.SetOnMenuButtonClickListener(this);
                if (GarteVel.Helpers.ModulePermission.Meeting.CanCreate)
                {
                    // The scroll hook, which hands the list and menu to Utils.ListScroll, is added
                    // only with create permission, because without it the menu is gone.
                    stickyMeeting.Scroll += (o, e) => Utils.ListScroll(stickyMeeting, fabMeeting);
                }


            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Declared async void, so Android does not wait for the load; exceptions from LoadApi are
        /// caught and logged here.
        /// </summary>
        protected async override void OnResume()
        {
            try
            {
                base.OnResume();

                int sec = 400;
                // Reveals the menu button 400 ms after resuming; the create permission value is
                // passed as ShowMenuButton's argument.
                mUiHandler.PostDelayed(() =>
                {

                    fabMeeting.ShowMenuButton(GarteVel.Helpers.ModulePermission.Meeting.CanCreate);
                }, sec);
                sec += 150;

                // Handlers are attached here and removed in OnPause, so each resume and pause pair
                // adds and removes one subscription and a paused screen ignores these events.
                swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
                imgCloseSearch.Click += ImgCloseSearch_Click;
                searchText.TextChanged += SearchText_TextChanged;

                // Reloads on every resume, so meetings created on the next screen appear after
                // returning.
                await LoadApi();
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

                swipeRefreshLayout.Refresh -= SwipeRefreshLayout_Refresh;
                imgCloseSearch.Click -= ImgCloseSearch_Click;
                searchText.TextChanged -= SearchText_TextChanged;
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
                // The exit animation is applied after finishing so the transition matches the one
                // used when entering.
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

                // Routes the toolbar up arrow through OnBackPressed so it gets the same finish and
                // animation.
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
                // On error the menu item still falls back to the base handling.
                return base.OnOptionsItemSelected(item);
            }
        }
        #endregion

        private async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                // A pull that arrives while a load is running is ignored.
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayout.Refreshing = true;
                    try
                    {
                        if (Utils.IsNetworkAvailable)
                        {
                            await LoadApi();
                        }
                        else
                        {
                            // Offline, the list is rebound from what the view model already holds,
                            // using the current search text, instead of fetching.
                            BindData();
                        }

                        // Clears the guard and stops the spinner once the load or rebind has
                        // returned.
                        refreshInProgress = false;
                        if (swipeRefreshLayout != null)
                            swipeRefreshLayout.Refreshing = false;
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
                // Two-step close: a tap with text clears it, which raises TextChanged and rebinds,
                // and a tap on an empty field hides the keyboard and the icon.
                if (string.IsNullOrEmpty(searchText.Text))
                {
                    Utils.HideKeyboard(searchText);
                    imgCloseSearch.Visibility = ViewStates.Gone;
                }
                else
                {
                    searchText.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs on every text change, including the programmatic clear from the close icon, and
        /// re-filters locally without any network call.
        /// </summary>
        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (GarteVel.Helpers.ModulePermission.Meeting.CanCreate)
                {
                    fabMeeting.ShowMenu(true);
                }

                // The close icon is shown on any change, even when the text becomes empty, until
                // the next close tap hides it.
                imgCloseSearch.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async System.Threading.Tasks.Task LoadApi()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // Removing before adding keeps a single retry handler no matter how many times
                    // the offline path runs.
                    lnrTapToRetry.Click -= LnrTapToRetry_Click;
                    lnrTapToRetry.Click += LnrTapToRetry_Click;
                }
                else
                {
                    rltNoInternet.Visibility = ViewStates.Gone;
                    // The flag tells the view model whether the screen belongs to an opportunity:
                    // OpportunityId 12 gives true, a missing extra (0) gives false.
                    await viewModel.LoadAPIAsync(contactName, _opportunityId > 0);
                    lnrLoader.Visibility = ViewStates.Gone;
                    BindData();
                }
            }
            catch (Exception ex)
            {
                // Hides the loader on failure so the spinner is not left running; no error panel
                // is shown.
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void LnrTapToRetry_Click(object sender1, EventArgs e1)
        {
            // The spinner is shown for a fixed 2 seconds, however long the load takes.
            progress_bar.Visibility = ViewStates.Visible;

            Action action = new Action(() =>
            {
                progress_bar.Visibility = ViewStates.Gone;
            });
            Handler handler = new Handler();
            handler.PostDelayed(action, 2000);
            // LoadApi is not awaited here; its exceptions are caught inside it.
            LoadApi();
        }

        private void BindData()
        {
            try
            {
                // Applies the current search text; FilterItems is read right after this call.
                viewModel.FilterData(searchText.Text);

                // With the null-conditional, a null FilterItems counts as empty and takes the
                // empty branch.
                if (viewModel.FilterItems?.Count > 0)
                {
                    // Meetings at 9:00 and 15:00 on the same day format to the same key under
                    // Utils.DateFormat, so both land in one group; GroupBy yields distinct keys,
                    // so ToDictionary cannot hit a duplicate.
                    _meetingDictionary = viewModel.FilterItems.GroupBy(x => x.StartDate.ToString(Utils.DateFormat)).ToDictionary(d => d.Key, d => d.Select(x => x).ToList());
                    _lstMeetting = new List<MeetingStickyItem>();
                    // Each item carries its group's key and items are added group by group, so
                    // meetings of one date stay together in the flat list.
                    foreach (var item in _meetingDictionary)
                    {
                        for (int i = 0; i < item.Value.Count; i++)
                        {
                            _lstMeetting.Add(new MeetingStickyItem { HeaderKey = item.Key, meetingitem = item.Value[i] });
                        }
                    }
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    swipeRefreshLayout.Visibility = ViewStates.Visible;
                    recyclerView.Visibility = ViewStates.Gone;
                    stickyMeeting.Visibility = ViewStates.Visible;
                    // The adapter is created once and then updated, so the list keeps the same
                    // adapter across searches and refreshes.
                    if (mettingStickyAdapter == null)
                    {
                        mettingStickyAdapter = new MeetingStickyAdapter(this, _lstMeetting);
                        stickyMeeting.Adapter = mettingStickyAdapter;
                    }
                    else
                    {
                        mettingStickyAdapter.UpdateItem(_lstMeetting);
                    }
                }
                else
                {
                    // The empty state also hides the swipe layout, so pull-to-refresh is
                    // unavailable until a search or resume brings back items.
                    lnrEmptyView.Visibility = ViewStates.Visible;
                    lnrLoader.Visibility = ViewStates.Gone;
                    swipeRefreshLayout.Visibility = ViewStates.Gone;
                    recyclerView.Visibility = ViewStates.Gone;
                    stickyMeeting.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Only the menu button is registered with this listener, so the clicked view is not
        /// inspected.
        /// </summary>
        public void OnClick(View v)
        {
            try
            {
                var intent = new Intent(this, typeof(CreateMeetingActivity));

                // SingleTop reuses the creation screen if an instance is already on top of the
                // stack.
                intent.AddFlags(ActivityFlags.SingleTop);
                if (IsMeetingName)
                {
                    // The title model JSON is read from this activity's own intent and
                    // re-serialized for the next screen; when both flags are set, the contact
                    // branch wins.
                    Models.BaseTitleModel baseTitle = JsonExtension.Deserialize<Models.BaseTitleModel>(Intent.GetStringExtra("IsMeetingName"));
                    intent.PutExtra("IsAddMeeting", JsonConvert.SerializeObject(baseTitle));
                    intent.PutExtra("IsCreateMeeting", true);
                }
                else if (IsPipelineName)
                {
                    Models.BaseTitleModel baseTitle = JsonExtension.Deserialize<Models.BaseTitleModel>(Intent.GetStringExtra("IsPipelineMeetingName"));
                    intent.PutExtra("IsPipelineMeetingName", JsonConvert.SerializeObject(baseTitle));
                    intent.PutExtra("IsCreatePipelineMeeting", true);
                }
                // Opportunity name and id are forwarded every time, even when the id is 0 and the
                // name is null.
                intent.PutExtra("OpportunityName", _opportunityName);
                intent.PutExtra("OpportunityId", _opportunityId);
                StartActivity(intent);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
