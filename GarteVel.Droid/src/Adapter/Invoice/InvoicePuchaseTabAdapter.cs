/*
 * Supplies the pages of a tabbed purchase-invoice screen, one page for each header string. Each
 * page is a new InvoicePurchaseTabFragment built from the same activity and the same invoice list.
 * The page position is not passed on, so the fragment itself decides what each tab shows.
 */
using System;
using System.Collections.Generic;

using Android.Support.V4.App;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Droid.Fragments.Invoice;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Invoice
{
    public class InvoicePuchaseTabAdapter : FragmentStatePagerAdapter
    {
        #region Variables
        InvoicePurchaseListActivity _invoicePurchaseListActivity;
        List<InvoicePurchaseModel> _lstInvoicePurchaseModels;
        List<string> _lstHeader;
        #endregion

        #region Life Cycle
        public InvoicePuchaseTabAdapter(FragmentManager fm, InvoicePurchaseListActivity invoicePurchaseListActivity, List<string> lstHeader, List<InvoicePurchaseModel> lstInvoicePurchaseModels) : base(fm)
        {
            this._invoicePurchaseListActivity = invoicePurchaseListActivity;
            this._lstInvoicePurchaseModels = lstInvoicePurchaseModels;
            this._lstHeader = lstHeader;
        }

        public override int Count
        {
            get { return _lstHeader.Count; }
        }
        #endregion

        #region Override Function
        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // A plain Fragment is kept as a fallback, so the pager still gets a non-null page if
            // the constructor below throws.
            Android.Support.V4.App.Fragment fragment = new Android.Support.V4.App.Fragment();
            try
            {
                // Every position receives the same activity and full list; the position argument
                // is not used.
                fragment = new InvoicePurchaseTabFragment(_invoicePurchaseListActivity, _lstInvoicePurchaseModels);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return fragment;
        }
        #endregion
    }
}
