/*
 * A task as the server sends it, cut down to its stage, kanban state, user, priority and sequence.
 * The stage_id value is split into a plain stage id and title when it is set. GetStageModel wraps
 * one such task under the JSON key "value".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System;

namespace GarteVel.Models
{
    public class DefaultGetTaskModel
    {
        private object _stageId;
        string kanbanstate { get; set; }

        [Ignore]
        [JsonProperty("stage_id")]
        public object StageId
        {
            get { return this._stageId; }
            set
            {
                this._stageId = value;
                this.AssignStageTitle = "";
                // A boolean value such as false is skipped: the title stays empty and
                // AssignStageId keeps its earlier value. Any other text must parse as a JSON
                // array, or JArray.Parse throws.
                if (!bool.TryParse(this._stageId.ToString(), out _))
                {
                    JArray jsonRet = JArray.Parse(this._stageId.ToString());
                    if (jsonRet?.Count > 0)
                    {
                        // For [4, "Review"], AssignStageId becomes 4 and AssignStageTitle becomes
                        // "Review". A one-element array sets only the id.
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

        [JsonProperty("kanban_state")]
        public string KanbanState {
            get
            {
                // A null kanban state is replaced by an empty string and stored, so readers never
                // get null.
                if (kanbanstate == null)
                    kanbanstate = string.Empty;
                return kanbanstate;

            } set => kanbanstate = value;
        }

        [JsonProperty("user_id")]
        public int UserId { get; set; }

        [JsonProperty("priority")]
        public string Priority { get; set; }

        [JsonProperty("sequence")]
        public string Sequence { get; set; }

    }

    public class GetStageModel
    {
        [JsonProperty("value")]
        public DefaultGetTaskModel value { get; set; }
    }
}
