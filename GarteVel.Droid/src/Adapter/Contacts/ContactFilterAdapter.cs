/*
 * Feeds a RecyclerView of filter options. The adapter inflates a ContactFilterViewHolder for each
 * row and delegates binding to it with the model and its position. UpdateItem swaps the whole list
 * and redraws it.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Net;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Contacts
{
    public class ContactFilterAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Activity passed to every view holder, which uses it for fonts and as the target of row
        /// clicks.
        /// </summary>
        Android.App.Activity _context;
        List<FilterModel> _lstFilter;

        public ContactFilterAdapter(Android.App.Activity context, List<FilterModel> lstFilter)
        {
            _context = context;
            _lstFilter = lstFilter;
        }

        public override int ItemCount
        {
            get
            {
                return _lstFilter.Count; 
            }
        }

        /// <summary>
        /// The holder is cast to the type created in OnCreateViewHolder. A failure during binding
        /// is logged instead of crashing the list.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                ContactFilterViewHolder contactFilterViewHolder = holder as ContactFilterViewHolder;
                contactFilterViewHolder.BindData(_lstFilter[position], position);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Inflates with the parent but without attaching, so the RecyclerView controls when the
        /// row is added.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.ContactFilterRowSingle, parent, false);
            return new ContactFilterViewHolder(itemView, _context);
        }

        /// <summary>
        /// Replaces the list and redraws all rows. Exceptions are logged.
        /// </summary>
        public void UpdateItem(List<FilterModel> lstFilter)
        {
            try
            {
                _lstFilter = lstFilter;
                NotifyDataSetChanged();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
