/*
 * Holds a lead, opportunity, quotation or invoice record together with the schedule entries tied
 * to it. It reads entries from the DataManager store and asks LeadService to refresh or act on
 * them. Each schedule list fills itself on first read by keeping the LeadScheduleModel entries
 * whose RefId equals the owning record's Id, newest CreateDate first. The Load...Async methods
 * check connectivity and send the record's Id and ActivityIds to GetLeadsSchedulesByIds. On a
 * successful non-null result they rerun the matching store query, and on failure they show any
 * message. Only the lead is looked up by itself, from RefId, so the other three records must be
 * assigned before their lists or loads are used.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using System.Collections.Generic;
using GarteVel.Models;
using GarteVel.Services;
using GarteVel.LocalizeStrings;

namespace GarteVel.ViewModels
{
    public class LeadScheduleViewModel : BaseViewModel
    {

        #region Properties

        /// <summary>
        /// Backing field for Item; null means the lead has not been found yet.
        /// </summary>
        LeadModel _item { get; set; }
        public LeadModel Item
        {
            get
            {
                // The lookup runs only while no lead is cached, so if no stored lead has Id equal
                // to RefId it runs again on every read and keeps returning null.
                if (_item == null)
                {
                    _item = DataManager<LeadModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
                }

                return _item;
            }
            set
            {
                _item = value;
            }
        }
        /// <summary>
        /// Never looked up on its own; a caller must assign it before reading
        /// OpportunityScheduleItems or calling the opportunity load and feedback methods, otherwise
        /// OpportunityItem.Id throws inside their try blocks and the exception is only logged.
        /// </summary>
        OpportunityModel _opportunityItem { get; set; }
        public OpportunityModel OpportunityItem
        {
            get
            {
                return _opportunityItem;
            }
            set
            {
                _opportunityItem = value;
            }
        }

        QuotationModel _quotationItem { get; set; }
        public QuotationModel QuotationItem
        {
            get
            {
                return _quotationItem;
            }
            set
            {
                _quotationItem = value;
            }
        }
        InvoiceModel _invoiceItem { get; set; }
        public InvoiceModel InvoiceItem
        {
            get
            {
                return _invoiceItem;
            }
            set
            {
                _invoiceItem = value;
            }
        }
        List<LeadScheduleModel> _leadScheduleItems { get; set; }
        public List<LeadScheduleModel> LeadScheduleItems
        {
            get
            {
                // If GetSchedule fails, the exception is logged and the field stays null, so this
                // returns null and the next read tries the query again.
                if (_leadScheduleItems == null)
                {
                    GetSchedule();
                }

                return _leadScheduleItems;
            }
            set
            {
                _leadScheduleItems = value;
            }
        }

        List<LeadScheduleModel> _opportunityScheduleItems { get; set; }
        public List<LeadScheduleModel> OpportunityScheduleItems
        {
            get
            {
                if (_opportunityScheduleItems == null)
                {
                    GetOpportunitySchedule();
                }
                return _opportunityScheduleItems;
            }
            set
            {
                _opportunityScheduleItems = value;
            }
        }
        List<LeadScheduleModel> _quotationScheduleItems { get; set; }
        public List<LeadScheduleModel> QuotationScheduleItems
        {
            get
            {
                if (_quotationScheduleItems == null)
                {
                    GetQuotationSchedule();
                }
                return _quotationScheduleItems;
            }
            set
            {
                _quotationScheduleItems = value;
            }
        }
        List<LeadScheduleModel> _invoiceScheduleItems { get; set; }
        public List<LeadScheduleModel> InvoiceScheduleItems
        {
            get
            {
                if (_invoiceScheduleItems == null)
                {
                    GetInvoiceSchedule();
                }
                return _invoiceScheduleItems;
            }
            set
            {
                _invoiceScheduleItems = value;
            }
        }
        #endregion

        #region Methods

        public void GetItem()
        {
            try
            {
                // Unlike the Item getter, which looks up only once, this always replaces the
                // cached lead with a fresh lookup by RefId.
                Item = DataManager<LeadModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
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
                // Reads Item through its getter, so this can trigger the lead lookup. Example:
                // with Item.Id 7, stored entries with RefId 7 created on day 1 and day 3 come back
                // as [day 3, day 1]. A null lead throws, and the old list is kept.
                _leadScheduleItems = DataManager<LeadScheduleModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).OrderByDescending(x => x.CreateDate).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public void GetOpportunitySchedule()
        {
            try
            {
                // All four lists are filtered from the same LeadScheduleModel store and are told
                // apart only by RefId, so records of different kinds that share an Id see the same
                // entries.
                _opportunityScheduleItems = DataManager<LeadScheduleModel>.Instance.GetAll().Where(x => x.RefId == OpportunityItem.Id).OrderByDescending(x => x.CreateDate).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public void GetQuotationSchedule()
        {
            try
            {
                _quotationScheduleItems = DataManager<LeadScheduleModel>.Instance.GetAll().Where(x => x.RefId == QuotationItem.Id).OrderByDescending(x => x.CreateDate).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public void GetInvoiceSchedule()
        {
            try
            {
                _invoiceScheduleItems = DataManager<LeadScheduleModel>.Instance.GetAll().Where(x => x.RefId == InvoiceItem.Id).OrderByDescending(x => x.CreateDate).ToList();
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
                // When offline, the method returns at once and leaves the current list untouched.
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (LeadService objService = new LeadService())
                {
                    // A null ActivityIds makes ToArray throw, which the catch below only logs.
                    var response = await objService.GetLeadsSchedulesByIds(Item.Id, Item.ActivityIds.ToArray());
                    if (response != null)
                    {
                        // The response's Result is not read here; on success the list is rebuilt
                        // from the store through GetSchedule, so it shows only what the store
                        // holds after the call.
                        if (response.Status == StatusType.Success && response.Result != null)
                        {
                            GetSchedule();
                        }
                        else if (!response.Message.IsEmpty())
                        {
                            // A failed response with an empty message leaves the list unchanged
                            // and shows nothing to the user.
                            NotifierHelper.ShowAlert(response.Message, "", "");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public async Task LoadOpportunityScheduleAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (LeadService objService = new LeadService())
                {
                    // Same flow as LoadScheduleAsync, but keyed on OpportunityItem and refreshing
                    // OpportunityScheduleItems.
                    var response = await objService.GetLeadsSchedulesByIds(OpportunityItem.Id, OpportunityItem.ActivityIds.ToArray());
                    if (response != null)
                    {
                        if (response.Status == StatusType.Success && response.Result != null)
                        {
                            GetOpportunitySchedule();
                        }
                        else if (!response.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(response.Message, "", "");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public async Task LoadQuotatioScheduleAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (LeadService objService = new LeadService())
                {
                    // Same flow keyed on QuotationItem, refreshing QuotationScheduleItems on
                    // success.
                    var response = await objService.GetLeadsSchedulesByIds(QuotationItem.Id,QuotationItem.ActivityIds.ToArray());
                    if (response != null)
                    {
                        if (response.Status == StatusType.Success && response.Result != null)
                        {
                            GetQuotationSchedule();
                        }
                        else if (!response.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(response.Message, "", "");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public async Task LoadInvoiceScheduleAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (LeadService objService = new LeadService())
                {
                    // Same flow keyed on InvoiceItem, refreshing InvoiceScheduleItems on success.
                    var response = await objService.GetLeadsSchedulesByIds(InvoiceItem.Id, InvoiceItem.ActivityIds.ToArray()); 
                    if (response != null)
                    {
                        if (response.Status == StatusType.Success && response.Result != null)
                        {
                            GetInvoiceSchedule();
                        }
                        else if (!response.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(response.Message, "", "");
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
        /// Returns true only for a non-null response with success status. Returns false when
        /// offline, on any other response, or when an exception is logged. The schedule lists are
        /// not refreshed here.
        /// </summary>
        public async Task<bool> ScheduleFeedbackApiAsync(int scheduleid, string feedback)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return false;
                }
                // The indicator is dismissed both right after the call and in the catch, so it is
                // not left on screen when the request throws.
                LoadingIndicator.Show("Loading...");

                using (LeadService objService = new LeadService())
                {
                    // Feedback is always filed against the lead's Id, whichever schedule is
                    // passed, and only a success status counts as success.
                    var response = await objService.ActionFeedbackScheduleActivity(Item.Id, scheduleid, feedback);
                    // Dismissed as soon as the request returns, before the response is inspected.
                    LoadingIndicator.Dismiss();
                    if (response != null && response.Status == StatusType.Success)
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
        /// Same contract as ScheduleFeedbackApiAsync, but it files feedback against
        /// OpportunityItem.Id and shows no loading indicator.
        /// </summary>
        public async Task<bool> OpportunityScheduleFeedbackApiAsync(int scheduleid, string feedback)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return false;
                }
                using (LeadService objService = new LeadService())
                {
                    var response = await objService.ActionFeedbackScheduleActivity(OpportunityItem.Id, scheduleid, feedback);
                    if (response != null && response.Status == StatusType.Success)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return false;
        }
        public async Task<bool> ScheduleCancelApiAsync(int scheduleid)
        {
            // Turns the callback-based confirmation dialog into an awaitable result: the method
            // returns tcs.Task, and only the dialog callback completes it.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            try
            {
                NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.CancelSchedule, LocalizationResources.Yes, LocalizationResources.No, async (obj) =>
                {
                    // obj is the user's choice from the two-button dialog; any answer other than
                    // the first button resolves the task to false without a request.
                    if (obj)
                    {
                        if (!ConnectivityHelper.IsNetworkAvailable(true))
                        {
                            // A confirmed cancel made while offline resolves to false and sends
                            // nothing.
                            tcs.SetResult(false);
                        }
                        else
                        {
                            LoadingIndicator.Show("Loading...");

                            try
                            {
                            using (LeadService objService = new LeadService())
                            {
                                var response = await objService.CancelScheduleActivity(scheduleid);
                                LoadingIndicator.Dismiss();
                                if (response != null)
                                {
                                    // Cancellation counts as done only when the status is success
                                    // and the boolean Result is also true.
                                    if (response.Status == StatusType.Success && response.Result)
                                    {
                                        tcs.SetResult(true);
                                    }
                                    else
                                    {
                                        // The result is set before the alert is shown, so an
                                        // awaiting caller can resume while the alert is still
                                        // being raised.
                                        tcs.SetResult(false);
                                        if (!response.Message.IsEmpty())
                                        {
                                            NotifierHelper.ShowAlert(response.Message, "", "");
                                        }
                                    }
                                }
                                else
                                {
                                    tcs.SetResult(false);
                                }
                            }
                            }
                            catch (Exception ex)
                            {
                                LoadingIndicator.Dismiss();
                                ex.LogException();
                                // TrySetResult is used because a result may already have been set
                                // before the exception, for example when ShowAlert throws after
                                // SetResult(false), and a second SetResult would throw again.
                                tcs.TrySetResult(false);
                            }
                        }
                    }
                    else
                    {
                        tcs.SetResult(false);
                    }
                }, "");
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // Completes only after the dialog callback has set the result; the method itself never
            // sets it.
            return await tcs.Task;
        }


        #endregion

    }
}
