/*
 * Holds the state for one employee's detail screen: the employee record, its messages and its
 * followers, plus the actions that change them. All reads come from the local DataManager store.
 * The employee is looked up by RefId, and its messages and followers by the employee's Id. The
 * lazy getters fill themselves on first access. The Load*Async methods call EmployeeService only
 * when a network is available, and on success they rebuild the lists from the store rather than
 * from the response. Follow, unfollow and send call the service and then re-read Item, the
 * followers or the messages from the store. The methods that read Item.Id need Item loaded first,
 * and every failure is logged and swallowed.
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
    public class EmployeeDetailViewModel : BaseViewModel
    {
        public EmployeeDetailViewModel()
        {
            // Starts empty rather than null; SendMessage uploads whatever this list holds when it
            // runs.
            MessageAttachments = new List<MessageAttachmentModel>();
        }
        public List<MessageAttachmentModel> MessageAttachments { get; set; }

        public EmployeeModel _item { get; set; }
        public EmployeeModel Item
        {
            get
            {
                {
                    // Loads lazily from the store. If no stored employee matches RefId,
                    // FirstOrDefault gives null, and the lookup repeats on every later read until
                    // a match exists or a value is assigned.
                    if (_item == null)
                    {
                        _item = DataManager<EmployeeModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
                    }
                    return _item;
                }
            }
            set
            {
                _item = value;
            }
        }
        public List<EmployeeMessageModel> _employeeMessageItems { get; set; }
        public List<EmployeeMessageModel> EmployeeMessageItems
        {
            get
            {
                // GetMessages fills the backing field directly. If Item is null, the Item.Id
                // access inside it throws, its catch logs the exception, and this getter returns
                // null.
                if (_employeeMessageItems == null)
                {
                    GetMessages();
                }
                return _employeeMessageItems;
            }
            set
            {
                _employeeMessageItems = value;
            }
        }
        public List<EmployeeFollowerModel> _employeeFollowerItems { get; set; }
        public List<EmployeeFollowerModel> EmployeeFollowerItems
        {
            get
            {
                // Filters by RefId rather than Item.Id, so the first load works even before Item
                // is available. GetFollowers filters by Item.Id instead, which gives the same set
                // only when Item.Id equals RefId.
                if (_employeeFollowerItems == null)
                {
                    _employeeFollowerItems = DataManager<EmployeeFollowerModel>.Instance.GetAll().Where(x => x.RefId == RefId).ToList();
                }
                return _employeeFollowerItems;
            }
            set
            {
                _employeeFollowerItems = value;
            }
        }

        public void GetItem()
        {
            try
            {
                // Replaces any cached Item with a fresh read from the store. The follow and
                // unfollow actions call this after the server call succeeds.
                Item = DataManager<EmployeeModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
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
                // Needs Item. A null Item throws here, the catch logs it, and the existing list is
                // kept.
                EmployeeFollowerItems = DataManager<EmployeeFollowerModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).ToList();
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
                // Newest first by CreateDate. Assigns the backing field, so the getter's null
                // check sees the result.
                _employeeMessageItems = DataManager<EmployeeMessageModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).OrderByDescending(x => x.CreateDate).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task LoadEmployeeAsync()
        {
            try
            {
                // When offline, returns with no change and no alert, leaving whatever Item already
                // holds.
                var isConnected = ConnectivityHelper.IsNetworkAvailable();
                if (!isConnected)
                {
                    return;
                }
                using var objService = new EmployeeService();
                var response = await objService.GetEmployeeById(RefId);
                if (response != null && response.Status == StatusType.Success)
                {
                    // Only a successful response with a non-null result replaces Item. A failed or
                    // empty response leaves the cached record in place and shows no alert.
                    if (response.Result != null)
                    {
                        Item = response.Result;
                    }
                }
                return;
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
                var isConnected = ConnectivityHelper.IsNetworkAvailable();
                if (!isConnected)
                {
                    return;
                }
                using var objService = new EmployeeService();
                // Sends Item.MessageIds as an array, so a null Item or null MessageIds throws,
                // which the catch logs. On success, the list is re-read from the store rather than
                // built from the response.
                var response = await objService.GetEmployeeMessageByMessageIds(Item.Id, Item.MessageIds.ToArray());
                if (response != null)
                {
                    if (response.Status == StatusType.Success)
                    {
                        EmployeeMessageItems = DataManager<EmployeeMessageModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).OrderByDescending(x => x.CreateDate).ToList();
                        return;
                    }
                    else
                    {
                        // The alert appears only when the server returned a message. An empty
                        // message fails silently.
                        if (!response.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(response.Message);
                        }
                    }
                }
                return;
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
                var isConnected = ConnectivityHelper.IsNetworkAvailable();
                if (!isConnected)
                {
                    return;
                }
                using var objService = new EmployeeService();
                var response = await objService.GetEmployeeFollowers(Item.Id, Item.MessageFollowerIds.ToArray());
                if (response != null)
                {
                    // Unlike LoadMessageAsync, success here also requires a non-null Result, yet
                    // the list is still rebuilt from the store rather than from Result.
                    if (response.Status == StatusType.Success && response.Result != null)
                    {
                        EmployeeFollowerItems = DataManager<EmployeeFollowerModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).ToList();
                        return;
                    }
                    else
                    {
                        if (!response.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(response.Message);
                        }
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task<bool> UnFollowEmployeeAsync(int userId)
        {
            // Holds the single boolean result. Each exit path sets it and then awaits the
            // already-completed task.
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                var isConnected = ConnectivityHelper.IsNetworkAvailable();
                if (!isConnected)
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                // Shown only after the connectivity check. The finally block dismisses it on every
                // exit from the try, including the offline return.
                LoadingIndicator.Show();
                using var objService = new EmployeeService();
                var response = await objService.EmployeeDeleteFollower(Item.Id, userId);
                if (response != null)
                {
                    if (response.Status == StatusType.Success)
                    {
                        // Re-reads Item before the followers, because GetFollowers filters by
                        // Item.Id.
                        GetItem();
                        GetFollowers();
                        tcs.SetResult(true);
                        return await tcs.Task;
                    }
                    else
                    {
                        // Set here before the alert. The TrySetResult below then leaves it
                        // unchanged, whereas a second SetResult would throw
                        // InvalidOperationException.
                        tcs.SetResult(false);
                        if (!response.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(response.Message);
                        }
                    }
                }
                // Takes effect only when the response was null. After the else branch, the result
                // is already set.
                tcs.TrySetResult(false);
                return await tcs.Task;
            }
            catch (Exception ex)
            {
                ex.LogException();
                tcs.TrySetResult(false);
                return await tcs.Task;
            }
            finally
            {
                LoadingIndicator.Dismiss();
            }

        }

        public async Task<bool> FollowEmployeeAsync(int followerId)
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                var isConnected = ConnectivityHelper.IsNetworkAvailable();
                if (!isConnected)
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                LoadingIndicator.Show();
                using var objService = new EmployeeService();
                // The service takes an array of ids, so the single follower is wrapped as a
                // one-element array.
                var response = await objService.EmployeeCreateFollower(Item.Id, new int[] { followerId });
                if (response != null)
                {
                    // Success needs both a Success status and a true Result. Anything else returns
                    // false, with an alert if a message came back.
                    if (response.Status == StatusType.Success && response.Result)
                    {
                        GetItem();
                        GetFollowers();
                        tcs.SetResult(true);
                        return await tcs.Task;
                    }
                    else
                    {
                        tcs.SetResult(false);
                        if (!response.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(response.Message);
                        }
                    }
                }
                tcs.TrySetResult(false);
                return await tcs.Task;
            }
            catch (Exception ex)
            {
                ex.LogException();
                tcs.TrySetResult(false);
                return await tcs.Task;
            }
            finally
            {
                LoadingIndicator.Dismiss();
            }
        }

        public async Task<bool> SendMessage(string message)
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                var isConnected = ConnectivityHelper.IsNetworkAvailable();
                if (!isConnected)
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                LoadingIndicator.Show();
                using var objService = new EmployeeService();

                // Collects ids in upload order. For example, two attachments whose uploads return
                // 41 and 42 send [41, 42] with the message.
                var lstAttachmentIds = new List<int>();
                if (MessageAttachments?.Count > 0)
                {
                    // Uploads run one at a time. A failure after earlier uploads succeeded aborts
                    // the send, and those earlier uploads have already been made.
                    foreach (var attachment in MessageAttachments)
                    {
                        var result = await objService.UploadAttachment(Item.Id, attachment.FileName, attachment.ImageData);
                        // A failed upload status aborts the send. A null response throws into the
                        // catch, which aborts the send as well.
                        if (result.Status != StatusType.Success)
                        {
                            LoadingIndicator.Dismiss();
                            tcs.SetResult(false);
                            return await tcs.Task;
                        }
                        lstAttachmentIds.Add(result.Result);

                    }
                }

                var response = await objService.EmployeeSendMessage(Item.Id, message, lstAttachmentIds.ToArray());
                // Hidden before the response is inspected, so any alert appears without the
                // indicator.
                LoadingIndicator.Dismiss();
                if (response != null)
                {
                    if (response.Status == StatusType.Success)
                    {
                        // Refreshes the message list from the store, newest first, so it includes
                        // whatever the store now holds.
                        GetMessages();
                        tcs.SetResult(true);
                        return await tcs.Task;
                    }
                    else
                    {
                        if (!response.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(response.Message);
                        }
                        tcs.SetResult(false);
                    }
                }
                tcs.TrySetResult(false);
                return await tcs.Task;
            }
            catch (Exception ex)
            {
                // Dismisses the indicator whether the failure came from an upload or from the send
                // call.
                tcs.TrySetResult(false);
                LoadingIndicator.Dismiss();
                ex.LogException();
                return await tcs.Task;
            }

        }


        public async Task<UserSearchModel> CreateFollowerBySearchAsync(string name, string email)
        {
            try
            {
                // The email is validated before the network check, so an invalid address raises an
                // alert even when offline. The name is not validated.
                if (!email.EmailIsValid())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.InvalidEmail);
                    return null;
                }
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return null;
                }
                LoadingIndicator.Show();
                using var objService = new UserService();
                var response = await objService.AddUserSearchByName(name, email);
                // Dismissed here on the normal path. If the search call throws, the catch logs
                // the exception, dismisses the indicator and returns null.
                LoadingIndicator.Dismiss();
                if (response != null)
                {
                    if (response.Status == StatusType.Success)
                    {
                        if (response.Result != null)
                        {
                            return response.Result;
                        }
                    }
                }
                // Null covers a failed status, a missing result and a null response alike, with no
                // alert, so callers cannot tell these cases apart.
                return null;
            }
            catch (Exception ex)
            {
                ex.LogException();
                LoadingIndicator.Dismiss();
                return null;
            }
        }

        public async Task<List<UserSearchModel>> GetUserSearchAsync(string name)
        {
            try
            {
                var isConnected = ConnectivityHelper.IsNetworkAvailable();
                if (!isConnected)
                {
                    // Returns null, not an empty list, when offline or when the search fails, so
                    // callers must check for null.
                    return null;
                }
                using var objService = new UserService();
                var response = await objService.GetUserSearchByName(name);
                if (response != null)
                {
                    if (response.Status == StatusType.Success)
                    {
                        if (response.Result != null)
                        {
                            return response.Result;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }


    }
}
