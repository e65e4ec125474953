/*
 * Defines one const string per server model, each a dotted lower-case name; being const, each
 * value is copied into its callers at compile time, so editing one needs every user rebuilt.
 */
namespace GarteVel.Helpers
{
    /// <summary>
    /// Server model names used as keys when storing and looking up module access rights.
    /// </summary>
    public class ModuleKey
    {
        public const string ProjectKey = "project.project";
        public const string ProjectTaskKey = "project.task";
        public const string ProjectTagKey = "project.tags";
        public const string ContactKey = "res.partner";
        /// <summary>
        /// This value begins with the ContactKey text, so the two keys are told apart only by
        /// whole-string comparison, not by a prefix match.
        /// </summary>
        public const string CategoryKey = "res.partner.category";
        public const string MessageKey = "mail.message";
        public const string CRMLeadKey = "crm.lead";
        public const string CRMLeadTagKey = "crm.lead.tag";
        public const string TimesheetKey = "account.analytic.line";
        public const string EmployeeKey = "hr.employee";
        public const string EmployeeCategoryTagKey = "hr.employee.category";
        public const string QuotationKey = "sale.order";
        public const string MeetingKey = "calendar.event";
        public const string InvoiceKey = "account.invoice";
        public const string LeaveTypeKey = "hr.holidays.status";
        public const string LeaveKey = "hr.holidays";
    }
}
