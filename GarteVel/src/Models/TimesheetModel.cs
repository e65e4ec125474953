/*
 * Holds a timesheet entry that is read from JSON and kept as a SQLite row keyed by Id. The
 * user_id, task_id and project_id relations arrive through the x-prefixed object properties, which
 * are not stored. Their setters split a boolean or an [id, name] array into UserId/UserName,
 * TaskId/TaskName and ProjectId/ProjectName. Those are stored columns but are left out of JSON.
 * UserUrl and Duration are computed on read from UserId and UnitAmount.
 */
using Newtonsoft.Json;
using SQLite;
using Newtonsoft.Json.Linq;
using System;
using GarteVel.Helpers;

namespace GarteVel.Models
{
    public class TimesheetModel
    {
        private object _userId;
        private object _taskId;
        private object _projectId;

        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Date { get; set; }

        /// <summary>
        /// UnitAmount is the logged quantity, which Duration turns into display text.
        /// </summary>
        [JsonProperty("unit_amount")]
        public double UnitAmount { get; set; }


        [Ignore]
        [JsonProperty("user_id")]
        public   object xUserId
        {
            get { return this._userId; }
            set
            {
                this._userId = value;
                // "Unname" is set before parsing, so a boolean user_id keeps this label while
                // UserId keeps its earlier value.
                this.UserName = "Unname";
                if (!bool.TryParse(this._userId.ToString(), out _))
                {
                    JArray jsonRet = JArray.Parse(this._userId.ToString());
                    if (jsonRet?.Count > 0)
                    {
                        // For [5, "Support"], UserId is 5 and UserName is "Support". Text that is
                        // neither a boolean nor a JSON array makes JArray.Parse throw.
                        this.UserId = Convert.ToInt32(jsonRet[0].ToString());
                        if (jsonRet?.Count > 1)
                        {
                            this.UserName = jsonRet[1].ToString();
                        }
                    }
                }
            }
        }

        [JsonIgnore]
        public int UserId { get; set; }

        [JsonIgnore]
        public string UserName { get; set; }

        [Ignore]
        [JsonIgnore]
        public string UserUrl
        {
            get
            {
                // With UserId 5 this gives APIImagePath followed by
                // "?model=res.users&id=5&field=image_small", which is then passed through
                // ToSessionApplied.
                return string.Format("{0}?model=res.users&id={1}&field=image_small", Configuration.APIImagePath, this.UserId).ToSessionApplied();
            }
        }


        [Ignore]
        [JsonProperty("task_id")]
        public object xTaskId
        {
            get { return this._taskId; }

            set
            {
                this._taskId = value;
                // The task name is cleared first, so a boolean task_id, meaning no task, leaves it
                // empty.
                this.TaskName = string.Empty;
                if (!bool.TryParse(this._taskId.ToString(), out _))
                {
                    JArray jsonRet = JArray.Parse(this._taskId.ToString());
                    if (jsonRet?.Count > 0)
                    {
                        // For [40, "Setup"], TaskId is 40 and TaskName is "Setup".
                        this.TaskId = Convert.ToInt32(jsonRet[0].ToString());
                        if (jsonRet?.Count > 1)
                        {
                            this.TaskName = jsonRet[1].ToString();
                        }
                    }
                }
            }
        }


        [JsonIgnore]
        public int TaskId { get; set; }

        [JsonIgnore]
        public string TaskName { get; set; }


        [Ignore]
        [JsonProperty("project_id")]
        public   object xProjectId
        {
            get { return this._projectId; }
            set
            {
                this._projectId = value;
                // The project name is cleared first, so a boolean project_id leaves it empty and
                // ProjectId unchanged.
                this.ProjectName = string.Empty; 
                if (!bool.TryParse(this._projectId.ToString(), out _))
                {
                    JArray jsonRet = JArray.Parse(this._projectId.ToString());
                    if (jsonRet?.Count > 0)
                    {
                        this.ProjectId = Convert.ToInt32(jsonRet[0].ToString());
                        if (jsonRet?.Count > 1)
                        {
                            this.ProjectName = jsonRet[1].ToString();
                        }
                    }
                }
            }
        }


        [JsonIgnore]
        public int ProjectId { get; set; }

        [JsonIgnore]
        public string ProjectName { get; set; }


        [JsonIgnore]
        public string Duration
        {
            get
            {
                // Duration is computed from UnitAmount on each read by
                // Utility.GetDurationBaseOnQty.
                return Utility.GetDurationBaseOnQty(this.UnitAmount);
            }
        }
        
    }
}
