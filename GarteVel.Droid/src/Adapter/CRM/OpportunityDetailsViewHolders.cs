/*
 * Binds one opportunity message to a RecyclerView row. A shared base holder fills the author name,
 * a time line and an avatar, and three derived holders add, in turn, a notification body or
 * tracking list, an attachment strip, or an email body. Each derived constructor chains to the
 * base constructor, so the shared header views are found and styled before the holder's own views.
 * Each derived BindData hides the base method with new and calls base.BindData first, so callers
 * must hold the derived type for the extra content to be bound. Every constructor and bind method
 * logs and swallows exceptions instead of throwing.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using GarteVel.Helpers;
using GarteVel.Models;
using Square.Picasso;

namespace GarteVel.Droid.Adapter.CRM
{
    using Activity = Android.App.Activity;
    /// <summary>
    /// Holds the header views shared by every opportunity message row; derived holders reach them
    /// through the base constructor and base.BindData.
    /// </summary>
    public class OpportunityDetailsBaseViewHolder : RecyclerView.ViewHolder
    {
        #region Fields                       
        private Activity _context;
        private RecyclerView.Adapter _adapter;
        private OpportunityMessageModel _item;
        public ImageView imgAssignIcon { get; set; }
        public TextView txtUserName { get; set; }
        public TextView txtTime { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Finds the three header views in v by resource id and applies Roboto Medium to the name
        /// and Roboto Regular to the time. If an id is missing from the layout, FindViewById
        /// returns null and the typeface call throws, which is only logged.
        /// </summary>
        public OpportunityDetailsBaseViewHolder(View v, Activity context, RecyclerView.Adapter adapter) : base(v)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                imgAssignIcon = v.FindViewById<ImageView>(Resource.Id.imgAssignIcon);
                txtUserName = v.FindViewById<TextView>(Resource.Id.txtUserName);
                txtTime = v.FindViewById<TextView>(Resource.Id.txtTime);
                txtUserName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtTime.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Fills the header from item. If SubTypeDescription is set, for example "Note", the time
        /// line reads "Note • " followed by Utility.GetRelativeTime of CreateDate. If it is empty,
        /// the line holds CreateDate formatted with Utils.DateFormat and with Utils.TimeFormat,
        /// joined by a bullet.
        /// </summary>
        public void BindData(OpportunityMessageModel item)
        {
            try
            {
                _item = item;
                txtUserName.Text = item.AuthorUserName;
                if (!string.IsNullOrEmpty(_item.SubTypeDescription))
                {
                    txtTime.Text = $"{_item.SubTypeDescription} • {Utility.GetRelativeTime(_item.CreateDate)}";
                }
                else
                {
                    txtTime.Text = $"{_item.CreateDate.ToString(Utils.DateFormat)} • {_item.CreateDate.ToString(Utils.TimeFormat)}";
                }
                // When there is no author URL, the default profile image is set directly.
                // Otherwise the same default drawable is passed to Utils.SetRemoteImage along with
                // the URL.
                if (!string.IsNullOrEmpty(_item.AuthorUserUrl))
                {                    
                    Utils.SetRemoteImage(imgAssignIcon, _item.AuthorUserUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Mipmap.defaultprofile));
                }
                else
                {
                    // Setting the default explicitly replaces any avatar left from a message this
                    // recycled holder showed before.
                    imgAssignIcon.SetImageResource(Resource.Mipmap.defaultprofile);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
    /// <summary>
    /// Row for notification messages: it shows either a list of tracking details or the HTML body,
    /// and hides the other.
    /// </summary>
    public class OpportunityDetailsNotificationViewHolder : OpportunityDetailsBaseViewHolder
    {
        #region Fields                       
        private Activity _context;
        private RecyclerView.Adapter _adapter;
        private OpportunityMessageModel _item;
        public LinearLayout lnrAddCommentLayout { get; set; }
        public TextView txtBody { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// The base constructor has already set up the header; this adds the container for tracking
        /// rows and the body text.
        /// </summary>
        public OpportunityDetailsNotificationViewHolder(View v, Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                lnrAddCommentLayout = v.FindViewById<LinearLayout>(Resource.Id.lnrAddCommentLayout);
                txtBody = v.FindViewById<TextView>(Resource.Id.txtBody);
                txtBody.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Runs the base bind for the header, then chooses between tracking details and body by
        /// Trackingvalue.Count.
        /// </summary>
        public new void BindData(OpportunityMessageModel item)
        {
            try
            {
                base.BindData(item);
                _item = item;
                if (_item.Trackingvalue.Count > 0)
                {
                    // Clearing first is needed because the holder is recycled; without it, rows
                    // from the previously bound message would stay and the new ones would be
                    // appended after them.
                    lnrAddCommentLayout.RemoveAllViews();
                    txtBody.Visibility = ViewStates.Gone;
                    lnrAddCommentLayout.Visibility = ViewStates.Visible;
                    TextView[] txtTitle = null;
                    // Inflates one child row per tracking entry, in list order. For example, three
                    // entries give three child views, each with its own txtBody (not the holder's)
                    // showing that entry's TrackingDetail.
                    for (int i = 0; i < _item.Trackingvalue.Count; i++)
                    {
                        View view = LayoutInflater.From(_context).Inflate(Resource.Layout.item_opportunitydetails_notification_lead_oppotunity, null);
                        txtTitle = new TextView[_item.Trackingvalue.Count];
                        txtTitle[i] = view.FindViewById<TextView>(Resource.Id.txtBody);
                        txtTitle[i].Text = _item.Trackingvalue[i].TrackingDetail;
                        lnrAddCommentLayout.AddView(view);
                    }                    
                }
                else
                {
                    // With no tracking values, the container is hidden and the message body is
                    // rendered as HTML through Utils.HtmlTextWithLink.
                    txtBody.Visibility = ViewStates.Visible;
                    lnrAddCommentLayout.Visibility = ViewStates.Gone;
                    Utils.HtmlTextWithLink(_context, txtBody, _item.Body);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
    /// <summary>
    /// Row for messages with attachments: an HTML description above a horizontal list built from
    /// the message's attachment ids.
    /// </summary>
    public class OpportunityDetailsAttachmentsViewHolder : OpportunityDetailsBaseViewHolder
    {
        #region Fields                       
        private Activity _context;
        private RecyclerView.Adapter _adapter;
        private OpportunityMessageModel _item;
        AttachmentsAdapter _attachmentsadapter;
        public RecyclerView recyclerAttachments { get; set; }
        public TextView txtAttachmentsDescription { get; set; }

        #endregion

        #region Constructors

        public OpportunityDetailsAttachmentsViewHolder(View v, Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                recyclerAttachments = v.FindViewById<RecyclerView>(Resource.Id.recyclerAttachments);
                txtAttachmentsDescription = v.FindViewById<TextView>(Resource.Id.txtAttachmentsDescription);
                txtAttachmentsDescription.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                // A horizontal, non-reversed layout lets the attachments scroll sideways, starting
                // from the first item.
                LinearLayoutManager layoutManager = new LinearLayoutManager(_context, LinearLayoutManager.Horizontal, false);
                layoutManager.ScrollToPosition(0);
                recyclerAttachments.SetLayoutManager(layoutManager);
                recyclerAttachments.SmoothScrollToPosition(0);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Binds the header through the base method, then the description and the attachment strip.
        /// </summary>
        public new void BindData(OpportunityMessageModel item)
        {
            try
            {
                base.BindData(item);
                _item = item;
                Utils.HtmlTextWithLink(_context, txtAttachmentsDescription, _item.Body);
                if (_item.AttachmentIds.Count > 0)
                {
                    recyclerAttachments.Visibility = ViewStates.Visible;
                    // The nested AttachmentsAdapter is created once per holder and then reused;
                    // later binds pass the new id list to UpdateItem instead of setting a new
                    // adapter.
                    if (_attachmentsadapter == null)
                    {
                        _attachmentsadapter = new AttachmentsAdapter(_context, _item.AttachmentIds);
                        recyclerAttachments.SetAdapter(_attachmentsadapter);
                    }
                    else
                    {
                        _attachmentsadapter.UpdateItem(_item.AttachmentIds);
                    }
                }
                else
                {
                    // An empty id list only hides the strip and keeps the adapter, so a later bind
                    // with ids updates and shows it again.
                    recyclerAttachments.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
    /// <summary>
    /// Row for email messages: the shared header plus the email body rendered as HTML with links.
    /// </summary>
    public class OpportunityDetailsEmailViewHolder : OpportunityDetailsBaseViewHolder
    {
        #region Fields                       
        private Activity _context;
        private RecyclerView.Adapter _adapter;
        private OpportunityMessageModel _item;
        public TextView txtEmailDescription { get; set; }

        #endregion

        #region Constructors

        public OpportunityDetailsEmailViewHolder(View v, Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                txtEmailDescription = v.FindViewById<TextView>(Resource.Id.txtEmailDescription);
                txtEmailDescription.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Binds the header through the base method, then renders Body into the email description.
        /// </summary>
        public new void BindData(OpportunityMessageModel item)
        {
            try
            {
                base.BindData(item);
                _item = item;
                Utils.HtmlTextWithLink(_context, txtEmailDescription, _item.Body);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
