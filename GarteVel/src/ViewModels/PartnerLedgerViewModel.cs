/*
 * Runs a partner ledger screen. It loads default ledger settings into _item, loads journals into
 * _Journal and selects those whose ids appear in the defaults, creates a ledger record from a
 * request, and prints that record. The calls must run in order: Getjournals reads
 * _item.Journal_Id_List, so LoadAPIAsync should fill _item first. Print sends PrintId, which only
 * CreateAPIAsync sets to a created record's id. PartnerLedgerPatners pairs each selection type
 * with the label shown for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using static GarteVel.Models.Request.PartnerLedgerRequest;
using GarteVel.Services;
using Newtonsoft.Json.Linq;

namespace GarteVel.ViewModels
{
    public class PartnerLedgerViewModel : BaseViewModel
    {

        #region  Get Partner var

        /// <summary>
        /// Id of the last created ledger record. It is 0 when creation failed or has not run, and
        /// Print uses it as it stands.
        /// </summary>
        public int PrintId = 0;

        public PartnerLedgerDefaults _item { get; set; }

        public List<Journal> _Journal { get; set; }

        public List<Journal> _SelectedJournal { get; set; }
        public List<PartnerLedgerPatners> _Patners { get; set; }

        /// <summary>
        /// Starts with empty journal lists and new defaults. It fills _Patners with three account
        /// choices: customer receivable, supplier payable, and both together.
        /// </summary>
        public PartnerLedgerViewModel()
        {
            _item = new PartnerLedgerDefaults();
            _Journal = new List<Journal>();
            _SelectedJournal = new List<Journal>();

            _Patners = new List<PartnerLedgerPatners>();

            if (_Patners.Count == 0)
            {
                _Patners.Add(new PartnerLedgerPatners { type = patnerLedgerResultSelection.customer, value = "Receivable Account" });
                _Patners.Add(new PartnerLedgerPatners { type = patnerLedgerResultSelection.supplier, value = "Payable Account" });
                _Patners.Add(new PartnerLedgerPatners { type = patnerLedgerResultSelection.customer_supplier, value = "Receivable and Payable Account" });

            }


        }

        /// <summary>
        /// Replaces _item with the server defaults on success. When offline, on a null result or on
        /// failure, the previous _item stays.
        /// </summary>
        public async Task LoadAPIAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable()) return;
                using (var objService = new PartnerLedgerService())
                {
                    LoadingIndicator.Show();
                    var result = await objService.GetDefaultPartnerLedger();
                    LoadingIndicator.Dismiss();
                    if (result != null)
                    {
                        if (result.Status.Equals(StatusType.Success))
                        {
                            _item = result.Result;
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

        }

        /// <summary>
        /// Parses each returned entry as a JSON array whose first element is the journal id and
        /// second element its display name. Each parsed journal is appended to _Journal, which is
        /// not cleared here.
        /// </summary>
        public async Task Getjournals()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable()) return;
                using (var objService = new PartnerLedgerService())
                {
                    LoadingIndicator.Show();
                    var result = await objService.GetGetjournalsPartnerLedger();
                    LoadingIndicator.Dismiss();
                    if (result != null)
                    {
                        if (result.Status.Equals(StatusType.Success))
                        {
                            if (result.Result?.Count > 0)
                            {
                                foreach (var res in result.Result)
                                {
                                    var responseRes = JArray.Parse(res.ToString());
                                    _Journal.Add(new Journal()
                                    {
                                        id = (int)responseRes[0],
                                        display_name = responseRes[1].ToString()
                                    });
                                }
                            }


                            // _SelectedJournal is replaced only when the defaults name at least
                            // one journal. It then holds the loaded journals whose id appears in
                            // Journal_Id_List, in the order of _Journal.
                            if (_item.Journal_Id_List.Count > 0)
                            {
                                _SelectedJournal = _Journal.Where(x => _item.Journal_Id_List.Any(x1 => x1 == x.id)).ToList();
                            }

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
        }
        #endregion

        #region  create

        /// <summary>
        /// Returns true only when the server reports success with a positive id. If the result is
        /// null or an exception is caught, false is returned.
        /// </summary>
        public async Task<bool> CreateAPIAsync(CreatePartnerLedgerRequest request)
        {
            // PrintId is reset to 0 on a failed status or a non-positive id, but a null result
            // leaves it unchanged.
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                LoadingIndicator.Show();
                using (var objService = new PartnerLedgerService())
                {
                    var result = await objService.CreatePartnerLedger(request);
                    LoadingIndicator.Dismiss();
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success)
                        {
                            if (result.Result > 0)
                            {
                                PrintId = result.Result;
                                tcs.SetResult(true);
                            }
                            else
                            {
                                PrintId = 0;
                                tcs.SetResult(false);
                            }
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
                            PrintId = 0;
                            tcs.SetResult(false);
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
                // TrySetResult covers the case where the source was already completed before the
                // exception.
                tcs.TrySetResult(false);
            }

            return await tcs.Task;
        }


        #endregion




        #region Print

        /// <summary>
        /// Builds the print options and context payloads from the request and PrintId, then asks
        /// the service to print that record to filepath. It returns true only when the service
        /// result is true; any other result shows a generic alert. When offline or on an exception,
        /// it returns false without raising an alert of its own.
        /// </summary>
        public async Task<bool> Print(CreatePartnerLedgerRequest request, string filepath = "")
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return false;

                LoadingIndicator.Show();
                using (var objService = new PartnerLedgerService())
                {
                    var responsecls =new PartnerLedgerRequest();

                   var  printoptionPartnerLedgerRequest = responsecls.printoptionPartnerLedgerRequestPayload(request,PrintId);
                    var printcontexPartnerLedgerRequest = responsecls.printcontexPartnerLedgerRequestPayload(request, PrintId);
                    var result = await objService.PrintpartnerledgerID(PrintId, filepath, printoptionPartnerLedgerRequest,printcontexPartnerLedgerRequest);
                    LoadingIndicator.Dismiss();
                    if (result != null && result.Result)
                    {
                        return true;
                    }
                    else
                    {
                        NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.SomethingWentWrong);

                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
            return false;
        }
        #endregion
    }



    /// <summary>
    /// Pairs a ledger selection type with the label listed for it among the _Patners choices.
    /// </summary>
    public class PartnerLedgerPatners
    {
        public patnerLedgerResultSelection type;
        public string value;

    }

}
