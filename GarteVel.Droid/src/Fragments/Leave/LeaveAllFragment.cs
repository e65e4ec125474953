/*
 * Shows one tab of leave requests inside LeaveActivity, reusing the invoice list layout and
 * holding its own LeaveViewModel. OnResume (only for the tab at position 1), pull-to-refresh and
 * tap-to-retry fetch data through LoadApi or LoadFilterApi. These call BindData, which filters the
 * view model's items by searchText and the activity's leaveFilters, then either fills a
 * LeaveAdapter or shows the empty view. Search input comes from the activity's shared search box,
 * whose TextChanged stores searchText and rebinds. Filters are edited in ContactFilterActivity,
 * launched by UpdateFilter, and read back in OnActivityResult into the activity's leaveFilters.
 * Along the way the loader, the no-internet panel, the tab strip and the list are shown and
 * hidden.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.Leave;
using GarteVel.ViewModels;
using Android.Support.V4.Content;
using GarteVel.Models.Response;
using GarteVel.Models;
using GarteVel.Helpers;
using Object = Java.Lang.Object;
using GarteVel.Droid.Activity.Leave;
using Newtonsoft.Json;

namespace GarteVel.Droid.Fragments.Leave
{
    /// <summary>
    /// Passes itself to LeaveAdapter as a click listener; OnClick opens the leave creation screen.
    /// </summary>
    public class LeaveAllFragment : BaseFragment, View.IOnClickListener
    {
        private LinearLayout lnrEmptyView, lnrListView;
        private LinearLayout lnrTapToRetry;
        private RecyclerView rcvLeave;
        private SwipeRefreshLayout swipeRefreshLayout;
        /// <summary>
        /// Blocks a new pull-to-refresh while one is still running.
        /// </summary>
        private bool refreshInProgress;
        /// <summary>
        /// Passed to both view model load calls.
        /// </summary>
        private bool _isMyTask;
        /// <summary>
        /// Reset in OnViewCreated, so the retry panel of each new view gets one Click handler from
        /// LoadApi.
        /// </summary>
        private bool _isRetryHooked;
        private LeaveAdapter leaveadapter;
        private EditText edtSearchView;
        private ImageView imgClose;
        private View viewTab;
        /// <summary>
        /// Request code used when starting the filter screen and matched in OnActivityResult.
        /// </summary>
        private const int leaveFilterViewCode = 1;

        LeaveActivity _leaveActivity;
        /// <summary>
        /// Tab index; only position 1 loads data in OnResume.
        /// </summary>
        private int _position;
        /// <summary>
        /// Latest text from the search box, applied by every BindData call.
        /// </summary>
        private string searchText = string.Empty;

        RelativeLayout rltNoInternet, rltLoader;
        ProgressBar progress_bar;
        public LeaveViewModel _leaveViewModel;
        /// <summary>
        /// Leaves _leaveActivity and _position unset; code that uses _leaveActivity needs the
        /// two-argument constructor.
        /// </summary>
        public LeaveAllFragment()
        {
        }
        public LeaveAllFragment(LeaveActivity leaveActivity, int position)
        {
            _leaveActivity = leaveActivity;
            _position = position;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {          
            // Reuses fragment_invoice, which is why the list is looked up by the rcvInvoice id.
            // The layout is inflated without a parent.
            View rootView = LayoutInflater.From(Activity).Inflate(Resource.Layout.fragment_invoice,null);
            return rootView;
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                base.OnViewCreated(view, savedInstanceState);

                rcvLeave = view.FindViewById<RecyclerView>(Resource.Id.rcvInvoice);
                lnrEmptyView = view.FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                lnrEmptyView.SetBackgroundColor(new Color(ContextCompat.GetColor(Activity, Resource.Color.backgroundDarkColor)));

                TextView txtDataNotAvailable = view.FindViewById<TextView>(Resource.Id.txtDataNotAvailable);
                TextView txtDataNotAvailableDescriptions = view.FindViewById<TextView>(Resource.Id.txtDataNotAvailableDescriptions);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                rltLoader.SetBackgroundColor(new Color(ContextCompat.GetColor(Activity, Resource.Color.backgroundDarkColor)));
                lnrListView = view.FindViewById<LinearLayout>(Resource.Id.lnrListView);
                swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
                swipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);
                rltNoInternet = view.FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = view.FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                _isRetryHooked = false;
                progress_bar = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);


                txtDataNotAvailable.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtDataNotAvailableDescriptions.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtDataNotAvailable.Text = Resources.GetString(Resource.String.lbl_noLeaveRequestFound);
                txtDataNotAvailableDescriptions.Text = Resources.GetString(Resource.String.lbl_noLeaveRequestFoundDesc);
                viewTab = view.FindViewById<View>(Resource.Id.viewTab);

                rcvLeave.SetLayoutManager(new LinearLayoutManager(Activity));

                // These views belong to the activity, not to this fragment's view, so they are
                // shared with the activity's other content.
                edtSearchView = Activity.FindViewById<EditText>(Resource.Id.edtSearchView);
                imgClose = Activity.FindViewById<ImageView>(Resource.Id.imgClose);
                ProgressBar progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                ImageView imgNoInternet = view.FindViewById<ImageView>(Resource.Id.imgNoInternet);
                imgNoInternet.SetColorFilter(Utils.TopNavBackgroundColor);


                _leaveViewModel = new LeaveViewModel();
                // Stores searchText before calling SearchLeaveList, since that method and BindData
                // read the field rather than the argument.
                edtSearchView.TextChanged += (object sender, TextChangedEventArgs e) =>
                {
                    searchText = ((EditText)sender).Text;
                    SearchLeaveList(((EditText)sender).Text);
                };
                // The floating button is shown, and hidden or shown on scroll, only when the user
                // may create leave requests.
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


        public override async void OnResume()
        {
            try
            {
                base.OnResume();
                _leaveViewModel.GetItems();
                // Chooses how to load. With filters active, it runs a filtered fetch. With cached
                // items, it shows them at once and refreshes in the background. With neither, it
                // shows the full-screen loader and waits for the fetch.
                if (_position == 1)
                {

                    if (_leaveActivity.leaveFilters.Count > 0)
                    {


                        await LoadFilterApi();
                    }
                    else if (_leaveViewModel.FilterAllLeaveItems != null && _leaveViewModel.FilterAllLeaveItems.Count > 0)
                    {

                        BindData();
                        // Not awaited, so OnResume goes on and attaches handlers while the fetch
                        // runs; the cached list stays on screen until LoadApi calls BindData.
                        LoadApi(false);
                    }
                    else
                    {


                        rltLoader.Visibility = ViewStates.Visible;
                        viewTab.Visibility = ViewStates.Gone;
                        await LoadApi();
                    }
                }
                // Attached after the awaited loads, so on a first load these handlers are hooked
                // only once loading finishes. OnPause removes them.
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
        private async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                // The flag and the spinner are set before the await, so another swipe during the
                // fetch does nothing.
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayout.Refreshing = true;
                    try
                    {
                        if (Utils.IsNetworkAvailable)
                        {
                            if (_leaveActivity.leaveFilters != null && _leaveActivity.leaveFilters.Count > 0)
                            {
                                await LoadFilterApi(false, APIGetType.PullToRefresh);
                            }
                            else
                            {
                                await LoadApi();
                            }

                        }
                        else
                        {
                            // Offline, the list is rebound from data already held in the view
                            // model.
                            BindData();
                        }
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

        /// <summary>
        /// Sends the current filters as JSON with the IsLeave flag. It starts through the activity
        /// with leaveFilterViewCode as the request code and slides in from the bottom.
        /// </summary>
        public void UpdateFilter()
        {
            try
            {

                var intent = new Intent(_leaveActivity, typeof(GarteVel.Droid.Activity.Contacts.ContactFilterActivity));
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
        /// If the box has text, the first tap clears it; the resulting TextChanged sees an empty
        /// searchText and hides this icon. A tap on an empty box hides the icon and the keyboard.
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

        private void SearchLeaveList(string text)
        {
            try
            {
                // Each keystroke shows the floating menu button again, which the scroll listener
                // may have hidden.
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

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                if (requestCode == leaveFilterViewCode)
                {
                    // Replaces the activity's filters with the list returned under "LeaveFilter".
                    // The filter icon shows the hover drawable while at least one filter is set.
                    _leaveActivity.leaveFilters = data.GetStringExtra("LeaveFilter").Deserialize<List<LeaveFilterType>>();

                    if (_leaveActivity.leaveFilters.Count > 0)
                    {
                        _leaveActivity.imgFilter.SetImageResource(Resource.Drawable.ic_filter_hover);
                    }
                    else
                    {
                        _leaveActivity.imgFilter.SetImageResource(Resource.Drawable.ic_filter);
                    }

                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Offline, it only rebinds local data. Online, it fetches with the activity's filters and
        /// then binds. On failure it dismisses the shared loading indicator.
        /// </summary>
        private async Task LoadFilterApi(bool showLoader = true, APIGetType getType = APIGetType.FirstTime)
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
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }
        /// <summary>
        /// Offline, it swaps the loader for the no-internet panel and wires tap-to-retry. Online,
        /// it fetches unfiltered data and hides the loader.
        /// </summary>
        private async Task LoadApi(bool showLoader = true, APIGetType getType = APIGetType.FirstTime)
        {

            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    viewTab.Visibility = ViewStates.Visible;
                    rltNoInternet.Visibility = ViewStates.Visible;

                    // The Click handler is added on the first offline attempt on this view only,
                    // so one tap starts one reload.
                    if (_isRetryHooked) return;
                    _isRetryHooked = true;
                    // A tap shows the small progress bar for 2000 ms, hiding it through a Handler
                    // whatever the outcome, and starts LoadApi again without awaiting it.
                    lnrTapToRetry.Click += (object sender1, EventArgs e1) =>
                    {
                        progress_bar.Visibility = ViewStates.Visible;
                        Action action = () =>
                        {
                            progress_bar.Visibility = ViewStates.Gone;
                        };
                        Handler handle = new Handler();
                        handle.PostDelayed(action, 2000);
                        LoadApi();
                    };
                    return;
                }
                // The panel is hidden before the fetch, so a retry that succeeds clears it.
                rltNoInternet.Visibility = ViewStates.Gone;
                await _leaveViewModel.LoadAPIAsync(_isMyTask);

                rltLoader.Visibility = ViewStates.Gone;
                viewTab.Visibility = ViewStates.Visible;
                // Binds only when no filters are set, so an unfiltered fetch does not replace the
                // list that LoadFilterApi produced.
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
        /// Rebuilds what is shown from the view model. With filters it uses FilterDataItems,
        /// otherwise FilterData, in both cases narrowed by searchText. The list or the empty view
        /// is then chosen from the count of FilterAllLeaveItems.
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
                    _leaveViewModel.FilterData(searchText);
                }
                if (_leaveViewModel.FilterAllLeaveItems.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    viewTab.Visibility = ViewStates.Visible;
                    lnrListView.Visibility = ViewStates.Visible;
                    // One adapter is kept for the fragment's life. Later binds pass it new items,
                    // and SetAdapter is called again only when the RecyclerView holds a different
                    // adapter, as after the view is recreated.
                    if (leaveadapter == null)
                    {
                        leaveadapter = new LeaveAdapter(Activity, _leaveViewModel.FilterAllLeaveItems, this);
                        rcvLeave.SetAdapter(leaveadapter);
                    }
                    else
                    {
                        leaveadapter.UpdateItem(_leaveViewModel.FilterAllLeaveItems, this);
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
            catch (Exception ex)
            {
                ex.LogException();
            }

        }
        /// <summary>
        /// Opens CreateLeaveActivity with ClearTop, so an existing instance higher in the task is
        /// brought forward, and plays the enter animation.
        /// </summary>
        public void OnClick(View v)
        {
            try
            {
                var intent = new Intent(Activity, typeof(CreateLeaveActivity)).AddFlags(ActivityFlags.ClearTop);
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
