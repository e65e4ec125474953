/*
 * Shows one contact and lets the user delete it. The contact is found by RefId in the local
 * DataManager store, either lazily when Item is first read or after LoadAPIAsync fetches it from
 * ContactService. Deletion asks for confirmation through a two-button alert, and a
 * TaskCompletionSource turns the callback's answer into an awaitable bool. RefId must be set
 * before Item is read or either method runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class ContactDetailViewModel : BaseViewModel
    {
        public Models.ContactModel _item { get; set; }
        /// <summary>
        /// Reading Item calls GetItem when it is null. If no contact has Id RefId, _item stays null
        /// and each later read searches again.
        /// </summary>
        public Models.ContactModel Item
        {
            get
            {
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

        #region "Method"

        /// <summary>
        /// Scans every stored contact for an Id equal to RefId; a lookup error is logged and leaves
        /// _item unchanged.
        /// </summary>
        public void GetItem()
        {
            try
            {
                _item = (DataManager<ContactModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// On success the response is not used directly. The contact is re-read from the store by
        /// RefId, which replaces any earlier _item, possibly with null.
        /// </summary>
        public async Task LoadAPIAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (var objService = new ContactService())
                {
                    var objServiceData = await objService.GetContactById(RefId);
                    if (objServiceData != null)
                    {
                        if (objServiceData.Status.Equals(StatusType.Success))
                        {
                            _item = DataManager<ContactModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objServiceData.Message);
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
        /// Resolves true only when the user confirms and the service reports success with a true
        /// result. Cancelling, having no network, a null response, a failed response or an
        /// exception all resolve false.
        /// </summary>
        public async Task<bool> DeleteContactAsync()
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                NotifierHelper.ShowAlertWithTwoButton(LocalizeStrings.LocalizationResources.DeleteContactAlert, LocalizeStrings.LocalizationResources.Yes, LocalizeStrings.LocalizationResources.No, async (obj) =>
                     {
                         if (obj)
                         {
                             if (!ConnectivityHelper.IsNetworkAvailable(true))
                             {
                                 tcs.TrySetResult(false);
                                 return;
                             }

                             // The indicator is shown only after confirmation and the network
                             // check. It is dismissed right after the service call returns, or in
                             // the catch, and always before any alert.
                             LoadingIndicator.Show("Loading...");

                             try
                             {
                                 using (var objService = new ContactService())
                                 {
                                     // Item.Id goes through the Item property, so a contact that
                                     // has not been loaded yet is looked up by RefId at this
                                     // point.
                                     var objServiceData = await objService.DeleteContact(Item.Id);
                                     LoadingIndicator.Dismiss();
                                     if (objServiceData != null)
                                     {
                                         if (objServiceData.Status == StatusType.Success && objServiceData.Result)
                                         {
                                             tcs.SetResult(true);
                                         }
                                         else
                                         {
                                             tcs.SetResult(false);
                                             // The failure alert appears only when the service
                                             // supplied a non-empty message.
                                             if (!objServiceData.Message.IsEmpty())
                                             {
                                                 NotifierHelper.ShowAlert(objServiceData.Message);
                                             }
                                         }
                                     }
                                     else
                                     {
                                         tcs.TrySetResult(false);
                                     }
                                 }
                             }
                             catch (Exception ex)
                             {
                                 LoadingIndicator.Dismiss();
                                 tcs.TrySetResult(false);
                                 ex.LogException();
                             }
                         }
                         else
                         {
                             tcs.TrySetResult(false);
                         }
                     }, "");
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            // Every path of the callback sets a result, so this completes once the alert is answered.
            return await tcs.Task;
        }
        #endregion
    }
}
