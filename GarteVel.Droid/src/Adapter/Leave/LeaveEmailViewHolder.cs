/*
 * Shows one email entry in a leave's message list. The base holder binds the fields shared by all
 * entries, and this class adds the message body rendered as HTML with tappable links.
 */
using System;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Models;
using Newtonsoft.Json;

namespace GarteVel.Droid.Adapter.Leave
{
    public class LeaveEmailViewHolder : LeaveBaseViewHolder
    {
        Android.App.Activity _context;
        RecyclerView.Adapter _adapter;
        LeaveMessageModel _item;
        public TextView txtEmailDescription { get; set; }
        public LeaveEmailViewHolder(View v,Android.App.Activity context,RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
			try
            {
				_context = context;
				_adapter = adapter;
                txtEmailDescription = v.FindViewById<TextView>(Resource.Id.txtEmailDescription);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public void BindData(LeaveMessageModel item)
        {
            try
            {
                // The base binding runs first, so the common fields are filled even though the
                // body is set afterwards.
                base.BindData(item);
                _item = item;
                Utils.HtmlTextWithLink(_context, txtEmailDescription, item.Body);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
