using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.Contacts;
using GarteVel.Droid.Activity.Leave;
using GarteVel.Droid.Adapter.Leave;
using GarteVel.Helpers;
using GarteVel.ViewModels;
using Newtonsoft.Json;

namespace GarteVel.Droid.Fragments.Leave
{
    /// <summary>
    /// Fragment that lists leave entries in a RecyclerView and switches between loader, list, empty
    /// and no-internet panels. Data comes from a LeaveViewModel, and the active filters are read
    /// from the owning LeaveActivity.leaveFilters.
    /// </summary>
    public class LeaveFragment : BaseFragment, View.IOnClickListener
    {
        /// <summary>
        /// Panels whose visibility is toggled so that only the state that fits the current data and
        /// connectivity is shown.
        /// </summary>
        private LinearLayout lnrEmptyView, lnrListView, lnrTapToRetry;
        private RecyclerView rcvLeave;
        private SwipeRefreshLayout swipeRefreshLayout;
        /// <summary>
        /// Set while a pull-to-refresh load is running, so a second Refresh event that arrives
        /// before it finishes is ignored.
        /// </summary>
        bool refreshInProgress;
        LeaveAdapter leaveadapter;
        /// <summary>
        /// Passed to the view model loads. BindData only touches the list and empty views when this
        /// is true.
        /// </summary>
        private bool _isMyTask;
        /// <summary>
        /// Ensures the tap-to-retry Click handler is attached at most once per inflated view.
        /// OnViewCreated resets it because a new view's retry panel starts with no handler.
        /// </summary>
        private bool _isRetryHooked;
        private EditText edtSearchView;
        private ImageView imgClose;
        private View viewTab;
        /// <summary>
        /// Request code passed to StartActivityForResult in UpdateFilter and compared in
        /// OnActivityResult.
        /// </summary>
        const int leaveFilterViewCode = 1;
        /// <summary>
        /// Latest search box text, written by the TextChanged handler. BindData passes it to
        /// FilterDataItems only while filters are active.
        /// </summary>
        string searchText = string.Empty;
        LeaveActivity _leaveActivity;
        RelativeLayout rltNoInternet, rltLoader;
        private ProgressBar progress_bar;
        /// <summary>
        /// Only position 0 loads data in OnResume. Other positions still hook the refresh and close
        /// handlers.
        /// </summary>
        private int _position;
        public LeaveViewModel _leaveViewModel;

        /// <summary>
        /// The lifecycle methods below dereference _leaveActivity, so a working instance needs the
        /// constructor that receives the activity.
        /// </summary>
        public LeaveFragment()
        {
        }

        public LeaveFragment(LeaveActivity leaveActivity, bool isMyTask = false, int position = 0)
        {
            _isMyTask = isMyTask;
            _leaveActivity = leaveActivity;
            _position = position;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
           Bundle savedInstanceState)
        {
            // Inflates through the host Activity without a parent, so the container argument is
            // not used.
            View view = LayoutInflater.From(Activity)?.Inflate(Resource.Layout.fragment_leave, null);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                base.OnViewCreated(view, savedInstanceState);

                rcvLeave = view.FindViewById<RecyclerView>(Resource.Id.rcvLeave);
                lnrEmptyView = view.FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                lnrEmptyView.SetBackgroundColor(new Color(ContextCompat.GetColor(Activity, Resource.Color.background_material_light)));
                var tvHeader = view.FindViewById<TextView>(Resource.Id.tvHeader);
                var tvSvSubTitle = view.FindViewById<TextView>(Resource.Id.tvSvSubTitle);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                rltLoader.SetBackgroundColor(new Color(ContextCompat.GetColor(Activity, Resource.Color.background_material_light)));
                lnrListView = view.FindViewById<LinearLayout>(Resource.Id.lnrListView);
                swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
                swipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);
                rltNoInternet = view.FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = view.FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                // This view's retry panel has no Click handler yet, so LoadApi must attach one on
                // its first offline attempt.
                _isRetryHooked = false;
                progress_bar = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                tvHeader.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                tvSvSubTitle.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                tvHeader.Text = Resources.GetString(Resource.String.emp_no_leave);
                tvSvSubTitle.Text = Resources.GetString(Resource.String.emp_create_leave);
                viewTab = view.FindViewById<View>(Resource.Id.viewTab);
                rcvLeave.SetLayoutManager(new LinearLayoutManager(Activity));

                // The search field and close icon are looked up on the host activity's layout, not
                // on this fragment's view, so they are shared with the activity.
                edtSearchView = Activity.FindViewById<EditText>(Resource.Id.searchView);
                imgClose = Activity.FindViewById<ImageView>(Resource.Id.imgClose);
                ProgressBar progView = view.FindViewById<ProgressBar>(Resource.Id.progView);
                progView.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                ImageView imgBack = view.FindViewById<ImageView>(Resource.Id.imgBack);
                imgBack.SetColorFilter(Utils.TopNavBackgroundColor);

