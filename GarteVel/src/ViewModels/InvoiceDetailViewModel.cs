/*
 * Backs an invoice detail screen. LoadApiAsync fetches the invoice by RefId and the customer's
 * name, then assigns Item, whose setter recomputes the Show* action flags from the invoice state
 * and type. Messages, followers and schedule activities are read lazily from local DataManager
 * stores filtered by Item.Id; the Load*Async methods ask the services for them by the id lists on
 * Item and, on success, re-run the local query. The cancel, reset, validate and credit-note
 * actions reload the invoice after a true Result so the flags follow the new state. Item must be
 * set before any member that reads Item.Id, and exceptions are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class InvoiceDetailViewModel : BaseViewModel
    {
        public InvoiceDetailViewModel()
        {
            // Starts as an empty list, so the screen can add attachments before SendMessage
            // uploads them.
            MessageAttachments = new List<MessageAttachmentModel>();
        }

        public List<MessageAttachmentModel> MessageAttachments { get; set; }

        public DefaultReasonModel DefaultReason { get; set; }

        /// <summary>
        /// Public backing field for Item. Assigning it directly skips SetButtonVisibilities, so the
        /// Show* flags keep their old values.
        /// </summary>
        public InvoiceModel _item { get; set; }

        public InvoiceModel Item
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
                // Assigning null keeps the flags from the last invoice rather than clearing them.
                if (_item != null)
                {
                    SetButtonVisibilities();
                }
            }
        }

        public string Customer { get; set; }

        public bool ShowValidate { get; set; }

        public bool ShowCancel { get; set; }

        public bool ShowPrint { get; set; }

        public bool ShowRegisterPayment { get; set; }

        public bool ShowAddCreditNotes { get; set; }

        public bool ShowResetToDraft { get; set; }

        private List<InvoiceMessageModel> _invoiceMessageItems { get; set; }

        /// <summary>
        /// The getter fills the list lazily on first read. If GetMessages logs an exception, the
        /// field stays null, the getter returns null, and the next read tries again.
        /// </summary>
        public List<InvoiceMessageModel> InvoiceMessageItems
        {
            get
            {
                // GetMessages needs Item to be set. With Item null, the lambda throws inside
                // GetMessages, which logs the error and leaves the list null.
                if (_invoiceMessageItems == null) GetMessages();
                return _invoiceMessageItems;
            }
            set
            {
                _invoiceMessageItems = value;
            }
        }

        private List<InvoiceFollowerModel> _invoiceFollowerItems { get; set; }

        public List<InvoiceFollowerModel> InvoiceFollowerItems
        {
            get
            {
                // The same lazy pattern as InvoiceMessageItems: a null field triggers a local
                // lookup by Item.Id on each read until one succeeds.
                if (_invoiceFollowerItems == null) GetFollowers();
                return _invoiceFollowerItems;
            }
            set
            {
                _invoiceFollowerItems = value;
            }
        }

        private List<LeadScheduleModel> _invoiceScheduleItems { get; set; }

        public List<LeadScheduleModel> InvoiceScheduleItems
        {
            get
            {
                // The same lazy pattern again, backed by the LeadScheduleModel store and ordered
                // newest first by GetSchedule.
                if (_invoiceScheduleItems == null) GetSchedule();
                return _invoiceScheduleItems;
            }
            set
            {
                _invoiceScheduleItems = value;
            }
        }

        /// <summary>
        /// Derives each action flag from exact, case-sensitive string matches on Item.State and
        /// Item.Type. For example, state "open" with type "out_invoice" gives Validate false,
        /// Cancel true, Print true, AddCreditNotes true, RegisterPayment true and ResetToDraft
        /// false. A null State or Type throws a NullReferenceException, which is logged, and only
        /// the flags assigned before it change.
        /// </summary>
        public void SetButtonVisibilities()
        {
            try
            {
                ShowValidate = Item.State.Equals("draft");
                ShowCancel = Item.State.Equals("draft") || Item.State.Equals("open");
                ShowPrint = Item.State.Equals("open") || Item.State.Equals("paid") || Item.State.Equals("draft");
                // A refund ("out_refund") shows the credit-note action only when it is open or
                // paid. Any other type shows it in every state, so "draft" with "out_invoice"
                // gives true while "draft" with "out_refund" gives false.
                ShowAddCreditNotes = !Item.Type.Equals("out_refund") || Item.State.Equals("open") || Item.State.Equals("paid");
                ShowRegisterPayment = Item.State.Equals("open");
                // Only a cancelled invoice can go back to draft. A cancelled invoice also hides
                // validate, cancel, print and register payment.
                ShowResetToDraft = Item.State.Equals("cancel");
            }
            catch(Exception ex)
            {
                ex.LogException();
            }
        }

        public void GetFollowers()
        {
            try
            {
                // Loads every stored follower and filters in memory by RefId. The result is in
                // store order, with no sort applied.
                _invoiceFollowerItems = DataManager<InvoiceFollowerModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).ToList<InvoiceFollowerModel>();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void GetMessages()
        {
            try
            {
                // Newest messages come first because of the descending CreateDate sort.
                _invoiceMessageItems = DataManager<InvoiceMessageModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).OrderByDescending(x => x.CreateDate).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void GetSchedule()
        {
            try
            {
                // Schedule activities are filtered by the invoice id like messages and are also
                // sorted newest first.
                _invoiceScheduleItems = DataManager<LeadScheduleModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).OrderByDescending(x => x.CreateDate).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Looks the invoice up by RefId rather than Item.Id, so it works before Item is set. The
        /// action methods also call it to refresh Item after a change.
        /// </summary>
        public async Task LoadApiAsync()
        {
            try
            {
                // With no network, it returns silently and leaves Item, Customer and the flags as
                // they were.
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (InvoiceService objService = new InvoiceService())
                {
                    var result = await objService.GetInvoiceById(RefId);
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            // The customer lookup runs only after the invoice loads, because it
                            // needs the invoice's PartnerId.
                            var cust = await objService.GetInvoiceCustomer(result.Result.PartnerId);
                            if (cust != null)
                            {
                                // An empty customer name keeps any earlier Customer value instead
                                // of overwriting it.
                                if (!cust.Result.IsEmpty())
                                {
                                   Customer = cust.Result;
                                }
                            }
                            // Item is assigned last. Its setter then recomputes the Show* flags
                            // from the newly loaded state.
                            Item = result.Result;
                        }
                        else
                        {
                            // On a failed status or a null Result, the service message is shown,
                            // while a null response shows nothing.
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Asks the service for the invoice's messages using the ids in Item.MessageIds. On
        /// success, it re-runs the local query, so InvoiceMessageItems reflects the local store.
        /// </summary>
        public async Task LoadMessageAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (InvoiceService objService = new InvoiceService())
                {
                    // Item and Item.MessageIds must be non-null. A null on either throws here and
                    // is logged, and no request is made.
                    var result = await objService.GetInvoiceMessageByMessageIds(Item.Id, Item.MessageIds.ToArray());
                    if (result != null)
                    {
                        // Only Status is checked here, whereas the schedule and follower loads
                        // also require a non-null Result.
                        if (result.Status == StatusType.Success)
                        {
                            GetMessages();
                        }
                        else
                        {
                            if (!result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task LoadScheduleAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (LeadService objService = new LeadService())
                {
                    // Sends the invoice id and Item.ActivityIds to the lead service, which is the
                    // same service that handles lead schedules.
                    var result = await objService.GetLeadsSchedulesByIds(Item.Id, Item.ActivityIds.ToArray());
                    if (result != null)
                    {
                        // Success requires both a success status and a non-null Result before the
                        // local schedule list is refreshed.
                        if (result.Status == StatusType.Success && result.Result != null)
                        {
                            GetSchedule();
                        }
                        else
                        {
                            if (!result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task LoadFollowerAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (InvoiceService objService = new InvoiceService())
                {
                    // Requests followers by Item.MessageFollowerIds. On success, GetFollowers
                    // refreshes the local list.
                    var result = await objService.GetInvoiceFollowers(Item.Id, Item.MessageFollowerIds.ToArray());
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success && result.Result != null)
                        {
                            GetFollowers();
                        }
                        else
                        {
                            if (!result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Removes the given user as a follower of this invoice and returns true only on a success
        /// status. The TaskCompletionSource holds the single outcome, and the finally block
        /// dismisses the loading indicator on every exit from the try, including the offline
        /// return.
        /// </summary>
        public async Task<bool> UnFollowInvoiceAsync(int userId)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                LoadingIndicator.Show("Loading...");
                using (InvoiceService objService = new InvoiceService())
                {
                    var result = await objService.InvoiceDeleteFollower(Item.Id, userId);
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success)
                        {
                            GetFollowers();
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            tcs.SetResult(false);
                            if (!result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                LoadingIndicator.Dismiss();
            }
            // Catches the paths that set no result, a null response or a logged exception, and
            // reports them as false. TrySetResult does nothing when a result was already set.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// Adds one follower to this invoice. Unlike UnFollowInvoiceAsync, success also requires
        /// the service's boolean Result to be true.
        /// </summary>
        public async Task<bool> FollowInvoiceAsync(int followerId)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                LoadingIndicator.Show("Loading...");
                using (InvoiceService objService = new InvoiceService())
                {
                    // The service takes an array of follower ids, so the single id is wrapped in a
                    // one-element array.
                    var result = await objService.InvoiceCreateFollower(Item.Id, new int[] { followerId });
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success && result.Result)
                        {
                            // The local follower list is re-read before returning true, so
                            // InvoiceFollowerItems is current for the caller.
                            GetFollowers();
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            tcs.SetResult(false);
                            if (!result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                LoadingIndicator.Dismiss();
            }
            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// Only a success status counts as success; Result is not checked.
        /// </summary>
        public async Task<bool> ScheduleFeedbackApiAsync(int scheduleid, string feedback)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return false;
                }
                LoadingIndicator.Show("Loading...");
                using (LeadService objService = new LeadService())
                {
                    var result = await objService.ActionFeedbackScheduleActivity(Item.Id, scheduleid, feedback);
                    // The indicator is dismissed as soon as the response arrives, before the
                    // status is checked.
                    LoadingIndicator.Dismiss();
                    if (result != null && result.Status == StatusType.Success)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
            return false;
        }

        /// <summary>
        /// Asks the user to confirm first, then cancels the schedule activity. The returned task
        /// completes only when the dialog callback sets the result. "No" gives false, and "Yes"
        /// gives true only when both the status and the Result report success.
        /// </summary>
        public async Task<bool> ScheduleCancelApiAsync(int scheduleid)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.CancelSchedule, LocalizationResources.Yes, LocalizationResources.No, async (obj) =>
                {
                    if (obj)
                    {
                        if (!ConnectivityHelper.IsNetworkAvailable())
                        {
                            // With no network after a "Yes", the result is false and no request is
                            // sent.
                            tcs.SetResult(false);
                        }
                        else
                        {
                            try
                            {
                            LoadingIndicator.Show("Loading...");
                            using (LeadService objService = new LeadService())
                            {
                                var result = await objService.CancelScheduleActivity(scheduleid);
                                LoadingIndicator.Dismiss();
                                if (result != null)
                                {
                                    if (result.Status == StatusType.Success && result.Result)
                                    {
                                        tcs.SetResult(true);
                                    }
                                    else
                                    {
                                        tcs.SetResult(false);
                                        if (!result.Message.IsEmpty())
                                        {
                                            NotifierHelper.ShowAlert(result.Message);
                                        }
                                    }
                                }
                            }
                            }
                            catch (Exception ex)
                            {
                                // An exception inside the callback is logged here, because the
                                // outer catch does not see exceptions thrown after the dialog
                                // returns.
                                LoadingIndicator.Dismiss();
                                ex.LogException();
                            }
                        }
                    }
                    // A fallback for every path that sets no result, such as a "No" answer, a null
                    // response or a logged exception. Without it, the awaiting caller would wait
                    // forever.
                    tcs.TrySetResult(false);
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // This await waits for the user's answer, not just for the dialog to appear.
            return await tcs.Task;
        }

        /// <summary>
        /// Uploads any attachments, then sends the message with their ids and re-reads the local
        /// messages on success. Returns true only when the send itself succeeds.
        /// </summary>
        public async Task<bool> SendMessage(string message)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                LoadingIndicator.Show("Loading...");
                using (InvoiceService objService = new InvoiceService())
                {
                    // The ids returned by the uploads, in the same order as MessageAttachments.
                    // The list stays empty when there are no attachments, so an empty array is
                    // sent.
                    List<int> lstAttachmentIds = new List<int>();
                    // Each attachment is uploaded one at a time before the message is sent, and
                    // its returned id is attached. A failed upload ends the send, and no message
                    // is sent.
                    if (MessageAttachments?.Count > 0)
                    {
                        foreach (MessageAttachmentModel attachmentItem in MessageAttachments)
                        {
                            var attachmentResult = await objService.UploadAttachment(Item.Id, attachmentItem.FileName, attachmentItem.ImageData);
                            if (attachmentResult.Status != StatusType.Success)
                            {
                                LoadingIndicator.Dismiss();
                                tcs.SetResult(false);
                                return await tcs.Task;
                            }
                            // Result is the id of the uploaded attachment. For two attachments,
                            // the message is sent with an array of two ids.
                            lstAttachmentIds.Add(attachmentResult.Result);
                        }
                    }

                    // The attachment list is not cleared after sending, so the caller decides
                    // whether to reuse or reset MessageAttachments.
                    var result = await objService.InvoiceSendMessage(Item.Id, message, lstAttachmentIds.ToArray());
                    LoadingIndicator.Dismiss();
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success)
                        {
                            GetMessages();
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            if (!result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                            tcs.SetResult(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception path reports false and dismisses the indicator, since the normal
                // dismiss calls may have been skipped.
                tcs.SetResult(false);
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// Creates a user from a name and email and returns it for use as a follower. Returns null
        /// on an invalid email, when offline, on a failed status or on an exception.
        /// </summary>
        public async Task<UserSearchModel> CreateFollowerBySearchAsync(string name, string email)
        {
            try
            {
                // The email is validated before the network check, so an invalid address shows its
                // alert even when offline.
                if (!email.EmailIsValid())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.InvalidEmail);
                    return null;
                }

                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return null;
                }
                LoadingIndicator.Show("Loading...");
                using (UserService objService = new UserService())
                {
                    var result = await objService.AddUserSearchByName(name, email);
                    LoadingIndicator.Dismiss();
                    if (result != null && result.Status == StatusType.Success)
                    {
                        if (result.Result != null)
                        {
                            return result.Result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
            return null;
        }

        /// <summary>
        /// Searches users by name with no loading indicator. A null return covers offline, failure
        /// and a null Result alike, so callers cannot tell these apart from the return value.
        /// </summary>
        public async Task<List<UserSearchModel>> GetUserSearchAsync(string name)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return null;
                }
                using (UserService objService = new UserService())
                {
                    var result = await objService.GetUserSearchByName(name);
                    if (result != null && result.Status == StatusType.Success)
                    {
                        if (result.Result != null)
                        {
                            return result.Result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return null;
        }

        /// <summary>
        /// Asks the service to print the invoice to filepath, passing an empty string when none is
        /// given. Success depends only on the boolean Result, and any other outcome shows a generic
        /// alert.
        /// </summary>
        public async Task<bool> Print(string filepath = "")
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return false;
                }
                LoadingIndicator.Show("Loading...");
                using (InvoiceService objService = new InvoiceService())
                {
                    var result = await objService.PrintInvoice(Item.Id, filepath);
                    LoadingIndicator.Dismiss();
                    if (result != null && result.Result)
                    {
                        return true;
                    }
                    else
                    {
                        NotifierHelper.ShowAlert(LocalizationResources.SomethingWentWrong);
                        return false;
                    }
                }
            }
            catch(Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
            return false;
        }

        /// <summary>
        /// Cancels the invoice on the server. When Result is true, it reloads the invoice, so the
        /// state and flags update, for example from "open" to "cancel".
        /// </summary>
        public async Task Cancel()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                LoadingIndicator.Show("Loading...");
                using (InvoiceService objService = new InvoiceService())
                {
                    var result = await objService.CancelInvoiceApi(Item.Id);
                    if (result != null)
                    {
                        if (result.Result)
                        {
                            // The reload runs while the loading indicator is still shown, and the
                            // indicator is dismissed after the using block ends.
                            await LoadApiAsync();
                        }
                        else
                        {
                            if (result != null && !result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
                LoadingIndicator.Dismiss();
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Resets a cancelled invoice to draft and reloads it, so SetButtonVisibilities shows
        /// validate and cancel again.
        /// </summary>
        public async Task ResetToDraft()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                LoadingIndicator.Show("Loading...");
                using (InvoiceService objService = new InvoiceService())
                {
                    var result = await objService.ResetToDraftApi(Item.Id);
                    if (result != null)
                    {
                        if (result.Result)
                        {
                            await LoadApiAsync();
                        }
                        else
                        {
                            if (result != null && !result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
                LoadingIndicator.Dismiss();
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Validates a draft invoice and reloads it on success. An AmountTotal of zero or less
        /// stops the action with an alert before any request, so a total of 0 never reaches the
        /// service.
        /// </summary>
        public async Task Validate()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                if (Item.AmountTotal <= 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.Invoicelineempty);
                    return;
                }
                LoadingIndicator.Show("Loading...");
                using (InvoiceService objService = new InvoiceService())
                {
                    var result = await objService.ValidateInvoiceApi(Item.Id);
                    if (result != null)
                    {
                        if (result.Result)
                        {
                            await LoadApiAsync();
                        }
                        else
                        {
                            if (result != null && !result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
                LoadingIndicator.Dismiss();
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Creates credit notes for the invoice and returns true after a successful reload. A
        /// reason is required and is checked before the network check.
        /// </summary>
        public async Task<bool> AddCreditNotes(CreateCreditNotes creditNotes)
        {
            try
            {
                if (creditNotes.Reason.IsEmpty())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.ReasonEmpty);
                    return false;
                }
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return false;
                }
                LoadingIndicator.Show("Loading...");
                using (InvoiceService objService = new InvoiceService())
                {
                    // Uses RefId rather than Item.Id to identify the invoice, the same key that
                    // LoadApiAsync uses.
                    var result = await objService.AddCreditNotes(creditNotes, RefId);
                    if (result != null)
                    {
                        if (result.Result)
                        {
                            await LoadApiAsync();
                            // The reload finishes before the indicator is dismissed and true is
                            // returned, so the caller sees the updated Item.
                            LoadingIndicator.Dismiss();
                            return true;
                        }
                        else
                        {
                            if (result != null && !result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
                LoadingIndicator.Dismiss();
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
            return false;
        }

        /// <summary>
        /// Fetches the default reason for this invoice into DefaultReason. A non-null Result is
        /// enough, because Status is not checked. Otherwise the service message, if any, is shown
        /// and DefaultReason keeps its previous value.
        /// </summary>
        public async Task GetDefaultReason()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                LoadingIndicator.Show("Loading...");
                using (InvoiceService objService = new InvoiceService())
                {
                    var result = await objService.GetDefaultReason(Item.Id);
                    if (result != null)
                    {
                        if (result.Result != null)
                        {
                            DefaultReason = result.Result;
                        }
                        else
                        {
                            if (result != null && !result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
                LoadingIndicator.Dismiss();
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }
    }
}
