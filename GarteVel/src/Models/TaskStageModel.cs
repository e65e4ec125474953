/*
 * Splits a stage_id value from the server into a numeric stage id and a title. The raw value
 * itself is kept out of the table.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System;

namespace GarteVel.Models
{
    public class TaskStageModel
    {
        private object _stageId;
        [Ignore]
        [JsonProperty("stage_id")]
        public object StageId
        {
            get { return _stageId; }
            set
            {
                _stageId = value;
                AssignStageTitle = "";
                // A boolean value such as false, meaning no stage, leaves the title empty and
                // AssignStageId as it was. Any other text must parse as a JSON array, or
                // JArray.Parse throws.
                if (!bool.TryParse(_stageId.ToString(), out _))
                {
                    JArray jsonRet = JArray.Parse(_stageId.ToString());
                    if (jsonRet?.Count > 0)
                    {
                        // For [2, "In Progress"], AssignStageId is 2 and AssignStageTitle is "In
                        // Progress". A one-element array sets only the id.
                        this.AssignStageId = Convert.ToInt32(jsonRet[0].ToString());
                        if (jsonRet?.Count > 1)
                        {
                            this.AssignStageTitle = jsonRet[1].ToString();
                        }
                    }
                }
            }
        }

        [JsonIgnore]
        public int AssignStageId { get; set; }

        [JsonIgnore]
        public string AssignStageTitle { get; set; }

    }
}
