/*
 * Holds the state for picking tags for a lead, an opportunity or a quotation, and sends the picked
 * tags back to the server. Tags come from the local DataManager store; FilterData narrows them by
 * a search text into FilterItems, and LoadTagAsync and CreateTagAsync refresh that list from the
 * service. The caller fills SelectedTagItems and sets whichever record is being edited, then calls
 * the matching update method. Each update copies the record's fields into a request, replaces its
 * tags with the selected IDs, shows a busy indicator around the service call, and returns true
 * only when the server reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class LeadTagViewModel : BaseViewModel
    {
        #region [ Properties ]

        /// <summary>
        /// Public backing value for Item. Setting it to null makes the next Item read look the lead
        /// up in the store again.
        /// </summary>
        public LeadModel _item { get; set; }
        public LeadModel Item
        {
            // The lead is found once by matching RefId in the DataManager store and then cached.
            // If no lead has that ID, this stays null and is searched again on each read.
            get
            {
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
        /// Unlike Item, QuotationItem is never looked up, so it must be set before UpdateQuotation
        /// or UpdateQuotationTag runs.
        /// </summary>
        public QuotationModel _quotationitem { get; set; }
        public QuotationModel QuotationItem
        {
            get
            {
                return _quotationitem;
            }
            set
            {
                _quotationitem = value;
            }
        }

        /// <summary>
        /// OpportunityItem must be set before UpdateOpportunity runs.
        /// </summary>
        public OpportunityModel _opportunityitem { get; set; }
        public OpportunityModel OpportunityItem
        {
            get
            {
                return _opportunityitem;
            }
            set
            {
                _opportunityitem = value;
            }
        }

        public List<LeadTagModel> _items { get; set; }
        public List<LeadTagModel> Items
        {
            // Loads the full tag list from the store on first read. LoadTagAsync replaces it after
            // a successful fetch.
            get
            {
                if (_items == null)
                {
                    _items = DataManager<LeadTagModel>.Instance.GetAll();
                }
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        /// <summary>
        /// The list the UI shows. It is either a new filtered list or the very same list object as
        /// Items.
        /// </summary>
        public List<LeadTagModel> FilterItems { get; set; }

        /// <summary>
        /// The tags the user has chosen. The update methods send exactly these IDs, in this order,
        /// so any tag left out of this list is dropped from the record.
        /// </summary>
        public List<LeadTagModel> SelectedTagItems { get; set; }

        #endregion

        #region [ Constructor ]

        /// <summary>
        /// Both lists start empty rather than null, so the view can bind to them and the update
        /// methods can project SelectedTagItems before anything is loaded.
        /// </summary>
        public LeadTagViewModel() : base()
        {
            FilterItems = new List<LeadTagModel>();
            SelectedTagItems = new List<LeadTagModel>();
        }

        #endregion


        /// <summary>
        /// The match is a case-insensitive substring test. Both sides are lowered, so the search
        /// text "vip" matches a tag named "VIP Client". An empty search text shows every tag. If
        /// filtering throws, the exception is logged and FilterItems keeps its previous list.
        /// </summary>
        public void FilterData(string searchText = "")
        {
            try
            {
                if (!searchText.IsEmpty())
                    FilterItems = Items.Where(x => x.Name.ToLower().Contains(searchText.ToLower())).ToList();
                else
                    FilterItems = Items;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns quietly when there is no network or the service returns null. On a failed status
        /// it shows the server's message and leaves Items unchanged.
        /// </summary>
        public async Task LoadTagAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (var objService = new LeadService())
                {
                    var result = await objService?.GetAllLeadTags();
                    if (result != null)
                    {
                        // The response's data is not read here. On success, Items is re-read from
                        // the DataManager store, and the search is reset so FilterItems again
                        // shows every tag.
                        if (result.Status == StatusType.Success)
                        {
                            Items = DataManager<LeadTagModel>.Instance.GetAll();
                            FilterData("");
                        }
                        else
                        {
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
        /// Returns true only after the tag is created and the list is reloaded. Awaiting
        /// LoadTagAsync first means Items and FilterItems already hold the new tag when the caller
        /// continues.
        /// </summary>
        public async Task<bool> CreateTagAsync(string tag)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return false;

                LoadingIndicator.Show("Loading...");

                using (var objService = new LeadService())
                {
                    var result = await objService?.CreateLeadTag(tag);

                    // Dismissed right after the call returns and before the result is checked, so
                    // the alert below is never shown under the busy indicator. If the call throws,
                    // this line is skipped and the catch block dismisses it.
                    LoadingIndicator.Dismiss();

                    if (result != null)
                    {
                        if (result.Status == StatusType.Success)
                        {
                            await LoadTagAsync();
                            return true;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
                        }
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
        /// The lead's current fields are sent back unchanged, with only TagIds replaced by the
        /// selection. The TaskCompletionSource carries the result: early exits set it with
        /// SetResult, and the final TrySetResult covers paths that have not set it yet.
        /// </summary>
        public async Task<bool> UpdateLead()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    tcs?.SetResult(false);
                    return await tcs.Task;
                }

                // Every nullable text field becomes an empty string before sending. Name and
                // SalePersonId are passed as they are. If Item is null, reading its fields throws,
                // the catch logs it, and the method returns false.
                var objRequest = new CreateLeadRequest()
                {
                    Name = Item.Name,
                    TagIds = SelectedTagItems.Select(x => x.Id).ToList(),
                    ContactName = Item.ContactName ?? string.Empty,
                    Email = Item.Email ?? string.Empty,
                    JobPosition = Item.JobPosition ?? string.Empty,
                    PartnerName = Item.PartnerName ?? string.Empty,
                    PhoneNumber = Item.PhoneNumber ?? string.Empty,
                    Priority = Item.Priority ?? string.Empty,
                    Street = Item.Street ?? string.Empty,
                    UserId = Item.SalePersonId,
                    Website = Item.Website ?? string.Empty
                };

                LoadingIndicator.Show("Loading...");
                using (var objService = new LeadService())
                {
                    var result = await objService?.UpdateLead(Item.Id, objRequest);

                    LoadingIndicator.Dismiss();

                    if (result != null)
                    {
                        // Both the status and the Result flag must hold. A Success status with
                        // Result false still counts as a failure.
                        if (result.Status == StatusType.Success && result.Result)
                        {
                            tcs?.SetResult(true);
                            return await tcs.Task;
                        }

                        // This sets the result before the alert, so the fall-through TrySetResult
                        // below does nothing on this path. Calling SetResult a second time would
                        // throw.
                        tcs?.SetResult(false);
                        if (!result.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }

            // This is reached after a caught exception, a null service result, or a failed result.
            // In the last case the result is already false, so TrySetResult is needed here instead
            // of SetResult.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// This follows the same flow as UpdateLead, but the request is built from OpportunityItem.
        /// Its fields are copied as they are, with no empty-string substitution, and TagIds again
        /// comes from SelectedTagItems.
        /// </summary>
        public async Task<bool> UpdateOpportunity()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    tcs?.SetResult(false);
                    return await tcs.Task;
                }

                // The ClosingDate value comes from date_deadline, and SalePersonId comes from
                // UserId. The names differ between the model and the request.
                var objRequest = new CreateOpportunityRequest()
                {
                    PartnerID = OpportunityItem.PartnerId,
                    Active = OpportunityItem.Active,
                    ClosingDate = OpportunityItem.date_deadline,
                    ContactName = OpportunityItem.ContactName,
                    CustomerName = OpportunityItem.CustomerName,
                    Email = OpportunityItem.EmailFrom,
                    JobPosition = OpportunityItem.JobPosition,
                    Mobile = OpportunityItem.Mobile,
                    Name = OpportunityItem.Name,
                    Phone = OpportunityItem.Phone,
                    PlannedRevenue = OpportunityItem.PlannedRevenue,
                    Priority = OpportunityItem.Priority,
                    Probability = OpportunityItem.Probability,
                    SaleChannelId = OpportunityItem.SalesChannelId,
                    SalePersonId = OpportunityItem.UserId,
                    Street = OpportunityItem.Street,
                    Website = OpportunityItem.Website,
                    Type = OpportunityItem.Type,
                    StageID = OpportunityItem.StageId,
                    TagIds = SelectedTagItems.Select(x => x.Id).ToList(),
                };

                LoadingIndicator.Show("Loading...");
                using (var objService = new OpportunityService())
                {
                    // OpportunityItem.Id picks the record to update. Success again requires both a
                    // Success status and a true Result.
                    var result = await objService?.UpdateOpportunity(OpportunityItem.Id, objRequest);

                    LoadingIndicator.Dismiss();

                    if (result != null)
                    {
                        if (result.Status == StatusType.Success && result.Result)
                        {
                            tcs?.SetResult(true);
                            return await tcs.Task;
                        }

                        tcs?.SetResult(false);
                        if (!result.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }

            tcs.TrySetResult(false);
            return await tcs.Task;
        }
        /// <summary>
        /// This sends only the quotation's partner, address, pricelist, payment term, validity and
        /// tag fields. It is built the same way as UpdateQuotationTag, but calls the service's
        /// UpdateQuotation.
        /// </summary>
        public async Task<bool> UpdateQuotation()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    tcs?.SetResult(false);
                    return await tcs.Task;
                }

                var objRequest = new CreateQuotationRequest()
                {
                    PartnerID = QuotationItem.PartnerId,
                    PartnerInvoiceID = QuotationItem.PartnerInvoiceId,
                    PartnerShippingID = QuotationItem.PartnerShippingId,
                    PricelistID = QuotationItem.PricelistId,
                    PaymentTermId = QuotationItem.PaymentTermId,
                    TagIds = SelectedTagItems.Select(x => x.Id).ToList(),
                    ValidityDate = QuotationItem.ValidityDate,
                };

                LoadingIndicator.Show("Loading...");
                using (var objService = new QuotationService())
                {
                    // The order-line arguments are two new, empty lists.
                    var result = await objService?.UpdateQuotation(QuotationItem.Id, objRequest, new List<OrderLineModel>(), new List<OrderLineModel>());

                    LoadingIndicator.Dismiss();

                    if (result != null)
                    {
                        if (result.Status == StatusType.Success && result.Result)
                        {
                            tcs?.SetResult(true);
                            return await tcs.Task;
                        }

                        tcs?.SetResult(false);
                        if (!result.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }

            tcs.TrySetResult(false);
            return await tcs.Task;
        }
        /// <summary>
        /// The request is the same as in UpdateQuotation, and the two order-line lists are empty
        /// here too. The difference is that the call goes to the service's UpdateQuotationTag. The
        /// result is still false when there is no network, on an exception, on a null response or
        /// on a failed response.
        /// </summary>
        public async Task<bool> UpdateQuotationTag()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    tcs?.SetResult(false);
                    return await tcs.Task;
                }

                var objRequest = new CreateQuotationRequest()
                {
                    PartnerID = QuotationItem.PartnerId,
                    PartnerInvoiceID = QuotationItem.PartnerInvoiceId,
                    PartnerShippingID = QuotationItem.PartnerShippingId,
                    PricelistID = QuotationItem.PricelistId,
                    PaymentTermId = QuotationItem.PaymentTermId,
                    TagIds = SelectedTagItems.Select(x => x.Id).ToList(),
                    ValidityDate = QuotationItem.ValidityDate,
                };

                LoadingIndicator.Show("Loading...");
                using (var objService = new QuotationService())
                {
                    var result = await objService?.UpdateQuotationTag(QuotationItem.Id, objRequest, new List<OrderLineModel>(), new List<OrderLineModel>());

                    LoadingIndicator.Dismiss();

                    if (result != null)
                    {
                        if (result.Status == StatusType.Success && result.Result)
                        {
                            tcs?.SetResult(true);
                            return await tcs.Task;
                        }

                        tcs?.SetResult(false);
                        if (!result.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }

            // On the failure-status path the result was already set above, so only TrySetResult
            // can be used here without throwing.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }
    }
}
