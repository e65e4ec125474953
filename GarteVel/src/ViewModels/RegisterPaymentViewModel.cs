/*
 * Backs the register-payment screen for the invoice identified by RefId. It loads the default
 * register, then the journal's payment methods and their values into PaymentMode, and loads
 * accounts or payment tokens plus journals into searchable lists. It finally posts the payment.
 * The load chain runs LoadRegisterDefaultApiAsync or LoadPaymentOnchangeApiAsync, then
 * LoadPaymentMethodsApiAsync, then LoadPaymentMethodsValuesApiAsync; RegisterPayment relies on
 * both Register and PaymentMode from it. Every call is skipped when offline, and errors are logged
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;
using GarteVel.LocalizeStrings;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
namespace GarteVel.ViewModels
{
    public class RegisterPaymentViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared source list for the account picker and the payment-token picker;
        /// LoadAccountApiAsync and LoadTokenApiAsync both overwrite it, so whichever ran last
        /// decides its contents.
        /// </summary>
        public List<BaseTitleModel> RegisterItems;
        public List<BaseTitleModel> RegisterFiltertems;
        /// <summary>
        /// Not created by the constructor, so it stays null until LoadJournalApiAsync succeeds.
        /// </summary>
        public List<BaseTitleModel> PaymentJournalItems;
        public List<BaseTitleModel> PaymentFilterJournalItems;
        /// <summary>
        /// Starts empty and is replaced by LoadPaymentMethodsValuesApiAsync; RegisterPayment
        /// searches it for the electronic method.
        /// </summary>
        public List<PaymentMethodValues> PaymentMode;
        /// <summary>
        /// Set by LoadRegisterDefaultApiAsync; RegisterPayment reads its CurrencyId, and
        /// LoadPaymentOnchangeApiAsync sends it and may update its JournalId.
        /// </summary>
        public RegisterPaymentRequest Register
        {
            get;
            set;
        }
        public PaymentMethodModel PaymentMethod { get; set; }
        public int PartnerId
        {
            get;
            set;
        }
        public int SelectRegisterId { get; set; }
        public int SelectPaymentId { get; set; }
        public RegisterPaymentViewModel()
        {
            RegisterItems = new List<BaseTitleModel>();
            RegisterFiltertems = new List<BaseTitleModel>();
            PaymentMode = new List<PaymentMethodValues>();
        }

        public void ClearData()
        {
            RegisterItems.Clear();
            RegisterFiltertems.Clear();
        }

        /// <summary>
        /// Filters by case-insensitive title match and reapplies SelectRegisterId as in the journal
        /// filter below, then sorts by Id; ids 9, 2, 5 come out as 2, 5, 9. The sort makes a new
        /// list, so after this call RegisterFiltertems is never the same object as RegisterItems,
        /// though both still share the item objects.
        /// </summary>
        public void CustomerFilterData(string searchText = "")
        {
            if (!StringExtension.IsEmpty(searchText))
            {
                RegisterFiltertems = RegisterItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                RegisterFiltertems = RegisterItems;
            }
            if (SelectRegisterId != 0)
            {
                var index = RegisterFiltertems.FindIndex(x => x.Id == SelectRegisterId);
                if (index != -1)
                {
                    // FindAll serves only to run the lambda, which sets IsSelected to false on
                    // every item; the returned list is discarded.
                    RegisterFiltertems.FindAll(x => x.IsSelected = false);
                    RegisterFiltertems[index].IsSelected = true;
                }
            }
            RegisterFiltertems = RegisterFiltertems.OrderBy(x => x.Id).ToList();
        }

        /// <summary>
        /// Works the same way as CustomerFilterData, over PaymentJournalItems and SelectPaymentId.
        /// </summary>
        public void CustomerPaymentJournalFilterData(string searchText = "")
        {
            if (!StringExtension.IsEmpty(searchText))
            {
                PaymentFilterJournalItems = PaymentJournalItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                PaymentFilterJournalItems = PaymentJournalItems;
            }
            if (SelectPaymentId != 0)
            {
                var index = PaymentFilterJournalItems.FindIndex(x => x.Id == SelectPaymentId);
                if (index != -1)
                {
                    PaymentFilterJournalItems.FindAll(x => x.IsSelected = false);
                    PaymentFilterJournalItems[index].IsSelected = true;
                }
            }
            PaymentFilterJournalItems = PaymentFilterJournalItems.OrderBy(x => x.Id).ToList();
        }

        /// <summary>
        /// Checks the token rule, normalises the request fields, posts the payment against RefId,
        /// and returns true only when Result is true and Status is Success. Offline gives false
        /// with no alert.
        /// </summary>
        public async Task<bool> RegisterPayment(RegisterPaymentRequest registerPayment, bool KeepOpenSelected)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return false;

                // The electronic method is found by its Code, ignoring case; when PaymentMode has
                // none, the token check is skipped.
                var electornicObj = PaymentMode.FirstOrDefault(x => x.Code != null && x.Code.EqualsIgnoreCase("electronic"));
                if (electornicObj != null)
                {
                    // Choosing the electronic method with a token id of 0 is rejected before any
                    // loader or call.
                    if (registerPayment.PaymentMethodId.Equals(electornicObj.Id) && registerPayment.PaymentTokenId == 0)
                    {
                        NotifierHelper.ShowAlert(LocalizationResources.SelectPaymentToken);
                        return false;
                    }
                }

                LoadingIndicator.Show("Loading...");

                // DateTime.Parse reads the date with the current culture and rewrites it as
                // month/day/four-digit year in the invariant culture. An unparsable date throws
                // here, after the loader is shown, so the catch hides it and false is returned.
                registerPayment.PaymentDate = DateTime.Parse(registerPayment.PaymentDate).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                // When the selection is kept open, the payment difference stays open; otherwise it
                // is reconciled.
                registerPayment.PaymentDifferenceHandling = KeepOpenSelected ? "open" : "reconcile";
                registerPayment.PartnerType = "customer";
                // Register must already be set, since LoadRegisterDefaultApiAsync assigns it; a
                // null Register throws here and the method returns false.
                registerPayment.CurrencyId = Register.CurrencyId;
                // The invoice is sent as a nested array holding a fixed leading value, the RefId
                // and null.
                registerPayment.invoice_ids = new JArray
                        {
                            new JArray
                                {
                                    4,
                                    RefId,
                                    null,
                                },
                        };

                using (var objService = new InvoiceService())
                {
                    var response = await objService.RegisterPaymentApi(registerPayment);
                    // The indicator is dismissed right after the call, before the response is
                    // checked, so every result path leaves it hidden. If the call throws, the
                    // catch dismisses it.
                    LoadingIndicator.Dismiss();

                    if (response is not null)
                    {
                        if (response.Result && response.Status is StatusType.Success)
                        {
                            return true;
                        }
                        NotifierHelper.ShowAlert(response.Message);
                        return false;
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
        /// Stores the journals and rebuilds the filtered journal list, reapplying SelectPaymentId;
        /// an unsuccessful response shows its message.
        /// </summary>
        public async Task LoadJournalApiAsync(bool isZeroAmount = false)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return;

                using (var objService = new InvoiceService())
                {
                    var response = await objService.GetJournal(isZeroAmount);

                    if (response is not null)
                    {
                        if (response.Result is not null && response.Status is StatusType.Success)
                        {
                            PaymentJournalItems = response.Result;
                            CustomerPaymentJournalFilterData();
                            return;
                        }
                        NotifierHelper.ShowAlert(response.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Only the first returned record's PaymentMethodIds are used. When that list has at least
        /// one id, it goes to LoadPaymentMethodsValuesApiAsync with the same loader flag, which
        /// then fills PaymentMode. An empty result or empty id list leaves PaymentMode unchanged.
        /// </summary>
        public async Task LoadPaymentMethodsApiAsync(int journalId, bool isShowLoader = true)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return;

                if (isShowLoader)
                    LoadingIndicator.Show("Loading...");

                using (var objService = new InvoiceService())
                {
                    var response = await objService.GetPaymentMethod(journalId);
                    // The indicator is dismissed after the call whether or not this method showed
                    // it.
                    LoadingIndicator.Dismiss();
                    if (response is not null)
                    {
                        if (response.Result is not null && response.Status is StatusType.Success)
                        {
                            if (response.Result.Count > 0)
                            {
                                var paymentIds = response.Result.FirstOrDefault().PaymentMethodIds;
                                if (paymentIds?.Count > 0)
                                {
                                    await LoadPaymentMethodsValuesApiAsync(paymentIds, isShowLoader);
                                }
                            }
                        }
                        else
                            NotifierHelper.ShowAlert(response.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The journalId argument is the list of payment-method ids from
        /// LoadPaymentMethodsApiAsync. On success PaymentMode is replaced as a whole.
        /// </summary>
        public async Task LoadPaymentMethodsValuesApiAsync(List<int> journalId, bool isShowloader = true)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return;

                if (isShowloader)
                    LoadingIndicator.Show("Loading...");

                using (var objService = new InvoiceService())
                {
                    var response = await objService.GetPaymentMethodValues(journalId);
                    LoadingIndicator.Dismiss();
                    if (response is not null)
                    {
                        if (response.Result is not null && response.Status is StatusType.Success)
                        {
                            PaymentMode = response.Result;
                            return;
                        }
                        NotifierHelper.ShowAlert(response.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Loads accounts into RegisterItems and refilters, replacing any payment tokens loaded
        /// earlier.
        /// </summary>
        public async Task LoadAccountApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return;

                using (var objUserService = new InvoiceService())
                {
                    var response = await objUserService.GetAccount();

                    if (response is not null)
                    {
                        if (response.Result is not null && response.Status is StatusType.Success)
                        {
                            RegisterItems = response.Result;
                            CustomerFilterData();
                            return;
                        }
                        NotifierHelper.ShowAlert(response.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Loads the tokens for PartnerId into RegisterItems, the same list used for accounts, and
        /// refilters; PartnerId must be set first.
        /// </summary>
        public async Task LoadTokenApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return;

                using (var objUserService = new InvoiceService())
                {
                    var response = await objUserService.GetPaymentToken(PartnerId);

                    if (response is not null)
                    {
                        if (response.Result is not null && response.Status is StatusType.Success)
                        {
                            RegisterItems = response.Result;
                            CustomerFilterData();
                            return;
                        }
                        NotifierHelper.ShowAlert(response.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Fetches the default register for RefId. A positive JournalId then triggers the
        /// payment-method chain with the loader shown; a JournalId of 0 or less skips it.
        /// </summary>
        public async Task LoadRegisterDefaultApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return;

                using (var objUserService = new InvoiceService())
                {
                    var response = await objUserService.GetDefaultRegister(RefId);

                    if (response is not null)
                    {
                        if (response.Result is not null && response.Status is StatusType.Success)
                        {
                            Register = response.Result;
                            if (Register.JournalId > 0)
                                await LoadPaymentMethodsApiAsync(Register.JournalId);

                            return;
                        }
                        NotifierHelper.ShowAlert(response.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Sends RefId and the current Register to the server. A positive journal id in the reply
        /// overwrites Register.JournalId, and a positive JournalId then reloads the payment methods
        /// with the same loader flag. Register must be set before this runs.
        /// </summary>
        public async Task LoadPaymentOnchangeApiAsync(bool isShowLoaer = true)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return;

                if (isShowLoaer)
                    LoadingIndicator.Show("Loading...");

                using (var objUserService = new InvoiceService())
                {
                    var response = await objUserService.PaymentOnchange(RefId, Register);
                    // The indicator is dismissed here and in the catch only when this method
                    // showed it, matching the isShowLoaer flag.
                    if (isShowLoaer)
                        LoadingIndicator.Dismiss();
                    if (response is not null)
                    {
                        if (response.Result is not null && response.Status is StatusType.Success)
                        {
                            if (response.Result.value.JournalIdValue > 0)
                            {
                                Register.JournalId = response.Result.value.JournalIdValue;
                            }
                            if (Register.JournalId > 0)
                                await LoadPaymentMethodsApiAsync(Register.JournalId, isShowLoaer);

                            return;
                        }
                        NotifierHelper.ShowAlert(response.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                if (isShowLoaer)
                    LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }
    }
}
