/*
 * Shows a leave message that carries attachments. The row has the shared header from
 * LeaveBaseViewHolder, the message body rendered as HTML with links, and a horizontal RecyclerView
 * of attachment ids. The nested AttachmentsAdapter is created on the first bind that has
 * attachments. Later binds reuse it through UpdateItem, since the holder is recycled across
 * messages.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using GarteVel.Helpers;
using GarteVel.Models;
using Java.Lang;
using System;
using Android.Graphics;
using Sys = System;

namespace GarteVel.Droid.Adapter.Leave
{
    using Activity = Android.App.Activity;

    public class LeaveAttachmentsViewHolder : LeaveBaseViewHolder
    {
        /// <summary>
        /// The base class keeps its own copies of these in private fields, so this class stores
        /// them again for its own use.
        /// </summary>
        Activity _context;
        RecyclerView.Adapter _adapter;
        LeaveMessageModel _item;
        AttachmentsAdapter _attachmentsadapter;


        public RecyclerView recyclerViewAttachments { get; set; }
        public TextView txtAttachmentsDescription { get; set; }

        public LeaveAttachmentsViewHolder(View v, Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;

                recyclerViewAttachments = v.FindViewById<RecyclerView>(Resource.Id.recyclerViewAttachments);
                txtAttachmentsDescription = v.FindViewById<TextView>(Resource.Id.txtAttachmentsDescription);

                txtAttachmentsDescription.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);

                // The list scrolls horizontally, is not reversed, and starts at the first
                // attachment.
                LinearLayoutManager layoutManager = new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
                layoutManager.ScrollToPosition(0);
                recyclerViewAttachments.SetLayoutManager(layoutManager);
                recyclerViewAttachments.SmoothScrollToPosition(0);
            }
            catch (Sys.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This method hides the base BindData rather than overriding it. A call through a
        /// LeaveBaseViewHolder reference fills only the header, so callers must hold this derived
        /// type.
        /// </summary>
        public void BindData(LeaveMessageModel item)
        {
            try
            {
                base.BindData(item);
                _item = item;
                Utils.HtmlTextWithLink(_context, txtAttachmentsDescription, item.Body);
                // A null AttachmentIds throws here and is logged, leaving the attachment list as
                // it was. An empty list hides the RecyclerView, and its adapter keeps the previous
                // items while hidden.
                if (item.AttachmentIds.Count > 0)
                {
                    recyclerViewAttachments.Visibility = ViewStates.Visible;

                    if (_attachmentsadapter == null)
                    {
                        _attachmentsadapter = new AttachmentsAdapter(_context, item.AttachmentIds);
                        recyclerViewAttachments.SetAdapter(_attachmentsadapter);
                    }
                    else
                        _attachmentsadapter.UpdateItem(item.AttachmentIds);
                }
                 else
                {
                    recyclerViewAttachments.Visibility = ViewStates.Gone;
                }
            }
            catch (Sys.Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
