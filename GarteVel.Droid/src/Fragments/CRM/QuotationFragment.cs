/*
 * Lists quotation rows for one tab in a RecyclerView made in code. Rows come through the
 * constructor or UpdateData and are kept in a field, so rows handed over before the view exists
 * are bound once OnCreateView runs. BindData makes the adapter on the first bind and reuses it
 * afterwards with UpdateItem.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Adapter.CRM;
using GarteVel.Models;

namespace GarteVel.Droid.Fragments.CRM
{
    /// <summary>
    /// One quotation tab of QuotationActivity: the quotations the activity hands over, in a list.
    /// QuotationActivity filters and pushes the rows through UpdateData.
    /// </summary>
    public class QuotationFragment : BaseFragment
    {
        private QuotationActivity _quotationActivity;
        private List<QuotationModel> _lstQuotationModels;
        private RecyclerView recyclerQuotation;
        private QuotationRecyclerAdapter quotationRecyclerAdapter;

        /// <summary>
        /// Android calls this constructor when it recreates the fragment; the activity and list
        /// remain null, and BindData binds an empty list in that case.
        /// </summary>
        public QuotationFragment()
        {
        }

        public QuotationFragment(QuotationActivity quotationActivity, List<QuotationModel> lstQuotationModels)
        {
            _quotationActivity = quotationActivity;
            _lstQuotationModels = lstQuotationModels;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            recyclerQuotation = new RecyclerView(Activity);
            try
            {
                recyclerQuotation.SetLayoutManager(new LinearLayoutManager(Activity));
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return recyclerQuotation;
        }

        /// <summary>
        /// The new list replaces the stored one, so a later rebuild of the view binds these rows
        /// and not the constructor's.
        /// </summary>
        public void UpdateData(List<QuotationModel> lstQuotationModels)
        {
            try
            {
                _lstQuotationModels = lstQuotationModels;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void BindData()
        {
            // The view exists only after OnCreateView; rows handed over before that are bound then.
            if (recyclerQuotation == null)
                return;
            if (quotationRecyclerAdapter == null)
            {
                quotationRecyclerAdapter = new QuotationRecyclerAdapter(_quotationActivity, _lstQuotationModels ?? new List<QuotationModel>());
                recyclerQuotation.SetAdapter(quotationRecyclerAdapter);
            }
            else
            {
                quotationRecyclerAdapter.UpdateItem(_lstQuotationModels ?? new List<QuotationModel>());
                // A rebuilt view brings a new RecyclerView without an adapter; the kept adapter is
                // attached to it here after its rows are refreshed.
                if (recyclerQuotation.GetAdapter() != quotationRecyclerAdapter)
                    recyclerQuotation.SetAdapter(quotationRecyclerAdapter);
            }
        }
    }
}
