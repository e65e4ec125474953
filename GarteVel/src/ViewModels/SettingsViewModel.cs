/*
 * Offers a fixed palette of 20 theme colors, each paired by position with a status bar color. The
 * constructor fills both lists, and later calls depend on that pairing. GetSelectedColor returns
 * the pair at a given position. SetConfiguration signs the user out, stores the database and API
 * base URL, and looks up the status bar color that pairs with the chosen theme color.
 */
using GarteVel.Models;
using System;
using System.Collections.Generic;

namespace GarteVel.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// ThemeColors and StatusBarColors are parallel lists of equal length. Index i in one
        /// belongs with index i in the other.
        /// </summary>
        public List<string> ThemeColors { get; set; }
        public List<string> StatusBarColors { get; set; }
        public SettingsViewModel()
        {
            // Both lists must be filled here, because GetSelectedColor and SetConfiguration index
            // into them without checks.
            GetThemeColors();
            GetStatusBarColors();
        }
        /// <summary>
        /// This method help to get theme color list
        /// </summary>
        private void GetThemeColors()
        {
            try
            {
                ThemeColors = new List<string>() {
                    "#247fd5",
                    "#EF3934",
                    "#f44336",
                    "#E91E63",
                    "#9C27B0",
                    "#673AB7",
                    "#3F51B5",
                    "#2196F3",
                    "#03A9F4",
                    "#00BCD4",
                    "#009688",
                    "#4CAF50",
                    "#8BC34A",
                    "#CDDC39",
                    "#FFC107",
                    "#FF9800",
                    "#FF5722",
                    "#795548",
                    "#9E9E9E",
                    "#607D8B",
                };
            }
            catch(Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// This method help to get status bar color list
        /// </summary>
        private void GetStatusBarColors()
        {
            try
            {
                StatusBarColors = new List<string>() {
                    "#1e68ae",
                    "#d41811",
                    "#d32f2f",
                    "#C2185B",
                    "#7B1FA2",
                    "#512DA8",
                    "#303F9F",
                    "#1976D2",
                    "#0288D1",
                    "#0097A7",
                    "#00796B",
                    "#388E3C",
                    "#689F38",
                    "#AFB42B",
                    "#FFA000",
                    "#F57C00",
                    "#E64A19",
                    "#5D4037",
                    "#616161",
                    "#455A64",

                };
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// This method help to filter a slected color
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public List<string> GetSelectedColor(int position)
        {
            // Valid positions are 0 to 19. Any other value throws ArgumentOutOfRangeException to
            // the caller. For example, position 1 returns "#EF3934" and "#d41811".
            return new List<string>() { ThemeColors[position], StatusBarColors[position] };
        }
        /// <summary>
        /// This method help to set configuration settings
        /// </summary>
        /// <param name="db"></param>
        /// <param name="apibaseUrl"></param>
        /// <param name="selectedColor"></param>
        public void SetConfiguration(string db, string apibaseUrl,string selectedColor)
        {
            try
            {

                // Changing the configuration clears the login flag, the user and the session id,
                // so the user must sign in again.
                Helpers.Settings.IsLogin = false;
                Helpers.Settings.User = null;
                Helpers.Settings.SeesionId = string.Empty;
                Helpers.Settings.DB = db;
                Helpers.Settings.APIBaseUrl = apibaseUrl;
                Helpers.Settings.ThemeBackgroundColor = selectedColor;
                // The status bar color is the one at the matched theme color's index, found with
                // EqualsIgnoreCase. If no theme color matches, the index is -1 and throws. The
                // exception is logged, and the earlier settings stay written while StatusBarColor
                // keeps its old value.
                Helpers.Settings.StatusBarColor = StatusBarColors[ThemeColors.FindIndex(x => x.EqualsIgnoreCase(selectedColor))];
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }
    }
}
