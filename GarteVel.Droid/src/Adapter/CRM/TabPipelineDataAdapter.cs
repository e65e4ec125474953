/*
 * Feeds a RecyclerView with opportunity rows. OnCreateViewHolder inflates layout_opportunity_view
 * for each new holder, and OnBindViewHolder passes the opportunity at that position, along with
 * the position, to OpportunityModelViewHolder.BindData. UpdateItem replaces the whole list and
 * redraws every row.
 */
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using GarteVel.Models;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter.CRM
{
    public class TabPipelineDataAdapter : RecyclerView.Adapter
    {
        Android.App.Activity _activity;
        List<OpportunityModel> _lstOpportunityModel;

        public TabPipelineDataAdapter(Android.App.Activity activity, List<OpportunityModel> lstOpportunityModel)
        {
            try
            {
                _activity = activity;
                _lstOpportunityModel = lstOpportunityModel;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override int ItemCount
        {
            // Reads the list directly, so the list passed in is expected to be non-null.
            get { return _lstOpportunityModel.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // A holder of another type gives null here; the exception from BindData is then
                // caught and logged.
                OpportunityModelViewHolder viewHolder = holder as OpportunityModelViewHolder;
                viewHolder.BindData(_lstOpportunityModel[position],position);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Returns the base value, so all rows share one view type.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return base.GetItemViewType(position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflated against parent without attaching, so the parent's layout parameters apply
            // while RecyclerView adds the view itself.
            View itemView = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.layout_opportunity_view, parent, false);
            return new OpportunityModelViewHolder(itemView, _activity);
        }

        /// <summary>
        /// Swaps in the new list and redraws every row rather than animating individual changes.
        /// </summary>
        public void UpdateItem(List<OpportunityModel> lstOpportunityModel)
        {
            try
            {
                this._lstOpportunityModel = lstOpportunityModel;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
