/*
 * Holds one lead with an opportunity, a quotation and an invoice, and exposes each one's message
 * history as a list sorted newest first. The lead and each message list load lazily from
 * DataManager stores the first time their getter finds the backing field null. The lead is matched
 * on RefId, and each message list is filtered on its parent's Id. The async loaders call remote
 * services only when the network check passes. Parent loaders replace the held record, while
 * message loaders re-read the matching store on success. Exceptions are caught and logged, leaving
 * earlier state in place.
 */
using GarteVel.Models;
using GarteVel.Helpers;
using GarteVel.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarteVel.ViewModels
{
    public class LeadHistoryViewModel : BaseViewModel
    {
        public LeadHistoryViewModel()
        {
            // All message lists start null, so each getter runs a store lookup on first read.
            OpportunityMessageItems = null;
            QuotationMessageItems = null;
            LeadMessageItems = null;
        }

        /// <summary>
        /// Backing value for Item; null means either never looked up or no lead with Id equal to
        /// RefId was found, and both cases send the next read of Item back to GetItem.
        /// </summary>
        private LeadModel _item { get; set; }
        public LeadModel Item
        {
            get
            {
                // Because a failed lookup leaves _item null, every later read repeats the full
                // scan in GetItem until a matching lead exists or Item is assigned.
                if (_item == null)
                {
                    GetItem();
                }
                return _item;
            }
            set
            {

                _item = value;
            }
        }

        /// <summary>
        /// Never filled lazily: only LoadOpportunityAsync or an outside assignment sets it, and
        /// GetOpportunityMessages and LoadOpportunityMessageAsync both read its Id.
        /// </summary>
        private OpportunityModel _opportunityItem { get; set; }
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

        /// <summary>
        /// Set only by LoadQuotationApiAsync or through Quotationtem's setter; its Id and
        /// MessageIds drive both quotation message paths.
        /// </summary>
        private QuotationModel _quotationItem { get; set; }
        public QuotationModel Quotationtem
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

        /// <summary>
        /// Only the InvoiceItem setter assigns this in the shown code, so callers must set
        /// InvoiceItem before reading InvoiceMessageItems.
        /// </summary>
        private InvoiceModel _invoiceItem { get; set; }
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

        private List<LeadMessageModel> _leadMessageItems { get; set; }
        public List<LeadMessageModel> LeadMessageItems
        {
            get
            {
                // If Item is still null after GetMessages (no lead matches RefId), the field stays
                // null, so this getter returns null and retries the lookup on every read.
                if (_leadMessageItems == null)
                {
                    GetMessages();
                }
                return _leadMessageItems;
            }
            set
            {
                _leadMessageItems = value;
            }
        }

        private List<OpportunityMessageModel> _opportunityMessageItems { get; set; }
        public List<OpportunityMessageModel> OpportunityMessageItems
        {
            get
            {
                // If the read in GetOpportunityMessages throws, the field stays null and the next
                // read of OpportunityMessageItems runs the whole query again.
                if (_opportunityMessageItems == null)
                {
                    GetOpportunityMessages();
                }
                return _opportunityMessageItems;
            }
            set
            {
                _opportunityMessageItems = value;
            }
        }

        private List<QuotationMessageModel> _quotationMessageItems { get; set; }
        public List<QuotationMessageModel> QuotationMessageItems
        {
            get
            {
                if (_quotationMessageItems == null)
                {
                    GetQuotationMessages();
                }
                return _quotationMessageItems;
            }
            set
            {
                _quotationMessageItems = value;
            }
        }

        private List<InvoiceMessageModel> _invoiceMessageItems { get; set; }
        public List<InvoiceMessageModel> InvoiceMessageItems
        {
            get
            {
                // Like the other message getters, a null result is not cached, so each read
                // repeats GetInvoiceMessages until it produces a list.
                if (_invoiceMessageItems == null)
                {
                    GetInvoiceMessages();
                }
                return _invoiceMessageItems;
            }
            set
            {
                _invoiceMessageItems = value;
            }
        }

        public void GetItem()
        {
            try
            {
                // Scans every stored lead and keeps the first whose Id equals RefId. Assigning
                // null when nothing matches keeps Item unset for the next lazy read. If GetAll
                // throws, Item keeps its previous value.
                Item = DataManager<LeadModel>.Instance.GetAll().Where(x => x.Id == RefId).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        //Load lead Item Messages from DB
        public void GetMessages()
        {
            try
            {
                // Reading Item here may itself trigger GetItem. Matching messages are sorted by
                // CreateDate descending: messages created on days 1, 3 and 2 come back in the
                // order 3, 2, 1.
                if (Item != null)
                {
                    //Message Items
                    _leadMessageItems = DataManager<LeadMessageModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).OrderByDescending(i => i.CreateDate).ToList();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        //Load Opportunity Message from DB
        public void GetOpportunityMessages()
        {
            // The Id check runs inside the Where lambda, once per stored message. With a null
            // OpportunityItem and an empty store, the lambda never runs and the result is an empty
            // list. With any stored message, it throws, and the field stays null.
            try
            {
                //Message Items
                _opportunityMessageItems = DataManager<OpportunityMessageModel>.Instance.GetAll().Where(x => x.RefId == OpportunityItem.Id).OrderByDescending(i => i.CreateDate).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        //Load Quotation Message from DB
        public void GetQuotationMessages()
        {
            // Same per-element evaluation as the opportunity query: a null Quotationtem gives an
            // empty list only when the quotation message store is empty.
            try
            {
                //Message Items
                _quotationMessageItems = DataManager<QuotationMessageModel>.Instance.GetAll().Where(x => x.RefId == Quotationtem.Id).OrderByDescending(i => i.CreateDate).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        //Load Invoice Message from DB
        public void GetInvoiceMessages()
        {
            // On an exception the previous list is left untouched rather than cleared, so a stale
            // list can outlive a failed refresh.
            try
            {
                //Message Items
                _invoiceMessageItems = DataManager<InvoiceMessageModel>.Instance.GetAll().Where(x => x.RefId == InvoiceItem.Id).OrderByDescending(i => i.CreateDate).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        //Lead Messages Items
        public async Task LoadMessageAsync()
        {
            try
            {
                // When the check fails the method returns at once, leaving Item and the lead
                // message list exactly as they were.
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (LeadService objService = new LeadService())
                {
                    // Sends the lead's Id and all of its MessageIds. A null Item or null
                    // MessageIds throws here, and the exception is logged by the catch below. The
                    // returned list is not read; success only triggers a re-read of the lead
                    // message store.
                    ServiceResult<List<Models.LeadMessageModel>> serviceResult = await objService.GetLeadMessageByMessageIds(Item.Id, Item.MessageIds.ToArray());
                    if (serviceResult != null)
                    {
                        if (serviceResult.Status == Helpers.StatusType.Success)
                        {
                            GetMessages();
                        }
                        else
                        {
                            // A null serviceResult, or a failure with an empty message, ends
                            // silently with no alert.
                            if (!serviceResult.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(serviceResult.Message);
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
        /// Fetches the lead for RefId from the service. Item is replaced only when status is
        /// Success and a result came back; any other outcome keeps the current Item and shows
        /// nothing. Replacing Item does not reset the cached lead message list, which keeps its old
        /// contents until GetMessages runs again.
        /// </summary>
        public async Task LoadLeadAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (LeadService objService = new LeadService())
                {
                    ServiceResult<LeadModel> serviceResult = await objService.GetLeadById(RefId);
                    if (serviceResult != null && serviceResult.Status == Helpers.StatusType.Success && serviceResult.Result != null)
                    {
                        Item = serviceResult.Result;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Fills OpportunityItem from the service by RefId, using the same success-and-non-null
        /// rule as LoadLeadAsync. Run it before reading OpportunityMessageItems or calling
        /// LoadOpportunityMessageAsync, since neither loads the opportunity itself.
        /// </summary>
        public async Task LoadOpportunityAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (OpportunityService objService = new OpportunityService())
                {
                    ServiceResult<OpportunityModel> serviceResult = await objService.GetOpportunityById(RefId);
                    if (serviceResult != null && serviceResult.Status == Helpers.StatusType.Success && serviceResult.Result != null)
                    {
                        OpportunityItem = serviceResult.Result;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Loads Quotationtem by RefId. Unlike the other parent loaders, a non-null response that
        /// fails either check raises an alert.
        /// </summary>
        public async Task LoadQuotationApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (QuotationService objService = new QuotationService())
                {
                    ServiceResult<QuotationModel> serviceResult = await objService.GetQuotationByIdService(RefId);
                    if (serviceResult != null)
                    {
                        if (serviceResult.Result != null && serviceResult.Status == Helpers.StatusType.Success)
                        {
                            Quotationtem = serviceResult.Result;
                        }
                        else
                        {
                            // Shows the service message for any non-success status or null result.
                            // Unlike the message loaders, this does not first check that the
                            // message is non-empty.
                            NotifierHelper.ShowAlert(serviceResult.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        //Opportunity Messages Items
        public async Task LoadOpportunityMessageAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (OpportunityService objService = new OpportunityService())
                {
                    // Fetches the opportunity's messages by its Id and MessageIds, then refreshes
                    // from the opportunity message table. A null OpportunityItem throws here and is
                    // logged.
                    ServiceResult<List<Models.OpportunityMessageModel>> serviceResult = await objService.GetOpportunityMessageByMessageIds(OpportunityItem.Id, OpportunityItem.MessageIds.ToArray());
                    if (serviceResult != null)
                    {
                        if (serviceResult.Status == Helpers.StatusType.Success)
                        {
                            GetOpportunityMessages();
                        }
                        else
                        {
                            if (!serviceResult.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(serviceResult.Message);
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
        /// Uses Quotationtem's Id and MessageIds, so LoadQuotationApiAsync or the setter must run
        /// first. A null quotation throws and is logged. On success the returned list is ignored
        /// and GetQuotationMessages re-reads the store into the cached list.
        /// </summary>
        public async Task LoadQuotationMessageAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (QuotationService objService = new QuotationService())
                {
                    ServiceResult<List<Models.QuotationMessageModel>> serviceResult = await objService.GetQuotationMessageByMessageIds(Quotationtem.Id, Quotationtem.MessageIds.ToArray());
                    if (serviceResult != null)
                    {
                        if (serviceResult.Status == Helpers.StatusType.Success)
                        {
                            GetQuotationMessages();
                        }
                        else
                        {
                            if (!serviceResult.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(serviceResult.Message);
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
        //Invoice Messages Items
        public async Task LoadInvoiceMessageAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (InvoiceService objService = new InvoiceService())
                {
                    // Fetches the invoice's messages by its Id and MessageIds, then re-reads the
                    // invoice message table on success. InvoiceItem must already be set.
                    ServiceResult<List<Models.InvoiceMessageModel>> serviceResult = await objService.GetInvoiceMessageByMessageIds(InvoiceItem.Id, InvoiceItem.MessageIds.ToArray());
                    if (serviceResult != null)
                    {
                        if (serviceResult.Status == Helpers.StatusType.Success)
                        {
                            // Success replaces the cached invoice list with a fresh newest-first
                            // read. Failures leave it unchanged and only alert when a message is
                            // present.
                            GetInvoiceMessages();
                        }
                        else
                        {
                            if (!serviceResult.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(serviceResult.Message);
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
    }

}
