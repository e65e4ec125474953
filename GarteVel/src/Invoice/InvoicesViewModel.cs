/*
 * Holds the invoice list for display and keeps it sorted newest first. Items is read lazily from
 * the local DataManager store. LoadAPIAsync asks InvoiceService for invoices and then rereads that
 * store, while FilterAPIAsync uses the service's returned list directly. FilterData narrows Items
 * by partner name into FilterItems. Both load methods return early without network, log
 * exceptions, and show the service message on a non-success status.
 */
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;
using GarteVel.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarteVel.Invoice
{
    public class InvoicesViewModel : BaseViewModel
    {
        public List<InvoiceModel> _items { get; set; }
        public List<InvoiceModel> Items
        {
            get
            {
                if (_items == null)
                {
                    // The first read loads every stored invoice ordered by InvoiceDateTime
                    // descending, then InvoiceNumber ascending, then Id descending. Among invoices
                    // with the same date, the lower InvoiceNumber comes first; among those with
                    // equal numbers, the higher Id comes first.
                    _items = DataManager<InvoiceModel>.Instance.GetAll().OrderByDescending(x => x.InvoiceDateTime).ThenBy(x => x.InvoiceNumber).ThenByDescending(x => x.Id).ToList();
                }
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        public List<InvoiceModel> FilterItems { get; set; }

        public InvoicesViewModel()
        {
            FilterItems = new List<InvoiceModel>();
        }

        public void FilterData(string searchText = "")
        {
            if (!string.IsNullOrEmpty(searchText))
            {
                FilterItems = Items.Where(x => x.PartnerName.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                FilterItems = Items;
            }
            // Re-sorts in the same order as Items and ToList builds a new list, so after this call
            // FilterItems is never the same object as Items.
            FilterItems = FilterItems.OrderByDescending(x => x.InvoiceDateTime).ThenBy(x => x.InvoiceNumber).ThenByDescending(x => x.Id).ToList();
        }

        public async Task LoadAPIAsync(int partnerID = 0, bool isFromActivity = false)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true)) return;

                using (var objService = new InvoiceService())
                {
                    var objResult = await objService.GetInvoices(partnerID, isFromActivity);
                    if (objResult != null)
                    {
                        if (objResult.Status.Equals(StatusType.Success))
                        {
                            // Reads the rows back from the local store instead of using
                            // objResult.Result. This replaces any Items set earlier by
                            // FilterAPIAsync.
                            Items = DataManager<InvoiceModel>.Instance.GetAll().OrderByDescending(x => x.InvoiceDateTime).ThenBy(x => x.InvoiceNumber).ThenByDescending(x => x.Id).ToList();
                            FilterItems = Items;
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

        public async Task FilterAPIAsync(List<InvoiceFilterType> filterTypes, bool isFromActivity, int partnerId)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true)) return;

                using (var objService = new InvoiceService())
                {
                    var objResult = await objService.FilterInvoice(filterTypes, isFromActivity, partnerId);
                    if (objResult != null)
                    {
                        if (objResult.Status.Equals(StatusType.Success))
                        {
                            // Uses the returned list itself, sorted the same way as the stored
                            // rows, without reading the local store.
                            Items = objResult.Result.OrderByDescending(x => x.InvoiceDateTime).ThenBy(x => x.InvoiceNumber).ThenByDescending(x => x.Id).ToList();
                            FilterItems = Items;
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
    }
}
