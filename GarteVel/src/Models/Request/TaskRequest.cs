/*
 * Builds JSON-RPC 2.0 request bodies as strings for reading, creating and updating project.task
 * records and for listing, adding and removing their ir.attachment records. Each method builds a
 * fresh envelope with jsonrpc "2.0" and method "call", puts the target model, remote method, args
 * and kwargs under params, and returns the indented JSON text. The instance's model and fields
 * properties are shared state. The constructor and CreateTaskDefaultPayload both set model to
 * project.task, and the create, write and attachment payloads read it back. CreateTaskRequest
 * carries the user-entered task values that the create and write payloads serialize.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
    public class TaskRequest
    {
        public TaskRequest()
        {
            // The constructor's field list is the wide read set; the list payloads get it by
            // serializing a new TaskRequest, not this instance.
            model = "project.task";
            fields = new string[] { "name", "description", "create_date", "__last_update", "date_assign", "date_deadline", "kanban_state", "priority", "attachment_ids", "message_ids", "color", "user_id", "project_id", "child_ids", "subtask_count", "message_follower_ids", "tag_ids", "stage_id" };
        }

        public string model { get; set; }
        public string[] fields { get; set; }

        /// <summary>
        /// Asks the server for default_get on the five fields below, giving params.args =
        /// [["stage_id","kanban_state","priority","user_id","sequence"]] and empty kwargs.
        /// </summary>
        public string CreateTaskDefaultPayload()
        {
            JObject rss = new JObject();
            rss.Add("jsonrpc", "2.0");
            rss.Add("method", "call");

            // This overwrites the instance's model and fields, so any later use of this same
            // object sees the short five-field list instead of the constructor's list.
            model = "project.task";
            fields = new string[] { "stage_id", "kanban_state", "priority", "user_id", "sequence" };

            JArray args = new JArray();
            JArray param1 = new JArray();
            // JArray.Add enumerates the string array and adds each name, so param1 is a flat list
            // of names rather than a nested array.
            param1.Add(fields);
            args.Add(param1);

            JObject param = new JObject();
            rss.Add("params", param);
            param.Add("args", args);
            param.Add("model", model);
            param.Add("method", "default_get");
            param.Add("kwargs", new JObject());

            return rss.ToString();
        }

        /// <summary>
        /// Builds an onchange call on project.task whose args are an empty id list, the current
        /// values, the changed field name and a second values object. Both ids default to 0.
        /// </summary>
        public string ProjectOnchangePayload(int stageId = 0, int projectId = 0)
        {
            JObject rss = new JObject(){
                    { "jsonrpc", "2.0"},
                    { "method", "call"}
            };

            JObject args0 = new JObject();
            args0.Add("stage_id", stageId);
            args0.Add("project_id", projectId);

            JObject args1 = new JObject();
            args1.Add("stage_id", "1");
            args1.Add("project_id", "1");

            // With stageId 3 and projectId 7, args becomes [[], {"stage_id":3,"project_id":7},
            // "project_id", {"stage_id":"1","project_id":"1"}].
            JArray args = new JArray();
            args.Add(new JArray());
            args.Add(args0);
            args.Add("project_id");
            args.Add(args1);

            JObject param = new JObject();
            rss.Add("params", param);
            param.Add("args", args);
            param.Add("model", "project.task");
            param.Add("method", "onchange");
            param.Add("kwargs", new JObject());

            return rss.ToString();
        }

        /// <summary>
        /// Builds a paged read of tasks in one project. For projectId 5, offset 20 and limit 20,
        /// params gets domain [["project_id","in",[5]]], limit 20 and offset 20.
        /// </summary>
        public string TaskRequestPayload(int projectId, int offset = 0, int limit = 20, bool IsPullTorefresh = false, string UpdatedLastdate = "")
        {
            JObject rss = new JObject(){
                    { "jsonrpc", "2.0"},
                    { "method", "call"}
            };

            // Parsing a new instance's serialization means params reflects the constructor values,
            // even if this instance was changed by CreateTaskDefaultPayload.
            var strData = JObject.Parse(new TaskRequest().Serialize());
            JArray domain = new JArray();
            JArray condition = new JArray();
            JArray projectIds = new JArray();
            projectIds.Add(projectId);

            condition.Add("project_id");
            condition.Add("in");
            condition.Add(projectIds);

            domain.Add(condition);
            strData.Add("domain", domain);

            strData.Add("limit", limit);
            strData.Add("offset", offset);

            rss.Add("params", strData);

            return rss.ToString();
        }

        /// <summary>
        /// Same read as the paged overload but filtered by task id, with no limit or offset added.
        /// </summary>
        public string TaskRequestPayload(int[] taskIds)
        {
            JObject rss = new JObject(){
                    { "jsonrpc", "2.0"},
                    { "method", "call"}
            };

            var strData = JObject.Parse(new TaskRequest().Serialize());
            JArray domain = new JArray();
            JArray condition = new JArray();
            // The collection initializer adds the int array element by element, so taskIds {4, 9}
            // gives the condition ["id","in",[4,9]].
            JArray projectIds = new JArray() { taskIds };
            condition.Add("id");
            condition.Add("in");
            condition.Add(projectIds);
            domain.Add(condition);
            strData.Add("domain", domain);

            rss.Add("params", strData);

            return rss.ToString();
        }

        /// <summary>
        /// Builds a create call on the instance's model with one values object: the serialized
        /// CreateTaskRequest plus a hand-built tag_ids entry.
        /// </summary>
        public string CreateTaskRequestPayload(CreateTaskRequest createTask)
        {
            JObject rss = new JObject(){
                    { "jsonrpc", "2.0"},
                    { "method", "call"}
            };

            JArray args = new JArray();

            var strData = JObject.Parse(createTask.Serialize());

            JArray tagIds = new JArray();
            JArray subTagIds = new JArray();
            subTagIds.Add(6);
            subTagIds.Add(false);
            JArray tagIdsList = new JArray();
            // The List<int> is added item by item, so TagIds {2, 5} makes tagIdsList [2,5] and the
            // final tag_ids value [[6,false,[2,5]]].
            tagIdsList.Add(createTask.TagIds);

            subTagIds.Add(tagIdsList);
            tagIds.Add(subTagIds);
           
            // TagIds is kept out of serialization by JsonIgnore, so tag_ids is added here.
            strData.Add("tag_ids",tagIds);

            args.Add(strData);

            JObject param = new JObject(){
                    { "args", args},
                    { "model", model},
                    { "method", "create"},
                    { "kwargs", new JObject()}
            };

            rss.Add("params", param);

            return rss.ToString();
        }

        /// <summary>
        /// Builds a write call whose args are [[taskId], values], with the values and tag_ids built
        /// the same way as in CreateTaskRequestPayload.
        /// </summary>
        public string UpdateTaskRequestPayload(int taskId, CreateTaskRequest createTask)
        {
            JObject rss = new JObject(){
                    { "jsonrpc", "2.0"},
                    { "method", "call"}
            };

            JArray args = new JArray();
            JArray taskIds = new JArray();
            taskIds.Add(taskId);
            args.Add(taskIds);
            var strData = JObject.Parse(createTask.Serialize());

            JArray tagIds = new JArray();
            JArray subTagIds = new JArray();
            subTagIds.Add(6);
            subTagIds.Add(false);
            JArray tagIdsList = new JArray();
            tagIdsList.Add(createTask.TagIds);

            subTagIds.Add(tagIdsList);
            tagIds.Add(subTagIds);

            strData.Add("tag_ids", tagIds);

            args.Add(strData);

            JObject param = new JObject(){
                    { "args", args},
                    { "model", model},
                    { "method", "write"},
                    { "kwargs", new JObject()}
            };

            rss.Add("params", param);

            return rss.ToString();
        }

        /// <summary>
        /// Builds an ir.attachment create call for a binary file linked to one task. ImageData goes
        /// into datas as given, and FileName fills both name and datas_fname.
        /// </summary>
        public string AddAttachment(MessageAttachmentModel attachment, int taskId)
        {
            JObject rss = new JObject(){
                    { "jsonrpc", "2.0"},
                    { "method", "call"}
            };

            JArray args = new JArray();
            JObject codeParam = new JObject();
            codeParam.Add("type", "binary");
            codeParam.Add("name", attachment.FileName);
            codeParam.Add("datas", attachment.ImageData);
            codeParam.Add("datas_fname", attachment.FileName);
            // res_model comes from the instance's model property and res_id is the task id, which
            // ties the attachment to that task record.
            codeParam.Add("res_model", model);
            codeParam.Add("res_id", taskId);

            args.Add(codeParam);

            JObject param = new JObject(){
                    { "args", args},
                    { "model", "ir.attachment"},
                    { "method", "create"},
                    { "kwargs", new JObject()}
            };

            rss.Add("params", param);

            return rss.ToString();
        }

        /// <summary>
        /// Builds a search_read on ir.attachment for one task's binary or url attachments,
        /// returning the listed metadata fields.
        /// </summary>
        public string GetAttachment(int taskId)
        {
            JObject rss = new JObject(){
                    { "jsonrpc", "2.0"},
                    { "method", "call"}
            };

            JArray args = new JArray();

            //Array - fields
            JArray fields = new JArray(){"name", "url", "type", "create_uid", "create_date", "write_uid", "write_date", "datas_fname"};

            //Array - domain
            JArray domain = new JArray();
            // The model name is a literal here, unlike AddAttachment, which uses the model
            // property.
            JArray condition = new JArray(){"res_model", "=", "project.task" };
            JArray condition2 = new JArray() { "res_id", "=", taskId };

            JArray condition3 = new JArray() { "type", "in", new JArray(){ "binary", "url"} };

            // The three conditions go into the domain in sequence: model, record id and attachment
            // type.
            domain.Add(condition);
            domain.Add(condition2);
            domain.Add(condition3);

            JObject param = new JObject();
            param.Add("fields", fields);
            param.Add("domain", domain);

            // args stays empty; fields and domain travel as keyword arguments in kwargs.
            JObject pp = new JObject(){
                    { "args", args},
                    { "model", "ir.attachment"},
                    { "method", "search_read"},
                    { "kwargs", param}
            };

            rss.Add("params", pp);
            return rss.ToString();
        }

        /// <summary>
        /// Builds an unlink on ir.attachment whose args hold the id directly, for example [12], not
        /// wrapped in an inner list as the timesheet delete does.
        /// </summary>
        public string DeleteAttachment(int attachmentId)
        {
            JObject rss = new JObject(){
                    {"jsonrpc", "2.0"},
                    {"method", "call"}
            };

            JArray args = new JArray();
            args.Add(attachmentId);

            JObject kwargs = new JObject();
            JObject param = new JObject(){
                    {"args", args},
                    {"model", "ir.attachment"},
                    {"method", "unlink"},
                    {"kwargs", kwargs}
            };

            rss.Add("params", param);

            return rss.ToString();
        }
    }

    /// <summary>
    /// Task values entered by the user. The JsonProperty names map each property to the server
    /// field name used in the create and write payloads.
    /// </summary>
    public class CreateTaskRequest
    {
        [JsonProperty("name")]
        public string Name { get; set; }


        [JsonProperty("project_id")]
        public int ProjectId { get; set; }

        [JsonProperty("stage_id")]
        public int StageId { get; set; }

        [JsonProperty("user_id")]
        public int AssignUserId { get; set; }



        [JsonProperty("date_deadline")]
        public string DateDeadline { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Json.NET skips this property during serialization, so the payload builders add tag_ids
        /// themselves in nested form.
        /// </summary>
        [JsonIgnore]
        [JsonProperty("tag_ids")]
        public List<int> TagIds { get; set; }

        [JsonProperty("kanban_state")]
        public string KanbanState { get; set; }
    }
}
