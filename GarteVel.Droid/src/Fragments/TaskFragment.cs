/*
 * Shows the tasks of one project, or only the user's own tasks, in a paged, searchable and
 * filterable list inside TaskActivity. OnViewCreated wires the views, the search box and menu
 * owned by the host activity, and an endless-scroll listener. OnResume either loads the first page
 * or rebinds cached items and then refreshes. LoadApi fetches pages of 20 through TaskViewModel at
 * offset previousCount and then calls BindData. BindData filters the view model by search text,
 * kanban state and the my-task flag, and pushes the result into a TaskAdapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Helper;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.ViewModels;
using Java.Lang;
using Square.Picasso;

namespace GarteVel.Droid.Fragments
{
    public class TaskFragment : BaseFragment, AdapterView.IOnItemClickListener
    {
        LinearLayout lnrEmptyView, lnrLoader, lnrListView, lnrTapToRetry;
        EventHandler tapToRetryHandler;
        ListView lstTask;
        SwipeRefreshLayout swipeRefreshLayout;
        /// <summary>
        /// Set while a pull-to-refresh load runs, so a second Refresh event arriving in that time
        /// is ignored.
        /// </summary>
        bool refreshInProgress = false;
        bool _isMyTask;
        int _projectId;
        TaskAdapter taskadapter;
        TaskActivity _taskActivity;
        EditText edtSearchView;
        ImageView imgClose;
        View viewTab;
        string searchText;
        /// <summary>
        /// Kanban filter chosen from the host activity's menu and passed to every FilterData call
        /// in BindData; it starts at All.
        /// </summary>
        KanbanState kanbanState = KanbanState.All;
        /// <summary>
        /// _lstTask is the list handed to the adapter and indexed by OnItemClick; it can hold one
        /// more entry than FilterItems because of the blank row BindData may append.
        /// </summary>
        List<TaskModel> _lstTask,_lstMytask;
        RelativeLayout rltNoInternet;
        ProgressBar progress_bar;
        public TaskViewModel _taskViewModel;
        EndlessScrollListener endlessScrollListener;
        /// <summary>
        /// Offset for the next page request, taken from the raw Items count after the last load;
        /// for example, it is 20 after a first full page, so the next request starts at 20.
        /// </summary>
        public int previousCount;
        /// <summary>
        /// Items count recorded at the end of the last BindData, compared with previousCount to
        /// tell whether a load added items since then.
        /// </summary>
        int _currentCount;
        public TaskFragment()
        {
        }

        /// <summary>
        /// The project id and my-task flag are also kept in Arguments, so a fragment rebuilt by
        /// the system restores them and takes its TaskActivity from the host activity.
        /// </summary>
        public TaskFragment(int projectId, TaskActivity taskActivity, bool isMyTask = false)
        {
            _projectId = projectId;
            _isMyTask = isMyTask;
            _taskActivity = taskActivity;
            Bundle args = new Bundle();
            args.PutInt("projectId", projectId);
            args.PutBoolean("isMyTask", isMyTask);
            Arguments = args;
        }

        #region Create,Resume,Destroy
        /// <summary>
        /// The layout is inflated without a parent, so the returned view is not attached to
        /// container here.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return LayoutInflater.From(Activity).Inflate(Resource.Layout.taskfragment, null);
        }

        /// <summary>
        /// All view lookups and event wiring sit inside one try, so a lookup that throws leaves the
        /// later fields unset and is only logged.
        /// </summary>
        public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
        {
            try
            {
                base.OnViewCreated(view, savedInstanceState);
                // Values from Arguments replace the constructor values, which a fragment recreated
                // by the system does not have.
                if (Arguments != null)
                {
                    _projectId = Arguments.GetInt("projectId");
                    _isMyTask = Arguments.GetBoolean("isMyTask");
                }
                _taskActivity = Activity as TaskActivity ?? _taskActivity;
                lstTask = view.FindViewById<ListView>(Resource.Id.lstTask);
                lnrEmptyView = view.FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                TextView txtEmptyTittle = view.FindViewById<TextView>(Resource.Id.txtEmptyTittle);
                TextView txtemptymessage = view.FindViewById<TextView>(Resource.Id.txtemptymessage);
                lnrLoader = view.FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                lnrListView = view.FindViewById<LinearLayout>(Resource.Id.lnrListView);
                swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout1);
                swipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);
                rltNoInternet = view.FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = view.FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = view.FindViewById<ProgressBar>(Resource.Id.progress_bar_retry);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                txtEmptyTittle.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtemptymessage.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmptyTittle.Text = Resources.GetString(Resource.String.No_record_found);
                txtemptymessage.Text = Resources.GetString(Resource.String.No_record_found_subtittle);
                viewTab = view.FindViewById<View>(Resource.Id.viewTab);
                lstTask.OnItemClickListener = this;
                // The search box and its clear icon belong to the host activity's layout rather
                // than this fragment's view, so they are looked up on Activity.
                edtSearchView = Activity.FindViewById<EditText>(Resource.Id.edSearchView);
                imgClose = Activity.FindViewById<ImageView>(Resource.Id.imgClose);

                ProgressBar progressBar = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                ImageView imgNoInternet = view.FindViewById<ImageView>(Resource.Id.imgNoInternet);
                imgNoInternet.SetColorFilter(Utils.TopNavBackgroundColor);
                // A new view model is created for each view and tied to the project through RefId;
                // it is filtered once with no search text and All before any load runs.
                _taskViewModel = new TaskViewModel();
                _taskViewModel.RefId = _projectId;
                _taskViewModel.FilterData(string.Empty,KanbanState.All,true);

                // searchText is stored before the search runs because BindData reads this field,
                // not the argument passed to SearchTaskList.
                edtSearchView.TextChanged += delegate (object sender, Android.Text.TextChangedEventArgs e)
                 {
                     searchText = ((EditText)sender).Text;
                     SearchTaskList(((EditText)sender).Text);
                 };
                _taskActivity.menu.MenuItemClick += Menu_MenuItemClick;

                // The add button is shown only when the user may create project tasks, and only
                // then does list scrolling drive its show and hide through Utils.ListScroll.
                if (ModulePermission.ProjectTask.CanCreate)
                {
                    _taskActivity.fabTask.Visibility = ViewStates.Visible;
                    lstTask.Scroll += delegate (object o, AbsListView.ScrollEventArgs e)
                    {
                        Utils.ListScroll(lstTask, _taskActivity.fabTask);
                    };
                }
                else
                {
                    _taskActivity.fabTask.Visibility = ViewStates.Gone;
                }

                // Reaching the end of the list raises LoadMore, which fetches the next page.
                endlessScrollListener = new EndlessScrollListener(lstTask, swipeRefreshLayout, Activity);
                lstTask.SetOnScrollListener(endlessScrollListener);
                endlessScrollListener.LoadMore += delegate (int obj)
                {
                    LoadMore();
                };
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// On a first visit (no filtered items) the full-screen loader is shown and the first page
        /// is awaited; on a later resume the cached items are rebound at once and a refresh runs
        /// without being awaited.
        /// </summary>
        public override async void OnResume()
        {
            try
            {
                base.OnResume();
                if (_taskViewModel.FilterItems.Count == 0)
                {
                    lnrLoader.Visibility = ViewStates.Visible;
                    viewTab.Visibility = ViewStates.Gone;
                    await LoadApi(true);
                }
                else
                {
                    // previousCount is reset to the current item count, so the refresh below asks
                    // for the page after the cached items.
                    previousCount = _taskViewModel.Items.Count;
                    BindData();
                    // The first argument is true only when the item count changed since the last
                    // bind; for example, 40 items now after binding 20 gives true.
                    LoadApi(previousCount != _currentCount?true:false);
                }

                // Attached on each resume and removed in OnPause, which keeps one subscription per
                // handler while the fragment is visible.
                swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
                imgClose.Click += ImgClose_Click;
                (Activity as TaskActivity).DeletedCompleted += DeletedBindData;
            }
            catch (System.Exception ex)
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
                (Activity as TaskActivity).DeletedCompleted -= DeletedBindData;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Raised by TaskActivity after a delete; reloads through LoadApi as a first-time request
        /// at the current previousCount offset.
        /// </summary>
        private async void DeletedBindData()
        {
            try
            {
                await LoadApi(true);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Two-step clear: a tap while text is present empties it, which fires TextChanged and
        /// rebinds the full list; a tap on an empty box hides the icon and the keyboard.
        /// </summary>
        void ImgClose_Click(object sender, EventArgs e)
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
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Online, this reloads as a pull-to-refresh request; offline, it rebinds whatever the view
        /// model already holds. Either way, the spinner is stopped and the flag cleared afterwards.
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
                            await LoadApi(false, APIGetType.PullToRefresh);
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
                    catch (System.Exception ex)
                    {
                        ex.LogException();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Method

        /// <summary>
        /// On each outcome, including an exception, the full-screen loader is hidden and the tab
        /// row is shown.
        /// </summary>
        async Task LoadApi(bool showLoader = true, APIGetType aPIGetType = APIGetType.FirstTime)
        {
            try
            {
                // Offline, the no-internet panel is shown with a tap-to-retry action instead of
                // loading.
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    viewTab.Visibility = ViewStates.Visible;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // The previous click handler is removed before a new one is added, so one tap
                    // starts a single retry.
                    lnrTapToRetry.Click -= tapToRetryHandler;
                    lnrTapToRetry.Click += tapToRetryHandler = (sender1, e1) =>
                    {
                        // The retry spinner is shown for a fixed 2000 ms through a Handler,
                        // however long the retried load takes, and the retry keeps the original
                        // request type.
                        progress_bar.Visibility = ViewStates.Visible;
                        Action action = () =>
                        {
                            progress_bar.Visibility = ViewStates.Gone;
                        };
                        Android.OS.Handler handler = new Android.OS.Handler();
                        handler.PostDelayed(action, 2000);
                        LoadApi(true,aPIGetType);
                    };
                }
                else
                {
                    rltNoInternet.Visibility = ViewStates.Gone;
                    // Items are gathered from the view model, then 20 more are requested starting
                    // at previousCount; the result is filtered and bound below.
                    _taskViewModel.GetItems();
                    await _taskViewModel.LoadAPIAsync(20, previousCount, aPIGetType);
                    lnrLoader.Visibility = ViewStates.Gone;
                    viewTab.Visibility = ViewStates.Visible;
                    // The next page offset becomes the raw item count.
                    previousCount = _taskViewModel.Items.Count;
                    BindData();
                }
            }
            catch (System.Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                viewTab.Visibility = ViewStates.Visible;
                ex.LogException();
            }
        }

        /// <summary>
        /// Called from the endless-scroll listener; requests the next page at the current
        /// previousCount offset.
        /// </summary>
        public async void LoadMore()
        {
            try
            {
                await LoadApi(true, APIGetType.LoadMore);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Rebuilds the adapter list from the view model in order: filter by searchText,
        /// kanbanState and _isMyTask, possibly append a blank row, then show either the list or the
        /// empty view. It ends by recording _currentCount.
        /// </summary>
        public void BindData(APIGetType getType = APIGetType.FirstTime)
        {
            try
            {
                _taskViewModel.GetItems();
                _taskViewModel.FilterData(searchText, kanbanState, _isMyTask);
                _lstTask = _taskViewModel.FilterItems.ToList();
                // A blank TaskModel is appended only when there is no search text, the bind is not
                // a pull-to-refresh, and the item count grew since the last bind. For example,
                // previousCount 40 against _currentCount 20 adds it, while a repeat bind at 40
                // does not.
                if(string.IsNullOrEmpty(searchText) && getType != APIGetType.PullToRefresh && previousCount != _currentCount && previousCount > _currentCount)
                {
                    _lstTask.Add(new TaskModel());
                }
                // Emptiness is judged on FilterItems, so the appended blank row on its own never
                // makes the list visible.
                if (_taskViewModel.FilterItems?.Count > 0)
                {
                    lnrListView.Visibility = ViewStates.Visible;
                    viewTab.Visibility = ViewStates.Visible;
                    lstTask.Visibility = ViewStates.Visible;
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    // The adapter is created on the first non-empty bind; after that it receives
                    // each new list through UpdateItem.
                    if (taskadapter == null)
                    {
                        taskadapter = new TaskAdapter(Activity, _lstTask,this);
                        lstTask.Adapter = taskadapter;
                    }
                    else
                    {
                        taskadapter.UpdateItem(_lstTask,  this);
                    }
                    
                    // Single mode allows only one swipe layout in the list to be open at a time.
                    taskadapter.Mode = AndroidSwipeLayout.Util.Attributes.Mode.Single;

                }
                else
                {
                    lnrEmptyView.Visibility = ViewStates.Visible;
                    lnrListView.Visibility = ViewStates.Gone;
                    lstTask.Visibility = ViewStates.Gone;
                }
                // Recorded after binding, so the next comparison with previousCount tells whether
                // a later load added items.
                _currentCount = _taskViewModel.Items.Count;

            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The parameter only drives the clear icon; filtering uses the searchText field, which the
        /// text-changed handler sets first.
        /// </summary>
        public void SearchTaskList(string searchText)
        {
            try
            {
                // Brings the add button back into view when the user may create tasks, since
                // scrolling may have hidden it.
                if (ModulePermission.ProjectTask.CanCreate)
                {
                    _taskActivity.fabTask.ShowMenuButton(true);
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
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Menu_s the menu item click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Menu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            try
            {
                // Each known menu item maps to a kanban state; an unrecognised item leaves the
                // state unchanged but still rebinds.
                switch (e.Item.ItemId)
                {
                    case Resource.Id.mFutureAssets:
                        kanbanState = KanbanState.Normal;
                        break;
                    case Resource.Id.mActiveAssets:
                        kanbanState = KanbanState.All;
                        break;
                    case Resource.Id.mCompletedAsset:
                        kanbanState = KanbanState.Done;
                        break;
                }
                BindData();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region OnItemCLick
        /// <summary>
        /// Handles item click of listview
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="view"></param>
        /// <param name="position"></param>
        /// <param name="id"></param>
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            try
            {
                // Opens task details for the row at position in _lstTask, passing its Id under
                // "Task"; SingleTop reuses a details activity already on top of the stack.
                Intent intent = new Intent(Activity, typeof(TaskDetailsActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                if (kanbanState == KanbanState.All)
                {
                    if(_isMyTask)
                    {
                        intent.PutExtra("Task", _lstTask[position].Id);
                    }
                    else
                    {
                        intent.PutExtra("Task", _lstTask[position].Id);
                    }
                }
                else
                {
                    intent.PutExtra("Task",  _lstTask[position].Id);
                }
                StartActivity(intent);
                Utils.EnterAnim(Activity);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
