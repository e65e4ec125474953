/*
 * Supplies one InvoiceSaleFragment page per dictionary entry, each given the sale records stored
 * under that key. Count follows the dictionary size, and GetItem maps a page position to a key by
 * the dictionary's enumeration order.
 */
using Android.Support.V4.App;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Droid.Fragments.Invoice;
using GarteVel.Models;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter.Invoice
{
    public class SaleTabAdapter : FragmentStatePagerAdapter
    {
        private SaleActivity _saleActivity;
        private Dictionary<string, List<InvoiceOpctionRecord>> _saleDictionary;
        private Android.Support.V4.App.Fragment _fragment;

        public SaleTabAdapter(FragmentManager fm, SaleActivity saleActivity, Dictionary<string, List<InvoiceOpctionRecord>> saleDictionary) : base(fm)
        {
            _saleActivity = saleActivity;
            _saleDictionary = saleDictionary;
        }

        public override int Count
        {
            get { return _saleDictionary.Count; }
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // If building the page throws, this placeholder fragment is returned after the error
            // is logged.
            _fragment = new Android.Support.V4.App.Fragment();

            try
            {
                // Rebuilt on every call, so with two entries position 1 picks the second key
                // enumerated; a position past the end throws and falls back to the placeholder.
                List<string> keyNameList = new List<string>();

                foreach (var invSale in _saleDictionary)
                {
                    keyNameList.Add(invSale.Key);
                }

                _fragment = new InvoiceSaleFragment(_saleActivity, _saleDictionary[keyNameList[position]]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return _fragment;
        }
    }
}
