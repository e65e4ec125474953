/*
 * Binds one employee message that carries attachments. After the shared base binding, it fills the
 * description from the message body and lists the attachment ids in a horizontal nested list. The
 * constructor looks up both views and installs the layout manager once per holder. BindData runs
 * on every bind, so it must reset whatever a recycled holder still shows. Exceptions in either
 * step are caught and passed to LogException instead of propagating.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Employee
{
    using Activity = Android.App.Activity;
    public class EmployeeDetailsAttachmentsViewHolder : EmployeeDetailsBaseViewHolder
    {
        Activity _context;
        RecyclerView.Adapter _adapter;
        EmployeeMessageModel _item;
        /// <summary>
        /// Created on the first bind that has attachments and kept afterwards, so later binds of a
        /// recycled holder only swap its data through UpdateItem.
        /// </summary>
        AttachmentsAdapter _attachmentsadapter;
        public RecyclerView recyclerViewAttachments { get; set; }
        public TextView txtAttachmentsDescription { get; set; }
        public EmployeeDetailsAttachmentsViewHolder(View v, Activity context, RecyclerView.Adapter adapter)
             : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;

                recyclerViewAttachments = v.FindViewById<RecyclerView>(Resource.Id.recyclerViewAttachments);
                txtAttachmentsDescription = v.FindViewById<TextView>(Resource.Id.txtAttachmentsDescription);
                txtAttachmentsDescription.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);

                // Horizontal and not reversed, so item 0 sits at the leading edge.
                var layoutManager = new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
                layoutManager.ScrollToPosition(0);
                recyclerViewAttachments.SetLayoutManager(layoutManager);
                recyclerViewAttachments.SmoothScrollToPosition(0);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(EmployeeMessageModel item)
        {
            try
            {
                base.BindData(item);

                _item = item;

                Utils.HtmlTextWithLink(_context, txtAttachmentsDescription, item.Body);

                // With zero ids the nested list is set to Gone so it takes no space. The existing
                // adapter is kept for the next bind that has attachments.
                if (item.AttachmentIds.Count > 0)
                {
                    recyclerViewAttachments.Visibility = ViewStates.Visible;
                    if (_attachmentsadapter == null)
                    {
                        _attachmentsadapter = new AttachmentsAdapter(_context, item.AttachmentIds);
                        recyclerViewAttachments.SetAdapter(_attachmentsadapter);
                    }
                    else
                    {
                        _attachmentsadapter.UpdateItem(item.AttachmentIds);
                    }
                }
                else
                {
                    recyclerViewAttachments.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
