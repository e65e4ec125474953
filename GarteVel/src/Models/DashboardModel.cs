/*
 * Models the dashboard: module tiles keyed by model name with a count, a response that maps
 * model-name keys to counts, and locally stored module entries that supply tile images.
 * DashboardModel finds its image by matching ModuleName against a ModuleData Key.
 */
using System.Linq;
using SQLite;
using Newtonsoft.Json;
using GarteVel.Helpers;

namespace GarteVel.Models
{
    public class DashboardModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [PrimaryKey, JsonProperty("model")]
        public string ModuleName { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }

        /// <summary>
        /// Loads all stored ModuleData on each read and compares Key with ModuleName through
        /// EqualsIgnoreCase. With no match, the result is null.
        /// </summary>
        public string ImageData
        {
            get
            {
                return DataManager<ModuleData>.Instance.GetAll().FirstOrDefault(x => x.Key.EqualsIgnoreCase(ModuleName))?.Image;
            }
        }

        /// <summary>
        /// APIName and Seq are never read from JSON, yet they are still table columns because they
        /// lack [Ignore].
        /// </summary>
        [JsonIgnore]
        public string APIName { get; set; }

        [JsonIgnore]
        public int Seq { get; set; }
    }

    /// <summary>
    /// Each property takes the count under its model-name key. Keys not listed here are skipped by
    /// Newtonsoft's default handling.
    /// </summary>
    public class DashboardResponseModel
    {
        [JsonProperty("crm.lead")]
        public int CRMCount { get; set; }

        [JsonProperty("project.project")]
        public int ProjectCount { get; set; }

        [JsonProperty("res.partner")]
        public int ContactCount { get; set; }

        [JsonProperty("account.analytic.line")]
        public int TimesheetCount { get; set; }

        [JsonProperty("hr.employee")]
        public int EmployeeCount { get; set; }

        [JsonProperty("hr.holidays")]
        public int LeaveCount { get; set; }

        [JsonProperty("account.invoice")]
        public int InvoiceCount { get; set; }
    }

    public class ModuleData
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
    }
}
