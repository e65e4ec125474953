namespace GarteVel
{
    /// <summary>
    /// Endpoint paths (relative to the API base URL) and model names of the server's web API.
    /// </summary>
    public static class APIKeys
    {
        public const string SearchRead = "web/dataset/search_read";
        public const string CallButton = "web/dataset/call_button";
        public const string Employee = "hr.employee";
        public const string EmployeeCreate = "web/dataset/call_kw/hr.employee/create";
        public const string EmployeeUpdate = "web/dataset/call_kw/hr.employee/write";
        public const string EmployeeUnlink = "web/dataset/call_kw/hr.employee/unlink";
        public const string Department = "hr.department";
        public const string EmployeeJob = "hr.job";
        public const string ResourceCalendar = "resource.calendar";
    }
}
