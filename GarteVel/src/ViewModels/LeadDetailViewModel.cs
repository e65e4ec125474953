/*
 * Shows and edits one lead, found by the RefId it inherits, with its messages, followers and
 * schedule entries. Each list is read lazily from the local DataManager store the first time it is
 * read. The Load...Async methods ask LeadService for records when the network is up and, on
 * success, re-read matching rows from the local store rather than using the response body. The
 * write methods mostly show a loading indicator, pass non-empty server messages to an alert, and
 * log exceptions instead of rethrowing. Item must resolve to a lead before any method that reads
 * Item.Id, or that method throws and the exception is only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
	public class PickingPolicyModel
	{
		public string Key { get; set; }
		public string Value { get; set; }
		public bool isSelected { get; set; }
		public int id { get; set; }
	}

	public class LeadDetailViewModel : BaseViewModel
	{
		/// <summary>
		/// The attachment list starts empty rather than null, so SendMessage can loop over it at
		/// once; ActivityItems starts with the locally stored types until LoadActivityApiAsync
		/// replaces them.
		/// </summary>
		public LeadDetailViewModel()
		{
			MessageAttachments = new List<MessageAttachmentModel>();
			ActivityItems = DataManager<ActivityTypesModel>.Instance.GetAll();
		}

		public List<MessageAttachmentModel> MessageAttachments { get; set; }

		/// <summary>
		/// Null means the lead has not been looked up yet, or the last lookup found no lead.
		/// </summary>
		LeadModel _item { get; set; }

		/// <summary>
		/// The first read finds the stored lead whose Id equals RefId and caches it. If none
		/// matches, the field stays null and each later read searches again. LoadLeadAsync and
		/// GetItem replace the cached lead through the setter.
		/// </summary>
		public LeadModel Item
		{
			get
			{
				if (_item == null)
				{
					_item = DataManager<LeadModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
				}

				return _item;
			}
			set { _item = value; }
		}

		List<LeadMessageModel> _leadMessageItems { get; set; }

		/// <summary>
		/// The first read runs GetMessages; if that fails, for example because Item is null, the
		/// field stays null, this returns null and the next read tries again.
		/// </summary>
		public List<LeadMessageModel> LeadMessageItems
		{
			get
			{
				if (_leadMessageItems == null)
				{
					GetMessages();
				}

				return _leadMessageItems;
			}
			set { _leadMessageItems = value; }
		}

		List<LeadFollowerModel> _leadFollowerItems { get; set; }

		/// <summary>
		/// Filters on RefId itself, so it works before Item is loaded, while GetFollowers filters
		/// on Item.Id.
		/// </summary>
		public List<LeadFollowerModel> LeadFollowerItems
		{
			get
			{
				if (_leadFollowerItems == null)
				{
					_leadFollowerItems =
						DataManager<LeadFollowerModel>.Instance.GetAll().Where(x => x.RefId == RefId).ToList();
				}

				return _leadFollowerItems;
			}
			set { _leadFollowerItems = value; }
		}

		List<LeadScheduleModel> _leadScheduleItems { get; set; }

		/// <summary>
		/// Works like LeadMessageItems: GetSchedule fills the field, and a failed load leaves null
		/// for the next read to retry.
		/// </summary>
		public List<LeadScheduleModel> LeadScheduleItems
		{
			get
			{
				if (_leadScheduleItems == null)
				{
					GetSchedule();
				}

				return _leadScheduleItems;
			}
			set { _leadScheduleItems = value; }
		}

		/// <summary>
		/// Forces a new lookup of the lead in the local store, so Item shows what the store holds
		/// after a server call.
		/// </summary>
		public void GetItem()
		{
			try
			{
				Item = DataManager<LeadModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		/// <summary>
		/// Goes through the property setter; if Item is null the exception is logged and the
		/// previous list stays.
		/// </summary>
		public void GetFollowers()
		{
			try
			{
				LeadFollowerItems = DataManager<LeadFollowerModel>.Instance.GetAll().Where(x => x.RefId == Item.Id)
					.ToList();
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		/// <summary>
		/// Writes the field directly and sorts newest first by CreateDate.
		/// </summary>
		public void GetMessages()
		{
			try
			{
				_leadMessageItems = DataManager<LeadMessageModel>.Instance.GetAll().Where(x => x.RefId == Item.Id)
					.OrderByDescending(x => x.CreateDate).ToList();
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
				_leadScheduleItems = DataManager<LeadScheduleModel>.Instance.GetAll().Where(x => x.RefId == Item.Id)
					.OrderByDescending(x => x.CreateDate).ToList();
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		/// <summary>
		/// Replaces Item only when the server returns success with a lead; when offline or on
		/// failure the cached lead stays as it was, with no alert.
		/// </summary>
		public async Task LoadLeadAsync()
		{
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
					return;

				using (LeadService objService = new LeadService())
				{
					var objResult = await objService.GetLeadById(this.RefId);
					if (objResult != null && objResult.Status == StatusType.Success && objResult.Result != null)
					{
						this.Item = objResult.Result;
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		/// <summary>
		/// Sends the lead id with the message ids it already holds; on success the list is rebuilt
		/// from the local store, otherwise any non-empty server message is shown.
		/// </summary>
		public async Task LoadMessageAsync()
		{
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
					return;

				using (LeadService objService = new LeadService())
				{
					var objResult = await objService.GetLeadMessageByMessageIds(Item.Id, Item.MessageIds.ToArray());
					if (objResult != null)
					{
						if (objResult.Status == StatusType.Success)
						{
							GetMessages();
						}
						else if (!objResult.Message.IsEmpty())
						{
							NotifierHelper.ShowAlert(objResult.Message);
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
		/// Unlike LoadMessageAsync, success also needs a non-null Result; a success with a null
		/// Result falls to the alert branch.
		/// </summary>
		public async Task LoadFollowerAsync()
		{
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
					return;

				using (LeadService objService = new LeadService())
				{
					var objResult = await objService.GetLeadFollowers(Item.Id, Item.MessageFollowerIds.ToArray());
					if (objResult != null)
					{
						if (objResult.Status == StatusType.Success && objResult.Result != null)
						{
							GetFollowers();
						}
						else if (!objResult.Message.IsEmpty())
						{
							NotifierHelper.ShowAlert(objResult.Message);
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
		/// Asks for the lead's schedule entries by its ActivityIds, then rebuilds the list from the
		/// local store on success.
		/// </summary>
		public async Task LoadScheduleAsync()
		{
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
					return;

				using (LeadService objService = new LeadService())
				{
					var objResult = await objService.GetLeadsSchedulesByIds(Item.Id, Item.ActivityIds.ToArray());
					if (objResult != null)
					{
						if (objResult.Status == StatusType.Success && objResult.Result != null)
						{
							GetSchedule();
						}
						else if (!objResult.Message.IsEmpty())
						{
							NotifierHelper.ShowAlert(objResult.Message);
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
		/// The TaskCompletionSource carries the answer out of the nested branches; the final
		/// TrySetResult(false) covers every path that set nothing.
		/// </summary>
		public async Task<bool> UnFollowLeadAsync(int userId)
		{
			var tcs = new TaskCompletionSource<bool>();
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
				{
					tcs.SetResult(false);
					return await tcs.Task;
				}

				LoadingIndicator.Show("Loading...");

				using (LeadService objService = new LeadService())
				{
					// Success here depends only on Status, not on Result, unlike FollowLeadAsync.
					var objResult = await objService.LeadDeleteFollower(Item.Id, userId);
					if (objResult != null)
					{
						if (objResult.Status == StatusType.Success)
						{
							// The lead is reloaded before its followers, so both reflect the store
							// after the server call.
							GetItem();
							GetFollowers();
							tcs.SetResult(true);
						}
						else
						{
							tcs.SetResult(false);
							if (!objResult.Message.IsEmpty())
							{
								NotifierHelper.ShowAlert(objResult.Message);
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

			// No effect if a branch already set the result: after a success the task stays true,
			// while a null response or a caught exception yields false.
			tcs.TrySetResult(false);
			return await tcs.Task;
		}

		/// <summary>
		/// Sends the single follower as a one-element array; success needs both a success status
		/// and a true Result.
		/// </summary>
		public async Task<bool> FollowLeadAsync(int followerId)
		{
			var tcs = new TaskCompletionSource<bool>();
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
				{
					tcs.SetResult(false);
					return await tcs.Task;
				}

				LoadingIndicator.Show("Loading...");

				using (LeadService objService = new LeadService())
				{
					var objResult = await objService.LeadCreateFollower(Item.Id, new int[] { followerId });
					if (objResult != null)
					{
						if (objResult.Status == StatusType.Success && objResult.Result)
						{
							GetItem();
							GetFollowers();
							tcs.SetResult(true);
						}
						else
						{
							tcs.SetResult(false);
							if (!objResult.Message.IsEmpty())
							{
								NotifierHelper.ShowAlert(objResult.Message);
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

		public async Task<bool> DeleteLeadAsync()
		{
			var tcs = new TaskCompletionSource<bool>();
			try
			{
				// The dialog returns immediately, and tcs is completed inside the callback. The
				// awaited task therefore finishes only once the user answers and any request
				// finishes.
				NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.DeleteLeadAlert,
					LocalizationResources.Yes, LocalizationResources.No,
					async obj =>
					{
						// A "No" answer sends no request and ends the task with false.
						if (obj)
						{
							if (!ConnectivityHelper.IsNetworkAvailable())
							{
								tcs.SetResult(false);
							}
							else
							{
								LoadingIndicator.Show("Loading...");

								try
								{
								using (LeadService objService = new LeadService())
								{
									var objResult = await objService.DeleteLead(Item.Id);
									LoadingIndicator.Dismiss();

									if (objResult != null)
									{
										if (objResult.Status == StatusType.Success && objResult.Result)
										{
											tcs.SetResult(true);
											// Returns early so that the TrySetResult below is not
											// reached on success.
											return;
										}
										else
										{
											tcs.SetResult(false);
											if (!objResult.Message.IsEmpty())
											{
												NotifierHelper.ShowAlert(objResult.Message);
											}
										}
									}
								}
								}
								catch (Exception ex)
								{
									LoadingIndicator.Dismiss();
									ex.LogException();
								}
								// Covers a null response and any caught exception; it does nothing
								// when the result was already set to false.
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
		/// Uploads each attachment in list order and collects the ids the server returns, then
		/// sends the message with them. For example, two files uploaded as 11 and 12 give
		/// LeadSendMessage the array [11, 12]; with no attachments it gets an empty array.
		/// </summary>
		public async Task<bool> SendMessage(string message)
		{
			var tcs = new TaskCompletionSource<bool>();
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
				{
					tcs.SetResult(false);
					return await tcs.Task;
				}

				LoadingIndicator.Show("Loading...");

				using (LeadService objService = new LeadService())
				{
					List<int> lstAttachmentIds = new List<int>();

					if (MessageAttachments?.Count > 0)
					{
						foreach (var objFile in MessageAttachments)
						{
							var objFileResult =
								await objService.UploadAttachment(Item.Id, objFile.FileName, objFile.ImageData);
							// A failed upload ends the send, and the message is not sent.
							if (objFileResult.Status != StatusType.Success)
							{
								LoadingIndicator.Dismiss();
								tcs.SetResult(false);
								return await tcs.Task;
							}
							lstAttachmentIds.Add(objFileResult.Result);
						}
					}

					var objResult =
						await objService.LeadSendMessage(Item.Id, message, lstAttachmentIds.ToArray());
					LoadingIndicator.Dismiss();

					// A null response skips both branches and leaves the result to the
					// TrySetResult at the end.
					if (objResult != null)
					{
						if (objResult.Status == StatusType.Success)
						{
							GetMessages();

							tcs.SetResult(true);
						}
						else
						{
							if (!objResult.Message.IsEmpty())
							{
								NotifierHelper.ShowAlert(objResult.Message);
							}

							tcs.SetResult(false);
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoadingIndicator.Dismiss();
				tcs.SetResult(false);
				ex.LogException();
			}

			// Only sets false when nothing else did, such as after a null response.
			tcs.TrySetResult(false);
			return await tcs.Task;
		}

		/// <summary>
		/// The email is checked before the network, so an invalid address raises an alert even when
		/// offline. Returns the added user, or null on any failure.
		/// </summary>
		public async Task<UserSearchModel> CreateFollowerBySearchAsync(string name, string email)
		{
			try
			{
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
					var objResult = await objService.AddUserSearchByName(name, email);
					// Dismissed right after the call. If the call throws, the catch
					// dismisses it.
					LoadingIndicator.Dismiss();
					if (objResult != null && objResult.Status == StatusType.Success && objResult.Result != null)
					{
						return objResult.Result;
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
		/// Shows no loading indicator. Returns null, not an empty list, when offline or when the
		/// search fails.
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
					var objResult = await objService.GetUserSearchByName(name);
					if (objResult != null && objResult.Status == StatusType.Success && objResult.Result != null)
					{
						return objResult.Result;
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}

			return null;
		}


		// Leads Schedule Api

		public async Task<bool> ScheduleFeedbackApiAsync(int scheduleid, string feedback)
		{

			try
			{
				// Returns before the indicator is shown, so there is nothing to dismiss.
				if (!ConnectivityHelper.IsNetworkAvailable())
				{
					return false;
				}
				
				LoadingIndicator.Show("Loading...");
				using (LeadService objService = new LeadService())
				{
					
                    // Sends the lead id, the schedule id and the feedback text; a failed status
                    // raises no alert, and the caller only sees false.
                    var objResult = await objService.ActionFeedbackScheduleActivity(Item.Id,scheduleid,feedback);
					LoadingIndicator.Dismiss();

						// Only a success status counts as success.
						if (objResult != null && objResult.Status == StatusType.Success)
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


		public async Task<bool> ScheduleCancelApiAsync(int scheduleid)
		{
			var tcs = new TaskCompletionSource<bool>();
			try
			{
				// Like DeleteLeadAsync, the returned task completes from the dialog callback after
				// the user answers.
				NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.CancelSchedule,
					LocalizationResources.Yes, LocalizationResources.No,
					async obj =>
					{
						if (obj)
						{
							if (!ConnectivityHelper.IsNetworkAvailable())
							{
								tcs.SetResult(false);
							}
							else
							{
								LoadingIndicator.Show("Loading...");

								using (LeadService objService = new LeadService())
								{
									// Only the schedule id is sent here, not the lead id.
									var objResult = await objService.CancelScheduleActivity(scheduleid);
									LoadingIndicator.Dismiss();

									if (objResult != null)
									{
										if (objResult.Status == StatusType.Success && objResult.Result)
										{
											tcs.SetResult(true);
											// A confirmed success returns at once, since the
											// result is already true.
											return;
										}
										else
										{
											tcs.SetResult(false);
											if (!objResult.Message.IsEmpty())
											{
												NotifierHelper.ShowAlert(objResult.Message);
											}
										}
									}
								}
							}
						}
						else
						{
							// A "No" answer completes the task with false without calling the
							// server.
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

		#region Priority Settings
		/// <summary>
		/// On success nothing is reloaded from the local store, so Item keeps whatever it held
		/// before.
		/// </summary>
		public async Task<bool> SetPriorityAsync(int priority)
		{
			var tcs = new TaskCompletionSource<bool>();
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
				{
					tcs.SetResult(false);
					return await tcs.Task;
				}

				LoadingIndicator.Show("Loading...");

				using (LeadService objService = new LeadService())
				{
					var objResult = await objService.SetLeadPriority(Item.Id, priority);
					if (objResult != null)
					{
						if (objResult.Status == StatusType.Success && objResult.Result)
						{
							tcs.SetResult(true);
						}
						else
						{
							tcs.SetResult(false);
							if (!objResult.Message.IsEmpty())
							{
								NotifierHelper.ShowAlert(objResult.Message);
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

			// No effect after either branch set a value; it turns a null response or a caught
			// exception into false.
			tcs.TrySetResult(false);
			return await tcs.Task;
		}


		#endregion

		#region Activity Settings 

		/// <summary>
		/// A public field, not a property; the constructor fills it from the local store and
		/// LoadActivityApiAsync may replace it.
		/// </summary>
		public List<ActivityTypesModel> ActivityItems;


		/// <summary>
		/// Searches with empty text and the given id; the local list is replaced only on success
		/// with a non-null result.
		/// </summary>
		public async Task LoadActivityApiAsync(int resmodelId)
		{
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
					return;

				using (LeadService objUserService = new LeadService())
				{
					var objResult = await objUserService.GetActivitySearchByName("", resmodelId);

					if (objResult != null)
					{
						if (objResult.Result != null && objResult.Status == StatusType.Success)
						{
							ActivityItems = objResult.Result;
                        }
						else
							NotifierHelper.ShowAlert(objResult.Message);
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
