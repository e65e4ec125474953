/*
 * Supplies a RecyclerView with one row per UserActivityModel. OnCreateViewHolder inflates the
 * ViewUserActivity layout into a UserActivityViewHolder that also carries the hosting activity.
 * OnBindViewHolder hands the model at the row's position to that holder's BindData. UpdateItem
 * swaps in a new list and asks the view to rebind every row.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using GarteVel.Helpers;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Droid.Activity.Meeting;
using GarteVel.Models;
using Newtonsoft.Json;

namespace GarteVel.Droid.Adapter
{
    public class UserActivityAdapter : RecyclerView.Adapter
    {
        #region Varamiables
        private Android.App.Activity _context;
        private List<UserActivityModel> _userActivityModels;
        private UserActivityViewHolder viewHolder;
        #endregion

        public UserActivityAdapter(Android.App.Activity context, List<UserActivityModel> userActivityModels) 
        {
            _context = context;
            _userActivityModels = userActivityModels;
        }

        public override int ItemCount
        {
            // Reads whichever list is currently installed, set by the constructor or by the last
            // UpdateItem call, so the row count follows that list.
            get { return _userActivityModels.Count; }
        }

        #region Methods

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The cast yields null for a holder of another type; the exception this causes in
                // BindData is logged rather than thrown, as is one from an out-of-range position.
                viewHolder = holder as UserActivityViewHolder;
                var item = _userActivityModels[position];

                viewHolder.BindData(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Passing false for attachToRoot lets RecyclerView attach the row itself while the row
            // still takes layout parameters from the parent.
            View itemView = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.ViewUserActivity, parent, false);

            return new UserActivityViewHolder(itemView, _context);
        }
        public void UpdateItem(List<UserActivityModel> lstActivityModel)
        {
            try
            {
                _userActivityModels = lstActivityModel;
                // No per-item change information is given, so every visible row is rebound against
                // the new list.
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
