/*
 * Keeps the projects from the local DataManager store, builds a filtered and sorted list for
 * display, refreshes from the server and toggles a project's favorite flag. After a successful
 * server fetch, LoadAPIAsync rereads the local store rather than using the response body, and
 * FilterItems is rebuilt only by FilterData or that refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class ProjectViewModel : BaseViewModel
    {
        public List<ProjectModel> _items { get; set; }
        /// <summary>
        /// Loads from DataManager only while the cached list is null; an empty list is kept as is.
        /// </summary>
        public List<ProjectModel> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = DataManager<ProjectModel>.Instance.GetAll();
                }
                return _items;
            }
            set
            {
                _items = value;
            }
        }
        public List<ProjectModel> FilterItems { get; set; }
        public ProjectViewModel()
        {
            FilterItems = new List<ProjectModel>();
        }
        /// <summary>
        /// Matches Name case-insensitively as a substring, uses all Items when the text is empty,
        /// then puts favorites first and sorts by name; for example "ALP" matches "Alpha" and
        /// "Alpine", and a favorite "Alpine" comes before "Alpha".
        /// </summary>
        public void FilterData(string searchText = "")
        {
            if (!searchText.IsEmpty())
            {
                FilterItems = Items.Where(x => x.Name.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                FilterItems = Items;
            }
            FilterItems = FilterItems.OrderByDescending(x => x.IsFavorite).ThenBy(x => x.Name).ToList();
        }
        public async Task LoadAPIAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                using (var objService = new ProjectService())
                {
                    var response = await objService.GetProjects();
                    if (response != null && response.Status.Equals(StatusType.Success))
                    {
                        Items = DataManager<ProjectModel>.Instance.GetAll();
                        // FilterItems gets an unsorted copy here, so the favorite-first order
                        // applies only after FilterData runs.
                        FilterItems = Items.ToList();
                    }
                    else if (response != null)
                    {
                        NotifierHelper.ShowAlert(response.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public async Task<bool> SaveFavoriteAsync(int projectID, bool IsFavorite)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return false;
                }

                LoadingIndicator.Show("Loading...");

                using (var objService = new ProjectService())
                {
                    // The caller passes the current state and the request sends its negation, so
                    // true asks the server to set the project as not favorite.
                    var response = await objService.SaveFavorite(projectID, !IsFavorite);
                    LoadingIndicator.Dismiss();
                    if (response != null && response.Status.Equals(StatusType.Success))
                    {
                        return true;
                    }
                    else if (response != null)
                    {
                        NotifierHelper.ShowAlert(response.Message);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
            return false;
        }
    }
}
