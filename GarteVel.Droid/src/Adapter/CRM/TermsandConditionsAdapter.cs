/*
 * Feeds a list of terms and conditions into a RecyclerView, inflating one row per item and passing
 * the item and its position to the row holder's BindData.
 */
namespace GarteVel.Droid.Adapter.CRM
{
    using Android.App;
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Widget;
    using GarteVel.Models;
    using System;
    using System.Collections.Generic;

    public class TermsandConditionsAdapter : RecyclerView.Adapter
    {
        private Activity _context;
        private List<TermsAndConductionModel> _lstTermsandConditions;

        public TermsandConditionsAdapter(Activity context, List<TermsAndConductionModel> lstTermsandConditions)
        {
            try
            {
                _context = context;
                _lstTermsandConditions = lstTermsandConditions;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The count is read from the current list on each call, so the list set by UpdateItem is
        /// what later binds see.
        /// </summary>
        public override int ItemCount => _lstTermsandConditions.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The holder is cast with as, so a holder of another type becomes null; the
                // exception that follows is logged and the bind does not crash.
                TermsandConditionsListViewHolder termsConditionsListView = holder as TermsandConditionsListViewHolder;
                termsConditionsListView.BindData(_lstTermsandConditions[position], position);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.terms_and_conditions_item, parent, false);
            return new TermsandConditionsListViewHolder(itemView, _context);
        }

        /// <summary>
        /// Replaces the list reference instead of copying it and then rebinds all rows. Later
        /// changes the owner makes to the passed list show up on the next bind.
        /// </summary>
        public void UpdateItem(List<TermsAndConductionModel> lstTermsandConditions)
        {
            try
            {
                _lstTermsandConditions = lstTermsandConditions;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
