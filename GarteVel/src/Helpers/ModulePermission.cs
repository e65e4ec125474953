/*
 * Exposes per-module access rights as static properties. Each one passes a ModuleKey to
 * Utility.GetPermission every time it is read; this class holds no state of its own, so the result
 * is whatever GetPermission returns for that key at that moment.
 */
using GarteVel.Models;
namespace GarteVel.Helpers
{
    public class ModulePermission
    {
        public static AccessModel Project
        {
            get { return Utility.GetPermission(ModuleKey.ProjectKey); }
        }

        public static AccessModel ProjectTask
        {
            get { return Utility.GetPermission(ModuleKey.ProjectTaskKey); }
        }

        public static AccessModel ProjectTag
        {
            get { return Utility.GetPermission(ModuleKey.ProjectTagKey); }
        }

        public static AccessModel Contact
        {
            get { return Utility.GetPermission(ModuleKey.ContactKey); }
        }

        public static AccessModel Category
        {
            get { return Utility.GetPermission(ModuleKey.CategoryKey); }
        }

        public static AccessModel Message
        {
            get { return Utility.GetPermission(ModuleKey.MessageKey); }
        }

        public static AccessModel CRMLead
        {
            get { return Utility.GetPermission(ModuleKey.CRMLeadKey); }
        }

        public static AccessModel CRMLeadTag
        {
            get { return Utility.GetPermission(ModuleKey.CRMLeadTagKey); }
        }

        public static AccessModel Timesheet
        {
            get { return Utility.GetPermission(ModuleKey.TimesheetKey); }
        }

        public static AccessModel Employee
        {
            get { return Utility.GetPermission(ModuleKey.EmployeeKey); }
        }

        public static AccessModel CRMQuotation
        {
            get { return Utility.GetPermission(ModuleKey.CRMLeadKey); }
        }

        public static AccessModel Meeting
        {
            get { return Utility.GetPermission(ModuleKey.MeetingKey); }
        }

        public static AccessModel Invoice
        {
            get { return Utility.GetPermission(ModuleKey.InvoiceKey); }
        }

        public static AccessModel Leave
        {
            get { return Utility.GetPermission(ModuleKey.LeaveKey); }
        }

        public static AccessModel LeaveType
        {
            // Uses its own key, separate from LeaveKey, so it is looked up independently of Leave.
            get { return Utility.GetPermission(ModuleKey.LeaveTypeKey); }
        }
    }
}
