using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
namespace GarteVel.ViewModels
{
	public class OrderLineViewModel : BaseViewModel
	{
		public QuotationModel _quotationitems { get; set; }
		public QuotationModel Quotation
		{
			get
			{
				return _quotationitems;
			}
			set
			{
				_quotationitems = value;
			}
		}
		public List<OrderLineModel> _items { get; set; }
		public List<OrderLineModel> Items
		{
			get
			{
				return _items;
			}
			set
			{
				_items = value;
			}
		}
		/// <summary>
		/// Loads the API asynchronous.
		/// </summary>
		public async Task LoadApiAsync()
		{
			try
			{
				//3 Check is online or not
				bool isOnline = ConnectivityHelper.IsNetworkAvailable();
				if (!isOnline)
					return;
				using (var objService = new QuotationService())
				{
					//4 call quotationService
					var value = await objService.GetQuotationOrderline(Quotation.OrderLineIds);
					//5 value null return
					if (value == null)
						return;
					//6 Check if Succesfull then assignd values to order lines
					if (value.Result != null && value.Status == StatusType.Success)
					{
						// Items is replaced only on success; on failure the previous lines stay.
						Items = value.Result;
					}
					else
					{
						NotifierHelper.ShowAlert(value.Message);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
	}
	public class QuotationDetailViewModel : BaseViewModel
	{
		public QuotationDetailViewModel()
		{
			MessageAttachments = new List<MessageAttachmentModel>();
		}
		public List<MessageAttachmentModel> MessageAttachments { get; set; }
		public QuotationModel _item { get; set; }
		public QuotationModel Item
		{
			get
			{
				return _item;
			}
			set
			{
				_item = value;
				// The button flags are recomputed only for a non-null quotation; assigning null
				// leaves the previous flags in place.
				if (_item != null)
				{
					SetButtonVisibilities();
				}
			}
		}
		public bool ShowConfirmSale { get; set; }
		public bool ShowPrint { get; set; }
		public bool ShowCancel { get; set; }
		public bool ShowSetToQuotation { get; set; }
		public bool CreateInvoice { get; set; }
		/// <summary>
		/// The quotationMessage items.
		/// </summary>
		private List<QuotationMessageModel> _quotationMessageItems { get; set; }
		public List<QuotationMessageModel> QuotationMessageItems
		{
			get
			{
				// Loaded lazily from the local store on first read; if loading fails the field
				// stays null, so every later read tries again.
				if (_quotationMessageItems == null)
				{
					GetMessages();
				}
				return _quotationMessageItems;
			}
			set
			{
				_quotationMessageItems = value;
			}
		}
		/// <summary>
		/// The quotationFollower items.
		/// </summary>
		private List<QuotationFollowerModel> _quotationFollowerItems { get; set; }
		public List<QuotationFollowerModel> quotationFollowerItems
		{
			get
			{
				// Same lazy load as messages; GetFollowers assigns through this property's setter.
				if (_quotationFollowerItems == null)
				{
					GetFollowers();
				}
				return _quotationFollowerItems;
			}
			set
			{
				_quotationFollowerItems = value;
			}
		}
		/// <summary>
		/// The Quotation Schedule items.
		/// </summary>
		private List<LeadScheduleModel> _quotationScheduleItems { get; set; }
		public List<LeadScheduleModel> QuotationScheduleItems
		{
			get
			{
				if (_quotationScheduleItems == null)
				{
					GetSchedule();
				}
				return _quotationScheduleItems;
			}
			set
			{
				_quotationScheduleItems = value;
			}
		}
		/// <summary>
		/// Sets the button visibilities.
		/// </summary>
		public void SetButtonVisibilities()
		{
			try
			{
				// State values are compared as exact lowercase strings; a state outside this set
				// leaves every action flag false, and a null State throws partway through, leaving
				// the earlier flags set.
				ShowConfirmSale = Item.State.Equals("draft") || Item.State.Equals("sent");
				// An invoice can be created only for a confirmed sale that still has something to
				// invoice.
				CreateInvoice = Item.State.Equals("sale") && Item.InvoiceStatus == "to invoice";
				ShowPrint = Item.State.Equals("draft") || Item.State.Equals("sent")
				   || Item.State.Equals("sale");
				ShowCancel = Item.State.Equals("draft") || Item.State.Equals("sent")
				   || Item.State.Equals("sale");
				// Only a cancelled quotation can be reset to a quotation.
				ShowSetToQuotation = Item.State.Equals("cancel");
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
		/// <summary>
		/// Gets the followers.
		/// </summary>
		public void GetFollowers()
		{
			try
			{
				// Only followers whose RefId matches the current quotation are kept, so Item must
				// be set before this runs.
				quotationFollowerItems = DataManager<QuotationFollowerModel>.Instance.GetAll().Where(x => x.RefId == this.Item.Id).ToList();
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
		/// <summary>
		/// Gets the messages.
		/// </summary>
		public void GetMessages()
		{
			try
			{
				// Messages are shown newest first.
				_quotationMessageItems = DataManager<QuotationMessageModel>.Instance.GetAll().Where(x => x.RefId == this.Item.Id).OrderByDescending(x => x.CreateDate).ToList();
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
		/// <summary>
		/// Gets the schedule.
		/// </summary>
		public void GetSchedule()
		{
			try
			{
				// Activities are stored as lead schedules and filtered by the quotation id, newest
				// first.
				_quotationScheduleItems = DataManager<LeadScheduleModel>.Instance.GetAll().Where(x => x.RefId == this.Item.Id).OrderByDescending(x => x.CreateDate).ToList();
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
		public async Task LoadApiAsync()
		{
			try
			{
				//3 Check is online or not
				bool isOnline = ConnectivityHelper.IsNetworkAvailable();
				if (!isOnline)
					return;
				using (var objService = new QuotationService())
				{
					//4 call quotationService
					var value = await objService.GetQuotationByIdService(RefId);
					//5 value null return
					if (value == null)
						return;
					//6 Check if Succesfull then assignd values to quotation
					if (value.Result != null && value.Status == StatusType.Success)
					{
						// Assigning through the property, not the field, is what triggers the
						// button flag update.
						Item = value.Result;
					}
					else
					{
						// On a failed response the current Item is kept and only the server
						// message is shown.
						NotifierHelper.ShowAlert(value.Message);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
		public async Task LoadMessageAsync()
		{
			try
			{
				//3 Check is online or not
				bool isOnline = ConnectivityHelper.IsNetworkAvailable();
				if (!isOnline)
					return;
				using (var objService = new QuotationService())
				{
					//4 call QuotationService
					var value = await objService.GetQuotationMessageByMessageIds(this.Item.Id, Item.MessageIds.ToArray());
					//5 value null return
					if (value == null)
						return;
					//6 Check if Succesfull then refresh messages
					if (value.Status == StatusType.Success)
					{
						//getting local copy saved data after refresh
						GetMessages();
					}
					else if (!value.Message.IsEmpty())
					{
						NotifierHelper.ShowAlert(value.Message);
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
				//3 Check is online or not
				bool isOnline = ConnectivityHelper.IsNetworkAvailable();
				if (!isOnline)
					return;
				using (var objService = new LeadService())
				{
					//4 call LeadService
					var value = await objService.GetLeadsSchedulesByIds(this.Item.Id, Item.ActivityIds.ToArray());
					//5 value null return
					if (value == null)
						return;
					//6 Check if Succesfull then refresh schedules
					if (value.Status == StatusType.Success && value.Result != null)
					{
						//getting local copy saved data after refresh
						GetSchedule();
					}
					else if (!value.Message.IsEmpty())
					{
						NotifierHelper.ShowAlert(value.Message);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
		/// <summary>
		/// Loads the followers asynchronous.
		/// </summary>
		public async Task LoadFollowerAsync()
		{
			try
			{
				//3 Check is online or not
				bool isOnline = ConnectivityHelper.IsNetworkAvailable();
				if (!isOnline)
					return;
				using (var objService = new QuotationService())
				{
					//4 call QuotationService
					var value = await objService.GetQuotationFollowers(this.Item.Id, Item.MessageFollowerIds.ToArray());
					//5 value null return
					if (value == null)
						return;
					//6 Check if Succesfull then refresh followers
					if (value.Status == StatusType.Success && value.Result != null)
					{
						//getting local copy saved data after refresh
						GetFollowers();
					}
					else if (!value.Message.IsEmpty())
					{
						NotifierHelper.ShowAlert(value.Message);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
		/// <summary>
		/// Api the call to un follow quotation.
		/// </summary>
		public async Task<bool> UnFollowQuotationAsync(int userId)
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			try
			{
				//2 Check internet connection
				//3 Check is online or not
				bool isOnline = ConnectivityHelper.IsNetworkAvailable();
				if (!isOnline)
				{
					tcs.SetResult(false);
					return false;
				}
				LoadingIndicator.Show();
				using (var objService = new QuotationService())
				{
					var value = await objService.QuotationDeleteFollower(this.Item.Id, userId);
					//5 value null return
					if (value == null)
					{
						// Returns without completing the task source; this is safe only because
						// the method returns here directly.
						return false;
					}
					else if (value.Status == StatusType.Success)
					{
						//getting local copy saved data after refresh
						GetFollowers();
						tcs.SetResult(true);
						return true;
					}
					tcs.SetResult(false);
					if (!value.Message.IsEmpty())
					{
						NotifierHelper.ShowAlert(value.Message);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
				return false;
			}
			finally
			{
				// Runs on every exit, including the offline return where the indicator was never
				// shown.
				LoadingIndicator.Dismiss();
			}
			return await tcs.Task;
		}
		/// <summary>
		/// Api the call to follow quotation.
		/// </summary>
		public async Task<bool> FollowQuotationAsync(int followerId)
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			try
			{
				//2 Check internet connection
				//3 Check is online or not
				bool isOnline = ConnectivityHelper.IsNetworkAvailable();
				if (!isOnline)
				{
					tcs.SetResult(false);
					return false;
				}
				LoadingIndicator.Show();
				using (var objService = new QuotationService())
				{
					var value = await objService.QuotationCreateFollower(this.Item.Id, new[] { followerId });
					//5 value null return
					if (value == null)
					{
						return false;
					}
					else if (value.Status == StatusType.Success && value.Result)
					{
						//getting local copy saved data after refresh
						GetFollowers();
						tcs.SetResult(true);
						return true;
					}
					tcs.SetResult(false);
					if (!value.Message.IsEmpty())
					{
						NotifierHelper.ShowAlert(value.Message);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
				return false;
			}
			finally
			{
				LoadingIndicator.Dismiss();
			}
			return await tcs.Task;
		}
		/// <summary>
		/// Api the call to Delete Quotation.
		/// </summary>
		public async Task<bool> DeleteQuotationAsync()
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			try
			{
				// The task completes only inside the dialog callback, so this method does not
				// return until the user answers; "No" and an offline device both yield false.
				NotifierHelper.ShowAlertWithTwoButton(LocalizeStrings.LocalizationResources.DeleteQuotationAlert, LocalizeStrings.LocalizationResources.Yes, LocalizeStrings.LocalizationResources.No, async obj =>
				{
					if (obj)
					{
						//2 Check internet connection
						//3 Check is online or not
						bool isOnline = ConnectivityHelper.IsNetworkAvailable();
						if (!isOnline)
						{
							tcs.SetResult(false);
							return;
						}
						LoadingIndicator.Show();
						try
						{
						using (var objService = new QuotationService())
						{
							var value = await objService.DeleteQuotation(this.Item.Id);
							// The indicator is dismissed as soon as the call returns, before the
							// result is checked, so alerts appear without it.
							LoadingIndicator.Dismiss();
							//5 value null return
							if (value == null)
							{
								tcs.SetResult(false);
								return;
							}
							else if (value.Status == StatusType.Success && value.Result)
							{
								tcs.SetResult(true);
								return;
							}
							tcs.SetResult(false);
							if (!value.Message.IsEmpty())
							{
								NotifierHelper.ShowAlert(value.Message);
							}
						}
						}
						catch (Exception ex)
						{
							ex.LogException();
							LoadingIndicator.Dismiss();
							tcs.TrySetResult(false);
						}
					}
					else
					{
						tcs.SetResult(false);
					}
				});
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
			return await tcs.Task;
		}
		/// <summary>
		/// Call to Feedback Schedule API.
		/// </summary>
		public async Task<bool> ScheduleFeedbackApiAsync(int scheduleid, string feedback)
		{
			try
			{
				//2 Check internet connection
				//3 Check is online or not
				bool isOnline = ConnectivityHelper.IsNetworkAvailable();
				if (!isOnline)
				{
					return false;
				}
				LoadingIndicator.Show();
				using (var objService = new LeadService())
				{
					// Only a success status counts as success; a failed one shows its message.
					var value = await objService.ActionFeedbackScheduleActivity(Item.Id, scheduleid, feedback);
					LoadingIndicator.Dismiss();
					//5 value null return
					if (value == null)
					{
					}
					else if (value.Status == StatusType.Success)
					{
						return true;
					}
					else if (!value.Message.IsEmpty())
					{
						NotifierHelper.ShowAlert(value.Message);
					}
				}
			}
			catch (Exception ex)
			{
				// Dismissed here as well, because an exception skips the dismissal after the call.
				LoadingIndicator.Dismiss();
				ex.LogException();
			}
			return false;
		}
		/// <summary>
		/// Call to Cancel Schedule API.
		/// </summary>
		public async Task<bool> ScheduleCancelApiAsync(int scheduleid)
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			try
			{
				// As with deletion, the result comes from the dialog callback, so the caller waits
				// for the user's answer before anything is sent.
				NotifierHelper.ShowAlertWithTwoButton(LocalizeStrings.LocalizationResources.CancelSchedule, LocalizeStrings.LocalizationResources.Yes, LocalizeStrings.LocalizationResources.No, async obj =>
				{
					if (obj)
					{
						//2 Check internet connection
						//3 Check is online or not
						bool isOnline = ConnectivityHelper.IsNetworkAvailable();
						if (!isOnline)
						{
							tcs.SetResult(false);
							return;
						}
						LoadingIndicator.Show();
						try
						{
						using (var objService = new LeadService())
						{
							var value = await objService.CancelScheduleActivity(scheduleid);
							LoadingIndicator.Dismiss();
							//5 value null return
							if (value == null)
							{
								tcs.SetResult(false);
								return;
							}
							else if (value.Status == StatusType.Success && value.Result)
							{
								tcs.SetResult(true);
								return;
							}
							tcs.SetResult(false);
							if (!value.Message.IsEmpty())
							{
								NotifierHelper.ShowAlert(value.Message);
							}
						}
						}
						catch (Exception ex)
						{
							ex.LogException();
							LoadingIndicator.Dismiss();
							tcs.TrySetResult(false);
						}
					}
					else
					{
						tcs.SetResult(false);
					}
				});
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
			return await tcs.Task;
		}
		/// <summary>
		/// Api the call to send messgae.
		/// </summary>
		public async Task<bool> SendMessage(string message)
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			try
			{
				//2 Check internet connection
				//3 Check is online or not
				bool isOnline = ConnectivityHelper.IsNetworkAvailable();
				if (!isOnline)
				{
					tcs.SetResult(false);
					return false;
				}
				LoadingIndicator.Show();
				using (var objService = new QuotationService())
				{
					List<int> lstAttachmentIds = new List<int>();
					// Attachments are uploaded one at a time before the message, and their ids are
					// passed in upload order so the message refers to them.
					if (MessageAttachments?.Count > 0)
					{
						foreach (var mitem in MessageAttachments)
						{
							var rmsg = await objService.UploadAttachment(Item.Id, mitem.FileName, mitem.ImageData);
							// The upload result is added only after a successful upload.
							if (rmsg == null || rmsg.Status != StatusType.Success)
							{
								LoadingIndicator.Dismiss();
								NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.SomethingWentWrong);
								tcs.SetResult(false);
								return false;
							}
							lstAttachmentIds.Add(rmsg.Result);
						}
					}
					var value = await objService.QuotationSendMessage(Item.Id, message, lstAttachmentIds.ToArray());
					LoadingIndicator.Dismiss();
					//5 value null return
					if (value == null)
					{
						tcs.SetResult(false);
					}
					else if (value.Status == StatusType.Success)
					{
						//getting local copy saved data after refresh
						GetMessages();
						tcs.SetResult(true);
						return true;
					}
					else
					{
						if (!value.Message.IsEmpty())
						{
							NotifierHelper.ShowAlert(value.Message);
						}
						tcs.SetResult(false);
					}
				}
			}
			catch (Exception ex)
			{
				// Completes the task so it is never left pending, then returns directly.
				tcs.SetResult(false);
				LoadingIndicator.Dismiss();
				ex.LogException();
				return false;
			}
			return await tcs.Task;
		}
		/// <summary>
		/// Api the call to create a follower by name and email.
		/// </summary>
		public async Task<UserSearchModel> CreateFollowerBySearchAsync(string name, string email)
		{
			try
			{
				// The email is checked before the network, so an invalid address is reported even
				// when offline.
				if (!email.EmailIsValid())
				{
					NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.InvalidEmail);
					return null;
				}
				//2 Check internet connection
				//3 Check is online or not
				bool isOnline = ConnectivityHelper.IsNetworkAvailable();
				if (!isOnline)
				{
					return null;
				}
				LoadingIndicator.Show();
				using (var objService = new UserService())
				{
					var value = await objService.AddUserSearchByName(name, email);
					LoadingIndicator.Dismiss();
					//5 value null return
					if (value != null && value.Status == StatusType.Success && value.Result != null)
					{
						// Null means offline, a failed call or an exception; callers must treat
						// null as "not created".
						return value.Result;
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
		/// Api the call to get user search by name.
		/// </summary>
		public async Task<List<UserSearchModel>> GetUserSearchAsync(string name)
		{
			try
			{
				//3 Check is online or not
				bool isOnline = ConnectivityHelper.IsNetworkAvailable();
				if (!isOnline)
				{
					// Null here stands for offline or failure, not for an empty search result.
					return null;
				}
				using (var objService = new UserService())
				{
					var value = await objService.GetUserSearchByName(name);
					//5 value null return
					if (value != null && value.Status == StatusType.Success && value.Result != null)
					{
						return value.Result;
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
		/// Print Quotation.
		/// </summary>
		public async Task<bool> PrintQuotation(string filepath = "")
		{
			try
			{
				//2 Check internet connection
				//3 Check is online or not
				bool isOnline = ConnectivityHelper.IsNetworkAvailable();
				if (!isOnline)
				{
					return false;
				}
				LoadingIndicator.Show();
				using (var objService = new QuotationService())
				{
					var value = await objService.DownloadPrintQuotation(Item.Id, filepath);
					LoadingIndicator.Dismiss();
					// A false or missing result shows a generic alert, because the server message
					// is not used.
					if (value != null && value.Result)
					{
						return true;
					}
					else
					{
						NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.SomethingWentWrong);
						return false;
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
				LoadingIndicator.Dismiss();
			}
			return false;
		}
		/// <summary>
		/// API Call to confirm sale; true only when the server confirmed it, else its message is
		/// shown.
		/// </summary>
		public async Task<bool> ConfirmSaleApi()
		{
			bool isConfirmed = false;
			try
			{
				//2 Check internet connection
				//3 Check is online or not
				bool isOnline = ConnectivityHelper.IsNetworkAvailable();
				if (!isOnline)
					return false;
				LoadingIndicator.Show();
				using (var objService = new QuotationService())
				{
					//4 call quotation service
					var value = await objService.ConfirmSaleApi(Item.Id);
					isConfirmed = value?.Status == StatusType.Success;
					if (!isConfirmed && value != null && !value.Message.IsEmpty())
						NotifierHelper.ShowAlert(value.Message);
					// Reassigning Item through the reload also recomputes the button flags for the
					// new state.
					await LoadApiAsync();
				}
				// Not reached if an exception is thrown, so the catch dismisses the indicator too.
				LoadingIndicator.Dismiss();
			}
			catch (Exception ex)
			{
				ex.LogException();
				LoadingIndicator.Dismiss();
			}
			return isConfirmed;
		}
		/// <summary>
		/// API call for cancel
		/// </summary>
		public async Task CancelApi()
		{
			try
			{
				//2 Check internet connection
				//3 Check is online or not
				bool isOnline = ConnectivityHelper.IsNetworkAvailable();
				if (!isOnline)
					return;
				LoadingIndicator.Show();
				using (var objService = new QuotationService())
				{
					//4 call quotation service
					var value = await objService.CancelApi(Item.Id);
					if (value != null && value.Status != StatusType.Success && !value.Message.IsEmpty())
						NotifierHelper.ShowAlert(value.Message);
					await LoadApiAsync();
				}
				LoadingIndicator.Dismiss();
			}
			catch (Exception ex)
			{
				ex.LogException();
				LoadingIndicator.Dismiss();
			}
		}
		/// <summary>
		/// API call for set to quotation
		/// </summary>
		public async Task SetToQuotationApi()
		{
			try
			{
				//2 Check internet connection
				//3 Check is online or not
				bool isOnline = ConnectivityHelper.IsNetworkAvailable();
				if (!isOnline)
					return;
				LoadingIndicator.Show();
				using (var objService = new QuotationService())
				{
					//4 call quotation service
					var value = await objService.SetToQuotationApi(Item.Id);
					if (value != null && value.Status != StatusType.Success && !value.Message.IsEmpty())
						NotifierHelper.ShowAlert(value.Message);
					await LoadApiAsync();
				}
				LoadingIndicator.Dismiss();
			}
			catch (Exception ex)
			{
				ex.LogException();
				LoadingIndicator.Dismiss();
			}
		}
	}
}
