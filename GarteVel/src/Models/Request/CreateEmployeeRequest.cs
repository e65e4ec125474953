/*
 * Carries the values for creating or updating an employee. EmployeeRequest serializes it, parses
 * the result back into a JObject and then appends the tag list itself. Id fields are ints, so
 * unset ones hold 0.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GarteVel.Models.Request
{
    public class CreateEmployeeRequest
    {
   
             [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("department_id")]
        public int DepartmentId { get; set; }

        [JsonProperty("job_id")]
        public int JobId { get; set; }

        [JsonProperty("parent_id")]
        public int ParentId { get; set; }

        [JsonProperty("coach_id")]
        public int CoachId { get; set; }

        [JsonProperty("resource_calendar_id")]
        public int ResourceCalendarId { get; set; }

        /// <summary>
        /// Description is sent under "notes", the same field name EmployeeRequest asks for when
        /// reading an employee.
        /// </summary>
        [JsonProperty("notes")]
        public String Description { get; set; }

        [JsonProperty("work_location")]
        public String WorkLocation { get; set; }

        [JsonProperty("work_email")]
        public String WorkEmail { get; set; }

        [JsonProperty("work_phone")]
        public String WorkPhone { get; set; }

        /// <summary>
        /// JsonIgnore keeps this list out of the serialized object because EmployeeRequest adds
        /// "category_ids" afterwards in command form, and JObject.Add throws if that key is already
        /// present.
        /// </summary>
        [JsonIgnore]
        [JsonProperty("category_ids")]
        public List<int> CategoryTagIds { get; set; }

        [JsonProperty("street")]
        public String Street { get; set; }

        [JsonProperty("street2")]
        public String Street2 { get; set; }

        [JsonProperty("city")]
        public String City { get; set; }

        [JsonProperty("state_id")]
        public int StateId { get; set; }

        [JsonProperty("zip")]
        public String ZipCode { get; set; }

        [JsonProperty("country_id")]
        public int CountryId { get; set; }
    }
}