                _leaveViewModel = new LeaveViewModel();

                // Every keystroke stores the text first and then rebinds. SearchLeaveList reads
                // the searchText field, not its argument, so this order matters.
                edtSearchView.TextChanged += (sender, e) =>
                {
                    searchText = (sender as EditText).Text;
                    SearchLeaveList((sender as EditText).Text);
                };

                // The floating button is shown and wired to list scrolling only when the user may
                // create leave. Otherwise it is hidden.
                if (ModulePermission.Leave.CanCreate)
                {
                    _leaveActivity.fabLeave.Visibility = ViewStates.Visible;
                    rcvLeave.AddOnScrollListener(new ScrollFabMenu(_leaveActivity.fabLeave));
                }
                else
                {
                    _leaveActivity.fabLeave.Visibility = ViewStates.Gone;
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The view model is refreshed from its local store first, so the branch below sees cached
        /// items. With filters set, the filtered API is awaited. With cached items, the list is
        /// bound at once and a background reload runs without being awaited. With neither, the
        /// loader is shown and the full load is awaited.
        /// </summary>
        public override async void OnResume()
        {
            try
            {
                base.OnResume();
                _leaveViewModel.GetItems();

                if (_position == 0)
                {
                    if (_leaveActivity.leaveFilters.Count > 0)
                    {
                        await LoadFilterApi();
                    }
                    else if (_leaveViewModel.FilterMyLeaveItems != null && _leaveViewModel.FilterMyLeaveItems.Count > 0)
                    {
                        BindData();
                        LoadApi(false);
                    }
                    else
                    {
                        rltLoader.Visibility = ViewStates.Visible;
                        viewTab.Visibility = ViewStates.Gone;
                        await LoadApi();
                    }
                }

                // These subscriptions run only after any awaited load finishes. OnPause removes
                // them so repeated resumes don't stack duplicate handlers.
                swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
                imgClose.Click += ImgClose_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnPause()
        {
            try
            {
                base.OnPause();
                swipeRefreshLayout.Refresh -= SwipeRefreshLayout_Refresh;
                imgClose.Click -= ImgClose_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Refresh handler that shows the spinner, reloads filtered or unfiltered data when online,
        /// and rebinds cached data when offline. It then clears the flag and the spinner.
        /// </summary>
        private async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayout.Refreshing = true;
                    try
                    {
                        if (Utils.IsNetworkAvailable)
                        {
                            // The null check here guards only this branch. LoadFilterApi itself
                            // passes the filter list straight to the view model.
                            if (_leaveActivity.leaveFilters != null && _leaveActivity.leaveFilters.Count > 0)
                            {
                                await LoadFilterApi(false, APIGetType.PullToRefresh);
                            }
                            else
                            {
                                await LoadApi(true, APIGetType.PullToRefresh);
                            }
                        }
                        else
                        {
                            BindData();
                        }

                        refreshInProgress = false;

                        if (swipeRefreshLayout != null)
                        {
                            swipeRefreshLayout.Refreshing = false;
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
        /// Opens the shared contact filter screen in leave mode and sends the current filters as
        /// JSON under "LeaveFilter". SingleTop reuses that activity if it is already on top of the
        /// task.
        /// </summary>
        public void UpdateFilter()
        {
            try
            {
                var intent = new Intent(_leaveActivity, typeof(ContactFilterActivity));
                intent.PutExtra("IsLeave", true);
                intent.PutExtra("LeaveFilter", JsonConvert.SerializeObject(_leaveActivity.leaveFilters));
                intent.AddFlags(ActivityFlags.SingleTop);
                _leaveActivity.StartActivityForResult(intent, leaveFilterViewCode);
                Utils.EnterBottomAnim(_leaveActivity);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The close icon acts in two steps. With text present it clears the field, which fires
        /// TextChanged, and SearchLeaveList then hides the icon because searchText is empty. With
        /// the field already empty it hides the icon and the keyboard.
        /// </summary>
        private void ImgClose_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(edtSearchView.Text))
                {
                    imgClose.Visibility = ViewStates.Gone;
                    Utils.HideKeyboard(edtSearchView);
                }
                else
                {
                    edtSearchView.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Re-shows the floating button, shows the close icon only while there is search text, and
        /// rebinds the list.
        /// </summary>
        private void SearchLeaveList(string text)
        {
            try
            {
                if (ModulePermission.Leave.CanCreate)
                {
                    _leaveActivity.fabLeave.ShowMenuButton(true);
                }

                if (string.IsNullOrEmpty(searchText))
                {
                    imgClose.Visibility = ViewStates.Gone;
                }
                else
                {
                    imgClose.Visibility = ViewStates.Visible;
                }

                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the activity's filter list with the one returned as JSON under "LeaveFilter"
        /// and switches the filter icon. For example, two returned filters give Count 2 and
        /// filter_on, and an empty list gives filter_off. This method does not reload data.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);

                if (requestCode == leaveFilterViewCode)
                {
                    _leaveActivity.leaveFilters = data.GetStringExtra("LeaveFilter").Deserialize<List<LeaveFilterType>>();
                    if (_leaveActivity.leaveFilters.Count > 0)
                    {
                        _leaveActivity.imgFilter.SetImageResource(Resource.Mipmap.filter_on);
                    }
                    else
                    {
                        _leaveActivity.imgFilter.SetImageResource(Resource.Mipmap.filter_off);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Asks the view model for items matching the activity's filters, then binds them. Offline,
        /// it skips the request and binds whatever is already stored.
        /// </summary>
        private async Task LoadFilterApi(bool showLoader = true, APIGetType getType = APIGetType.PullToRefresh)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    BindData();
                    return;
                }

                await _leaveViewModel.LoadFilterAPIAsync(_leaveActivity.leaveFilters, _isMyTask);
                BindData();
            }
            catch (Exception ex)
            {
                // Dismisses the shared loading indicator so it is not left on screen after a
                // failed filtered load.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Full load. Offline, it replaces the loader with the no-internet panel and returns
        /// without binding. Online, it hides that panel, awaits the view model load, restores the
        /// tab view and binds.
        /// </summary>
        private async Task LoadApi(bool showLoader = true, APIGetType getType = APIGetType.PullToRefresh)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    viewTab.Visibility = ViewStates.Visible;
                    rltNoInternet.Visibility = ViewStates.Visible;

                    // The Click handler is added on the first offline attempt on this view only.
                    if (_isRetryHooked) return;
                    _isRetryHooked = true;
                    lnrTapToRetry.Click += (object sender1, EventArgs e1) =>
                    {
                        // Each tap shows the small progress bar for a fixed 2000 ms, independent
                        // of how long the reload takes, and starts LoadApi again without awaiting
                        // it.
                        progress_bar.Visibility = ViewStates.Visible;

                        void action()
                        {
                            progress_bar.Visibility = ViewStates.Gone;
                        }

                        Android.OS.Handler handler = new Android.OS.Handler();
                        handler.PostDelayed(action, 2000);
                        LoadApi();
                    };

                    return;
                }

                rltNoInternet.Visibility = ViewStates.Gone;
                await _leaveViewModel.LoadAPIAsync(_isMyTask);

                rltLoader.Visibility = ViewStates.Gone;
                viewTab.Visibility = ViewStates.Visible;
                // While filters are active the unfiltered result is not bound. The filtered list
                // comes from LoadFilterApi instead.
                if (_leaveActivity.leaveFilters.Count == 0)
                {
                    BindData();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Reloads items from the view model and applies filtering. With filters active, searchText
        /// is passed to FilterDataItems. Without filters, FilterData gets an empty string, so the
        /// search text has no effect in that case.
        /// </summary>
        public void BindData()
        {
            try
            {
                _leaveViewModel.GetItems();

                if (_leaveActivity.leaveFilters.Count > 0)
                {
                    _leaveViewModel.FilterDataItems(searchText);
                }
                else
                {
                    _leaveViewModel.FilterData("");
                }

                // Only the "my" list is shown. With _isMyTask false, the data is filtered but no
                // views change.
                if (_isMyTask)
                {
                    if (_leaveViewModel.FilterMyLeaveItems.Count > 0)
                    {
                        lnrEmptyView.Visibility = ViewStates.Gone;
                        viewTab.Visibility = ViewStates.Visible;

                        lnrListView.Visibility = ViewStates.Visible;

                        // The adapter is created once and later given new items through
                        // UpdateItem. It is set on the RecyclerView again only if the view
                        // currently holds a different adapter, for example after the view was
                        // recreated.
                        if (leaveadapter == null)
                        {
                            leaveadapter = new LeaveAdapter(Activity, _leaveViewModel.FilterMyLeaveItems, this);
                            rcvLeave.SetAdapter(leaveadapter);
                        }
                        else
                        {
                            leaveadapter.UpdateItem(_leaveViewModel.FilterMyLeaveItems, this);
                            if (rcvLeave.GetAdapter() != leaveadapter)
                                rcvLeave.SetAdapter(leaveadapter);
                        }
                    }
                    else
                    {
                        lnrEmptyView.Visibility = ViewStates.Visible;
                        lnrListView.Visibility = ViewStates.Gone;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Click handling opens the create-leave screen. ClearTop removes any activities above an
        /// existing instance of it in the task.
        /// </summary>
        public void OnClick(View v)
        {
            try
            {
                Intent intent = new Intent(Activity, typeof(CreateLeaveActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                Utils.EnterAnim(Activity);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
