/*
 * Wraps server calls for record chat messages and keeps a local store of T rows in step with the
 * server. The batch fetch replaces the locally stored rows for one reference id. The single fetch
 * adds one row. Sending posts to a model chosen from the module type, then refetches the new
 * message by the returned id so it is stored locally too. Every method turns an exception into a
 * Failed result, and returns null when PostAsync returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;

namespace GarteVel.Services
{
    /// <summary>
    /// T needs a parameterless constructor; it is both the reply's row type and the type
    /// DataManager stores.
    /// </summary>
    public class MessageService<T> : BaseService where T : new()
    {
        public async Task<ServiceResult<List<T>>> GetMessageByMessageIds(int refId, int[] messageIds)
        {
            ServiceResult<List<T>> objMessageModel = null;
            try
            {
                MessageRequest objMessageRequest = new MessageRequest();
                string strRequestParam = objMessageRequest.MessageRequestPayload(messageIds);

                // The batch fetch posts to the mail.message message_format route,
                // whatever T is.
                var objResult = await PostAsync<ServiceResult<List<T>>>("web/dataset/call_kw/mail.message/message_format", strRequestParam);
                if (objResult != null)
                {
                    // A null Result gives null == 0, which is false, so only an empty list gets
                    // the no-record text.
                    objResult.Message = (objResult.Result?.Count == 0) ? GarteVel.LocalizeStrings.LocalizationResources.noRecordFound : string.Empty;
                    objMessageModel = objResult;
                    // Deleting by RefId before inserting replaces that reference's cached rows. An
                    // empty reply still clears them, but a null reply leaves them untouched.
                    DataManager<T>.Instance.DeleteByColumn("RefId", refId);
                    if (objMessageModel?.Result?.Count > 0)
                    {
                        // The insert only runs when the list has at least one row.
                        DataManager<T>.Instance.InsertAll(objMessageModel.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                // The thrown exception's text becomes the Message of a Failed result.
                objMessageModel = new ServiceResult<List<T>>() { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objMessageModel;
        }

        public async Task<ServiceResult<T>> GetMessageByMessageId(int messageId)
        {
            ServiceResult<T> objMessageModel = null;
            try
            {
                MessageRequest objMessageRequest = new MessageRequest();
                string strRequestParam = objMessageRequest.MessageRequestPayload(new int[]{messageId});

                var objResult = await PostAsync<ServiceResult<List<T>>>("web/dataset/call_kw/mail.message/message_format", strRequestParam);
                if (objResult != null)
                {
                    objResult.Message = (objResult.Result?.Count == 0) ? GarteVel.LocalizeStrings.LocalizationResources.noRecordFound : string.Empty;
                    // Status is always set to Success here, and only the first message of the
                    // reply is kept.
                    objMessageModel = new ServiceResult<T> { Status = StatusType.Success, Result = objResult.Result.FirstOrDefault() };
                    if (objMessageModel.Result != null )
                    {
                        // Unlike the batch fetch, nothing is deleted first, so this adds to the
                        // existing local rows.
                        DataManager<T>.Instance.Insert(objMessageModel.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                objMessageModel = new ServiceResult<T>() { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objMessageModel;
        }

        public async Task<ServiceResult<T>> SendMessage(ModuleTypes moduleTypes, int refId, string body, int[] attachmentIds = null)
        {
            ServiceResult<T> objTaskSendMessage = null;
            try
            {
                MessageRequest objMessageRequest = new MessageRequest();
                // Swapping null for an empty array means the payload builder always receives an
                // array.
                if (attachmentIds == null) { attachmentIds = new int[] { }; }

                string strRequestParam = objMessageRequest.SendMessageRequestPayload(moduleTypes, refId, body, attachmentIds);

                string strModelName = null;
                // Lead and Opportunity share crm.lead, and any module type not listed falls
                // through to project.task.
                switch(moduleTypes)
                {
                   case ModuleTypes.Lead:
                   case ModuleTypes.Opportunity: strModelName = "crm.lead"; break;
                   case ModuleTypes.Employee: strModelName = "hr.employee"; break;
                   case ModuleTypes.Quotation: strModelName = "sale.order"; break;
                   case ModuleTypes.calendar: strModelName = "calendar.event"; break;
                   default: strModelName = "project.task"; break;
                }
                // For example, Quotation gives "web/dataset/call_kw/sale.order/message_post".
                string strOdooRouteConst = string.Format("web/dataset/call_kw/{0}/message_post", strModelName);

                var objResult = await PostAsync<ServiceResult<int>>(strOdooRouteConst, strRequestParam);
                if (objResult != null)
                {
                   // The integer result is treated as the new message's id. The refetch's result,
                   // including its status and local insert, is returned as is.
                   return await GetMessageByMessageId(objResult.Result);
                }
            }
            catch (Exception ex)
            {
                objTaskSendMessage = new ServiceResult<T>() { Status = StatusType.Failed, Message = ex?.Message };
            }
            // Stays null when PostAsync returned null.
            return objTaskSendMessage;
        }

        public async Task<ServiceResult<T>> UploadAttachment(ModuleTypes moduleTypes, int refId, string filename, string base64)
        {
            ServiceResult<T> objTaskSendMessage = null;
            try
            {
                MessageRequest objMessageRequest = new MessageRequest();
                string strRequestParam = objMessageRequest.UploadAttachmentPayload(moduleTypes, refId, filename, base64);

                // This posts to the bare call_kw route, so the target model and method must come
                // from the payload.
                var objResult = await PostAsync<ServiceResult<T>>("web/dataset/call_kw", strRequestParam);
                if (objResult != null)
                {
                    // The result is rewrapped as Success whatever status the server's reply
                    // carried.
                    objTaskSendMessage = new ServiceResult<T>() { Status = StatusType.Success, Result = objResult.Result };
                }
            }
            catch (Exception ex)
            {
                objTaskSendMessage = new ServiceResult<T>() { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objTaskSendMessage;
        }
    }
}
