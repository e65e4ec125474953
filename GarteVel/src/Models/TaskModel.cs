/*
 * Holds a task that is read from server JSON and also kept as a SQLite row keyed by Id. Each list
 * field from JSON is stored as JSON text in a str-prefixed string column. Its [Ignore] list
 * property serializes into that column on set and deserializes from it on every get. The relation
 * fields stage_id, user_id and project_id come in as a boolean or an [id, name] array. Their
 * setters copy these into plain Assign* or ProjectId columns that are excluded from JSON. Tags
 * resolves TagIds against the locally stored TaskTagModel records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GarteVel.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace GarteVel.Models
{
    public class TaskModel : BaseModel
    {
        private object _stageId;
        private object _userId;

        /// <summary>
        /// Id is the SQLite primary key, so storing a task with an Id that is already present
        /// targets that same row.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        string description { get; set; }
        public bool IsSelected { get; set; }

        public string Description
        {
            // A null description is replaced by an empty string and stored, so readers never see
            // null.
            get
            {
                if (description == null)
                    description = string.Empty;
                return description;
            }
            set => description = value;
        }

        [JsonProperty("create_date")]

        public DateTime CreateDate { get; set; }

        [JsonProperty("__last_update")]
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// This property is not stored in the table. Only AssignStageId and AssignStageTitle, which
        /// it fills, are stored.
        /// </summary>
        [Ignore]
        [JsonProperty("stage_id")]
        public object StageId
        {
            get { return this._stageId; }
            set
            {
                this._stageId = value;
                this.AssignStageTitle = "";
                // A boolean value such as false, meaning no stage, leaves the title empty and the
                // old AssignStageId in place. Any other text must parse as a JSON array, or
                // JArray.Parse throws.
                if (!bool.TryParse(this._stageId.ToString(), out _))
                {
                    JArray jsonRet = JArray.Parse(this._stageId.ToString());
                    if (jsonRet?.Count > 0)
                    {
                        // For [3, "Done"], AssignStageId is 3 and AssignStageTitle is "Done".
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

        string assignDate { get; set; }
        [JsonProperty("date_assign")]
        public string AssignDate
        {
            // A null date becomes an empty string and is stored, so the date stays a string and is
            // never null.
            get
            {
                if (assignDate == null)
                    assignDate = string.Empty;
                return assignDate;

            }
            set => assignDate = value;

        }

        string dateDeadline { get; set; }
        [JsonProperty("date_deadline")]
        public string DateDeadline
        {
            get
            {
                if (dateDeadline == null)
                    dateDeadline = string.Empty;
                return dateDeadline;

            }
            set => dateDeadline = value;

        }

        [JsonProperty("kanban_state")]
        public KanbanState KanbanState { get; set; }


        /// <summary>
        /// This is the stored JSON text behind AttachmentIds. It is kept out of JSON so that only
        /// the list form goes to and from the server.
        /// </summary>
        [JsonIgnore]
        public string strAttachmentIds { get; set; }
        [Ignore]
        [JsonProperty("attachment_ids")]
        public List<string> AttachmentIds
        {
            get
            {
                // The text is deserialized into a new list on each read. Changes made to the
                // returned list in place are therefore not kept until the list is assigned back
                // through the setter.
                if (!Helpers.Extensions.StringEmptyOrNull(this.strAttachmentIds))
                {
                    return JsonExtension.Deserialize<List<string>>(this.strAttachmentIds);
                }
                return null;
            }
            set => this.strAttachmentIds = JsonExtension.Serialize(value);
        }


        [JsonIgnore]
        public string strMessageIds { get; set; }
        [Ignore]
        [JsonProperty("message_ids")]
        public List<int> MessageIds
        {
            get
            {
                if (!Helpers.Extensions.StringEmptyOrNull(this.strMessageIds))
                {
                    return JsonExtension.Deserialize<List<int>>(this.strMessageIds);
                }
                return null;
            }
            set => this.strMessageIds = JsonExtension.Serialize(value);
        }


        /// <summary>
        /// Color is computed on each read from ColorCode through GetHexColor. It is neither stored
        /// nor sent.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string Color
        {
            get
            {
                return Helpers.Extensions.GetHexColor(this.ColorCode);
            }
        }
        [JsonProperty("color")]
        public int ColorCode { get; set; }

        /// <summary>
        /// This property is not stored in the table. Only AssignUserId and AssignUserName, which it
        /// fills, are stored.
        /// </summary>
        [Ignore]
        [JsonProperty("user_id")]
        public object UserId
        {
            get { return this._userId; }
            set
            {
                this._userId = value;
                // "Unassigned" is set before parsing, so a boolean value, which means no user,
                // keeps this label.
                this.AssignUserName = "Unassigned";
                if (!bool.TryParse(this._userId.ToString(), out _))
                {
                    JArray jsonRet = JArray.Parse(this._userId.ToString());
                    if (jsonRet?.Count > 0)
                    {
                        // For [7, "Support"], AssignUserId is 7 and AssignUserName is "Support". A
                        // one-element array keeps "Unassigned".
                        this.AssignUserId = Convert.ToInt32(jsonRet[0].ToString());
                        if (jsonRet?.Count > 1)
                        {
                            this.AssignUserName = jsonRet[1].ToString();
                        }
                    }
                }
            }
        }

        [JsonIgnore]
        public int AssignUserId { get; set; }

        [JsonIgnore]
        public string AssignUserName { get; set; }

        [Ignore]
        [JsonIgnore]
        public string AssignUserUrl
        {
            get
            {
                // With AssignUserId 7 this gives APIImagePath followed by
                // "?model=res.users&id=7&field=image_small", which is then passed through
                // ToSessionApplied.
                return string.Format("{0}?model=res.users&id={1}&field=image_small", Configuration.APIImagePath, this.AssignUserId).ToSessionApplied();
            }
        }


        [JsonIgnore]
        public string strProjectIds { get; set; }
        [Ignore]
        [JsonProperty("project_id")]
        public List<string> ProjectIds
        {
            get
            {
                if (!Helpers.Extensions.StringEmptyOrNull(this.strProjectIds))
                {
                    return JsonExtension.Deserialize<List<string>>(this.strProjectIds);
                }
                return null;
            }
            // The setter stores the whole list as text and also copies its first element into
            // ProjectId. A null or empty list leaves ProjectId unchanged.
            set
            {
                this.strProjectIds = JsonExtension.Serialize(value);
                if (value?.Count > 0)
                {
                    // For ["12", "Website"], ProjectId becomes 12. A first element that is not
                    // numeric makes Convert.ToInt32 throw.
                    this.ProjectId = Convert.ToInt32(value[0]);
                }
            }
        }

        [JsonIgnore]
        public int ProjectId { get; set; }

        [JsonIgnore]
        public string strChildIds { get; set; }
        [Ignore]
        [JsonProperty("child_ids")]
        public List<int> ChildIds
        {
            get
            {
                if (!Helpers.Extensions.StringEmptyOrNull(this.strChildIds))
                {
                    return JsonExtension.Deserialize<List<int>>(this.strChildIds);
                }
                return null;
            }
            set => this.strChildIds = JsonExtension.Serialize(value);
        }

        [JsonProperty("subtask_count")]
        public int SubtaskCount { get; set; }



        [JsonIgnore]
        public string strMessageFollowerIds { get; set; }
        [Ignore]
        [JsonProperty("message_follower_ids")]
        public List<int> MessageFollowerIds
        {
            get
            {
                if (!Helpers.Extensions.StringEmptyOrNull(this.strMessageFollowerIds))
                {
                    return JsonExtension.Deserialize<List<int>>(this.strMessageFollowerIds);
                }
                return null;
            }
            set => this.strMessageFollowerIds = JsonExtension.Serialize(value);
        }


        [JsonIgnore]
        public string strTagIds { get; set; }
        [Ignore]
        [JsonProperty("tag_ids")]
        public List<int> TagIds
        {
            get
            {
                if (!Helpers.Extensions.StringEmptyOrNull(this.strTagIds))
                {
                    return JsonExtension.Deserialize<List<int>>(this.strTagIds);
                }
                return null;
            }
            set => this.strTagIds = JsonExtension.Serialize(value);
        }


        /// <summary>
        /// Tags is looked up on each read and never stored. It returns null when no tag ids are
        /// stored.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public List<TaskTagModel> Tags
        {
            get
            {
                if (this.TagIds == null)
                {
                    return null;
                }
                // This loads every stored TaskTagModel and keeps those whose Id is in TagIds. The
                // result follows the store's order, not the order of TagIds, and ids with no
                // stored tag are left out.
                return DataManager<TaskTagModel>.Instance.GetAll().Where(x => this.TagIds.Contains(x.Id)).ToList();
            }
        }
    }
}
