/*
 * Holds an invoice and loads its line items. LoadApiAsync passes Invoice.InvoiceLineIds to the
 * invoice service and replaces Items only on a success status with a non-null result; otherwise it
 * shows the service message. Invoice must be set before loading.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class InvoiceLineViewModel : BaseViewModel
    {
        public InvoiceModel _invoiceItems { get; set; }

        /// <summary>
        /// Invoice and Items are plain wrappers over public backing fields, with no change logic.
        /// </summary>
        public InvoiceModel Invoice
        {
            get
            {
                return _invoiceItems;
            }
            set
            {
                _invoiceItems = value;
            }
        }

        public List<InvoiceLineModel> _items { get; set; }

        public List<InvoiceLineModel> Items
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

        public async Task LoadApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                // With no network, the method has already returned and Items keeps its previous
                // value, which is null if nothing has loaded yet.
                using (InvoiceService objService = new InvoiceService())
                {
                    // A null Invoice throws here, and the catch block logs the exception.
                    var result = await objService.GetInvoiceOrderline(Invoice.InvoiceLineIds);
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            Items = result.Result;
                        }
                        else
                        {
                            // A non-null response with a failed status or a null result shows the
                            // service message, while a null response shows nothing.
                            NotifierHelper.ShowAlert(result.Message);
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
