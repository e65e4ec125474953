/*
 * Stores app preferences and session state in the Plugin.Settings key-value store. Each static
 * property reads its value, falling back to a default, and its setter writes the value back at
 * once. User and ProfileInformation are kept as JSON and deserialized on every read, so each read
 * returns a new object and changes to it are lost unless assigned back. UserId is derived from
 * User, and the database and base URL defaults come from Configuration.
 */
using System.Collections.Generic;
using GarteVel.Models;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace GarteVel.Helpers
{
    public static class Settings
    {
        /// <summary>
        /// Each key is the name a value is saved under; changing a key's text makes values saved
        /// earlier unreachable, so the default is returned instead.
        /// </summary>
        private const string SettingsKey = "settings_key";
        static readonly string SettingsDefault = string.Empty;

        private const string IsLoginKey = "IsLoginKey";
        static readonly bool IsLoginDefault = false;

        private const string SessionKey = "session_key";
        static readonly string SessionDefault = string.Empty;

        private const string UserKey = "User";
        static readonly string UserDefault = string.Empty;

        private const string DBKey = "db_key";
        /// <summary>
        /// Read from Configuration once, when the class is first used; later changes to
        /// Configuration.DefaultDB are not seen here.
        /// </summary>
        static readonly string DBDefault = Configuration.DefaultDB;

        private const string ApiBaseUrlKey = "apibaseurl_key";
        static readonly string ApiBaseUrlDefault = Configuration.DefaultBaseUrl;

        private const string ThemeBackgroundColorKey = "ThemeBackgroundColor_key";
        static readonly string ThemeBackgroundColorDefault = "#8a481b";

        private const string ThemeForegroundColorKey = "ThemeForegroundColor_key";
        static readonly string ThemeForegroundColorDefault = "#FFFFFF";

        private const string StatusBarColorKey = "StatusBarColor_key";
        static readonly string StatusBarColorDefault = "#6a3715";

        private const string RememberMeKey = "RememberMeKey";
        static readonly bool RememberMeDefault = false;

        private const string UsernameKey = "Username_Key";
        static readonly string UsernameDefault = string.Empty;

        private const string UseremailKey = "Useremail_Key";
        static readonly string UseremailDefault = string.Empty;

        private const string ProfileInformationKey = "ProfileInformation_Key";
        static readonly string ProfileInformationDefault = string.Empty;

        private const string PasswordKey = "Password_Key";
        static readonly string PasswordDefault = string.Empty;

        private const string ActivityCountKey = "ActivityCount_Key";
        static readonly int ActivityCountDefault = 0;

        private const string EmployeeIdKey = "EmployeeId_Key";
        static readonly int EmployeeIdDefault = 0;

        private const string DeviceOSKey = "DeviceOS";
        static readonly int DeviceOSDefault = 0;

        private const string IsNotificationOnKey = "IsNotificationOn_Key";
        static readonly bool IsNotificationOnDefault = true;

        private const string IsLeaveModuleKey = "IsLeaveModule_Key";
        static readonly bool IsLeaveModuleDefault = false;

        private const string DeviceTokenKey = "DeviceToekn";
        static readonly string DeviceTokenDefault = string.Empty;

        private const string UidKey = "Uid";
        static readonly string UidDefault = string.Empty;

        private const string AppVersionKey = "AppVersion";
        static readonly string AppVersionDefault = string.Empty;

        #region Setting Properties

        public static ISettings AppSettings
        {
            get
            {
                // Every property below goes through this platform settings store.
                return CrossSettings.Current;
            }
        }
        #endregion

        public static string GeneralSettings
        {
            get
            {
                return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SettingsKey, value);
            }
        }

        public static bool IsLogin
        {
            get
            {
                return AppSettings.GetValueOrDefault(IsLoginKey, IsLoginDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IsLoginKey, value);
            }
        }

        public static string SeesionId
        {
            get
            {
                // Returns an empty string when nothing is stored; ToSessionApplied appends this
                // value to request URLs.
                return AppSettings.GetValueOrDefault(SessionKey, SessionDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SessionKey, value);
            }
        }

        public static UserModel User
        {
            get
            {
                // An empty stored value gives null. Assigning null stores the JSON text "null",
                // which deserializes back to null.
                string value = AppSettings.GetValueOrDefault(UserKey, UserDefault);
                if(!string.IsNullOrEmpty(value))
                {
                    return JsonConvert.DeserializeObject<UserModel>(value);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                string jsonvalue = JsonConvert.SerializeObject(value);
                AppSettings.AddOrUpdateValue(UserKey, jsonvalue);
            }
        }

        public static int UserId
        {
            get
            {
                // Reads and deserializes User twice, once for the check and once for UId; gives 0
                // when no user is stored.
                if(User != null)
                {
                    return User.UId;
                }
                return 0;
            }
        }

        public static EmployeeModel ProfileInformation
        {
            get
            {
                var value = AppSettings.GetValueOrDefault(ProfileInformationKey, ProfileInformationDefault);
                if (!string.IsNullOrEmpty(value))
                {
                    return value.Deserialize<EmployeeModel>();
                }
                else
                {
                    // Unlike User, an empty stored value gives a new EmployeeModel instead of
                    // null.
                    return new EmployeeModel();
                }
            }
            set
            {
                string jsonvlue = JsonConvert.SerializeObject(value);
                AppSettings.AddOrUpdateValue(ProfileInformationKey, jsonvlue);
            }
        }

        #region IsNotificationOn

        public static bool IsNotificationOn
        {
            get
            {
                // Defaults to true, so notifications stay on until they are turned off.
                return AppSettings.GetValueOrDefault(IsNotificationOnKey, IsNotificationOnDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IsNotificationOnKey, value);
            }
        }

        #endregion

        #region IsLeaveModule

        public static bool IsLeaveModule
        {
            get
            {
                return AppSettings.GetValueOrDefault(IsLeaveModuleKey, IsLeaveModuleDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IsLeaveModuleKey, value);
            }
        }

        #endregion

        public static string DeviceToken
        {
            get
            {
                return AppSettings.GetValueOrDefault(DeviceTokenKey, DeviceTokenDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DeviceTokenKey, value);
            }
        }

        public static string Uid
        {
            get
            {
                return AppSettings.GetValueOrDefault(UidKey, UidDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UidKey, value);
            }
        }

        public static string AppVersion
        {
            get
            {
                // Written by AppVersion.CheckLatestVersion with the installed version number
                // whenever the store reports a newer version.
                return AppSettings.GetValueOrDefault(AppVersionKey, AppVersionDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(AppVersionKey, value);
            }
        }



        #region App Setting Properties

        #region DevelopmentDB

        public static string DB
        {
            get
            {
                // Falls back to Configuration.DefaultDB until a value is set; a stored value then
                // wins on later runs.
                return AppSettings.GetValueOrDefault(DBKey, DBDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DBKey, value);
            }
        }
        #endregion

        #region BaseUrl
        public static string APIBaseUrl
        {
            get
            {
                // Falls back to Configuration.DefaultBaseUrl until a value is set.
                return AppSettings.GetValueOrDefault(ApiBaseUrlKey, ApiBaseUrlDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ApiBaseUrlKey, value);
            }
        }
        #endregion

        #region ThemeBackgroundColor

        public static string ThemeBackgroundColor
        {
            get
            {
                // Theme colors are stored as hex strings, and the default applies until a value is
                // set.
                return AppSettings.GetValueOrDefault(ThemeBackgroundColorKey, ThemeBackgroundColorDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ThemeBackgroundColorKey, value);
            }
        }

        #endregion

        #region ThemeForegroundColor

        public static string ThemeForegroundColor
        {
            get
            {
                return AppSettings.GetValueOrDefault(ThemeForegroundColorKey, ThemeForegroundColorDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ThemeForegroundColorKey, value);
            }
        }

        #endregion

        #region StatusBarColor
        public static string StatusBarColor
        {
            get
            {
                return AppSettings.GetValueOrDefault(StatusBarColorKey, StatusBarColorDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(StatusBarColorKey, value);
            }
        }
        #endregion

        #region RememberMe

        public static bool RememberMe
        {
            get
            {
                return AppSettings.GetValueOrDefault(RememberMeKey, RememberMeDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(RememberMeKey, value);
            }
        }
        #endregion

        #region UserName
        public static string UserName
        {
            get
            {
                return AppSettings.GetValueOrDefault(UsernameKey, UsernameDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UsernameKey, value);
            }
        }
        #endregion

        #region UserEmail
        public static string UserEmail
        {
            get
            {
                return AppSettings.GetValueOrDefault(UseremailKey, UseremailDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UseremailKey, value);
            }
        }
        #endregion

        #region Password

        public static string Password
        {
            get
            {
                return AppSettings.GetValueOrDefault(PasswordKey, PasswordDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(PasswordKey, value);
            }
        }
        #endregion

        #region UserActivityCount

        public static int UserActivityCount
        {
            get
            {
                // Plain counter stored as an int, with 0 when unset.
                return AppSettings.GetValueOrDefault(ActivityCountKey, ActivityCountDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ActivityCountKey, value);
            }
        }

        #endregion

        #region DevicOS 

        public static int DeviceOS
        {
            get
            {
                return AppSettings.GetValueOrDefault(DeviceOSKey, DeviceOSDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DeviceOSKey, value);
            }
        }

        #endregion

        #region EmployeeId
        public static int EmployeeId
        {
            get
            {
                // Stored on its own and not taken from ProfileInformation; 0 when unset.
                return AppSettings.GetValueOrDefault(EmployeeIdKey, EmployeeIdDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(EmployeeIdKey, value);
            }
        }

        #endregion

        #endregion
    }
}
