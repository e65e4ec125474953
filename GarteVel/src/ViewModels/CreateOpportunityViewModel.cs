/*
 * Backs a screen that creates, updates or deletes an opportunity. It loads customers from the
 * DataManager store, and sales channels and branches from the services. For each list it keeps a
 * search-filtered copy for pickers, and for sales channels and branches it marks the chosen one
 * through IsSelected. The chosen ids live in SelectSaleChannelId and SelectBranchId, and
 * SelectBranchId is sent with both create and update calls. Branches load in two steps:
 * LoadOnChangeBranchIDsListApiAsync fills selectBranchIdList, which LoadBranchApiAsync then passes
 * to GetBranch. The loaders return quietly when offline and show the server message when a
 * response is unsuccessful.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;
using Newtonsoft.Json.Linq;
#endregion

namespace GarteVel.ViewModels
{
	public class CreateOpportunityViewModel : BaseViewModel
	{
		#region "Properties"
		public OpportunityModel _item { get; set; }
		/// <summary>
		/// Backing store for QuotationItems; null means not yet loaded, so the next read of
		/// QuotationItems fills it from the DataManager store.
		/// </summary>
		public List<CustomerModel> _QuotationItems;
		/// <summary>
		/// Picker view of QuotationItems: the same list instance when the search is empty,
		/// otherwise a new filtered list.
		/// </summary>
		public List<CustomerModel> QuotationFiltertems;
		public List<UserSearchModel> SalesChannelList;
		public List<UserSearchModel> FilterSalesChannelList;
		public List<BaseTitleModel> BranchItems;
		public List<BaseTitleModel> BranchFiltertems;
		public OpportunityModel Item
		{
			get
			{
				return _item;
			}
			set
			{
				_item = value;
			}
		}
		/// <summary>
		/// Defaults for the chosen customer; replaced by GetCustomerDefaultApiAsync on a successful
		/// response and left unchanged otherwise.
		/// </summary>
		public OpportunityDefault OpportunityDefaults { get; set; }
        #endregion
		public List<CustomerModel> QuotationItems
		{
			get
			{
				// Lazy load: only the first read, or a read after the list is set to null, goes to
				// the store.
				if (_QuotationItems == null)
				{
					_QuotationItems = DataManager<CustomerModel>.Instance.GetAll().ToList();
				}
				return _QuotationItems;
			}
			set
			{
				_QuotationItems = value;
			}
		}
		public int SelectSaleChannelId
		{
			get; set;
		}
        /// <summary>
        /// Branch ids read from the onchange response; stays null until
        /// LoadOnChangeBranchIDsListApiAsync finds a non-empty id array, and is passed as it stands
        /// to GetBranch.
        /// </summary>
        List<int> selectBranchIdList { get; set; }
        public int SelectBranchId
        {
            get; set;
        }

        /// <summary>
        /// Case-insensitive substring match on Title: for example "nor" keeps "North Hub". Items
        /// with an empty Title are dropped only while searching. BranchItems must already be loaded
        /// by LoadBranchApiAsync.
        /// </summary>
        public void BranchCustomerFilterData(string searchText = "")
        {

            if (!searchText.IsEmpty())
            {
                BranchFiltertems = BranchItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                BranchFiltertems = BranchItems;
            }

            // Zero means no branch is chosen, so existing IsSelected flags are left as they are.
            if (SelectBranchId != 0)
            {
                var findItem = BranchFiltertems.FindIndex(x => x.Id == SelectBranchId);
                if (findItem != -1)
                {
                    // The predicate assigns false to each item and returns false, so FindAll
                    // clears every flag and its returned list is unused; only the matching branch
                    // is then flagged.
                    BranchFiltertems.FindAll(x => x.IsSelected = false);
                    BranchFiltertems[findItem].IsSelected = true;
                }
            }
        }
		public CreateOpportunityViewModel()
		{
			SalesChannelList = new List<UserSearchModel>();
			FilterSalesChannelList = new List<UserSearchModel>();
			// Reading QuotationItems here fills it from the DataManager store, so a new instance
			// starts with the customers already stored.
			CustomerFilterData("");
		}
        /// <summary>
        /// Joins the non-empty parts, each followed by ", " except Country. For example Street "12
        /// Main", City "Springfield" and Country "India" give "12 Main, Springfield, India". With
        /// Country empty the result ends in ", ".
        /// </summary>
        public string GetLocation(AddressModel address)
        {
            string location = string.Empty;

            if (!string.IsNullOrEmpty(address.Street.ToEmptyString()))
            {
                location += address.Street.ToEmptyString() + ", ";
            }
            if (!string.IsNullOrEmpty(address.Street2.ToEmptyString()))
            {
                location += address.Street2.ToEmptyString() + ", ";
            }
            if (!string.IsNullOrEmpty(address.City.ToEmptyString()))
            {
                location += address.City.ToEmptyString() + ", ";
            }
            if (!string.IsNullOrEmpty(address.State.ToEmptyString()))
            {
                location += address.State.ToEmptyString() + ", ";
            }
            if (!string.IsNullOrEmpty(address.Country.ToEmptyString()))
            {
                location += address.Country.ToEmptyString();
            }

            return location;
        }
		#region "Methods"
		/// <summary>
		/// Only the sales channel lists are emptied; customer and branch lists are kept.
		/// </summary>
		public void ClearData()
		{
			SalesChannelList.Clear();
			FilterSalesChannelList.Clear();
		}
        /// <summary>
        /// Same case-insensitive Title match as the branch filter, but no selection flag is
        /// touched.
        /// </summary>
        public void CustomerFilterData(string searchText = "")
        {
            
            if (!searchText.IsEmpty())
            {
                QuotationFiltertems = QuotationItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                QuotationFiltertems = QuotationItems;
            }
        }
		public void SalesChannelFilterData(string searchText = "")
		{

			if (!searchText.IsEmpty())
			{
				FilterSalesChannelList = SalesChannelList.Where(x => !string.IsNullOrEmpty(x.Name) && x.Name.ToLower().Contains(searchText.ToLower())).ToList();
			}
			else
			{
				FilterSalesChannelList = SalesChannelList;
			}
			// Marks the chosen channel in the filtered list; when no search is applied, the
			// filtered list is still the source list at this point.
			if (SelectSaleChannelId != 0)
			{
				var findItem = FilterSalesChannelList.FindIndex(x => x.Id == SelectSaleChannelId);
				if (findItem != -1)
				{
					FilterSalesChannelList.FindAll(x => x.IsSelected = false);
					FilterSalesChannelList[findItem].IsSelected = true;
				}
			}
			// Sorting builds a new list, so after this call FilterSalesChannelList is never the
			// same instance as SalesChannelList.
			FilterSalesChannelList = FilterSalesChannelList.OrderBy(x => x.Id).ToList();
		}

		public async Task<bool> CreateOrUpdateQuotationAsync(CreateOpportunityRequest request, bool IsUpdateLead, bool IsDuplicate = false)
		{
			var tcs = new TaskCompletionSource<bool>();
			try
			{
				// Checks run in this order and stop at the first failure, which shows one alert
				// and yields false: name, customer, required email, email format, required phone,
				// phone format, salesperson, sales channel, branch (only when
				// Configuration.IsBranchShow), closing date, mobile format.
				if (string.IsNullOrEmpty(request.Name))
				{
					NotifierHelper.ShowAlert(string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.pipelineTitle), "", "", null);
					tcs.SetResult(false);
				}
				else if ((request.PartnerID == 0))
				{
					NotifierHelper.ShowAlert(LocalizationResources.SelectCustomer, "", "", null);
					tcs.SetResult(false);
				}
				else if ((ValidationConfiguration.PipelineEmailRequired==true && request.Email.IsEmpty()))
				{
					NotifierHelper.ShowAlert(LocalizationResources.EmailEmpty, "", "", null);
					tcs.SetResult(false);
				}
				else if (!request.Email.IsEmpty() && !request.Email.EmailIsValid())
				{
					NotifierHelper.ShowAlert(LocalizationResources.InvalidEmail, "", "", null);
					tcs.SetResult(false);
				}
				else if ((ValidationConfiguration.PipelinePhoneRequired==true && request.Phone.IsEmpty()))
				{
					NotifierHelper.ShowAlert(LocalizationResources.PhoneEmpty, "", "", null);
					tcs.SetResult(false);
				}
				else if (!request.Phone.IsEmpty() && !request.Phone.PhoneNumberIsValid())
				{
					NotifierHelper.ShowAlert(LocalizationResources.InvalidPhone, "", "", null);
					tcs.SetResult(false);
				}
				else if (request.SalePersonId == 0)
				{
					NotifierHelper.ShowAlert(LocalizationResources.SelectSalesperson, "", "", null);
					tcs.SetResult(false);
				}
				else if (request.SaleChannelId == 0)
				{
					NotifierHelper.ShowAlert(LocalizationResources.SelectSaleschannel, "", "", null);
					tcs.SetResult(false);
				}
				else if (SelectBranchId == 0 && Configuration.IsBranchShow)
				{
					NotifierHelper.ShowAlert(LocalizationResources.SelectBranch, "", "", null);
					tcs.SetResult(false);
				}
				else if (request.ClosingDate.IsEmpty())
				{
					NotifierHelper.ShowAlert(LocalizationResources.SelectClosingDate, "", "", null);
					tcs.SetResult(false);
				}
				else if (!request.Mobile.IsEmpty() && !request.Mobile.PhoneNumberIsValid())
				{
					NotifierHelper.ShowAlert(LocalizationResources.InvalidPhone, "", "", null);
					tcs.SetResult(false);
				}
				else
				{

					// Offline yields false with no alert.
					if (!ConnectivityHelper.IsNetworkAvailable())
					{
						tcs.SetResult(false);
					}
					else
					{
						// A duplicate always takes the create path, so it gets the new-record
						// defaults below even when called as an update.
						if (IsDuplicate)
							IsUpdateLead = false;
						if (!IsUpdateLead)
						{
							// New records go out as type "opportunity", stage 1 and active;
							// updates keep whatever the request carries.
							request.Type = "opportunity";
							request.StageID = 1;
							request.Active = true;
						}


						LoadingIndicator.Show("Loading...");
						using (var objService = new OpportunityService())
						{
							ServiceResult<bool> result;
							// Updates target the record identified by RefId from the base view
							// model.
							if (IsUpdateLead)
								result = await objService.UpdateOpportunity(RefId, request, SelectBranchId);
							else
								result = await objService.CreateOpportunity(request, SelectBranchId);
							LoadingIndicator.Dismiss();
							// A null result completes the task with false.
							if (result != null)
							{
								// Success needs both a true Result and Success status; anything
								// else shows the server message and yields false.
								if (result.Result && result.Status == StatusType.Success)
								{
									tcs.SetResult(true);
								}
								else
								{
									NotifierHelper.ShowAlert(result.Message, "", "", null);
									tcs.SetResult(false);
								}
							}
							else
								tcs.SetResult(false);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
				LoadingIndicator.Dismiss();
				// TrySetResult does not throw if the task already has a result.
				tcs.TrySetResult(false);
			}
			// Every path above sets the result before reaching here, so this await only unwraps
			// the value.
			return await tcs.Task;
		}

		public async Task LoadSaleschannelApiAsync()
		{
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
				{
					return;
				}
				using (var objUserService = new LeadService())
				{
					var respone = await objUserService.GetSalesChannel();
					if (respone != null)
					{
						if (respone.Result != null && respone.Status == StatusType.Success)
						{
							// Sorted by Id, then re-filtered with an empty search so the filtered
							// list and the selection flag follow the new data.
							SalesChannelList = respone.Result.OrderBy(x => x.Id).ToList();
							SalesChannelFilterData("");
						}
						else
							NotifierHelper.ShowAlert(respone.Message, "", "", null);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		/// <summary>
		/// The result is set from the dialog callback; choosing No completes the returned task
		/// with false.
		/// </summary>
		public async Task<bool> DeleteOpportunityAsync()
		{
			var tcs = new TaskCompletionSource<bool>();
			try
			{
				NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.DeleteOpportunityAlert, LocalizationResources.Yes, LocalizationResources.No, async (obj) =>
				 {
					 if (obj)
					 {
						 if (!ConnectivityHelper.IsNetworkAvailable())
						 {
							 tcs.SetResult(false);
							 return;
						 }
						 LoadingIndicator.Show("Loading...");
						 try
						 {
						 using (var objService = new OpportunityService())
						 {
							 // Deletes the record held in Item, so Item must be set before this is
							 // called.
							 var respone = await objService.DeleteOpportunity(Item.Id);
							 LoadingIndicator.Dismiss();
							 if (respone != null)
							 {
								 if (respone.Status == StatusType.Success && respone.Result)
								 {
									 tcs.SetResult(true);
								 }
								 else
								 {
									 tcs.SetResult(false);
									 if (!respone.Message.IsEmpty())
										 NotifierHelper.ShowAlert(respone.Message, "", "", null);
								 }

							 }
							 else
								 tcs.SetResult(false);
						 }
						 }
						 catch (Exception ex)
						 {
							 LoadingIndicator.Dismiss();
							 ex.LogException();
							 // TrySetResult does not throw if a result was already set before the
							 // failure.
							 tcs.TrySetResult(false);
						 }
					 }
					 else
						 tcs.SetResult(false);
				 }, "");

				// Resumes only when the dialog callback completes the task, not when the dialog is
				// shown.
				return await tcs.Task;
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
			return await tcs.Task;
		}

		public async Task LoadCustomerApiAsync()
		{
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
				{
					return;
				}
				using (var objUserService = new QuotationService())
				{
					var respone = await objUserService.GetCustomers(false);
					if (respone != null)
					{
						if (respone.Result != null && respone.Status == StatusType.Success)
						{
							
							  // On success the list is reread from the DataManager store rather
							  // than from the response's Result, then re-filtered with an empty
							  // search.
							  _QuotationItems = DataManager<CustomerModel>.Instance.GetAll().ToList();
							CustomerFilterData("");
						}
						else
							NotifierHelper.ShowAlert(respone.Message, "", "", null);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		public async Task GetCustomerDefaultApiAsync(int customerId)
		{
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
				{
					return;
				}
				using (var objService = new OpportunityService())
				{
					LoadingIndicator.Show("Loading...");
					// The indicator is shown only for this call, not for the other loaders.
					var respone = await objService.GetCustomerDefault(customerId);
					LoadingIndicator.Dismiss();
					if (respone != null)
					{
						if (respone.Result != null && respone.Status == StatusType.Success)
						{
							OpportunityDefaults = respone.Result.value;
						}
						else
							NotifierHelper.ShowAlert(respone.Message, "", "", null);
					}
				}
			}
			catch (Exception ex)
			{
				// Dismissed here too, so an exception during the request does not leave the
				// indicator showing.
				LoadingIndicator.Dismiss();
				ex.LogException();
			}
		}

        public async Task LoadOnChangeBranchIDsListApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (var objUserService = new OpportunityService())
                {
                    var respone = await objUserService.GetBranchIDsListOnchange();
                    if (respone != null)
                    {
                        if (respone.Result != null && respone.Status == StatusType.Success)
                        {
                            // Each step is null-checked; if any part is missing,
                            // selectBranchIdList keeps its previous value.
                            if (respone.Result.domain != null && respone.Result.domain.branch_id != null && respone.Result.domain.branch_id.Count > 0)
                            {
                                // Only the first domain entry is read, and only its third element;
                                // the first two are ignored.
                                var branchItem = respone.Result.domain.branch_id[0];
                                if (branchItem != null && branchItem.Count >= 3)
                                {
                                    // For example, an entry whose third element is [3, 7] yields
                                    // selectBranchIdList {3, 7}. A non-array or empty third
                                    // element leaves the previous list in place.
                                    if (branchItem[2] is JArray branchIds && branchIds.Count > 0)
                                    {
                                        selectBranchIdList = new List<int>();
                                        // Each JSON element is converted to int by the explicit
                                        // conversion in the foreach.
                                        foreach (int item in branchIds)
                                        {
                                            selectBranchIdList.Add(item);
                                        }
                                    }
                                }
                            }
                        }
                        else
                            NotifierHelper.ShowAlert(respone.Message, "", "", null);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task LoadBranchApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (var objUserService = new OpportunityService())
                {
                    // Must run after LoadOnChangeBranchIDsListApiAsync completes so the ids it
                    // found are sent.
                    var respone = await objUserService.GetBranch(selectBranchIdList);
                    if (respone != null)
                    {
                        if (respone.Result != null && respone.Status == StatusType.Success)
                        {
                            BranchItems = respone.Result;
                            // Re-filters with an empty search so BranchFiltertems refers to the
                            // new list and the chosen branch is flagged again.
                            BranchCustomerFilterData("");
                        }
                        else
                            NotifierHelper.ShowAlert(respone.Message, "", "", null);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


		#endregion
	}
}
