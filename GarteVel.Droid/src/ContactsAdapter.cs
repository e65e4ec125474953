/*
 * Feeds a list of ContactModel items to a RecyclerView, one row per item. Every position reports
 * view type 1, so OnCreateViewHolder inflates the contact row layout into a ContactViewHolder, and
 * OnBindViewHolder fills it from the item at that position. UpdateItem replaces the list reference
 * and redraws all rows.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using GarteVel.Helpers;
using GarteVel.Models;


namespace GarteVel.Droid
{
    public class ContactsAdapter : RecyclerView.Adapter
    {
        Android.App.Activity _context;
        static readonly int LAYOUT_LIST = 1;
        List<ContactModel> _contactModels;
        /// <summary>
        /// Holds the holder most recently bound.
        /// </summary>
        ContactViewHolder viewHolder;
        public ContactsAdapter(Android.App.Activity context,List<ContactModel> contactModels)
        {
            _context = context;
            _contactModels = contactModels;
        }
        /// <summary>
        /// Reads the current list, so the count follows whatever UpdateItem last set.
        /// </summary>
        public override int ItemCount => _contactModels.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                int ViewType = GetItemViewType(position);
                switch (ViewType)
                {
                    case 1:
                        viewHolder = holder as ContactViewHolder;
                        var user = _contactModels[position];
                        // Stores the row's position on its ripple layout before the holder binds
                        // the contact.
                        viewHolder.rippleLayout.Tag = position;
                        viewHolder.BindData(user);

                        break;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();

            }
        }
        public override int GetItemViewType(int position)
        {
            return LAYOUT_LIST;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {

            switch (viewType)
            {
                case 1:
                    View itemView1 = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.Customer_RowLayout, parent, false);

                    var vh1 = new ContactViewHolder(itemView1,_context);
                    return vh1;
                default:
                        break;

            }
            // Any view type other than 1 gets null, but GetItemViewType never returns another
            // value.
            return null;


        }
        public void UpdateItem(List<ContactModel> lstContacts)
        {
            try
            {
                _contactModels = lstContacts;
                // Redraws every row, because the new list may differ anywhere.
                NotifyDataSetChanged();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }



    }
}
