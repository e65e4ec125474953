/*
 * Supplies one InvoicePurchaseFragment page per dictionary entry, each given the purchase records
 * stored under that key. Count follows the dictionary size, and GetItem maps a page position to a
 * key by the dictionary's enumeration order.
 */
using Android.Support.V4.App;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Droid.Fragments.Invoice;
using GarteVel.Models;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter.Invoice
{
    public class PurchaseTabAdapter : FragmentStatePagerAdapter
    {
        private PurchaseActivity _purchaseActivity;
        private Dictionary<string, List<InvoiceOpctionRecord>> _purchaseDictionary;
        private Android.Support.V4.App.Fragment _fragment;

        public PurchaseTabAdapter(FragmentManager fm, PurchaseActivity purchaseActivity, Dictionary<string, List<InvoiceOpctionRecord>> purchaseDictionary) : base(fm)
        {
            _purchaseActivity = purchaseActivity;
            _purchaseDictionary = purchaseDictionary;
        }

        public override int Count
        {
            get { return _purchaseDictionary.Count; }
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // If building the page throws, this placeholder fragment is returned after the error
            // is logged.
            _fragment = new Android.Support.V4.App.Fragment();

            try
            {
                // The key list is rebuilt on every call, so with three entries position 2 picks
                // the third key enumerated; a position past the end throws and falls back to the
                // placeholder.
                List<string> keyNameList = new List<string>();

                foreach (var invPurchase in _purchaseDictionary)
                {
                    keyNameList.Add(invPurchase.Key);
                }

                _fragment = new InvoicePurchaseFragment(_purchaseActivity, _purchaseDictionary[keyNameList[position]]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return _fragment;
        }
    }
}
