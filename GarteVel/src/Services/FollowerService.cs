/*
 * Reads, removes and adds followers of one server record, and keeps a local copy of the follower
 * rows in DataManager<T>. GetFollowers posts the wanted follower ids, tags each returned row with
 * the caller's refId, then replaces every cached row for that refId. DeleteFollower unsubscribes
 * one user on the server and then removes that user's cached row, while CreateFollower subscribes
 * users on the server without touching the cache. In each method a thrown exception becomes a
 * Failed result, and a null response from the post leaves the result null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Models.Response;

namespace GarteVel.Services
{
    /// <summary>
    /// T is the follower row type; the cache steps cast each T to BaseFollowerModel to read or set
    /// RefId, UserId and Id.
    /// </summary>
    public class FollowerService<T> : BaseService where T : new()
    {
        /// <summary>
        /// refId is not part of the payload; it is used only to tag the returned rows and to key
        /// the local cache.
        /// </summary>
        public async Task<ServiceResult<List<T>>> GetFollowers(ModuleTypes moduleTypes, int refId, int[] messageFollowerIds)
        {
            // Stays null when the post returns null, so callers must handle a null result as well
            // as a Failed one.
            ServiceResult<List<T>> objModel = null;
            try
            {
                string payload = new FollowerRequest().FollowerRequestPayload(moduleTypes, messageFollowerIds);
                var objFollowerReponse = await PostAsync<ServiceResult<FollowerResponse<T>>>("mail/read_followers", payload);
                if (objFollowerReponse != null)
                {
                    // The null-conditional count makes a null Result or Followers list skip the
                    // tagging step instead of throwing.
                    if (objFollowerReponse.Result?.Followers?.Count > 0)
                    {
                        // The returned rows are tagged with refId here, and that tag is what
                        // DeleteByColumn below and DeleteFollower later match on.
                        objFollowerReponse.Result.Followers = objFollowerReponse.Result.Followers.Select((x) =>
                        {
                            (x as BaseFollowerModel).RefId = refId;
                            return x;
                        }).ToList();
                    }
                    objModel = new ServiceResult<List<T>>()
                    {
                        Status = StatusType.Success,
                        Result = objFollowerReponse.Result.Followers
                    };
                    // Deleting before inserting makes the cache mirror the latest server answer:
                    // three cached rows for refId 7 and a reply of two leave exactly two, and an
                    // empty reply clears refId 7.
                    DataManager<T>.Instance.DeleteByColumn("RefId", refId);
                    if (objModel?.Result?.Count > 0)
                    {
                        DataManager<T>.Instance.InsertAll(objModel.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                // This also catches failures in the cache steps, so a call that succeeded on the
                // server can still report Failed.
                objModel = new ServiceResult<List<T>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objModel;
        }
        public async Task<ServiceResult<bool>> DeleteFollower(ModuleTypes moduleTypes, int refId, int userId)
        {
            ServiceResult<bool> objDeleteFollower = null;
            try
            {
                string payload = new FollowerRequest().DeleteFollowerRequestPayload(moduleTypes, refId, userId);
                // Picks the server model name used in the URL. Lead and Opportunity both map to
                // crm.lead, Employee to hr.employee, Quotation to sale.order and calendar to
                // calendar.event, and any other value maps to project.task. CreateFollower repeats
                // this chain, so both must stay in step.
                var strModel = moduleTypes == ModuleTypes.Lead || moduleTypes == ModuleTypes.Opportunity ? "crm.lead" : moduleTypes == ModuleTypes.Employee ? "hr.employee" : moduleTypes == ModuleTypes.Quotation ? "sale.order" : moduleTypes == ModuleTypes.calendar ? "calendar.event" : "project.task";
                DeleteFollowerResponse objDeleteFollowerResponse = await PostAsync<DeleteFollowerResponse>("web/dataset/call_kw/"+ strModel + "/message_unsubscribe", payload);
                if (objDeleteFollowerResponse != null)
                {
                   // Status is Success whenever any response arrives; Result is true only when
                   // StringEmptyOrNull reports the response Id as not empty.
                   objDeleteFollower = new ServiceResult<bool>()
                    {
                        Status = StatusType.Success,
                        Result = !objDeleteFollowerResponse.Id.StringEmptyOrNull()
                   };
                    // Scans every cached row and takes the first one with both a matching refId
                    // and userId. The removal runs whatever Result says, and if duplicates exist
                    // only one row is deleted.
                    T objData = DataManager<T>.Instance.GetAll().FirstOrDefault((x) => (x as BaseFollowerModel).RefId == refId && (x as BaseFollowerModel).UserId == userId);
                    if (objData != null)
                    {
                        DataManager<T>.Instance.Delete((objData as BaseFollowerModel).Id);
                    }
                }
            }
            catch (Exception ex)
            {
                objDeleteFollower = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objDeleteFollower;
        }

        /// <summary>
        /// The server's response is returned as is, and no cache row is added, so the new follower
        /// appears locally only after a later GetFollowers.
        /// </summary>
        public async Task<ServiceResult<bool>> CreateFollower(ModuleTypes moduleTypes, int refId, int[] userId)
        {
            ServiceResult<bool> objAddFollower = null;
            try
            {
                string payload = new FollowerRequest().AddFollowerRequestPayload(moduleTypes, refId,userId);
                var strModel = moduleTypes == ModuleTypes.Lead || moduleTypes == ModuleTypes.Opportunity ? "crm.lead" : moduleTypes == ModuleTypes.Employee ? "hr.employee" : moduleTypes == ModuleTypes.Quotation ? "sale.order" : moduleTypes == ModuleTypes.calendar ? "calendar.event" : "project.task";
                var objAddFollowerResponse = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/"+ strModel + "/message_subscribe", payload);
                if (objAddFollowerResponse != null)
                {
                    objAddFollower = objAddFollowerResponse;
                }
            }
            catch (Exception ex)
            {
                objAddFollower = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objAddFollower;
        }
    }
}
