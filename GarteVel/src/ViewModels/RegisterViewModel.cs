using GarteVel.LocalizeStrings;
using GarteVel.Models.Request;
using System;
using System.Threading.Tasks;
using GarteVel.Services;
using GarteVel.Helpers;
using GarteVel;

namespace GarteVel.ViewModels
{
    /// <summary>
    /// Checks sign-up input in a fixed order and shows one alert for the first failure, so the user
    /// sees one message at a time.
    /// </summary>
    public class RegisterViewModel : BaseViewModel
    {
        public async Task GetRegisterAsync(RegisterRequestModel request, Action<bool> callback)
        {
            try
            {
                if (request.Email.IsEmpty())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.emptyEmailMsg);
                    return;
                }

                if (!request.Email.EmailIsValid())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.ValidEmailMsg);
                    return;
                }

                if (request.Name.IsEmpty())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.emptyName);
                    return;
                }

                if (request.Password.IsEmpty())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.emptyPassword);
                    return;
                }

                if (request.ConfirmPassword.IsEmpty())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.emptyconfirmPassword);
                    return;
                }

                // Case-sensitive, exact comparison of the two passwords.
                if (!request.Password.Equals(request.ConfirmPassword))
                {
                    NotifierHelper.ShowAlert(LocalizationResources.PasswordNotMatch);
                    return;
                }

                if (!ConnectivityHelper.IsNetworkAvailable())
                    return;

                // Local data is cleared before the sign-up, so any previous session's data is gone
                // even if the sign-up then fails.
                Utility.ClearAllData();

                UserService objService = new UserService();

                LoadingIndicator.Show("Loading...");

                var registerResponse = await objService.GetRegister(request);

                LoadingIndicator.Dismiss();
                // The callback runs only on success; a refused sign-up shows the server's message,
                // and on a validation failure, offline or exception it is never called, so callers
                // must not wait on it.
                if (registerResponse != null && registerResponse.Status == StatusType.Success)
                    callback(true);
                else
                    NotifierHelper.ShowAlert(registerResponse?.Message ?? LocalizationResources.SomethingWentWrong, LocalizationResources.Ok);
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }

    }
}
