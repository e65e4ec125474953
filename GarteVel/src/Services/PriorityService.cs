using System;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;

namespace GarteVel.Services
{
    /// <summary>
    /// T names the local model type whose cached row mirrors the server record, and it must derive
    /// from BaseModel for the cast below to succeed.
    /// </summary>
    public class PriorityService<T> :BaseService where T :new()
    {
        public async Task<ServiceResult<bool>> SetPriority(ModuleTypes moduleTypes, int refId, int priority)
        {
            ServiceResult<bool> objPriority = null;
            try
            {
                var priorityRequest = new PriorityRequest();
                var priorityPayload = priorityRequest.PriorityRequestPayload(moduleTypes, refId, priority);
                // Only ModuleTypes.Task writes to project.task. Every other module type writes
                // to crm.lead.
                var endPoints= string.Format("web/dataset/call_kw/{0}/write", moduleTypes == ModuleTypes.Task ? "project.task" : "crm.lead");

                var serviceResult = await PostAsync<ServiceResult<bool>>(endPoints, priorityPayload);

                // The local copy is updated whenever any response arrives, even one carrying an
                // error. A missing local row causes the dereference below to throw, which is
                // reported as Failed.
                if (serviceResult != null)
                {
                    objPriority = serviceResult;
                    var item = DataManager<T>.Instance.Get(refId);
                    (item as BaseModel).Priority = priority.ToString();
                    DataManager<T>.Instance.Update(item);
                }
            }
            catch (Exception ex)
            {
                objPriority = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objPriority;
        }
    }
}
