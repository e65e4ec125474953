/*
 * Binds one LeadMessageModel into a row of the lead details list. A base holder fills the author
 * name, a timestamp line and the author avatar, and three subclasses handle notification,
 * attachment and email rows. Each subclass constructor first runs the base constructor to find the
 * shared header views, then finds its own views. Each subclass BindData calls the base BindData
 * before filling its own part. Because BindData is not virtual, the subclass versions hide the
 * base one, so the adapter must call BindData through the derived type for the row body to be
 * filled. Every constructor and bind catches and logs exceptions instead of letting them escape.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using GarteVel.Droid.Activity;
using GarteVel.Helpers;
using GarteVel.Models;
using Square.Picasso;
using static Android.Views.View;
using SupportFragment = Android.Support.V4.App.Fragment;

namespace GarteVel.Droid.Adapter
{
    /// <summary>
    /// Holds the header views shared by all lead detail rows. Every row layout must contain
    /// imgAssignIcon, txtUserName and txtTime; if one is missing, FindViewById gives null,
    /// SetTypeface throws, and the catch only logs it.
    /// </summary>
    public class LeadDetaisBaseViewHolder : Android.Support.V7.Widget.RecyclerView.ViewHolder
    {
        /// <summary>
        /// These fields are private, so each subclass stores its own copy of the adapter, the
        /// activity and the bound item.
        /// </summary>
        private Android.Support.V7.Widget.RecyclerView.Adapter _adapter;
        private Android.App.Activity _context;
        private LeadMessageModel _item;
        public ImageView imgAssignIcon { get; set; }
        public TextView txtUserName { get; set; }
        public TextView txtTime { get; set; }

        public LeadDetaisBaseViewHolder(View v, Android.App.Activity context, Android.Support.V7.Widget.RecyclerView.Adapter adapter) : base(v)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                imgAssignIcon = v.FindViewById<ImageView>(Resource.Id.imgAssignIcon);
                txtUserName = v.FindViewById<TextView>(Resource.Id.txtUserName);
                txtTime = v.FindViewById<TextView>(Resource.Id.txtTime);
                // Fonts are set once here rather than in BindData, because one holder is reused to
                // show many items.
                txtUserName.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtTime.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Fills the header only; each subclass BindData calls this first and then fills the row
        /// body.
        /// </summary>
        public void BindData(LeadMessageModel item)
        {
            try
            {
                _item = item;

                txtUserName.Text = item.AuthorUserName;

                // With a sub type, the line reads the description, a bullet and a relative time,
                // for example "Note • " followed by whatever Utility.GetRelativeTime returns.
                // Without a sub type, it shows the creation date and time in the Utils formats,
                // joined by the same bullet.
                if (!string.IsNullOrEmpty(item.SubTypeDescription))
                {
                    // Added (•) before date
                    txtTime.Text = string.Format("{0} • {1}", item.SubTypeDescription, Utility.GetRelativeTime(item.CreateDate));
                }
                else
                {
                    txtTime.Text = string.Format("{0} • {1}", item.CreateDate.ToString(Utils.DateFormat), item.CreateDate.ToString(Utils.TimeFormat));
                }

                // Load Image from ImageURL
                if (!string.IsNullOrEmpty(item.AuthorUserUrl))
                {
                    // The ic_user drawable is the placeholder for the remote load. Without a URL,
                    // the same icon is set directly, so a recycled holder never keeps the previous
                    // author's picture.
                    Utils.SetRemoteImage(imgAssignIcon, item.AuthorUserUrl, true, false, Android.Support.V4.Content.ContextCompat.GetDrawable(_context, Resource.Drawable.ic_user));
                }
                else
                {
                    imgAssignIcon.SetImageResource(Resource.Drawable.ic_user);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Row for tracking notifications: it shows either a list of tracking lines or the HTML body,
    /// never both.
    /// </summary>
    public class LeadDetaisNotificationViewHolder : LeadDetaisBaseViewHolder
    {
        private Android.Support.V7.Widget.RecyclerView.Adapter _adapter;
        private Android.App.Activity _context;
        private LeadMessageModel _item;
        public LinearLayout lnrAddComment { get; set; }
        public TextView txtBody { get; set; }

        public LeadDetaisNotificationViewHolder(View v, Android.App.Activity context, Android.Support.V7.Widget.RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                lnrAddComment = v.FindViewById<LinearLayout>(Resource.Id.lnrAddComment);
                txtBody = v.FindViewById<TextView>(Resource.Id.txtBody);
                txtBody.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(LeadMessageModel item)
        {
            try
            {
                // base class bind date
                base.BindData(item);

                _item = item;

                // With tracking entries, the body is hidden and one listitem_lead_assign row is
                // added per entry, in list order; for example, three entries give three rows. With
                // no entries, the row container is hidden and the body is shown as HTML with
                // links.
                if (item.Trackingvalue.Count > 0)
                {
                    // Clearing first matters because holders are recycled; without it, rows from
                    // an earlier item would stay above the new ones.
                    lnrAddComment.RemoveAllViews();
                    txtBody.Visibility = ViewStates.Gone;
                    lnrAddComment.Visibility = ViewStates.Visible;

                    for (int i = 0; i < item.Trackingvalue.Count; i++)
                    {
                        // Each row is inflated with no parent and then added to lnrAddComment
                        // below the rows added before it.
                        View rowView = LayoutInflater.From(_context).Inflate(Resource.Layout.listitem_lead_assign, null);
                        TextView[] TxtView = new TextView[item.Trackingvalue.Count];
                        TxtView[i] = rowView.FindViewById<TextView>(Resource.Id.txtLeadAssign);
                        TxtView[i].Text = item.Trackingvalue[i].TrackingDetail;
                        lnrAddComment.AddView(rowView);
                    }
                }
                else
                {
                    txtBody.Visibility = ViewStates.Visible;
                    lnrAddComment.Visibility = ViewStates.Gone;
                    Utils.HtmlTextWithLink(_context, txtBody, item.Body);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }


    /// <summary>
    /// Row for attachments: an HTML description plus a horizontal list of attachment ids, shown by
    /// a nested AttachmentsAdapter.
    /// </summary>
    public class LeadDetailsAttachmentsViewHolder : LeadDetaisBaseViewHolder
    {
        private Android.Support.V7.Widget.RecyclerView.Adapter _adapter;
        private Android.App.Activity _context;
        private LeadMessageModel _item;
        public Android.Support.V7.Widget.RecyclerView recyclerViewAttachments { get; set; }
        public TextView txtAttachmentsDescription { get; set; }
        /// <summary>
        /// Created on the first bind that has attachments and reused afterwards, so later binds
        /// only swap its data.
        /// </summary>
        AttachmentsAdapter _attachmentsadapter;

        public LeadDetailsAttachmentsViewHolder(View v, Android.App.Activity context, Android.Support.V7.Widget.RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                recyclerViewAttachments = v.FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.recyclerViewAttachments);
                txtAttachmentsDescription = v.FindViewById<TextView>(Resource.Id.txtAttachmentsDescription);
                txtAttachmentsDescription.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                // Horizontal and not reversed, so attachments run left to right starting at
                // position 0.
                Android.Support.V7.Widget.LinearLayoutManager lManager = new Android.Support.V7.Widget.LinearLayoutManager(context, Android.Support.V7.Widget.LinearLayoutManager.Horizontal, false);
                lManager.ScrollToPosition(0);
                recyclerViewAttachments.SetLayoutManager(lManager);
                recyclerViewAttachments.SmoothScrollToPosition(0);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(LeadMessageModel item)
        {
            try
            {
                // base class bind date
                base.BindData(item);

                _item = item;
                Utils.HtmlTextWithLink(_context, txtAttachmentsDescription, item.Body);

                // With no attachment ids, the nested list is hidden, but the nested adapter is
                // kept for the next item that has some.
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
    /// <summary>
    /// Row for emails: the shared header plus the body rendered as HTML with links.
    /// </summary>
    public class LeadDetailsEmailViewHolder : LeadDetaisBaseViewHolder
    {
        private Android.Support.V7.Widget.RecyclerView.Adapter _adapter;
        private Android.App.Activity _context;
        private LeadMessageModel _item;
        public TextView txtEmailDescription { get; set; }

        public LeadDetailsEmailViewHolder(View v, Android.App.Activity context, Android.Support.V7.Widget.RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                txtEmailDescription = v.FindViewById<TextView>(Resource.Id.txtEmailDescription);
                txtEmailDescription.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(LeadMessageModel item)
        {
            try
            {
                // base class bind date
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
