/*
 * Builds JSON-RPC 2.0 "call" strings for hr.employee: reading one record, creating, writing,
 * unlinking, and following or unfollowing, plus a name_search on any model for lookup fields. The
 * constructor fixes the model and chooses which fields a read asks for from the current user's
 * employee role; the payload methods then read those two properties. Create and update both
 * serialize a CreateEmployeeRequest, parse it back into a JObject and append the tag list as a
 * replace command, so their values objects have the same shape. Each method returns a new string
 * and keeps no other state.
 */
using System;
using GarteVel.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarteVel.Models.Request
{
    public class EmployeeRequest
    {
        public EmployeeRequest()
        {
            model = "hr.employee";
            // Officer and manager, compared case-insensitively through ToLower, get the longer
            // list that adds gender, birthday and country_id. Any other role, or no role at all,
            // gets the base list, so those three fields are never requested for them.
            if (ModulePermission.Employee.Role != null && (ModulePermission.Employee.Role.Employees.ToLower() == "officer" || ModulePermission.Employee.Role.Employees.ToLower() == "manager"))
            {
                fields = new[]
                {
                    "message_is_follower", "message_follower_ids", "message_ids", "message_needaction_counter", "name",
                    "job_id", "category_ids", "work_location", "work_email",
                    "work_phone", "mobile_phone", "notes",
                    "address_id", "coach_id", "parent_id", "department_id", "resource_calendar_id",
                    "state_id", "street", "street2", "zip", "city", "leaves_count", "gender", "birthday", "user_id",
                    "country_id"
                };
            }
            else
            {
                fields = new[]
                {
                    "message_is_follower", "message_follower_ids", "message_ids", "message_needaction_counter", "name",
                    "job_id", "category_ids", "work_location", "work_email",
                    "work_phone", "mobile_phone", "notes",
                    "address_id", "coach_id", "parent_id", "department_id", "resource_calendar_id",
                    "state_id", "street", "street2", "zip", "city", "leaves_count","user_id"
                };
            }
            context = new Context();
            context.@params = new Params2();
        }

        public string model { get; set; }
        public string[] fields { get; set; }

        public Context context { get; set; }

        public Params2 @params { get; set; }

        /// <summary>
        /// Produces args [[employeeId], [fields...]]. Adding the string array to a JArray adds each
        /// name as its own element rather than nesting the array. For example, id 7 gives args
        /// [[7], ["message_is_follower", "message_follower_ids", ...]].
        /// </summary>
        public string EmployeeRequestPayload(int employeeId)
        {
            JObject obj = new JObject
                {{"jsonrpc", "2.0"}, {"method", "call"}};

            var args = new JArray();
            var newArr = new JArray();
            newArr.Add(employeeId);
            args.Add(newArr);
            var fieldCollection = new JArray();
            fieldCollection.Add(fields);
            args.Add(fieldCollection);
            var paramInnerObj = new JObject();
            paramInnerObj.Add("model", this.model);
            paramInnerObj.Add("method", "read");
            paramInnerObj.Add("args", args);
            paramInnerObj.Add("kwargs", new JObject());
            obj.Add("params", paramInnerObj);
            return obj.ToString();
        }

      
        public string CreateEmployeeRequestPayload(CreateEmployeeRequest createEmployee)
        {
            var obj = new JObject
                {{"jsonrpc", "2.0"}, {"method", "call"}};

            var arry = new JArray();
            // Serialize is a helper from GarteVel.Helpers; its output has to parse as a JSON
            // object.
            var innerObj = JObject.Parse(createEmployee.Serialize());

            // Builds [[6, false, [ids]]]. Command 6 with ids replaces the record's whole tag set
            // with exactly these ids, so any tag missing from CategoryTagIds is removed. For
            // example, ids {2, 5} give "category_ids": [[6, false, [2, 5]]].
            var arrayChild1 = new JArray();
            var arrayChild2 = new JArray();
            arrayChild2.Add(6);
            arrayChild2.Add(false);
            var employeeArray = new JArray();
            employeeArray.Add(createEmployee.CategoryTagIds);

            arrayChild2.Add(employeeArray);
            arrayChild1.Add(arrayChild2);
            // This Add works only because CategoryTagIds is JsonIgnore'd; a "category_ids" key
            // from the serializer would make JObject.Add throw.
            innerObj.Add("category_ids", arrayChild1);

            // create takes the single values object as its only positional argument.
            arry.Add(innerObj);

            var paramInnerArray = new JObject
            {
                {"args", arry},
                {"model", model},
                {"method", "create"},
                {"kwargs", new JObject()}
            };
            obj.Add("params", paramInnerArray);
            return obj.ToString();
        }

        /// <summary>
        /// Uses the same values object as the create payload, but the args become [[employeeId],
        /// {values}] and the method is write.
        /// </summary>
        public string UpdateEmployeeRequestPayload(int employeeId, CreateEmployeeRequest createEmployee)
        {
            var obj = new JObject
                {{"jsonrpc", "2.0"}, {"method", "call"}};

            var arry = new JArray();
            var arry1 = new JArray();
            arry1.Add(employeeId);
            arry.Add(arry1);

            var innerObj = JObject.Parse(createEmployee.Serialize());

            var arrayCh1 = new JArray();
            var arrayCh2 = new JArray();
            arrayCh2.Add(6);
            arrayCh2.Add(false);
            var employeeArray = new JArray();
            employeeArray.Add(createEmployee.CategoryTagIds);



            arrayCh2.Add(employeeArray);
            arrayCh1.Add(arrayCh2);
            // The tag command replaces the stored tags, so an empty CategoryTagIds gives [6,
            // false, []] and clears every tag on update.
            innerObj.Add("category_ids", arrayCh1);

            arry.Add(innerObj);

            var paramInnerArray = new JObject
            {
                {"args", arry},
                {"model", model},
                {"method", "write"},
                {"kwargs", new JObject()}
            };
            obj.Add("params", paramInnerArray);
            return obj.ToString();
        }

        /// <summary>
        /// unlink with args [[refId]] deletes a record of whatever model the constructor set, which
        /// is hr.employee unless it has been changed.
        /// </summary>
        public string DeleteRequestPayload(int refId)
        {
            var obj = new JObject
                {{"jsonrpc", "2.0"}, {"method", "call"}};

            var arry = new JArray();
            var arry1 = new JArray();
            arry1.Add(refId);
            arry.Add(arry1);

            var paramInner = new JObject();
            paramInner.Add("model", model);
            paramInner.Add("method", "unlink");
            paramInner.Add("args", arry);
            paramInner.Add("kwargs", new JObject());
            obj.Add("params", paramInner);
            return obj.ToString();
        }

        /// <summary>
        /// Runs name_search on the model passed in key, not on this.model, matching name with
        /// "ilike", a case-insensitive contains match, with no extra domain and an empty context.
        /// For example, key "hr.job" with name "dev" finds job records whose names contain "dev" in
        /// any case.
        /// </summary>
        public string FieldSearchRequestPayload(string key, string name)
        {
            var obj = new JObject
                {{"jsonrpc", "2.0"}, {"method", "call"}};

            var paramsObj = new JObject();
            paramsObj.Add("model", key);
            paramsObj.Add("method", "name_search");
            paramsObj.Add("args", new JArray());

            var kwagrObj = new JObject();
            kwagrObj.Add("name", name);
            kwagrObj.Add("operator", "ilike");
            kwagrObj.Add("args", new JArray());

            var contextData = new JObject();
            kwagrObj.Add("context", contextData);
            paramsObj.Add("kwargs", kwagrObj);

            obj.Add("params", paramsObj);
            return obj.ToString();
        }


        public string EmployeeActionFollowRequestPayload(int refId, bool isFollow)
        {
            var obj = new JObject
                {{"jsonrpc", "2.0"}, {"method", "call"}};

            var arry = new JArray();
            var arry1 = new JArray();
            arry1.Add(refId);
            arry.Add(arry1);

            var paramInner = new JObject();
            paramInner.Add("model", "hr.employee");
            // true sends action_unfollow and false sends action_follow, so the flag gives the
            // current follow state rather than the wanted one. Unlike the other payloads, no
            // kwargs key is added, and the model is fixed to hr.employee instead of being read
            // from model.
            paramInner.Add("method", isFollow == true ? "action_unfollow" : "action_follow");
            paramInner.Add("args", arry);
            obj.Add("params", paramInner);
            return obj.ToString();
        }

        /// <summary>
        /// Params2 has no members, so a serializer writes it as an empty object.
        /// </summary>
        public class Params2
        {
        }

        public class Context
        {
            public Params2 @params = new Params2();
        }
    }
}
