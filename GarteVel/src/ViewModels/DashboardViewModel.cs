/*
 * Backs the dashboard screen: Items is read from the local DataManager store, ordered by Seq, and
 * LoadAPIAsync refreshes it after a successful DashboardService call. Logout asks the user to
 * confirm and clears local data, OnAppear checks for a newer app version, and LoadInvoiceAPIAsync
 * reports the invoice type from the service.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Interfaces;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Services;

namespace GarteVel.ViewModels {
    public class DashboardViewModel : BaseViewModel {
        public IServiceSessionExpire ServiceSessionExpire => ServiceLocator.Instance.Get<IServiceSessionExpire>();

        public List<DashboardModel> _items { get; set; }

        /// <summary>
        /// Loaded lazily from the local store on first read and sorted by Seq ascending; a later
        /// set replaces it.
        /// </summary>
        public List<DashboardModel> Items {
            set => _items = value;
            get {
                if (_items == null) {
                    _items = DataManager<DashboardModel>.Instance.GetAll().OrderBy(x => x.Seq).ToList();
                }

                return _items;
            }
        }

        public async Task Logout(Action<bool> callback) {
            try {
                // Offline, the callback gets false at once and no prompt is shown.
                if (!ConnectivityHelper.IsNetworkAvailable()) {
                    callback(false);
                    return;
                }

                // Labels are passed as No then Yes, and the callback treats obj false as the
                // confirming choice: data is cleared and the caller receives true.
                NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.Logout_AreYouSure, LocalizationResources.No,
                    LocalizationResources.Yes, (bool obj) => {
                        if (!obj) {
                            Utility.ClearAllData();
                        }

                        callback(!obj);
                    });
            } catch (Exception ex) {
                ex.LogException();
            }
        }

        public async Task LoadAPIAsync() {
            try {
                if (!ConnectivityHelper.IsNetworkAvailable()) {
                    return;
                }

                using (var objService = new DashboardService()) {
                    var result = await objService.GetDashboard();

                    if (result != null) {
                        if (result.Status.Equals(StatusType.Success)) {
                            // Refills Items from the local store rather than from result, sorted
                            // again by Seq.
                            Items = DataManager<DashboardModel>.Instance.GetAll().OrderBy(x => x.Seq).ToList();
                        }
                        else {
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }

                }
            } catch (Exception ex) {
                ex.LogException();
            }
        }

        public async Task LoadUserActivityAPIAsync() {
            try {
                if (!ConnectivityHelper.IsNetworkAvailable()) {
                    return;
                }

                using (var objService = new UserService()) {
                    var result = await objService.GetUserActivityCount();
                }
            } catch (Exception ex) {
                ex.LogException();
            }
        }

        public void OnAppear() {
            try {
                AppVersion.Instance.CheckLatestVersion();
            } catch (Exception ex) {
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns false when offline or when the call throws; otherwise returns the service's
        /// answer.
        /// </summary>
        public async Task<bool> LoadInvoiceAPIAsync() {
            var isInvoice = false;
            try {
                if (!ConnectivityHelper.IsNetworkAvailable()) {
                    return false;
                }

                using (var objService = new DashboardService()) {
                    isInvoice = await objService.GetInvoiceType();
                }
            } catch (Exception ex) {
                ex.LogException();
            }

            return isInvoice;
        }
    }
}
