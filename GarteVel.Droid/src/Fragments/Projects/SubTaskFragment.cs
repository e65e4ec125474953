/*
 * Shows the tasks of one project as a list that the user can filter by search text and by a kanban
 * state picked from the host TaskActivity's popup menu. OnViewCreated reads the project id, wires
 * the views, creates a SubTaskViewModel and awaits LoadApi. LoadApi fetches through the view model
 * when the network is up, or shows a tap-to-retry panel when it is not. Every search change, menu
 * pick, refresh and successful load ends in BindData. BindData filters the view model's items,
 * feeds the shared TaskAdapter and stores the lists that OnItemClick indexes by position.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidSwipeLayout.Adapters;
using AndroidSwipeLayout.Util;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Android.Support.V4.Widget.SwipeRefreshLayout;
using _Android = global::Android;
using AlertDialog = Android.App.AlertDialog;
using Android.Support.V7.App;
using Android.Graphics.Drawables;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using GarteVel.Droid.Fragments.Projects;

namespace GarteVel.Droid.Fragments.Projects
{
    public class SubTaskFragment : BaseFragment, PopupMenu.IOnMenuItemClickListener, _Android.Widget.AdapterView.IOnItemClickListener
    {
        #region Declaration
    
        private LinearLayout lnrEmptyView;
        private LinearLayout lnrLoader;
        private LinearLayout lnrListView;
        private LinearLayout lnrTapToRetry;
        /// <summary>
        /// Kept so LoadApi can detach the previous retry handler before attaching a new one.
        /// </summary>
        private EventHandler tapToRetryHandler;
        private ListView lstTask;
        private _Android.Support.V4.Widget.SwipeRefreshLayout swipeRefreshLayout;
        /// <summary>
        /// Stops a second swipe refresh from starting while one is still running.
        /// </summary>
        private bool refreshInProgress = false;
        private bool _isMyTask = false;
        List<TaskModel> _lstSubTask;
        int _projectId;
        private TaskAdapter taskadapter;
        private TaskActivity _taskActivity;
        private EditText edtSearchView;
        private ImageView imgClose;
        View viewTab;
        /// <summary>
        /// Last text typed in the search box; every BindData passes it to FilterData.
        /// </summary>
        private string searachText;
        /// <summary>
        /// Chosen through OnMenuItemClick; All shows tasks in any state.
        /// </summary>
        private KanbanState kanbanState = KanbanState.All;
        /// <summary>
        /// Each holds the list BindData last produced for that mode, so OnItemClick can map a row
        /// position to a task.
        /// </summary>
        private List<TaskModel> _lstMytask, _lstKanbanNormal, _lstKenbanDone;
        RelativeLayout rltNoInternet;
        ProgressBar progress_bar;
        public SubTaskViewModel _subTaskViewModel;
        #endregion

        #region Constructor
        /// <summary>
        /// Used when Android recreates the fragment; the project id and flag then come from
        /// Arguments in OnViewCreated.
        /// </summary>
        public SubTaskFragment()
        {
        }

        /// <summary>
        /// The host TaskActivity is passed in directly because the fragment uses its popup menu and
        /// floating action button. The project id and my-task flag are also kept in Arguments, so
        /// a fragment rebuilt by the system restores them and takes its TaskActivity from the host.
        /// </summary>
        public SubTaskFragment(int projectId, TaskActivity taskActivity, bool isMyTask = false)
        {
            _projectId = projectId;
            _isMyTask = isMyTask;
            _taskActivity = taskActivity;
            Bundle args = new Bundle();
            args.PutInt("projectId", projectId);
            args.PutBoolean("isMyTask", isMyTask);
            Arguments = args;
        }

        #endregion

        #region "Override Methods"
        public override _Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated without a parent, so the container argument plays no part.
            View rootView = LayoutInflater.From(Activity).Inflate(Resource.Layout.home_task_list_row, null);
            return rootView;
        }

        public override async void OnViewCreated(_Android.Views.View view, Bundle savedInstanceState)
        {
            try
            {
                base.OnViewCreated(view, savedInstanceState);
                // Arguments take priority over the constructor fields, so a recreated fragment
                // gets the same project and my-task flag.
                if (Arguments != null)
                {
                    _projectId = Arguments.GetInt("projectId");
                    _isMyTask = Arguments.GetBoolean("isMyTask");
                }
                // The current host activity is preferred; the constructor's TaskActivity is used
                // only if the host is not a TaskActivity.
                _taskActivity = Activity as TaskActivity ?? _taskActivity;
                lstTask = view.FindViewById<ListView>(Resource.Id.lstTask);
                lnrEmptyView = view.FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                TextView lblNoDataFound = view.FindViewById<TextView>(Resource.Id.lblNoDataFound);
                TextView lblNoDataFoundMessage = view.FindViewById<TextView>(Resource.Id.lblNoDataFoundMessage);
                lnrLoader = view.FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                lnrListView = view.FindViewById<LinearLayout>(Resource.Id.lnrListView);
                swipeRefreshLayout = view.FindViewById<_Android.Support.V4.Widget.SwipeRefreshLayout>(Resource.Id.lstTaskRefresher);
                swipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);
                lblNoDataFound.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                lblNoDataFoundMessage.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                lblNoDataFound.Text = Resources.GetString(Resource.String.lbl_no_list_items);
                lblNoDataFoundMessage.Visibility = _Android.Views.ViewStates.Gone; ;
                viewTab = view.FindViewById(Resource.Id.viewTab);
                lstTask.OnItemClickListener = this;
                // The search box and close icon are looked up in the host activity, not in this
                // fragment's view.
                edtSearchView = Activity.FindViewById<EditText>(Resource.Id.txt_search);
                imgClose = Activity.FindViewById<ImageView>(Resource.Id.imgClose);
                rltNoInternet = view.FindViewById<RelativeLayout>(Resource.Id.rlt_NoInternet);
                lnrTapToRetry = view.FindViewById<LinearLayout>(Resource.Id.lnr_tap_to_retry);
                progress_bar = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                ProgressBar progressbar = view.FindViewById<ProgressBar>(Resource.Id.progressbarLoader);
                progressbar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                // RefId must be set before LoadApi, because the view model loads by it.
                _subTaskViewModel = new SubTaskViewModel();
                _subTaskViewModel.RefId = _projectId;
                // The loader shows and the tab stays hidden until LoadApi hides the loader, which
                // it does offline, after success and after an exception.
                lnrLoader.Visibility = ViewStates.Visible;
                viewTab.Visibility = ViewStates.Gone;
                await LoadApi();
                // Each change stores the text first, because BindData reads the field, not the
                // argument.
                edtSearchView.TextChanged += (sender, e) =>
                {
                    searachText = ((EditText)sender).Text;
                    SearchTaskList(((EditText)sender).Text);
                };

                // Popup menu clicks are routed to OnMenuItemClick, which changes kanbanState.
                _taskActivity.menu.SetOnMenuItemClickListener(this);
                // Without create permission the floating button is hidden and no scroll handler is
                // attached.
                if (ModulePermission.ProjectTask.CanCreate)
                {
                    _taskActivity.fabTask.Visibility = ViewStates.Visible;
                    lstTask.Scroll += (o, e) =>
                    {
                        Utils.ListScroll(lstTask, _taskActivity.fabTask);
                    };
                }
                else
                    _taskActivity.fabTask.Visibility = ViewStates.Gone;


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
                // Clearing the text raises TextChanged, which rebinds the list with an empty
                // search; an already empty box is left alone.
                if (!string.IsNullOrEmpty(edtSearchView.Text))
                {
                    edtSearchView.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // The load is started without awaiting, so OnResume returns before the data
                // arrives.
                LoadApi();
                // These handlers are paired with the removals in OnPause.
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

        #endregion

        #region "Event method"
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
                        // Offline, the list is rebound from whatever the view model already holds
                        // instead of calling LoadApi.
                        if (Utils.IsNetworkAvailable)
                            await LoadApi();
                        else
                            BindData();

                        // The flag and spinner are cleared after the load or rebind finishes
                        // without throwing.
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

        #endregion

        #region operation

        /// <summary>
        /// Offline, it shows the no-internet panel and arms the retry tap, then returns without
        /// loading. Online, it hides the panel, awaits LoadAPIAsync and then hides the loader and
        /// binds.
        /// </summary>
        public async Task LoadApi()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    viewTab.Visibility = ViewStates.Visible;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // The previous handler is removed before a new one is added to the retry panel,
                    // so one tap calls LoadApi once.
                    lnrTapToRetry.Click -= tapToRetryHandler;
                    lnrTapToRetry.Click += tapToRetryHandler = (object sender1, EventArgs e1) =>
                    {
                        // The retry progress bar is hidden by a timer 2000 ms later, independent
                        // of when the new LoadApi call finishes.
                        progress_bar.Visibility = ViewStates.Visible;
                        Action myAction = () =>
                        {
                            progress_bar.Visibility = ViewStates.Gone;
                        };
                        var handler = new _Android.OS.Handler();
                        handler.PostDelayed(myAction, 2000);
                        // A retry that is still offline re-arms the same panel through this
                        // branch.
                        LoadApi();
                    };
                    return;
                }
                rltNoInternet.Visibility = ViewStates.Gone;
                await _subTaskViewModel.LoadAPIAsync();
                lnrLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {

                // On failure, the loader is hidden and the tab shown, so the screen does not stay
                // on the spinner.
                lnrLoader.Visibility = ViewStates.Gone;
                viewTab.Visibility = ViewStates.Visible;
                ex.LogException();
            }
        }

        public void BindData()
        {
            try
            {
                // FilterData gets both the search text and the state, and its result is read back
                // from FilterItems.
                _subTaskViewModel.FilterData(searachText, kanbanState);

                _lstSubTask = _subTaskViewModel.FilterItems;
                // Normal and Done filter once more on KanbanState and store the result. For
                // example, in Done with 5 items of which 2 are Done, _lstSubTask, _lstKenbanDone
                // and _lstMytask all end up as those 2. All keeps FilterItems unchanged.
                switch (kanbanState)
                {
                    case KanbanState.Normal:
                        _lstSubTask = _lstSubTask.Where(x => x.KanbanState == KanbanState.Normal).ToList();
                        _lstKanbanNormal = _lstSubTask;
                        break;
                    case KanbanState.Done:
                        _lstSubTask = _lstSubTask.Where(x => x.KanbanState == KanbanState.Done).ToList();
                        _lstKenbanDone = _lstSubTask;
                        break;
                }
                _lstMytask = _lstSubTask;


                // A null or empty list both fail this test and show the empty view.
                if (_lstSubTask?.Count > 0)
                {
                    lnrListView.Visibility = ViewStates.Visible;
                    viewTab.Visibility = ViewStates.Visible;
                    lstTask.Visibility = ViewStates.Visible;
                    lnrEmptyView.Visibility = ViewStates.Gone;

                    // The adapter is created once and then refilled through UpdateItem, so the
                    // list view keeps the same adapter.
                    if (taskadapter == null)
                    {
                        taskadapter = new TaskAdapter(Activity, _lstSubTask, this);
                        lstTask.Adapter = taskadapter;
                    }
                    else
                    {
                        taskadapter.UpdateItem(_lstSubTask, this);
                    }
                    // Mode is reassigned on every bind with data, whether the adapter is new or
                    // reused.
                    taskadapter.Mode = Attributes.Mode.Single;
                }
                else
                {
                    lnrEmptyView.Visibility = ViewStates.Visible;
                    lnrListView.Visibility = ViewStates.Gone;
                    lstTask.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Filtering uses the searachText field, which the TextChanged handler sets just before
        /// calling this.
        /// </summary>
        public void SearchTaskList(string searachText)
        {
            try
            {

                if (ModulePermission.ProjectTask.CanCreate)
                    _taskActivity.fabTask.ShowMenuButton(true);
                this.BindData();


            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The row position indexes the list stored for the current mode. The checks run in order:
        /// Done, then Normal, then the my-task flag, then All. So a my-task fragment in All reads
        /// _lstMytask. The chosen task's Id goes to TaskDetailsActivity as the "Task" extra.
        /// </summary>
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            try
            {
                var intent = new Intent(Activity, typeof(TaskDetailsActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                if (kanbanState == KanbanState.Done)
                {
                    intent.PutExtra("Task", _lstKenbanDone[position].Id);
                }
                else if (kanbanState == KanbanState.Normal)
                {
                    intent.PutExtra("Task", _lstKanbanNormal[position].Id);
                }
                else if (_isMyTask)
                {
                    intent.PutExtra("Task", _lstMytask[position].Id);
                }
                else if (kanbanState == KanbanState.All)
                {
                    intent.PutExtra("Task", _lstSubTask[position].Id);
                }
                StartActivity(intent);
                // The entry animation is applied after the new activity is started.
                Utils.EnterAnim(Activity);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        #endregion

        #region PopupMenu
        /// <summary>
        /// Only the three state items are handled: each sets kanbanState, rebinds and returns true.
        /// Other items return false without rebinding.
        /// </summary>
        public bool OnMenuItemClick(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.nav_donetask:
                    kanbanState = KanbanState.Done;
                    break;
                case Resource.Id.nav_alltask:
                    kanbanState = KanbanState.All;
                    break;
                case Resource.Id.nav_todotask:
                    kanbanState = KanbanState.Normal;
                    break;
                default:
                    return false;
            }
            BindData();
            return true;
        }
        #endregion

    }
}
