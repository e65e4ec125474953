/*
 * Shows the tasks of the project identified by RefId. Items and ProjectItem load lazily from the
 * local DataManager store. FilterData narrows Items into FilterItems by kanban state, name text
 * and assignee, then sorts. LoadAPIAsync pages tasks from TaskService and reloads Items locally.
 * SaveFavoriteAsync toggles a task's favorite flag on the server, and DeleteTaskAsync asks for
 * confirmation before deleting. Exceptions are caught and logged, and the server calls stop when
 * no network is available.
 */
using GarteVel;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarteVel.ViewModels
{
    public class TaskViewModel : BaseViewModel
    {
        public List<TaskModel> _items { get; set; }
        public List<TaskModel> Items
        {
            get
            {
                // If GetItems throws, _items stays null and Items returns null, so code reading
                // Items.Count or Items.Where drops into its catch.
                if (_items == null)
                    GetItems();
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        public ProjectModel _item { get; set; }
        public ProjectModel ProjectItem
        {
            get
            {
                // Cached after the first read; a later change of RefId does not reload it unless
                // ProjectItem is set.
                if (_item == null)
                    _item = DataManager<ProjectModel>.Instance.Get(RefId);

                return _item;
            }
            set
            {
                _item = value;
            }
        }

        public List<TaskModel> FilterItems { get; set; }

        public TaskViewModel()
        {
            FilterItems = new List<TaskModel>();
        }

        /// <summary>
        /// This method is used to get list of Task with local data
        /// </summary>
        public void GetItems()
        {
            try
            {
                _items = DataManager<TaskModel>.Instance.GetAllByColumn("ProjectId", RefId);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void FilterData(string searchText = "", KanbanState kanbanState = KanbanState.All, bool isMyTask = true)
        {
            try
            {
                // For any state other than Done, Normal or All, FilterItems keeps its previous
                // contents and the steps below narrow those.
                if (kanbanState == KanbanState.Done)
                {
                    FilterItems = Items.Where(x => x.KanbanState == KanbanState.Done).ToList();
                }
                else if (kanbanState == KanbanState.Normal)
                {
                    FilterItems = Items.Where(x => x.KanbanState == KanbanState.Normal).ToList();

                }
                else if (kanbanState == KanbanState.All)
                {
                    // This is the same instance as Items. The later ToList calls build new lists,
                    // so Items itself is never trimmed or reordered.
                    FilterItems = Items;
                }

                if (!searchText.IsEmpty())
                {
                    // Both sides are lowered, so the match ignores case. A task with a null Name
                    // throws, which leaves FilterItems at the kanban-only result.
                    FilterItems = FilterItems.Where(x => x.Name.ToLower().Contains(searchText.ToLower())).ToList();
                }

                if (isMyTask)
                {
                    // This is on by default, so callers must pass false to see tasks assigned to
                    // other users.
                    FilterItems = FilterItems.Where(x => x.AssignUserId == Settings.UserId).ToList();

                }
                // Highest Priority comes first, with ties ordered by Name. For example, priorities
                // 2, 1, 2 with names B, A, A come out as (2, A), (2, B), (1, A).
                FilterItems = FilterItems.OrderByDescending(x => x.Priority).ThenBy(x => x.Name).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This Method is used to LoadAPIAsync 
        /// </summary>
        /// <returns></returns>
        public async Task LoadAPIAsync(int limit = 20, int offset = 0, APIGetType getType = APIGetType.FirstTime)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return;

                using (TaskService objService = new TaskService())
                {
                    // The offset sent is Items.Count, the number of tasks already held locally:
                    // with 20 cached, the request carries offset 20 and limit 20. Reading Items
                    // here may trigger the lazy local load first.
                    var result = await objService.GetTasksByProjectId(RefId, Items.Count, limit, getType);
                    if (result != null)
                    {
                        if (result.Status.Equals(StatusType.Success))
                        {
                            // Rebuilt from the local store rather than from result.Result, and
                            // FilterItems is reset to the whole list. Callers must call FilterData
                            // again to restore search, state and assignee filters.
                            Items = DataManager<TaskModel>.Instance.GetAllByColumn("ProjectId", RefId).ToList<TaskModel>();
                            FilterItems = Items.ToList<TaskModel>();
                        }
                        else
                        {
                            // show alert
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This method is used to call the api request
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="IsFavorite"></param>
        /// <returns></returns>
        public async Task<bool> SaveFavoriteAsync(int taskID, bool IsFavorite)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return false;

                LoadingIndicator.Show("Loading...");

                using (TaskService objService = new TaskService())
                {
                    // IsFavorite is the current state, and its negation is sent: a task that is a
                    // favorite (true) is saved with false.
                    var result = await objService.SaveFavorite(taskID, !IsFavorite);
                    LoadingIndicator.Dismiss();

                    if (result != null)
                    {
                        if (result.Status.Equals(StatusType.Success))
                        {
                            return true;
                        }
                        else
                        {
                            // show alert
                            NotifierHelper.ShowAlert(result.Message);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
            // Reached for a null result or after an exception, so false covers both alongside
            // offline and refused requests.
            return false;
        }

        /// <summary>
        /// This Method is used to delete the task from app and  server
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public async Task<bool> DeleteTaskAsync(int taskId)
        {
            // Turns the dialog's callback into an awaitable result. The returned task stays
            // pending until the user answers and a result is set.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            try
            {
                NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.DeleteTaskAlert, LocalizationResources.Yes, LocalizationResources.No, async (obj) =>
                {
                    if (obj)
                    {
                        if (!ConnectivityHelper.IsNetworkAvailable())
                        {
                            tcs.TrySetResult(false);
                            return;
                        }

                        LoadingIndicator.Show("Loading...");

                        try
                        {
                        using (TaskService objService = new TaskService())
                        {
                            var result = await objService.DeleteTask(taskId);
                            LoadingIndicator.Dismiss();

                            if (result != null)
                            {
                                // Requires both a Success status and a true Result; a success
                                // status with Result false counts as not deleted.
                                if (result.Status == StatusType.Success && result.Result)
                                {
                                    tcs.SetResult(true);
                                }
                                else
                                {
                                    // The result is set before the alert, so the awaiting caller
                                    // can resume while the alert is still showing.
                                    tcs.SetResult(false);

                                    if (!result.Message.IsEmpty())
                                    {
                                        // show alert
                                        NotifierHelper.ShowAlert(result.Message);
                                    }
                                }
                            }
                            else
                            {
                                tcs.TrySetResult(false);
                            }
                        }
                        }
                        catch (Exception ex)
                        {
                            LoadingIndicator.Dismiss();
                            ex.LogException();
                            // TrySetResult is used because a result may already be set, for
                            // example when showing the alert after SetResult failed, and SetResult
                            // would throw again.
                            tcs.TrySetResult(false);
                        }
                    }
                    else
                    {
                        // Choosing No completes with false without contacting the server.
                        tcs.TrySetResult(false);
                    }
                }, string.Empty);
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
                // Only covers exceptions thrown while showing the dialog; exceptions inside the
                // async callback are not caught here and are handled inside the callback.
                tcs.TrySetResult(false);
            }

            // This never completes if the dialog does not invoke its callback and showing it did
            // not throw.
            return await tcs.Task;
        }
    }
}
