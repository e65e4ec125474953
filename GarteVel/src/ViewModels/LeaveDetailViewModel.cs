/*
 * Drives a leave-detail screen: it reads the leave, its messages and its followers from
 * DataManager stores keyed by RefId, and refreshes or changes them through LeaveService and
 * UserService calls. Lazy getters fill each list from the store on first read, while the Load and
 * action methods call the service and then re-read the store or the item. Button flags are derived
 * from the item's state by SetButtonStatus whenever the item is reloaded. Each network method
 * checks connectivity first, logs exceptions rather than rethrowing them, and reports failure as
 * false or null.
 */
using GarteVel.Services;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarteVel.ViewModels
{
	public class LeaveDetailViewModel : BaseViewModel
	{
		#region Constructors

		public LeaveDetailViewModel()
		{
			MessageAttachments = new List<MessageAttachmentModel>();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Files to upload with the next SendMessage call. The constructor sets this to an empty
		/// list, so the loop there is skipped when nothing was added.
		/// </summary>
		public List<MessageAttachmentModel> MessageAttachments { get; set; }

		public LeaveModel _item { get; set; }

		/// <summary>
		/// On first read this looks up the stored leave whose Id equals RefId and caches it. Later
		/// reads return the cached value until the setter, GetItem or a reload replaces it. If no
		/// stored leave matches, the getter stays null and searches again on the next read.
		/// </summary>
		public LeaveModel Item
		{
			get
			{
				if (_item == null)
				{
					_item = DataManager<LeaveModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
				}
				return _item;
			}
			set
			{
				_item = value;
			}
		}

		public List<LeaveMessageModel> _leaveMessageItems { get; set; }

		/// <summary>
		/// On first read this fills the list through GetMessages. If that throws, for example
		/// because Item is null, the exception is logged and the getter returns null.
		/// </summary>
		public List<LeaveMessageModel> LeaveMessageItems
		{
			get
			{
				if (_leaveMessageItems == null)
				{
					GetMessages();
				}
				return _leaveMessageItems;
			}
			set
			{
				_leaveMessageItems = value;
			}
		}

		public List<LeaveFollowerModel> _leaveFollowerItems { get; set; }

		/// <summary>
		/// Filters stored followers by RefId on first read. GetFollowers and LoadFollowerAsync
		/// filter by Item.Id instead.
		/// </summary>
		public List<LeaveFollowerModel> LeaveFollowerItems
		{
			get
			{
				if (_leaveFollowerItems == null)
				{
					_leaveFollowerItems = DataManager<LeaveFollowerModel>.Instance.GetAll().Where(x => x.RefId == RefId).ToList();
				}
				return _leaveFollowerItems;
			}
			set
			{
				_leaveFollowerItems = value;
			}
		}

		public bool ShowResetButton { get; set; }
		public bool ShowConfirmButton { get; set; }
		public bool ShowDeleteButton { get; set; }
		#endregion

		#region Methods

		/// <summary>
		/// Re-reads the leave from the store even when one is cached, then recomputes the button
		/// flags, so it is the refresh step used after a follow change.
		/// </summary>
		public void GetItem()
		{
			try
			{
				Item = DataManager<LeaveModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
				
				SetButtonStatus();
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		/// <summary>
		/// When Item is null the three flags keep their previous values. A null State throws inside
		/// Equals, and that exception is logged here.
		/// </summary>
		private void SetButtonStatus()
		{
			try
			{
				if (Item != null)
				{
					// Confirm shows only for "draft". Reset shows unless the state is "refuse" and
					// CanReset is false; for example, state "confirm" shows it, while "refuse"
					// with CanReset false hides it.
					ShowConfirmButton = Item.State.Equals("draft");
					ShowDeleteButton = true;
					ShowResetButton = Item.CanReset || !Item.State.Equals("refuse");
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		public void GetFollowers()
		{
			try
			{
				LeaveFollowerItems = DataManager<LeaveFollowerModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).ToList();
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
				// Newest messages come first because of the descending CreateDate sort. Assigning
				// the backing field directly avoids re-entering the LeaveMessageItems getter.
				_leaveMessageItems = DataManager<LeaveMessageModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).OrderByDescending(x => x.CreateDate).ToList();
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		public async Task LoadLeaveAsync()
		{
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable(showMsg: true)) return;
				using (var objService = new LeaveService())
				{
					var result = await objService.GetLeaveById(RefId);
					if (result != null && result.Status == StatusType.Success && result.Result != null)
					{
						// The server copy replaces the cached item without going through the
						// store, and the flags are then recomputed from it.
						_item = result.Result;
						SetButtonStatus();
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
				if (!ConnectivityHelper.IsNetworkAvailable(showMsg: true)) return;

				using (var objService = new LeaveService())
				{
					// The request sends the ids from the item's MessageIds. On success the list is
					// rebuilt from the store rather than from the response payload.
					var result = await objService.GetLeaveMessageByMessageIds(Item.Id, Item.MessageIds.ToArray());
					if (result != null)
					{
						if (result.Status == StatusType.Success)
						{
							LeaveMessageItems = DataManager<LeaveMessageModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).OrderByDescending(x => x.CreateDate).ToList();
							return;
						}
						// An alert appears only on a non-success status with a non-empty message.
						// A null response is treated silently.
						if (!result.Message.IsEmpty())
							NotifierHelper.ShowAlert(result.Message);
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
				if (!ConnectivityHelper.IsNetworkAvailable(showMsg: true)) return;
				using (var objService = new LeaveService())
				{
					var result = await objService.GetLeaveFollowers(Item.Id, Item.MessageFollowerIds.ToArray());
					if (result != null)
					{
						// Unlike LoadMessageAsync, success also requires a non-null Result before
						// the store is re-read.
						if (result.Status == StatusType.Success && result.Result != null)
						{
							LeaveFollowerItems = DataManager<LeaveFollowerModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).ToList();
							return;
						}
						if (!result.Message.IsEmpty())
							NotifierHelper.ShowAlert(result.Message);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
		public async Task<bool> UnFollowLeaveAsync(int userId)
		{
			// The completion source carries the boolean outcome. Because the final line uses
			// TrySetResult, paths that already set a value keep it, and a null response or an
			// exception falls through to false.
			var tcs = new TaskCompletionSource<bool>();

			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable(showMsg: true))
				{
					tcs.SetResult(false);
					return await tcs.Task;
				}
				// The indicator is shown only after the connectivity check passes, and the finally
				// block dismisses it on every later path.
				LoadingIndicator.Show("Loading...");

				using (var objService = new LeaveService())
				{
					var result = await objService.LeaveDeleteFollower(Item.Id, userId);
					if (result != null)
					{
						if (result.Status == StatusType.Success)
						{
							// After success, GetItem refreshes the item and flags, and
							// GetFollowers refreshes the follower list.
							GetItem();
							GetFollowers();
							tcs.SetResult(true);
							return await tcs.Task;
						}
						tcs.SetResult(false);
						if (!result.Message.IsEmpty())
							NotifierHelper.ShowAlert(result.Message);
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

		public async Task<bool> FollowLeaveAsync(int followerId)
		{
			var tcs = new TaskCompletionSource<bool>();

			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable(showMsg: true))
				{
					tcs.SetResult(false);
					return await tcs.Task;
				}
				LoadingIndicator.Show("Loading...");

				using (var objService = new LeaveService())
				{
					var result = await objService.LeaveCreateFollower(Item.Id, new int[] { followerId });
					if (result != null)
					{
						// Success here needs both a Success status and a true Result. The id is
						// sent as a one-element array.
						if (result.Status == StatusType.Success && result.Result)
						{
							GetItem();
							GetFollowers();
							tcs.SetResult(true);
							return await tcs.Task;
						}

						tcs.SetResult(false);
						if (!result.Message.IsEmpty())
							NotifierHelper.ShowAlert(result.Message);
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

		public async Task<bool> DeleteLeaveAsync()
		{
			var tcs = new TaskCompletionSource<bool>();
			try
			{
				// The returned task completes only when the callback runs. Choosing No skips
				// straight to the final TrySetResult, which yields false.
				NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.DeleteLeaveAlert, LocalizationResources.Yes, LocalizationResources.No, async obj =>
				{
					if (obj)
					{
						if (!ConnectivityHelper.IsNetworkAvailable(showMsg: true))
						{
							// When there is no network the indicator is never shown, so nothing
							// needs dismissing.
							tcs.SetResult(false);
						}
						else
						{
							LoadingIndicator.Show("Loading...");

							try
							{
							using (var objService = new LeaveService())
							{
								var result = await objService.DeleteLeave(Item.Id);
								// The indicator is dismissed here rather than in a finally block;
								// a throw inside this async callback is caught below, which also
								// dismisses it.
								LoadingIndicator.Dismiss();
								if (result != null)
								{
									if (result.Status == StatusType.Success && result.Result)
									{
										tcs.SetResult(true);
										return;
									}

									tcs.SetResult(false);
									if (!result.Message.IsEmpty())
										NotifierHelper.ShowAlert(result.Message);
								}
							}
							}
							catch (Exception ex)
							{
								LoadingIndicator.Dismiss();
								ex.LogException();
							}
						}
					}
					// This sets false for every path that did not set a value earlier, including a
					// null result or a caught exception.
					tcs.TrySetResult(false);
				}, "");
			}
			catch (Exception ex)
			{
				ex.LogException();
			}

			return await tcs.Task;
		}

		public async Task<bool> SendMessage(string message)
		{
			var tcs = new TaskCompletionSource<bool>();

			try
			{
                if (!ConnectivityHelper.IsNetworkAvailable(showMsg: true))
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
				LoadingIndicator.Show("Loading...");

				using (var objService = new LeaveService())
				{
					//Upload attachements
					var lstAttachmentIds = new List<int>();
					if (MessageAttachments?.Count > 0)
					{
						foreach (var item in MessageAttachments)
						{
							// Attachments upload one at a time before the message is sent, and
							// each returned id is collected so the message can reference the
							// attachments in upload order. A failed upload aborts the send.
							var result = await objService.UploadAttachment(Item.Id, item.FileName, item.ImageData);
							if (result.Status != StatusType.Success)
							{
								// With no finally block, each early exit has to dismiss the
								// indicator itself.
								LoadingIndicator.Dismiss();
								tcs.SetResult(false);
								return await tcs.Task;
							}
							lstAttachmentIds.Add(result.Result);
						}
					}

					// Attachment ids are passed in upload order; for example, two files uploaded
					// as ids 7 and 9 are sent as [7, 9].
					var response = await objService.LeaveSendMessage(Item.Id, message, lstAttachmentIds.ToArray());
					LoadingIndicator.Dismiss();

					if (response != null)
					{
						if (response.Status == StatusType.Success)
						{
							// GetMessages re-reads the store so the list includes the sent message
							// if the store now holds it.
							GetMessages();
							tcs.SetResult(true);
							return await tcs.Task;
						}
						if (!response.Message.IsEmpty())
							NotifierHelper.ShowAlert(response.Message);
						tcs.SetResult(false);
					}
				}

			}
			catch (Exception ex)
			{
				// Any exception from an upload or the send lands here; the result is set to false
				// and the indicator is dismissed.
				tcs.TrySetResult(false);
				LoadingIndicator.Dismiss();
				ex.LogException();
			}

			tcs.TrySetResult(false);
			return await tcs.Task;
		}

        public async Task<UserSearchModel> CreateFollowerBySearchAsync(string name, string email)
        {

            try
            {
                // The email is checked before connectivity, so an invalid address gets its alert
                // even when offline.
                if (!email.EmailIsValid())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.InvalidEmail);
                    return null;
                }
                if (!ConnectivityHelper.IsNetworkAvailable(showMsg: true)) return null;
                LoadingIndicator.Show("Loading...");
                using (var objService = new UserService())
                {
                    var response = await objService.AddUserSearchByName(name, email);
                    LoadingIndicator.Dismiss();
                    // Null means failure of any kind, whether a bad status, an empty result, no
                    // network or an exception.
                    if (response != null && response.Status == StatusType.Success && response.Result != null)
                    {
                        return response.Result;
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
        /// No loading indicator is shown here. The method returns null rather than an empty list
        /// when it fails.
        /// </summary>
        public async Task<List<UserSearchModel>> GetUserSearchAsync(string name)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(showMsg: true)) return null;

                using (var objService = new UserService())
                {
                    var response = await objService.GetUserSearchByName(name);
                    if (response != null && response.Status == StatusType.Success && response.Result != null)
                    {
                        return response.Result;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return null;
        }

		public async Task UpdateLeaveStatus(bool isConfirm)
        {
            try
            {
				if (!ConnectivityHelper.IsNetworkAvailable(showMsg: true)) return;

				using (var objService = new LeaveService())
				{
					// RefId is sent with the flag; the isConfirm value chooses the state change on
					// the service side.
					var response = await objService.UpdateState(RefId, isConfirm);

					if (response != null && response.Status == StatusType.Success && response.Result)
					{
						// Only _item is replaced; the Show flags keep their values until
						// SetButtonStatus runs again through GetItem or LoadLeaveAsync.
						_item = DataManager<LeaveModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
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
