/*
 * Backs a two-step project and task picker. Project and task lists load lazily from the local
 * DataManager store, or from ProjectService and TaskService when refreshed online. Each filter
 * method narrows a list by a case-insensitive name search, marks the selected Id and sorts by
 * name. Tasks are tied to a project: GetItems reads tasks by SelectProjectId, while
 * LoadTasksAPIAsync re-reads them by the projectId argument after a successful call.
 */
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarteVel.ViewModels
{
    public class SearchProjectTaskViewModel:BaseViewModel
    {
        private List<ProjectModel> _projectitem;
        /// <summary>
        /// TaskItems falls back to GetItems only while this backing list is null. The constructor
        /// sets an empty list, so the lazy load runs only after TaskItems is set back to null.
        /// </summary>
        public List<TaskModel> _TaskItems { get; set; }
        public List<TaskModel> TaskItems { 
            get
            {
                if (_TaskItems == null)
                {
                    GetItems();
                }
                return _TaskItems;
            }
            set
            {
                _TaskItems = value;
            }
        }

        public void GetItems()
        {
            try
            {
                // Reads the tasks whose ProjectId column equals SelectProjectId. If this throws,
                // the exception is logged and _TaskItems can stay null, so TaskItems returns null.
                _TaskItems = DataManager<TaskModel>.Instance.GetAllByColumn("ProjectId", SelectProjectId);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public List<TaskModel> FilterTaskItems { get; set; }
        public int SelectTaskId { get; set; }


        public List<ProjectModel> ProjectItems
        {
            get
            {
                // Reloads from the store when the list is null or empty. This means the empty list
                // set by the constructor is replaced on first read, and so is an empty API result.
                if (_projectitem == null ||_projectitem.Count == 0)
                {
                    _projectitem = DataManager<ProjectModel>.Instance.GetAll().ToList();
                }
                return _projectitem;
            }
            set { _projectitem = value; }
        }

        public List<ProjectModel> FilterProjectItems { get; set; }
        public int SelectProjectId { get; set; }


        public SearchProjectTaskViewModel()
        {
            TaskItems = new List<TaskModel>();
            FilterTaskItems = new List<TaskModel>();
            ProjectItems = new List<ProjectModel>();
            FilterProjectItems = new List<ProjectModel>();
        }
        public void FilterProjectData(string searchText = "")
        {
            if (!searchText.IsEmpty())
            {
                // Name is read without a null check. A project with a null Name throws from this
                // method, which has no catch.
                FilterProjectItems = ProjectItems.Where(x => x.Name.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                FilterProjectItems = ProjectItems;
            }
            if (SelectProjectId != 0)
            {
                var selectIndex = FilterProjectItems.FindIndex(x => x.Id == SelectProjectId);
                if (selectIndex != -1)
                {
                    // As in the product filter, the assignment in the lambda clears IsSelected on
                    // every item, and the result is discarded.
                    FilterProjectItems.FindAll(x => x.IsSelected = false);
                    FilterProjectItems[selectIndex].IsSelected = true;
                }
            }
            FilterProjectItems = FilterProjectItems.OrderBy(x => x.Name).ToList();
        }
        public void FilterTaskData(string searchText = "")
        {
            if (!searchText.IsEmpty())
            {
                FilterTaskItems = TaskItems.Where(x => x.Name.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                FilterTaskItems = TaskItems;
            }
            if (SelectTaskId != 0)
            {
                var selectIndex = FilterTaskItems.FindIndex(x => x.Id == SelectTaskId);
                if (selectIndex != -1)
                {
                    FilterTaskItems.FindAll(x => x.IsSelected = false);
                    FilterTaskItems[selectIndex].IsSelected = true;
                }
            }
            FilterTaskItems = FilterTaskItems.OrderBy(x => x.Name).ToList();
        }


        public async Task LoadTasksAPIAsync(int projectId)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return;

                using (TaskService objService = new TaskService())
                {
                    // Passes the current number of loaded tasks and a count of 20 together with
                    // APIGetType.FirstTime.
                    var objResult = await objService.GetTasksByProjectId(projectId,TaskItems.Count,20, APIGetType.FirstTime);
                    if (objResult != null)
                    {
                        if (objResult.Status == StatusType.Success)
                        {
                            // Tasks are re-read from the local store for the requested projectId,
                            // not for SelectProjectId. FilterTaskData then rebuilds the full
                            // sorted list.
                            this.TaskItems = DataManager<TaskModel>.Instance.GetAllByColumn("ProjectId", projectId).ToList();
                            FilterTaskData();
                        }
                        else
                        {
                            if(!objResult.Message.IsEmpty())
                                NotifierHelper.ShowAlert(objResult.Message);
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                // The loading indicator is dismissed only on this exception path.
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }
        public async Task LoadProjectAPIAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return;

                using (ProjectService objService = new ProjectService())
                {
                    var objResult = await objService.GetProjects();
                    if (objResult != null)
                    {
                        if (objResult.Status == StatusType.Success)
                        {
                            this.ProjectItems = objResult.Result;
                            // The filter list becomes an unsorted copy with no selection marks,
                            // unlike FilterProjectData. If Result is null, the ProjectItems getter
                            // reloads from the store before copying.
                            this.FilterProjectItems =   this.ProjectItems.ToList();                        }
                        else
                        {
                            if (!objResult.Message.IsEmpty())
                                NotifierHelper.ShowAlert(objResult.Message);
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }

    }

}
