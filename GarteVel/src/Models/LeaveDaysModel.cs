using System;
using GarteVel.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
namespace GarteVel.Models
{

    /// <summary>
    /// ResponseModel for Leave Days Available
    /// </summary>
    public class LeaveDays
    {
        /// <summary>
        /// Number of Leaves Available
        /// </summary>
        [JsonProperty("number_of_days_temp")]
        public double NumberOfDays { get; set; }

        /// <summary>
        /// Contract end date
        /// </summary>
        string dateTo { get; set; }

        /// <summary>
        /// Gets or sets the date to.
        /// </summary>
        /// <value>The date to.</value>
        [JsonProperty("date_to")]
        public string DateTo
        {
            get { return dateTo.ToEmptyString(); }
            set { this.dateTo = value; }
        }

        /// <summary>
        /// Department Value
        /// </summary>
        object _departmentId;
        /// <summary>
        /// The server sends either false or a two-element array of id and display name, so this is
        /// typed object and split into the two properties below.
        /// </summary>
        [JsonProperty("department_id")]
        [Ignore]
        public object DepartmentObject
        {
            get { return _departmentId; }
            set
            {
                _departmentId = value;
                DepartmentName = "";
                // A value of false means no department; the id then keeps its previous value while
                // the name is reset to empty.
                if (!bool.TryParse(_departmentId.ToString(), out _))
                {
                    // Throws if the value is neither a boolean nor a JSON array, and a null value
                    // throws on ToString before this.
                    JArray obj = JArray.Parse(_departmentId.ToString());
                    if (obj?.Count > 0)
                    {
                        // For [7, "Sales"] this gives DepartmentId 7 and DepartmentName "Sales"; a
                        // one-element array leaves the name empty.
                        DepartmentId = Convert.ToInt32(obj[0].ToString());
                        if (obj?.Count > 1)
                            DepartmentName = obj[1].ToString();
                    }
                }
            }
        }
        [JsonIgnore]
        public int DepartmentId { get; set; }
        [JsonIgnore]
        public string DepartmentName { get; set; }
    }
    /// <summary>
    /// Employee Id Response
    /// </summary>
    public class EmployeeResponse
    {
        /// <summary>
        /// Employees the identifier.
        /// </summary>
        /// <value>The employees identifier.</value>
        [JsonProperty("employee_id")]
        public int EmployeesId { get; set; }
    }
}
