/*
 * Checks whether the installed app is older than the store version and, if so, shows an upgrade
 * prompt whose form depends on the first version part that is greater in the store, returning that
 * part as an AppVersionType. One lazily created instance is exposed through Instance, and the
 * session-expiry service is looked up from the service locator each time it is read rather than
 * stored. A failed store check counts as "up to date", so no prompt is shown. Any later failure,
 * such as a version string that won't parse, is logged and the method returns None.
 */
using System;
using System.Threading.Tasks;
using GarteVel.Interfaces;
using GarteVel.ViewModels;
using Plugin.LatestVersion;

namespace GarteVel.Helpers
{
    public class AppVersion : BaseViewModel
    {
        private static AppVersion _instance;
        public IServiceSessionExpire ServiceSessionExpire { get => ServiceLocator.Instance.Get<IServiceSessionExpire>(); }

        /// <summary>
        /// Created on the first read; every later read returns the same object.
        /// </summary>
        public static AppVersion Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AppVersion();
                }
                return _instance;
            }
        }

        public async Task<AppVersionType> CheckLatestVersion()
        {
            try
            {
                bool isLatestVersion = false;
                try
                {
                    isLatestVersion = await CrossLatestVersion.Current.IsUsingLatestVersion();
                }
                catch (Exception ex)
                {
                    ex.LogException();
                    // Treating a failed lookup as current skips the comparison, so the method ends
                    // at None with no prompt.
                    isLatestVersion = true;
                }
                if (!isLatestVersion)
                {
                    string AppInstalledVersionNumber = CrossLatestVersion.Current.InstalledVersionNumber;
                    string AppStoreVersionNumber = await CrossLatestVersion.Current.GetLatestVersionNumber();

                    #region Update Current Version
                    // Saved before the store number is parsed, so the installed version is stored
                    // even if parsing below throws.
                    Settings.AppVersion = AppInstalledVersionNumber;
                    #endregion

                    if (!string.IsNullOrEmpty(AppStoreVersionNumber))
                    {
                        // Parts are checked in order Major, Minor, Build, and the first one that
                        // is greater in the store wins; e.g. installed 2.3.1 against store 2.4.0
                        // gives Minor, and 2.3.1 against 2.3.5 gives Build.
                        Version NewVersion = new Version(AppStoreVersionNumber);
                        Version OldVersion = new Version(AppInstalledVersionNumber);
                        if (NewVersion.Major > OldVersion.Major)
                        {
                            // For a major update, accepting the prompt expires the session before
                            // opening the store listing.
                            NotifierHelper.ShowAlert("There is a new version of this app available. Would you like to update now?", "Upgrade", "New Version", async () =>
                            {
                                ServiceSessionExpire.SessionExpire();
                                await CrossLatestVersion.Current.OpenAppInStore();
                            });
                            return AppVersionType.Major;
                        }
                        else if (NewVersion.Minor > OldVersion.Minor)
                        {
                            NotifierHelper.ShowAlert("There is a new version of this app available. Would you like to update now?", "Upgrade", "New Version", async () =>
                            {
                                await CrossLatestVersion.Current.OpenAppInStore();
                            });
                            return AppVersionType.Minor;
                        }
                        else if (NewVersion.Build > OldVersion.Build)
                        {
                            // Build updates use a Yes/No prompt, and only Yes opens the store.
                            NotifierHelper.ShowAlertWithTwoButton("There is a new version of this app available. Would you like to update now?", "Yes", "No", async (isYes) =>
                            {
                                if (isYes)
                                {
                                    await CrossLatestVersion.Current.OpenAppInStore();
                                }

                            }, "New Version");
                            return AppVersionType.Build;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // Reached when the app is current, the store number is empty, no compared part is
            // greater, or an exception was logged.
            return AppVersionType.None;
        }
    }
}
