/*
 * Backs the screen that creates and edits timesheets. CreateOrUpdateTimsheetAsync checks the
 * request field by field and shows an alert for the first failing check. It then calls
 * TimesheetService to update the entry identified by RefId, or to create one for Settings.UserId,
 * and returns true only on a successful result. DeleteTimesheetAsync asks for confirmation and
 * completes only once the user answers. Item looks up the stored timesheet whose Id equals RefId,
 * and both async methods hand back their result through a TaskCompletionSource.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;
namespace GarteVel.ViewModels
{
    public class CreateTimesheetViewModel : BaseViewModel
    {
        public TimesheetModel _item { get; set; }
        public TimesheetModel Item
        {
            get
            {
                if (_item == null)
                {
                    // If nothing matches, _item stays null, so each later read repeats the lookup
                    // over the whole table.
                    _item = DataManager<TimesheetModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
                }
                return _item;
            }
            set
            {
                _item = value;
            }
        }

        /// <summary>
        /// Method for Create or Update Timesheet API call
        /// </summary>
        /// <param name="request"></param>
        /// <param name="IsUpdateTimesheet"></param>
        /// <returns></returns>
        public async Task<bool> CreateOrUpdateTimsheetAsync(CreateTimesheetRequest request, bool IsUpdateTimesheet)
        {
            // Every exit sets this source exactly once; if an exception is caught before that, it is
            // set to false after the catch.
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                #region validation

                // The combined alert appears only when both project and description are missing; a
                // missing project with a description present passes this check.
                if (request.ProjectId == 0 && string.IsNullOrEmpty(request.Description))
                {
                    NotifierHelper.ShowAlert(string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.Global_Projectname + "\n- " + LocalizationResources.Global_Decription), "", "", null);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                if (request.TaskId == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectTaskName, "", "", null);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                // Date is a string, and an unset date arrives as DateTime.MinValue formatted the
                // same way, so comparing against that text rejects it.
                if (request.Date.EqualsIgnoreCase(DateTime.MinValue.ToString("yyyy-MM-dd")))
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectDate, "", "", null);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                if (request.UnitAmount <= 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.QuantityEmpty, "", "", null);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                if (request.Description.IsEmpty())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.DescriptionEmpty, "", "", null);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                #endregion validation


                //Check Intenet Connection
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    // No service call is made offline; the method returns false without showing an
                    // alert of its own here.
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                LoadingIndicator.Show("Loading...");
                using (var objService = new TimesheetService())
                {
                    ServiceResult<bool> objResult;
                    // An update sends RefId, so RefId must identify the entry being edited; a
                    // create sends the logged-in Settings.UserId instead.
                    if (IsUpdateTimesheet)
                    {
                        objResult = await objService.UpdateTimesheet(RefId, request);
                    }
                    else
                    {
                        objResult = await objService.CreateTimesheet(request, Settings.UserId);
                    }
                    // The indicator is dismissed here on the normal path and in the catch on the
                    // exception path.
                    LoadingIndicator.Dismiss();
                    if (objResult != null)
                    {
                        // Success needs both Status Success and Result true; if either is missing,
                        // objResult.Message is shown as an alert.
                        if (objResult.Result && objResult.Status == StatusType.Success)
                        {
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        NotifierHelper.ShowAlert(objResult.Message, "", "", null);
                        tcs.SetResult(false);
                        return await tcs.Task;
                    }
                }
            }
            catch (Exception e)
            {
                e.LogException();
                LoadingIndicator.Dismiss();
            }
            // Reached after a caught exception or a null service result; in both cases the result is
            // false.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// Method for Delete Timesheet API call
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DeleteTimesheetAsync()
        {
            // The task is completed from inside the alert callback, so the returned task stays
            // pending until the user answers.
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                // The outer try only guards showing the alert; exceptions inside the callback are
                // handled by the callback's own try.
                NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.DeleteTimesheetAlert, LocalizationResources.Yes, LocalizationResources.No, async (obj) =>
                {
                    // Choosing No, an offline device, a null service result or an exception all
                    // complete the task with false.
                    try
                    {
                    if (obj)
                    {
                        //Check Intenet Connection
                        if (!ConnectivityHelper.IsNetworkAvailable(true))
                        {
                            // Returning here still runs the finally, which completes the task with
                            // false.
                            return;
                        }

                        LoadingIndicator.Show("Loading...");
                        using (var objService = new TimesheetService())
                        {
                            // Item reloads from the database if not yet set, so a missing local
                            // entry makes this throw, which is caught within the callback.
                            var objResult = await objService.DeleteTimesheet(Item.Id);
                            LoadingIndicator.Dismiss();
                            if (objResult != null)
                            {
                                if (objResult.Status == StatusType.Success && objResult.Result)
                                {
                                    tcs.SetResult(true);
                                }
                                else
                                {
                                    tcs.SetResult(false);
                                    // A failed delete that carries an empty message ends silently
                                    // with false.
                                    if (!objResult.Message.IsEmpty())
                                    {
                                        NotifierHelper.ShowAlert(objResult.Message, "", "", null);
                                    }
                                }
                            }
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                        LoadingIndicator.Dismiss();
                    }
                    finally
                    {
                        // This completes the task with false only if no branch above has already
                        // set it; after SetResult(true) the call has no effect.
                        tcs.TrySetResult(false);
                    }
                });
            }
            catch (Exception e)
            {
                e.LogException();
            }
            return await tcs.Task;
        }
    }
}
