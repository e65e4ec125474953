/*
 * Holds meetings fetched from MeetingService, either for a partner by name or for a pipeline, plus
 * a name-filtered, date-sorted view of them. PipelineID and PipelineFollowerIds must be set before
 * LoadAPIAsync is called with isFromPipiline true. A successful load replaces the items and
 * rebuilds FilterItems through FilterData.
 */
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;
using GarteVel.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarteVel.Invoice
{
    public class MeetingsViewModel : BaseViewModel
    {
        public int PipelineID { get; set; }
        public List<int> PipelineFollowerIds { get; set; }

        public List<MeetingModel> _items { get; set; }
        /// <summary>
        /// There is no lazy default: the constructor sets an empty list, but assigning null leaves
        /// Items null.
        /// </summary>
        public List<MeetingModel> Items { get { return _items; } set { _items = value; } }

        public List<MeetingModel> FilterItems { get; set; }

        public MeetingsViewModel()
        {
            Items = new List<MeetingModel>();
            FilterItems = new List<MeetingModel>();
        }

        public void FilterData(string searchText = "")
        {
            if (!string.IsNullOrEmpty(searchText))
            {
                FilterItems = Items.Where(x => x.Name.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                FilterItems = Items;
            }
            // Sorts by StartDate newest first, then by Id ascending. ToList makes a new list, so
            // FilterItems never shares its object with Items.
            FilterItems = FilterItems.OrderByDescending(x => x.StartDate).ThenBy(x => x.Id).ToList();
        }

        public async Task LoadAPIAsync(string partnerName, bool isFromPipiline = false)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true)) return;

                using (var objService = new MeetingService())
                {
                    ServiceResult<List<MeetingModel>> objResult;
                    // True uses PipelineID and the follower ids; false uses partnerName, which the
                    // pipeline path ignores.
                    if (isFromPipiline)
                    {
                        objResult = await objService.GetMeetingsByPipelineId(PipelineID, PipelineFollowerIds);
                    }
                    else
                    {
                        objResult = await objService.GetMeetings(partnerName);
                    }

                    if (objResult != null)
                    {
                        if (objResult.Status.Equals(StatusType.Success))
                        {
                            _items = objResult.Result;
                            // Rebuilds FilterItems with no search text, so any earlier name filter
                            // is cleared.
                            FilterData();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objResult.Message);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
