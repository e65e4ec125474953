/*
 * Checks a new-project request, then sends it to the project service and returns true only when
 * the service's result is true. The checks run in a fixed order (name, date, leader, network), and
 * the first failure ends the method with false, showing an alert for every case except no network.
 * Each outcome is set on a TaskCompletionSource and awaited, and any exception is logged and turns
 * into false.
 */
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;
using System;
using System.Threading.Tasks;

namespace GarteVel.ViewModels
{
    /// <summary>
    /// View model for the new project form.
    /// </summary>
    public class CreateProjectViewModel : BaseViewModel
    {
        public async Task<bool> CreateProjectAsync(CreateProjectRequest request)
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                if (string.IsNullOrEmpty(request.Name))
                {
                    NotifierHelper.ShowAlert(string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.Global_Projectname), "", "");
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (request.Date.EqualsIgnoreCase(DateTime.MinValue.ToString("yyyy-MM-dd")))
                {
                    // The date counts as unset when it matches DateTime.MinValue written as
                    // yyyy-MM-dd, for example 0001-01-01.
                    NotifierHelper.ShowAlert(LocalizationResources.SelectStartDate, "", "");
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (request.UserId == 0)
                {
                    // A UserId of 0 is taken to mean that no project leader was chosen.
                    NotifierHelper.ShowAlert(LocalizationResources.SelectProjectLeader, "", "");
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    // This method shows no alert of its own when there is no network.
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                // The indicator is shown only after every check passes, so a rejected form never
                // displays it.
                LoadingIndicator.Show("Loading...");
                using (ProjectService objService = new ProjectService())
                {
                    ServiceResult<bool> objModel;
                    try
                    {
                        objModel = await objService.CreateProject(request);
                    }
                    finally
                    {
                        // Dismissing in finally closes the indicator even when CreateProject
                        // throws, and the exception then goes on to the outer catch.
                        LoadingIndicator.Dismiss();
                    }
                    // Success is judged on Result only; Status is not checked here.
                    if (objModel != null && objModel.Result)
                    {
                        tcs.SetResult(true);
                    }
                    else
                    {
                        // Throws when the service returns null; the catch turns that into false
                        // with no alert shown and the loading indicator already closed.
                        NotifierHelper.ShowAlert(objModel.Message, "", "");
                        tcs.SetResult(false);
                    }
                    return await tcs.Task;
                }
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
