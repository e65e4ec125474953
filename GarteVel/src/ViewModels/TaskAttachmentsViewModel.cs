/*
 * Holds a task's attachments and deletes one on the server, dropping it from the local list only
 * when the server reports success.
 */
using GarteVel.Helpers;
using GarteVel.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarteVel.ViewModels
{
    public class TaskAttachmentsViewModel : BaseViewModel
    {
        public List<Models.TaskAttachmentModel> _taskAttachmenttems { get; set; }
        /// <summary>
        /// Must be set by the caller before DeleteAttachment succeeds, since a null list throws at
        /// the removal step and the method then returns false.
        /// </summary>
        public List<Models.TaskAttachmentModel> TaskAttachmentItems
        {
            get
            {
                return _taskAttachmenttems;
            }

            set
            {
                _taskAttachmenttems = value;
            }
        }
        /// <summary>
        /// Returns true only when the server confirms the removal. A null response returns
        /// false.
        /// </summary>
        public async Task<bool> DeleteAttachment(int id)
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                LoadingIndicator.Show("Loading...");
                using (var objService = new TaskService())
                {
                    var response = await objService.RemoveAttachment(id);
                    LoadingIndicator.Dismiss();
                    if (response != null)
                    {
                        if (response.Status == StatusType.Success)
                        {
                            // FirstOrDefault picks the first attachment with that id; with no
                            // match, Remove receives null and the list stays unchanged, and with
                            // duplicates only the first is removed.
                            _taskAttachmenttems.Remove(_taskAttachmenttems.FirstOrDefault(x => x.Id == id));
                            tcs.SetResult(true);
                        }
                        else
                        {
                            if (!response.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(response.Message);
                            }
                            tcs.SetResult(false);
                        }
                    }
                    else
                    {
                        tcs.SetResult(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception comes before a result is set, so SetResult cannot meet an already
                // completed task here.
                tcs.SetResult(false);
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
            return await tcs.Task;
        }
    }
}
