/*
 * Holds switches that say whether phone and email are required on contact, lead, pipeline and
 * employee forms; all start as false.
 */
namespace GarteVel.Helpers
{
    public static class ValidationConfiguration
    {
        #region Contact Configuration
        /// <summary>
        /// These are mutable static fields, not constants, so a change made anywhere affects every
        /// later reader in the process.
        /// </summary>
        public static bool ContactPhoneRequired = false;
        public static bool ContactMobileRequired = false;
        public static bool ContactEmailRequired = false;
        #endregion

        #region Lead Configuration
        public static bool LeadPhoneRequired = false;
        public static bool LeadEmailRequired = false;
        #endregion

        #region Pipeline Configuration
        public static bool PipelinePhoneRequired = false;
        public static bool PipelineEmailRequired = false;
        #endregion

        #region HR/Employee Configuration
        public static bool EmployeeWorkPhoneRequired = false;
        public static bool EmployeeWorkEmailRequired = false;
        #endregion
    }
}
