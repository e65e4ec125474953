/*
 * Shows a list of opportunity rows in a RecyclerView built in code, for one pipeline tab. The rows
 * may arrive through the constructor or later through UpdateData; BindData binds them whenever the
 * view exists, creating the adapter once and afterwards only refreshing it. When the view is
 * rebuilt, the existing adapter is attached to the new RecyclerView.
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
    /// One pipeline stage tab of LeadOpportunityActivity: the opportunities the activity hands over.
    /// LeadOpportunityActivity filters them by stage and pushes the rows through UpdateData.
    /// </summary>
    public class PipeLineFragment : BaseFragment
    {
        private LeadOpportunityActivity _leadOpportunityActivity;
        private List<OpportunityModel> _lstOpportunityModels;
        private RecyclerView recyclerPipeline;
        private TabPipelineDataAdapter tabPipelineDataAdapter;

        /// <summary>
        /// Android uses this constructor when it recreates the fragment, so the activity and the
        /// rows stay null and BindData falls back to an empty list.
        /// </summary>
        public PipeLineFragment()
        {
        }

        public PipeLineFragment(LeadOpportunityActivity leadOpportunityActivity, List<OpportunityModel> lstOpportunityModels)
        {
            _leadOpportunityActivity = leadOpportunityActivity;
            _lstOpportunityModels = lstOpportunityModels;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A new RecyclerView is made on every view creation, so BindData must attach the
            // adapter again when one already exists.
            recyclerPipeline = new RecyclerView(Activity);
            try
            {
                recyclerPipeline.SetLayoutManager(new LinearLayoutManager(Activity));
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return recyclerPipeline;
        }

        public void UpdateData(List<OpportunityModel> lstOpportunityModels)
        {
            try
            {
                _lstOpportunityModels = lstOpportunityModels;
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
            if (recyclerPipeline == null)
                return;
            if (tabPipelineDataAdapter == null)
            {
                tabPipelineDataAdapter = new TabPipelineDataAdapter(_leadOpportunityActivity, _lstOpportunityModels ?? new List<OpportunityModel>());
                recyclerPipeline.SetAdapter(tabPipelineDataAdapter);
            }
            else
            {
                tabPipelineDataAdapter.UpdateItem(_lstOpportunityModels ?? new List<OpportunityModel>());
                // True after the view was rebuilt: the fresh RecyclerView has no adapter, so the
                // kept one is attached and shows the updated rows.
                if (recyclerPipeline.GetAdapter() != tabPipelineDataAdapter)
                    recyclerPipeline.SetAdapter(tabPipelineDataAdapter);
            }
        }
    }
}
