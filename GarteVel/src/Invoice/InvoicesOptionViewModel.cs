/*
 * Loads invoice option records from the invoice service and groups them for display. LoadAPIAsync
 * replaces Items only on a successful reply, shows an alert on a failed one, and leaves Items as
 * it was when offline, on a null reply or on an exception. getDictionary then reads whatever Items
 * holds and keys the sale and purchase records by their lower-cased type.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;
using GarteVel.ViewModels;
using System.Linq;

namespace GarteVel.Invoice
{
    public class InvoicesOptionViewModel : BaseViewModel
    {

        #region Models

        public InvoiceOpctionModel _items { get; set; }
        /// <summary>
        /// The getter creates an empty model when the backing property is null, so reads of Items
        /// never return null even after _items is set to null.
        /// </summary>
        public InvoiceOpctionModel Items { get { if (_items == null) { _items = new InvoiceOpctionModel(); } return _items; } set { _items = value; } }

        #endregion

        public InvoicesOptionViewModel()
        {
            _items = new InvoiceOpctionModel();
        }

        #region Api Calling
        public async Task LoadAPIAsync(int partnerID = 0, Boolean isFromActivity = false)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                // Api Calling Options
                using (var objService = new InvoiceService())
                {
                    ServiceResult<InvoiceOpctionModel> objResult = await objService.GetInvoicesSubType();
                    // A null reply is ignored without an alert; only a reply with a non-success
                    // status shows its message.
                    if (objResult != null)
                    {
                        if (objResult.Status.Equals(StatusType.Success))
                        {
                            Items = objResult.Result;
                        }
                        else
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
        #endregion

        #region group and sort Method

        public Dictionary<String, List<InvoiceOpctionRecord>> getDictionary()
        {
            Dictionary<String, List<InvoiceOpctionRecord>> dictionary = new Dictionary<String, List<InvoiceOpctionRecord>>();
            try
            {

                // Types are compared in lower case, so the match ignores case. For example,
                // records typed "Sale", "purchase" and "refund" with non-empty names give keys
                // "sale" and "purchase", and "refund" is dropped. A type with no matching record
                // gets no key. If records or a type is null, the exception is logged and the empty
                // dictionary is returned.
                dictionary = Items.records.Select(x => x).
                        Where(x => (x.type.ToLower() == InvoiceType.sale.ToString().ToLower() || x.type.ToLower() == InvoiceType.purchase.ToString().ToLower()) && !string.IsNullOrEmpty(x.name)).
                        ToList().
                        GroupBy(x => x.type.ToLower()).
                        ToDictionary((t => t.Key), t => t.Select(x => x).
                        ToList());
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return dictionary;

        } 
        #endregion
    }
}
