/*
 * Backs tag selection for a task. Tags come from the local DataManager store, a search string
 * narrows them into FilterItems, and the chosen SelectedTagItems are written back to the task
 * through TaskService. LoadTagAsync and CreateTagAsync fetch or add tags on the server, then
 * refresh Items from the store and reset the filter. Item is resolved lazily from the inherited
 * RefId, which must be set before UpdateTask runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class TaskTagViewModel : BaseViewModel
    {
        public TaskModel _item { get; set; }

        /// <summary>
        /// The first read while null looks the task up in the store by RefId; a miss stays null and
        /// is retried on the next read.
        /// </summary>
        public TaskModel Item
        {
            get {
                if (_item == null)
                {
                    _item = DataManager<TaskModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
                }
                return _item;
            }
            set { _item = value; }
        }

        public List<TaskTagModel> _items { get; set; }
        /// <summary>
        /// The first read loads every stored tag, and LoadTagAsync replaces the list after a server
        /// fetch.
        /// </summary>
        public List<TaskTagModel> Items
        {
            get {
                if (_items == null)
                {
                    _items = DataManager<TaskTagModel>.Instance.GetAll();
                }
                return _items;
            }
            set { _items = value; }
        }
        public List<TaskTagModel> FilterItems { get; set; }
        public List<TaskTagModel> SelectedTagItems { get; set; }
        public TaskTagViewModel()
        {
            this.FilterItems = new List<TaskTagModel>();
            this.SelectedTagItems = new List<TaskTagModel>();

        }

        /// <summary>
        /// Matches by case-insensitive substring, for example "urg" keeps a tag named "Urgent".
        /// Empty text makes FilterItems the same list object as Items, not a copy. A tag with a
        /// null Name throws, and the exception is logged with FilterItems left unchanged.
        /// </summary>
        public void FilterData(string searchText = "")
        {
            try
            {
                if (!searchText.IsEmpty())
                {
                    this.FilterItems = Items.Where(x => x.Name.ToLower().Contains(searchText.ToLower())).ToList();
                }
                else
                {
                    FilterItems = Items;
                }
            }
            catch (Exception o)
            {
                o.LogException();
            }
        }

        /// <summary>
        /// On success the store is re-read and the filter is reset to all tags, dropping any active
        /// search text. On failure the server message is alerted without the emptiness check used
        /// elsewhere.
        /// </summary>
        public async Task LoadTagAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (var objService = new TaskService())
                {
                    var result = await objService.GetAllTaskTags();
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success)
                        {
                            Items = DataManager<TaskTagModel>.Instance.GetAll();
                            FilterData();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                }
            }
            catch (Exception o)
            {
                o.LogException();
            }
        }

        /// <summary>
        /// Returns true once the tag is created and the reload has run, whatever the reload's
        /// outcome. Offline, a null response and exceptions return false.
        /// </summary>
        public async Task<bool> CreateTagAsync(string tag)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return false;
                }
                LoadingIndicator.Show("Loading...");

                using (var objService = new TaskService())
                {
                    var result = await objService.CreateTaskTag(tag);
                    LoadingIndicator.Dismiss();
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success)
                        {                            
                            await this.LoadTagAsync();
                            return true;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
                            return false;
                        }
                    }
                }
            }
            catch (Exception o)
            {
                LoadingIndicator.Dismiss();
                o.LogException();
            }
            return false;
        }

        /// <summary>
        /// Sends Item's current fields with TagIds replaced by the ids in SelectedTagItems, so the
        /// selection becomes the task's full tag set; an empty selection sends an empty list. Item
        /// itself is not refreshed afterwards.
        /// </summary>
        public async Task<bool> UpdateTask()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                LoadingIndicator.Show("Loading...");

                var request = new CreateTaskRequest
                {
                    AssignUserId = Item.AssignUserId,
                    StageId = Item.AssignStageId,
                    DateDeadline = Item.DateDeadline,
                    Description = Item.Description,
                    KanbanState = Item.KanbanState.ToString().ToLower(),
                    Name = Item.Name,
                    ProjectId = Item.ProjectId,
                    TagIds = SelectedTagItems.Select(x => x.Id).ToList()
                };

                using (var objService = new TaskService())
                {
                    var result = await objService.UpdateTask(Item.Id, request);
                    LoadingIndicator.Dismiss();
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success && result.Result)
                        {
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        tcs.SetResult(false);
                        if (!result.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                }
            }
            catch (Exception o)
            {
                LoadingIndicator.Dismiss();
                o.LogException();
            }
            // Covers a null response or a logged exception; it is a no-op when a result was
            // already set.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }
    }
}
