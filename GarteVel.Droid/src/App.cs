using System;
using GarteVel.Helpers;

namespace GarteVel.Droid
{
    /// <summary>
    /// Process-wide start-up of the shared layer, run once from AppStart.OnCreate before any
    /// screen.
    /// </summary>
    public static class App
    {
        /// <summary>
        /// Opens the local database and creates its tables, so services that run before the first
        /// screen (the push-token registration) find them.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                DataBase.Instance.CreateDB();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
