/*
 * Loads the subtasks of a parent task, found in the local store by RefId through Item, by
 * requesting the parent's ChildIds from the task service. FilterData narrows SubTaskItems by
 * kanban state and search text and sorts the result into FilterItems, so it needs LoadAPIAsync to
 * have filled SubTaskItems first. The class also toggles a subtask's favorite flag and deletes a
 * subtask after the user confirms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.LocalizeStrings;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class SubTaskViewModel : BaseViewModel
    {
        public TaskModel _item { get; set; }
        /// <summary>
        /// Looks the parent task up by RefId on first read; it stays null and is retried while
        /// nothing matches.
        /// </summary>
        public TaskModel Item
        {
            get
            {
                if (_item == null)
                {
                    _item = DataManager<TaskModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
                }

                return _item;
            }
            set
            {
                _item = value;
            }
        }
        public List<TaskModel> _subtaskitems { get; set; }
        /// <summary>
        /// Null until LoadAPIAsync succeeds; FilterData on a null list throws inside its try, logs,
        /// and leaves FilterItems as it was.
        /// </summary>
        public List<TaskModel> SubTaskItems
        {
            get
            {
                return _subtaskitems;
            }

            set
            {
                _subtaskitems = value;
            }
        }
        public List<TaskModel> FilterItems { get; set; }
        public SubTaskViewModel()
        {
            FilterItems = new List<TaskModel>();
        }
        /// <summary>
        /// The state filter runs first, then the search, then Priority descending and Name
        /// ascending; for example Done with "fix" keeps only done subtasks whose names contain
        /// "fix". A kanbanState other than Done, Normal or All leaves the previous FilterItems as
        /// the starting list.
        /// </summary>
        public void FilterData(string searchText = "", KanbanState kanbanState = KanbanState.All)
        {
            try
            {
                if (kanbanState == KanbanState.Done)
                {
                    FilterItems = SubTaskItems.Where(x => x.KanbanState == KanbanState.Done).ToList();
                }
                else if (kanbanState == KanbanState.Normal)
                {
                    FilterItems = SubTaskItems.Where(x => x.KanbanState == KanbanState.Normal).ToList();
                }
                else if (kanbanState == KanbanState.All)
                {
                    // The same list instance is reused here, but the final ToList builds a new
                    // list, so SubTaskItems itself is never reordered.
                    FilterItems = SubTaskItems;
                }

                if (!searchText.IsEmpty())
                {
                    FilterItems = FilterItems.Where(x => x.Name.ToLower().Contains(searchText.ToLower())).ToList();
                }
                FilterItems = FilterItems.OrderByDescending(x => x.Priority).ThenBy(x => x.Name).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public async Task LoadAPIAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (var objService = new TaskService())
                {
                    // If Item is null, reading ChildIds throws and the exception is caught and
                    // logged.
                    ServiceResult<List<TaskModel>> response = await objService.GetSubTasksByTaskIds(Item.ChildIds.ToArray());
                    if (response != null)
                    {
                        if (response.Status.Equals(StatusType.Success))
                        {
                            SubTaskItems = response.Result;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(response.Message);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public async Task<bool> SaveFavoriteAsync(int taskID, bool IsFavorite)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return false;
                }

                using (var objService = new TaskService())
                {
                    // The current flag is negated before sending, so passing true asks the server
                    // to clear the favorite.
                    var response = await objService.SaveFavorite(taskID, !IsFavorite);
                    if (response != null)
                    {
                        if (response.Status.Equals(StatusType.Success))
                        {
                            return true;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(response.Message);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return false;
        }
        /// <summary>
        /// Asks for confirmation and completes only after the user answers. Choosing No, being
        /// offline, a null response or an error completes the returned task with false.
        /// </summary>
        public async Task<bool> DeleteTaskAsync(int taskId)
        {
            var tcs = new TaskCompletionSource<bool>();

            try
            {
                // The callback runs when the user answers, and the method awaits tcs rather than
                // this call, so it completes only after the callback sets a result.
                NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.DeleteTaskAlert, LocalizationResources.Yes, LocalizationResources.No, async (obj) =>
                {
                    try
                    {
                        if (obj)
                        {
                            if (!ConnectivityHelper.IsNetworkAvailable(true))
                            {
                                return;
                            }

                            LoadingIndicator.Show("Loading...");

                            using (var objService = new TaskService())
                            {
                                ServiceResult<bool> response = await objService.DeleteTask(taskId);
                                LoadingIndicator.Dismiss();

                                if (response != null)
                                {
                                    // Deletion counts as done only when both the status is success
                                    // and the server's Result flag is true.
                                    if (response.Status == StatusType.Success && response.Result)
                                    {
                                        tcs.TrySetResult(true);
                                    }
                                    else
                                    {
                                        tcs.TrySetResult(false);
                                        if (!response.Message.IsEmpty())
                                        {
                                            NotifierHelper.ShowAlert(response.Message);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LoadingIndicator.Dismiss();
                        ex.LogException();
                    }
                    finally
                    {
                        // Supplies false for paths that set nothing, such as choosing No or being
                        // offline; when a result is already set, TrySetResult leaves it unchanged.
                        tcs.TrySetResult(false);
                    }
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
                tcs.TrySetResult(false);
            }
            return await tcs.Task;
        }
    }
}
