/*
 * Supplies one page per header string to a tabbed view pager, where each page is a
 * QuotationFragment built from the same activity and the full quotation list.
 */
namespace GarteVel.Droid.Adapter.CRM
{
    using Android.Support.V4.App;
    using System;
    using System.Collections.Generic;
    using GarteVel.Models;

    public class QuotationTabAdapter : FragmentStatePagerAdapter
    {
        private GarteVel.Droid.Activity.CRM.QuotationActivity _quotationActivity;
        private List<QuotationModel> _lstQuotationModels;
        private List<string> _lstHeader;

        public QuotationTabAdapter(FragmentManager fm, GarteVel.Droid.Activity.CRM.QuotationActivity quotationActivity, List<string> lstHeader, List<QuotationModel> lstQuotationModels) : base(fm)
        {
            _quotationActivity = quotationActivity;
            _lstQuotationModels = lstQuotationModels;
            _lstHeader = lstHeader;
        }

        public override int Count => _lstHeader.Count;

        /// <summary>
        /// The position is not used to pick data, so every tab receives the same list. If
        /// constructing the fragment throws, the plain Fragment created first is returned instead.
        /// </summary>
        public override Fragment GetItem(int position)
        {
            Fragment fragment = new Fragment();
            try
            {
                fragment = new Fragments.CRM.QuotationFragment(_quotationActivity, _lstQuotationModels);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return fragment;
        }
    }
}
