/*
 * Shows a leave message below the shared header from LeaveBaseViewHolder. If the message has
 * tracking values, it shows one inflated line per tracking entry; otherwise it shows the body as
 * HTML with links.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Helpers;
using GarteVel.Models;
using Java.Lang;
using System;
using Sys = System;

namespace GarteVel.Droid.Adapter.Leave
{
    using Activity = Android.App.Activity;

    public class LeaveNotificationViewHolder : LeaveBaseViewHolder
    {
        Activity _context;
        RecyclerView.Adapter _adapter;
        LeaveMessageModel _item;
        
        public LinearLayout lnrAddComment { get; set; }
        public TextView txtBody { get; set; }

        public LeaveNotificationViewHolder(View v, Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;

                lnrAddComment = v.FindViewById<LinearLayout>(Resource.Id.lnrAddComment);
                txtBody = v.FindViewById<TextView>(Resource.Id.txtBody);
            }
            catch (Sys.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This hides the base BindData rather than overriding it, so it runs only when called
        /// through a LeaveNotificationViewHolder reference.
        /// </summary>
        public void BindData(LeaveMessageModel item)
        {
            try
            {
                base.BindData(item);
                _item = item;

                // A null Trackingvalue throws here and is logged after the header is already
                // filled.
                if(item.Trackingvalue.Count > 0)
                {
                    // Clearing first matters because the holder is recycled. Otherwise a row would
                    // keep the lines of earlier messages and append new ones. For example, a
                    // message with three tracking values ends with exactly three
                    // lv_message_add_comment children.
                    lnrAddComment.RemoveAllViews();
                    txtBody.Visibility = ViewStates.Gone;
                    lnrAddComment.Visibility = ViewStates.Visible;                    
                    for (int i = 0; i < item.Trackingvalue.Count; i++)
                    {
                        View itemView = LayoutInflater.From(_context).Inflate(Resource.Layout.lv_message_add_comment, null);
                        TextView[] comentbody = new TextView[item.Trackingvalue.Count];
                        comentbody[i] = itemView.FindViewById<TextView>(Resource.Id.txtaddComment);
                        comentbody[i].Text = item.Trackingvalue[i].TrackingDetail;
                        lnrAddComment.AddView(itemView);
                    }
                }
                else
                {
                    // This branch resets both visibilities, hiding any lines left from an earlier
                    // tracked message bound to this holder.
                    txtBody.Visibility = ViewStates.Visible;
                    lnrAddComment.Visibility = ViewStates.Gone;
                    Utils.HtmlTextWithLink(_context, txtBody, item.Body);
                }
            }
            catch (Sys.Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
