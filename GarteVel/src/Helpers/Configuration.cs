/*
 * Gathers app-wide constants, mutable static flags and read-only properties that return the
 * matching Settings value on every read, so nothing is cached here and a changed setting is seen
 * on the next access. The API, image and activity paths all derive from the one
 * Settings.APIBaseUrl, and the derived paths rely on it ending in a slash.
 */
using System;
namespace GarteVel.Helpers
{
    /// <summary>
    /// Static switches and defaults shared by the whole app; most runtime values are read through
    /// Settings so they survive restarts.
    /// </summary>
    public class Configuration
    {
        #region Configuration

        /// <summary>
        /// Plain static fields, unlike the const members, can be reassigned at runtime and are read
        /// afresh at each use.
        /// </summary>
        public static bool IsTaskTab = true;
        public static bool IsBranchShow = false;
        public static bool IsTearmsandConduction = true;
        public static bool IsPrivayPolicy = false;
        /// <summary>
        /// A const bool is copied into its callers at compile time, so changing it needs a rebuild
        /// of every assembly that reads it.
        /// </summary>
        public const bool IsDefaultSettingChange = false;
        public static string DefaultDB = "sampleco";
        /// <summary>
        /// Reads the persisted database name; falls back to DefaultDB only when nothing has been
        /// saved.
        /// </summary>
        public static string DB
        {
            get
            {
                return Settings.DB;
            }
        }
        public static string DefaultBaseUrl = "https://www.sampleco.example/";

        public const bool IsProductDependonBranch = false;
        /// <summary>
        /// All module names sit in one string, separated by " | ".
        /// </summary>
        public const string CurrentModuleAccess = "Project | CRM | Contacts | Timesheets | Employees | Invoicing | Leaves | Quotation";

        #endregion

        #region Api URLs
        public static string APIBaseUrl
        {
            get
            {
                return Settings.APIBaseUrl;
            }
        }

        public static string APIImagePath
        {
            get
            {
                // No separator is inserted, so the base URL must end in a slash: a base ending in
                // / yields base + web/image, while a base without it would glue web/image onto its
                // last path segment.
                return string.Format("{0}{1}", Settings.APIBaseUrl, "web/image");
            }
        }

        public static string ActivityImagePath
        {
            get
            {
                // Drops the last character, which is the trailing slash when the base ends in one,
                // so that base comes back without it; an empty base gives a length of -1 and
                // Substring throws.
                return Settings.APIBaseUrl.Substring(0, Settings.APIBaseUrl.Length - 1);
            }
        }

        #endregion

        #region User Interface Settings

        public const string DefaultNavigationBackgroundColor = "#8a481b";
        public static string NavigationBackgroundColor
        {
            get
            {
                return Settings.ThemeBackgroundColor;
            }
        }

        public const string DefaultNavigationForegroundColor = "#FFFFFF";
        public static string NavigationForegroundColor
        {
            get
            {
                return Settings.ThemeForegroundColor;
            }
        }

        public const string DefaultStatusBarColor = "#6a3715";
        public static string StatusBarColor
        {
            get
            {
                return Settings.StatusBarColor;
            }
        }

        public const string DefaultUsername = "admin@sampleco.example";
        public const string DefaultPassword = "admin";

        public const string Currency = "₹";

        /// <summary>
        /// Parsed month first (12 March 2020), whatever the device locale.
        /// </summary>
        public static DateTime RegisterVisbilityDate = Convert.ToDateTime("3/12/2020", System.Globalization.CultureInfo.InvariantCulture);

        #endregion

        #region ListView Settings

        public const bool HideFloatingButtonOnScroll = true;
        public const int ContactLoadLimit = 1000;

        #endregion
    }
}
