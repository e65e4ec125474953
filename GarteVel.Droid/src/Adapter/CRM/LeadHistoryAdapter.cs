/*
 * Shows a lead's history as a RecyclerView timeline. LeadHistoryAdapter maps each message's
 * MessageType to one of three view types, builds the matching holder and layout in
 * OnCreateViewHolder, and in OnBindViewHolder passes the message and a first-row flag to that
 * holder's BindData. Each holder subclass first calls the base BindData to fill the shared author,
 * time and avatar header, then tints its badge from the message's Color string and fills its own
 * body. Bind errors are logged, and the row keeps whatever it had bound up to that point.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Helpers;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.CRM
{
    using Activity = Android.App.Activity;
    /// <summary>
    /// Timeline of lead history. The view type comes from each message's MessageType, and each type
    /// has its own holder and layout.
    /// </summary>
    public class LeadHistoryAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// These values double as RecyclerView view types, so they must stay distinct.
        /// </summary>
        public static int ITEM_TYPE_COMMENT = 3;
        public static int ITEM_TYPE_NOTIFICATION = 2;
        public static int ITEM_TYPE_EMAIL = 4;

        Activity _context;
        List<LeadMessageModel> _lstLeadMessage;
        /// <summary>
        /// Scratch value set again on every bind. It only carries the position-0 check from the
        /// switch to the BindData call below.
        /// </summary>
        private bool _isFirstLine;
        /// <summary>
        /// The list is kept by reference, not copied. A null list makes ItemCount throw, so callers
        /// pass an empty list when there is no history.
        /// </summary>
        public LeadHistoryAdapter(Activity context,
            List<LeadMessageModel> lstLeadMessage)
        {
            _context = context;
            _lstLeadMessage = lstLeadMessage;
        }

        /// <summary>
        /// Reads whichever list UpdateItems last stored, so the count and the bound rows stay in
        /// step only after NotifyDataSetChanged.
        /// </summary>
        public override int ItemCount => _lstLeadMessage.Count;

        /// <summary>
        /// Position 0 is the top of the timeline. It is flagged so its holder hides the connector
        /// line above it.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // Computed from the same message as in OnCreateViewHolder, so the casts below
                // match the holder class that was built. If they ever differed, the as-cast would
                // give null and the call would throw into the catch.
                int viewType = GetItemViewType(position);
                switch (position)
                {
                    case 0:
                        _isFirstLine = true;
                        break;
                    default:
                        _isFirstLine = false;
                        break;
                }
                // Each branch uses a two-argument BindData, which in turn fills the shared header
                // through the base overload.
                if (viewType == ITEM_TYPE_NOTIFICATION)
                {
                    (holder as LeadHistoryNotificationViewHolder).BindData(_lstLeadMessage[position], _isFirstLine);

                }

                else if (viewType == ITEM_TYPE_COMMENT)
                {
                    (holder as LeadHistoryAttachmentsViewHolder).BindData(_lstLeadMessage[position], _isFirstLine);
                }

                else if (viewType == ITEM_TYPE_EMAIL)
                {
                    (holder as LeadHistoryEmailViewHolder).BindData(_lstLeadMessage[position], _isFirstLine);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// An unrecognised MessageType is shown with the notification layout, so every position
        /// maps to one of the known view types.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            // Each test indexes the list again. For example, a Comment message returns 3, which
            // OnCreateViewHolder turns into the comment layout and
            // LeadHistoryAttachmentsViewHolder.
            if (_lstLeadMessage[position].MessageType == Helpers.MessageType.Notification)
                return ITEM_TYPE_NOTIFICATION;
            else if (_lstLeadMessage[position].MessageType == Helpers.MessageType.Comment)
                 return ITEM_TYPE_COMMENT;
            else if (_lstLeadMessage[position].MessageType == Helpers.MessageType.Email)
                 return ITEM_TYPE_EMAIL;
            else
                 return ITEM_TYPE_NOTIFICATION;
        }

        /// <summary>
        /// Inflates with the parent but attachToRoot false, so the RecyclerView's layout params
        /// apply while the RecyclerView itself adds the view.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == ITEM_TYPE_NOTIFICATION)
            {
                View notiView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.listitem_leadnotification, parent, false);
                // Every holder gets the Activity, used for fonts, images and inflation, along with
                // this adapter.
                return new LeadHistoryNotificationViewHolder(notiView, _context, this);
            }
            else if (viewType == ITEM_TYPE_COMMENT)
            {
                View txtView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.listitem_leadmessage_comment, parent, false);
                // The comment type is paired with the attachments holder, which shows the body and
                // an attachment strip.
                return new LeadHistoryAttachmentsViewHolder(txtView, _context, this);
            }
            else if (viewType == ITEM_TYPE_EMAIL)
            {
                View txtView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.listitem_leadmessage_email, parent, false);
                return new LeadHistoryEmailViewHolder(txtView, _context, this);
            }
            // Reached only for a view type other than 2, 3 or 4, which GetItemViewType never
            // returns.
            return null;

        }

        /// <summary>
        /// Replaces the whole list and rebinds every row. Nothing is diffed.
        /// </summary>
        public void UpdateItems(List<LeadMessageModel> lstLeadMessage)
        {
            try
            {
                _lstLeadMessage = lstLeadMessage;
                // Rebinds every row, which also recomputes which row counts as position 0 for the
                // connector line.
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Shared header for every history row: author, time and avatar.
    /// </summary>
    public class LeadHistoryBaseViewHolder : RecyclerView.ViewHolder
    {
        Android.App.Activity _context;
        RecyclerView.Adapter _adapter;
        LeadMessageModel _item;
        /// <summary>
        /// The author's avatar, filled by BindData from AuthorUserUrl or the default drawable.
        /// </summary>
        public ImageView imgAssignIcon { get; set; }
        public TextView txtUserName { get; set; }
        public TextView txtTime { get; set; }
        /// <summary>
        /// Looks up the header views by ids that each of the three row layouts has to contain. If
        /// one is missing, SetTypeface throws, and the catch skips the rest of the setup.
        /// </summary>
        public LeadHistoryBaseViewHolder(View v, Android.App.Activity context, RecyclerView.Adapter adapter) : base(v)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                imgAssignIcon = v.FindViewById<ImageView>(Resource.Id.imgAssignIcon);
                txtUserName = v.FindViewById<TextView>(Resource.Id.txtUserName);
                txtTime = v.FindViewById<TextView>(Resource.Id.txtTime);

                // Fonts are set once per holder and not on each bind, because the holder is reused
                // across items.
                txtUserName.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtTime.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        /// <summary>
        /// With a subtype the line reads like "Stage changed • 2 hours ago". Without one it shows
        /// the absolute date and time.
        /// </summary>
        public void BindData(LeadMessageModel item)
        {
            try
            {
                _item = item;
                txtUserName.Text = item.AuthorUserName;
                if (!string.IsNullOrEmpty(item.SubTypeDescription))
                {
                    // SubTypeDescription goes before the bullet, and the relative time from
                    // Utility.GetRelativeTime goes after it.
                    txtTime.Text = string.Format("{0} • {1}", item.SubTypeDescription, Utility.GetRelativeTime(item.CreateDate));
                }
                else
                    txtTime.Text = string.Format("{0} • {1}", item.CreateDate.ToString(Utils.DateFormat), item.CreateDate.ToString(Utils.TimeFormat));
                // The default avatar is set explicitly, so a recycled holder never keeps the
                // previous author's image.
                if (!string.IsNullOrEmpty(item.AuthorUserUrl))
                {
                    Utils.SetRemoteImage(imgAssignIcon, item.AuthorUserUrl, true, false,
                                  Android.Support.V4.Content.ContextCompat.GetDrawable(_context, Resource.Drawable.defaultavatar), 0, 0);
                }
                else
                {
                    // Resets the avatar when there is no URL, so the image from a recycled row is
                    // replaced.
                    imgAssignIcon.SetImageResource(Resource.Drawable.defaultavatar);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Notification row: the shared header and a badge, then either the tracked-change lines or the
    /// HTML body, and the connector line.
    /// </summary>
    public class LeadHistoryNotificationViewHolder : LeadHistoryBaseViewHolder
    {
        /// <summary>
        /// These fields hide the base class's private ones, which hold the same values.
        /// </summary>
        Android.App.Activity _context;
        RecyclerView.Adapter _adapter;
        LeadMessageModel _item;
        /// <summary>
        /// Bound to lnrMessageData. It holds one inflated custom_field view for each tracked
        /// change.
        /// </summary>
        public LinearLayout lnrAddComment { get; set; }
        public TextView txtBody { get; set; }
        public TextView txtBadgeComment { get; set; }
        /// <summary>
        /// Connector line above the row. It is made invisible on the first row.
        /// </summary>
        public View viewUp { get; set; }

        /// <summary>
        /// The base constructor runs first, so the header views are found before these.
        /// </summary>
        public LeadHistoryNotificationViewHolder(View v, Android.App.Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                lnrAddComment = v.FindViewById<LinearLayout>(Resource.Id.lnrMessageData);
                txtBody = v.FindViewById<TextView>(Resource.Id.txtBody);
                txtBadgeComment = v.FindViewById<TextView>(Resource.Id.txtBadgeComment);
                viewUp = v.FindViewById<View>(Resource.Id.viewUp);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Shows tracked changes, one inflated row each, when there are any. Otherwise it shows the
        /// HTML body.
        /// </summary>
        public void BindData(LeadMessageModel item, bool _isFirstLine)
        {
            try
            {
                // Resolves to the base one-argument overload, so the header is filled even if the
                // badge colour below throws.
                BindData(item);
                _item = item;
                // A new drawable on each bind, so no two rows share one tinted instance. The
                // corner radius rounds the badge.
                GradientDrawable drawable = new GradientDrawable();
                drawable.SetCornerRadius(30f);
                // Color.ParseColor throws on a null or malformed Color. The catch then skips the
                // rest of the bind, so the row keeps its recycled content.
                drawable.SetTintList(Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(_item.Color)));
                txtBadgeComment.Background = drawable;

                // A null Trackingvalue throws here, and the catch leaves the body and connector as
                // the recycled row had them.
                if (item.Trackingvalue.Count > 0)
                {
                    // Cleared first because a recycled holder still holds the inflated rows from
                    // its previous item.
                    lnrAddComment.RemoveAllViews();
                    txtBody.Visibility = ViewStates.Gone;
                    lnrAddComment.Visibility = ViewStates.Visible;
                    // One inflated view for each tracking entry, in list order. For example, three
                    // entries add three lines under the header.
                    for (int i = 0; i < item.Trackingvalue.Count; i++)
                    {
                        View view = LayoutInflater.From(_context).Inflate(Resource.Layout.custom_field, null);
                        TextView[] textviews = new TextView[item.Trackingvalue.Count];
                        // Here txtBody is looked up inside the newly inflated custom_field view,
                        // not the holder's own txtBody.
                        textviews[i] = view.FindViewById<TextView>(Resource.Id.txtBody);
                        textviews[i].Text = _item.Trackingvalue[i].TrackingDetail;
                        lnrAddComment.AddView(view);
                    }
                }
                else
                {
                    txtBody.Visibility = ViewStates.Visible;
                    lnrAddComment.Visibility = ViewStates.Gone;
                    // The old tracked-change rows stay in lnrAddComment while it is hidden. The
                    // next bind with tracked changes clears them first.
                    Utils.HtmlTextWithLink(_context, txtBody, _item.Body);
                }

                // Invisible rather than Gone, so the first row keeps the same layout spacing as
                // the rest.
                if (_isFirstLine)
                {
                    viewUp.Visibility = ViewStates.Invisible;
                }
                else
                {
                    viewUp.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

    }

    /// <summary>
    /// Comment row with a horizontal strip of attachments.
    /// </summary>
    public class LeadHistoryAttachmentsViewHolder : LeadHistoryBaseViewHolder
    {
        Android.App.Activity _context;
        RecyclerView.Adapter _adapter;
        LeadMessageModel _item;
        /// <summary>
        /// Created on the first bind that has attachments and kept for the holder's whole life.
        /// </summary>
        AttachmentsAdapter _attachmentsadapter;
        public RecyclerView recyclerViewAttachments { get; set; }
        public TextView txtAttachmentsDescription { get; set; }
        public TextView txtBadgeAttachments { get; set; }
        public View viewUp { get; set; }
        public LeadHistoryAttachmentsViewHolder(View v, Android.App.Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                recyclerViewAttachments = v.FindViewById<RecyclerView>(Resource.Id.recyclerViewAttachments);
                txtAttachmentsDescription = v.FindViewById<TextView>(Resource.Id.txtAttachmentsDescription);

                txtAttachmentsDescription.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtBadgeAttachments = v.FindViewById<TextView>(Resource.Id.txtBadgeAttachments);

                // A horizontal, non-reversed strip, so attachments scroll sideways within the row.
                var layoutManager = new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
                layoutManager.ScrollToPosition(0);
                recyclerViewAttachments.SetLayoutManager(layoutManager);
                recyclerViewAttachments.SmoothScrollToPosition(0);
                // Found after the layout-manager setup. If any earlier lookup or call throws, this
                // stays null and setting its visibility in BindData fails into the catch.
                viewUp = v.FindViewById<View>(Resource.Id.viewUp);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        /// <summary>
        /// Tints the badge, renders the comment body, then shows or hides the attachment strip and
        /// sets the connector.
        /// </summary>
        public void BindData(LeadMessageModel item, bool _isFirstLine)
        {
            try
            {
                // Fills the shared header through the base overload before the type-specific
                // parts.
                BindData(item);
                _item = item;
                GradientDrawable drawable = new GradientDrawable();
                drawable.SetCornerRadius(30f);
                // A null or malformed Color throws here, and the catch skips the body, strip and
                // connector for this bind.
                drawable.SetTintList(Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(_item.Color)));
                txtBadgeAttachments.Background = drawable;
                // The comment text goes into the description view as HTML with links.
                Utils.HtmlTextWithLink(_context, txtAttachmentsDescription, _item.Body);
                // A null AttachmentIds throws into the catch. With zero IDs the strip is hidden,
                // and the nested adapter keeps its previous list until the next bind with
                // attachments.
                if (item.AttachmentIds.Count > 0)
                {
                    recyclerViewAttachments.Visibility = ViewStates.Visible;
                    // Each holder creates one nested adapter and then reuses it, swapping only the
                    // ID list as the holder is recycled.
                    if (_attachmentsadapter == null)
                    {
                        // A holder that has only ever shown comments without attachments never
                        // gets a nested adapter at all.
                        _attachmentsadapter = new AttachmentsAdapter(_context, item.AttachmentIds);
                        recyclerViewAttachments.SetAdapter(_attachmentsadapter);
                    }
                    else
                        _attachmentsadapter.UpdateItem(item.AttachmentIds);
                }
                else
                    recyclerViewAttachments.Visibility = ViewStates.Gone;

                // Same connector rule as the notification row: invisible on the first row, visible
                // everywhere else.
                if (_isFirstLine)
                {
                    viewUp.Visibility = ViewStates.Invisible;
                }
                else
                {
                    viewUp.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// E-mail row: the shared header plus a badge and an HTML body.
    /// </summary>
    public class LeadHistoryEmailViewHolder : LeadHistoryBaseViewHolder
    {
        /// <summary>
        /// The same fields as the other row holders. They hide the base class's private fields of
        /// the same names.
        /// </summary>
        Android.App.Activity _context;
        RecyclerView.Adapter _adapter;
        LeadMessageModel _item;
        public TextView txtEmailDescription { get; set; }
        public TextView txtBadgeEmail { get; set; }
        public View viewUp { get; set; }
        /// <summary>
        /// Only the description, badge and connector are looked up here. The header comes from the
        /// base constructor.
        /// </summary>
        public LeadHistoryEmailViewHolder(View v, Android.App.Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                txtEmailDescription = v.FindViewById<TextView>(Resource.Id.txtEmailDescription);
                txtBadgeEmail = v.FindViewById<TextView>(Resource.Id.txtBadgeEmail);
                viewUp = v.FindViewById<View>(Resource.Id.viewUp);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        /// <summary>
        /// Fills the header, tints the badge, renders the e-mail body, then sets the connector.
        /// </summary>
        public void BindData(LeadMessageModel item, bool _isFirstLine)
        {
            try
            {
                // Resolves to the base one-argument overload, so author, time and avatar are
                // filled first.
                BindData(item);
                _item = item;
                GradientDrawable drawable = new GradientDrawable();
                drawable.SetCornerRadius(30f);
                // Color.ParseColor throws on a null or malformed Color, and the catch then skips
                // the body and connector.
                drawable.SetTintList(Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(_item.Color)));
                txtBadgeEmail.Background = drawable;
                // The message body is rendered as HTML with links into the description view.
                Utils.HtmlTextWithLink(_context, txtEmailDescription, _item.Body);
                // Invisible on the first row and visible on the others, as for the other row
                // types.
                if (_isFirstLine)
                {
                    viewUp.Visibility = ViewStates.Invisible;
                }
                else
                {
                    viewUp.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
