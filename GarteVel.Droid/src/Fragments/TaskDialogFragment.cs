/*
 * Shows a searchable, scrollable list of one project's tasks and returns the picked task as a JSON
 * activity result under the extra key "taskModel". OnCreateView attaches an EndlessScrollListener
 * whose LoadMore event calls LoadMore, which reruns Init. Each Init fetches tasks for _projectId,
 * stores the fetched count in previousCount and calls BindData. BindData filters by the search
 * text with _taskId as SelectTaskId and records the bound count in _currentCount, and comparing
 * the two counts decides whether a blank TaskModel is appended to the list given to the adapter.
 * The search and cancel handlers are live only between OnResume and OnPause.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Helper;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments
{
    public class TaskDialogFragment : BaseFragment
    {
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private ImageView imgSearchCancel;
        private RelativeLayout rltLoader;
        private ListView lstTasks;
        public Action<TaskModel> AddTaskData;
        private TaskDialogAdapter taskDialogAdapter;

        /// <summary>
        /// Both are set only by NewInstace's initializer and not kept in the fragment arguments.
        /// _projectId chooses which tasks LoadTasksAPIAsync fetches, and _taskId is passed as
        /// SelectTaskId in BindData.
        /// </summary>
        private int _projectId;
        private int _taskId;
        SearchProjectTaskViewModel _searchProjectTaskViewModel;
        /// <summary>
        /// Holds the list last handed to the adapter; BindData reassigns it on every pass before
        /// any blank item is appended.
        /// </summary>
        public List<TaskModel> _lstAllTask = new List<TaskModel>();
        EndlessScrollListener endlessScrollListener;
        /// <summary>
        /// The count of FilterTaskItems right after the latest Init fetch. Only Init writes it, so
        /// typing in the search box leaves it unchanged.
        /// </summary>
        public int previousCount;
        /// <summary>
        /// The FilterTaskItems count at the end of the last BindData. It starts at 0, so the first
        /// bind compares the first fetch against zero.
        /// </summary>
        private int _currentCount;

        public static TaskDialogFragment NewInstace(int projectId, int taskId)
        {
            return new TaskDialogFragment
            {
                _projectId = projectId,
                _taskId = taskId
            };
        }

        #region InheritedMethods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.add_project_layout, container, false);
            try
            {
                TextView txtPopupTitle = view.FindViewById<TextView>(Resource.Id.txtPopupTitle);
                LinearLayout lnrPopupTitle = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupTitle);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                RelativeLayout rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                RelativeLayout rltMain = view.FindViewById<RelativeLayout>(Resource.Id.rltMain);
                lstTasks = view.FindViewById<ListView>(Resource.Id.lstProjects);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);

                TextView txtPopupEmptyMessage = view.FindViewById<TextView>(Resource.Id.txtPopupEmptyMessage);
                txtPopupEmptyMessage.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtPopupEmptyMessage.Text = Resources.GetString(Droid.Resource.String.EmptyTasks);

                ProgressBar pgLoader = view.FindViewById<ProgressBar>(Resource.Id.pgLoader);
                pgLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                rltLoader.Visibility = ViewStates.Visible;

                lnrPopupTitle.SetBackgroundColor(Utils.TopNavBackgroundColor);
                rltMain.Background = DrawableUtils.CustomDrawable(Color.Transparent, 5, 0, Android.Graphics.Color.White, false);

                _searchProjectTaskViewModel = new SearchProjectTaskViewModel();

                txtPopupTitle.Text = Resources.GetString(Resource.String.SelectTaskNameTitle);
                edtSearch.Hint = Resources.GetString(Resource.String.Search); ;
                edtSearch.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);

                // The listener wraps the task ListView. Each LoadMore it raises reruns Init, and
                // the event's argument is ignored.
                endlessScrollListener = new EndlessScrollListener(lstTasks, null, Activity);
                lstTasks.SetOnScrollListener(endlessScrollListener);
                endlessScrollListener.LoadMore += (obj) => 
                {
                    LoadMore();
                };

                Init();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return view;
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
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
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Returns Task so LoadMore can await it. When offline it only hides the loader and keeps
        /// whatever list is already bound, and no empty message is shown on that path.
        /// </summary>
        private async Task Init(APIGetType getType = APIGetType.FirstTime)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    return;
                }
                await _searchProjectTaskViewModel.LoadTasksAPIAsync(_projectId);
                rltLoader.Visibility = ViewStates.Gone;
                // Captured before BindData, which compares it with the count left by the previous
                // bind.
                previousCount = _searchProjectTaskViewModel.FilterTaskItems.Count;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// An async void bridge from the scroll event to Init. Init logs its own failures, so this
        /// catch sees only what escapes it.
        /// </summary>
        public async void LoadMore()
        {
            try
            {
                await Init();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Every change shows the cancel icon and reruns BindData. With non-empty text, BindData
        /// never appends the blank item.
        /// </summary>
        private void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Clearing takes two taps. The first empties the text, which fires TextChanged and
        /// rebinds; a tap on an empty field hides the icon and the keyboard.
        /// </summary>
        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(edtSearch.Text))
                {
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    Utils.HideKeyboard(edtSearch);
                }
                else
                {
                    edtSearch.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void BindData()
        {
            try
            {
                _searchProjectTaskViewModel.SelectTaskId = _taskId;
                _searchProjectTaskViewModel.FilterTaskData(edtSearch.Text);
                _lstAllTask = _searchProjectTaskViewModel.FilterTaskItems;
                // Worked case: a first load of 20 tasks with an empty search gives previousCount
                // 20 against _currentCount 0, so a blank TaskModel is appended. With any search
                // text, or when previousCount is not above _currentCount, nothing is added.
                if(string.IsNullOrEmpty(edtSearch.Text))
                {                
                    if(previousCount != _currentCount)
                    {
                        if(previousCount > _currentCount)
                        {
                            _lstAllTask.Add(new TaskModel());
                        }
                    }
                }
                // The empty-panel decision reads FilterTaskItems, while the adapter receives
                // _lstAllTask. The adapter is created once with this fragment and later refreshed
                // through UpdateItem.
                if (_searchProjectTaskViewModel.FilterTaskItems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstTasks.Visibility = ViewStates.Visible;
                    if (taskDialogAdapter == null)
                    {
                        taskDialogAdapter = new TaskDialogAdapter(Activity, _lstAllTask, this);
                        lstTasks.Adapter = taskDialogAdapter;
                    }
                    else
                    {
                        taskDialogAdapter.UpdateItem(_lstAllTask, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstTasks.Visibility = ViewStates.Gone;
                }

                // Recorded after binding, so the next BindData compares the next fetch's count
                // with this one.
                _currentCount = _searchProjectTaskViewModel.FilterTaskItems.Count;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

        #region Task Action

        /// <summary>
        /// Follows the same result path as AddProject in the project picker: the task is stored as
        /// JSON under "taskModel", the result is set to Result.Ok, and the host activity finishes.
        /// A receiver must deserialize that extra as a TaskModel.
        /// </summary>
        public void AddTask(TaskModel addTask)
        {
            try
            {
                Intent intent = new Intent();
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("taskModel", Newtonsoft.Json.JsonConvert.SerializeObject(addTask));
                Activity.SetResult(Android.App.Result.Ok, intent);
                Activity.Finish();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

    }
}
