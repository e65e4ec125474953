/*
 * Supports the login screen: a list of two companies, a title filter that keeps the chosen company
 * marked, the login call and a version check when the screen appears. GetLoginAsync checks the
 * fields and the network, calls UserService, and on success sets Settings.IsLogin, builds the
 * module list and then calls callback(true). Each failure shows an alert or is logged, and the
 * callback is never called with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        public List<CompanyModel> _companyItems { get; set; }

        public int SelectCompanyId { get; set; }

        /// <summary>
        /// Every read rebuilds the list through GetCompanyMode, so IsSelected flags set on a
        /// previous list are lost; FilterCompanyModeData restores them from SelectCompanyId.
        /// </summary>
        public List<CompanyModel> CompanyItems
        {
            get
            {
                GetCompanyMode();
                return _companyItems;
            }
            set
            {
                _companyItems = value;
            }
        }

        public List<CompanyModel> CompanyFiltertems;

        /// <summary>
        /// An empty search keeps the full list, otherwise titles are matched case-insensitively by
        /// substring.
        /// </summary>
        public void FilterCompanyModeData(string searchText = "")
        {
            try
            {
                if (!StringExtension.IsEmpty(searchText))
                    CompanyFiltertems = (from x in CompanyItems where x.Title.ToLower().Contains(searchText.ToLower()) select x).ToList();
                else
                    CompanyFiltertems = CompanyItems;

                // A SelectCompanyId of 0 means nothing is chosen. A chosen company that the search
                // filtered out gives index -1 and leaves every flag unchanged. With
                // SelectCompanyId 2 and an empty search the index is 1, so the second company is
                // marked.
                if (SelectCompanyId != 0)
                {
                    int FindBublicIndex = CompanyFiltertems.FindIndex(x => x.Id == SelectCompanyId);
                    if (FindBublicIndex != -1)
                    {
                        // The predicate assigns false to each item as a side effect, clearing all
                        // flags, and the empty list it returns is discarded.
                        CompanyFiltertems.FindAll(x => x.IsSelected = false);
                        CompanyFiltertems[FindBublicIndex].IsSelected = true;
                    }
                }
            }
            catch (Exception err)
            {
                err.LogException();
            }
        }

        public void GetCompanyMode()
        {
            try
            {
                // Replaces the backing list on every call with two fresh, unselected entries.
                _companyItems = new List<CompanyModel>();
                _companyItems.Add(new CompanyModel { Id = 1, Title = LocalizeStrings.LocalizationResources.ABD, Url = "https://abd.erp-host.example/", DBName = "abd", IsSelected = false });
                _companyItems.Add(new CompanyModel { Id = 2, Title = LocalizeStrings.LocalizationResources.RJKT, Url = "https://rjkt.erp-host.example/", DBName = "rjkt", IsSelected = false });
            }
            catch (Exception err)
            {
                err.LogException();
            }

        }




        public async Task GetLoginAsync(LoginRequest loginRequest, Action<bool> callback)
        {
            try
            {
                if (StringExtension.IsEmpty(loginRequest.Login) || StringExtension.IsEmpty(loginRequest.Password) || StringExtension.IsEmpty(loginRequest.Company))
                {
                    NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.LoginValidationMsg);
                    return;
                }
                else if (string.IsNullOrEmpty(loginRequest.Company))
                {
                    NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.LoginSelectCompany);
                    return;
                }
                else if (!ValidationExtension.EmailIsValid(loginRequest.Login))
                {
                    NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.ValidEmailMsg);
                    return;
                }
                // With no network it returns without an alert and without calling the callback.
                if (!ConnectivityHelper.IsNetworkAvailable()) return;

                var objService = new UserService();
                // The indicator covers only the login request and is dismissed before the result
                // is checked.
                LoadingIndicator.Show("Loading...");
                var result = await objService.GetLogin(loginRequest);
                LoadingIndicator.Dismiss();
                if (result != null)
                {
                    if (result.Status.Equals(StatusType.Success))
                    {
                        // The login flag and module list are set before the callback so the next
                        // screen sees them.
                        Settings.IsLogin = true;
                        Utility.SetModuleList();
                        callback(true);
                    }
                    else NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.Error, LocalizeStrings.LocalizationResources.Ok);
                }
                else
                {
                    NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.LoginError, LocalizeStrings.LocalizationResources.Ok);
                }
            }
            catch (Exception err)
            {
                LoadingIndicator.Dismiss();
                err.LogException();
            }
        }

        public void OnAppear()
        {
            try
            {
                // Exceptions from the version check are logged so they do not stop the screen from
                // appearing.
                AppVersion.Instance.CheckLatestVersion();
            }
            catch (Exception err)
            {
                err.LogException();
            }
        }
    }
}
