/*
 * Binds a deal's message history to a RecyclerView timeline. The adapter maps each message's
 * MessageType to one of three integer view types. OnCreateViewHolder inflates the matching layout
 * and holder, and OnBindViewHolder casts the holder back and hands it the message plus a flag that
 * is true only at position 0. Each row holder first calls a one-argument BindData from its base
 * class, then tints its badge from the message's colour, fills its own body and shows or hides its
 * upper connector. UpdateItem replaces the adapter's list as a whole, which triggers a full
 * rebind.
 */
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using GarteVel.Helpers;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.CRM
{
    /// <summary>
    /// Timeline adapter for a deal's history; it picks a row layout per message type and marks the
    /// first row so its upper connector line is hidden.
    /// </summary>
    public class OpportunityDetailsHistoryAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The host activity. ItemCount checks its type to choose between the full and the capped
        /// count, and every holder receives it for inflation, fonts and drawables.
        /// </summary>
        private Android.App.Activity _context;
        /// <summary>
        /// Backing list read by ItemCount, GetItemViewType and OnBindViewHolder. Only the reference
        /// is stored, so later changes to the caller's list show up at the next rebind.
        /// </summary>
        private List<OpportunityMessageModel> _lstLeadMessage;
        /// <summary>
        /// Public scratch value rewritten on every bind, so it only holds the flag for the position
        /// bound most recently.
        /// </summary>
        public bool _isFirstLine;

        /// <summary>
        /// Stores the host and the list reference without copying; nothing is bound until
        /// RecyclerView asks for items.
        /// </summary>
        public OpportunityDetailsHistoryAdapter(Android.App.Activity context, List<OpportunityMessageModel> lstLeadMessage)
        {
            _context = context;
            _lstLeadMessage = lstLeadMessage;
        }

        /// <summary>
        /// The full history screen shows every message; any other host shows at most the three
        /// latest entries, for example 3 of 10.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                // The as cast yields the same reference only when the host is a
                // LeadHistoryActivity and null otherwise, so the equality holds on that screen.
                if (_context == _context as Activity.CRM.LeadHistoryActivity)
                {
                    return _lstLeadMessage.Count;
                }
                else
                {
                    // Counts below three pass through unchanged, so 2 messages give 2 rows and an
                    // empty list gives none.
                    if (_lstLeadMessage.Count >= 3)
                        return 3;
                    else
                        return _lstLeadMessage.Count;
                }
            }
        }
        /// <summary>
        /// These values serve as both view-type ids and the keys that OnCreateViewHolder branches
        /// on.
        /// </summary>
        public static int ITEM_TYPE_COMMENT = 3;
        /// <summary>
        /// The values only need to differ from each other; RecyclerView uses them to keep holders
        /// of different layouts apart in its recycling pool.
        /// </summary>
        public static int ITEM_TYPE_NOTIFICATION = 2;
        public static int ITEM_TYPE_EMAIL = 4;

        /// <summary>
        /// Swaps in a new list and asks RecyclerView to rebind the visible rows. On the full
        /// history screen the row count follows the new list; elsewhere it is capped at three
        /// again.
        /// </summary>
        public void UpdateItem(List<OpportunityMessageModel> lstLeadMessage)
        {
            try
            {
                _lstLeadMessage = lstLeadMessage;
                // A full data-set change also rebinds row 0, so the first-line flag is worked out
                // again for the new first message.
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The first row sets _isFirstLine, which hides the connector above it so the
                // timeline starts at the first entry.
                int ItemType = GetItemViewType(position);
                if (position == 0)
                {
                    _isFirstLine = true;
                }
                else
                {
                    _isFirstLine = false;
                }
                // Each cast relies on OnCreateViewHolder having built the holder for the same
                // constant. An InvalidCastException would land in the catch and leave the row
                // unbound.
                if (ItemType == ITEM_TYPE_NOTIFICATION)
                {
                    OpportunityHistoryNotificationViewHolder holderNotification = (OpportunityHistoryNotificationViewHolder)holder;
                    holderNotification.BindData(_lstLeadMessage[position], _isFirstLine);
                }
                else if (ItemType == ITEM_TYPE_COMMENT)
                {
                    OpportunityHistoryAttachmentsViewHolder holderComments = (OpportunityHistoryAttachmentsViewHolder)holder;
                    holderComments.BindData(_lstLeadMessage[position], _isFirstLine);
                }
                else if (ItemType == ITEM_TYPE_EMAIL)
                {
                    OpportunityHistoryEmailViewHolder holderEmail = (OpportunityHistoryEmailViewHolder)holder;
                    holderEmail.BindData(_lstLeadMessage[position], _isFirstLine);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and the row keeps whatever it showed before, instead of
                // bringing down the list.
                ex.LogException();
            }
        }

        /// <summary>
        /// Unknown message types are shown with the notification row type.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            // Indexes the list directly, so position must be below the list's count; ItemCount
            // never returns more than that count.
            if (_lstLeadMessage[position].MessageType == MessageType.Notification)
            {
                return ITEM_TYPE_NOTIFICATION;
            }
            else if (_lstLeadMessage[position].MessageType == MessageType.Comment)
            {
                return ITEM_TYPE_COMMENT;
            }
            else if (_lstLeadMessage[position].MessageType == MessageType.Email)
            {
                return ITEM_TYPE_EMAIL;
            }
            else
            {
                return ITEM_TYPE_NOTIFICATION;
            }
        }


        /// <summary>
        /// Returns null for view types outside the three constants.
        /// </summary>
        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each branch inflates with attachToRoot false because RecyclerView attaches the row
            // itself, while parent.Context supplies the theme.
            if (viewType == ITEM_TYPE_NOTIFICATION)
            {
                View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.lead_history_notification, parent, false);
                // The holder receives the activity and this adapter along with the inflated view.
                OpportunityHistoryNotificationViewHolder vh = new OpportunityHistoryNotificationViewHolder(view, _context, this);
                return vh;
            }
            else if (viewType == ITEM_TYPE_COMMENT)
            {
                View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.lead_history_attachments, parent, false);
                OpportunityHistoryAttachmentsViewHolder vh = new OpportunityHistoryAttachmentsViewHolder(view, _context, this);
                return vh;
            }
            else if (viewType == ITEM_TYPE_EMAIL)
            {
                View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.lead_history_email, parent, false);
                OpportunityHistoryEmailViewHolder vh = new OpportunityHistoryEmailViewHolder(view, _context, this);
                return vh;
            }

            // GetItemViewType only yields the three constants, so this adapter's own view types
            // never reach this line.
            return null;
        }
    }

    /// <summary>
    /// Shared header for history rows: author name, a time line and the author's picture.
    /// </summary>
    public class OpportunityHistoryBaseViewHolder : Android.Support.V7.Widget.RecyclerView.ViewHolder
    {
        public ImageView imgAssignIcon { get; set; }
        public TextView txtUserName { get; set; }
        public TextView txtTime { get; set; }

        private Android.App.Activity _context;
        private Android.Support.V7.Widget.RecyclerView.Adapter _adapter;
        /// <summary>
        /// Holds the most recently bound message; a recycled holder overwrites it on each bind.
        /// </summary>
        private LeadMessageModel _item;

        /// <summary>
        /// The lookups expect the inflated layout to contain all three ids. A missing one leaves a
        /// null that throws at the typeface calls, and the exception is only logged.
        /// </summary>
        public OpportunityHistoryBaseViewHolder(View v, Android.App.Activity context, Android.Support.V7.Widget.RecyclerView.Adapter adapter) : base(v)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                imgAssignIcon = v.FindViewById<ImageView>(Resource.Id.imgAssignIcon);
                txtUserName = v.FindViewById<TextView>(Resource.Id.txtUserName);
                txtTime = v.FindViewById<TextView>(Resource.Id.txtTime);

                txtUserName.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtTime.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Fills the header from a LeadMessageModel and falls back to the default user icon when
        /// there is no picture URL.
        /// </summary>
        public void BindData(LeadMessageModel item)
        {
            try
            {
                _item = item;
                txtUserName.Text = item.AuthorUserName;
                // With a subtype the line reads "subtype • relative time"; otherwise it shows the
                // absolute date and time.
                if (!string.IsNullOrEmpty(item.SubTypeDescription))
                {
                    txtTime.Text = string.Format("{0} • {1}", item.SubTypeDescription, Utility.GetRelativeTime(item.CreateDate));
                }
                else
                {
                    // Date and time are formatted separately with the two format strings from
                    // Utils and joined with a bullet.
                    txtTime.Text = string.Format("{0} • {1}", item.CreateDate.ToString(Utils.DateFormat), item.CreateDate.ToString(Utils.TimeFormat));
                }

                if (!string.IsNullOrEmpty(item.AuthorUserUrl))
                {
                    // The default user icon is passed as the drawable argument, and the flag and
                    // number arguments go to Utils.SetRemoteImage as given.
                    Utils.SetRemoteImage(imgAssignIcon, item.AuthorUserUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Mipmap.user_icon_material), 0, 0, 3, 0);
                }
                else
                {
                    // Setting the resource explicitly also replaces a picture left over from a
                    // previous item on a recycled holder.
                    imgAssignIcon.SetImageResource(Resource.Mipmap.user_icon_material);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Notification row: lists tracked field changes when present, or else the HTML body.
    /// </summary>
    public class OpportunityHistoryNotificationViewHolder : OpportunityDetailsBaseViewHolder
    {
        public LinearLayout lnrAddComment { get; set; }
        public TextView txtBody { get; set; }
        public TextView txtBadgeComment { get; set; }
        public View viewUp { get; set; }

        /// <summary>
        /// These are the holder's own copies of the activity and adapter, kept apart from whatever
        /// the base class stores.
        /// </summary>
        private Android.App.Activity _context;
        private Android.Support.V7.Widget.RecyclerView.Adapter _adapter;
        private OpportunityMessageModel _item;

        /// <summary>
        /// Looks up the notification layout's views; here only the badge gets a typeface.
        /// </summary>
        public OpportunityHistoryNotificationViewHolder(View v, Android.App.Activity context, Android.Support.V7.Widget.RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                lnrAddComment = v.FindViewById<LinearLayout>(Resource.Id.lnrAddComment);
                txtBody = v.FindViewById<TextView>(Resource.Id.txtBody);
                txtBadgeComment = v.FindViewById<TextView>(Resource.Id.txtBadgeComment);
                viewUp = v.FindViewById<View>(Resource.Id.viewUp);
                txtBadgeComment.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs the base bind first, then chooses between tracking lines and the HTML body. The
        /// second parameter is the per-row flag supplied by the adapter.
        /// </summary>
        public void BindData(OpportunityMessageModel item, bool _isFirstLine)
        {
            try
            {
                BindData(item);
                _item = item;
                // The badge is a rounded shape tinted with the message's colour string, which must
                // parse as a colour or the bind stops in the catch.
                GradientDrawable gd = new GradientDrawable();
                // GradientDrawable takes this radius in pixels, so the badge's rounding does not
                // scale with screen density.
                gd.SetCornerRadius(30);
                gd.SetTintList(ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(item.Color)));
                txtBadgeComment.Background = gd;
                // Trackingvalue must be non-null, because a null list throws here and the
                // exception is only logged.
                if (item.Trackingvalue.Count > 0)
                {
                    // Old tracking lines are removed first because a recycled holder still holds
                    // lines from its earlier item.
                    lnrAddComment.RemoveAllViews();
                    // Body and tracking container are switched as a pair, so only one of them is
                    // visible.
                    txtBody.Visibility = ViewStates.Gone;
                    lnrAddComment.Visibility = ViewStates.Visible;
                    for (int i = 0; i < item.Trackingvalue.Count; i++)
                    {
                        // Inflating with a null root drops the template's own layout params, so
                        // the LinearLayout applies its defaults to each line.
                        View inflatedAttachmentTemplate = LayoutInflater.From(_context).Inflate(Resource.Layout.lead_history_notification_add_comment, null);
                        TextView[] txttrackingdetail = new TextView[item.Trackingvalue.Count];
                        txttrackingdetail[i] = inflatedAttachmentTemplate.FindViewById<TextView>(Resource.Id.txtTrackingDetail);
                        // Each entry adds one inflated line in list order; for example, two
                        // tracking entries produce two lines under the header.
                        txttrackingdetail[i].Text = item.Trackingvalue[i].TrackingDetail;
                        lnrAddComment.AddView(inflatedAttachmentTemplate);
                    }
                }
                else
                {
                    // This branch hides the container, but lines from an earlier tracking bind
                    // stay inside it until the next tracking bind clears them.
                    lnrAddComment.Visibility = ViewStates.Gone;
                    txtBody.Visibility = ViewStates.Visible;
                    // The body is rendered as HTML with clickable links by the shared Utils
                    // helper.
                    Utils.HtmlTextWithLink(_context, txtBody, item.Body);
                }
                // Hidden with Invisible rather than Gone so the first row keeps its layout space.
                viewUp.Visibility = _isFirstLine ? ViewStates.Invisible : ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Attachment row: shows the body text and a horizontal strip of attachments that is hidden
    /// when there are none.
    /// </summary>
    public class OpportunityHistoryAttachmentsViewHolder : OpportunityDetailsBaseViewHolder
    {
        public RecyclerView recyclerViewAttachments { get; set; }
        public TextView txtAttachmentsDescription { get; set; }
        public TextView txtBadgeAttachments { get; set; }
        public View viewUp { get; set; }

        private Android.App.Activity _context;
        private Android.Support.V7.Widget.RecyclerView.Adapter _adapter;
        private OpportunityMessageModel _item;
        AttachmentsAdapter _attachmentsadapter;

        /// <summary>
        /// Looks up the attachment row's views and sets up the horizontal attachment strip once per
        /// holder.
        /// </summary>
        public OpportunityHistoryAttachmentsViewHolder(View v, Android.App.Activity context, Android.Support.V7.Widget.RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                recyclerViewAttachments = v.FindViewById<RecyclerView>(Resource.Id.recyclerViewAttachments);
                txtAttachmentsDescription = v.FindViewById<TextView>(Resource.Id.txtAttachmentsDescription);
                txtAttachmentsDescription.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtBadgeAttachments = v.FindViewById<TextView>(Resource.Id.txtBadgeAttachments);
                // A horizontal manager makes the attachments scroll sideways, starting at the
                // first one.
                LinearLayoutManager manager = new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
                manager.ScrollToPosition(0);
                recyclerViewAttachments.SetLayoutManager(manager);
                recyclerViewAttachments.SmoothScrollToPosition(0);
                viewUp = v.FindViewById<View>(Resource.Id.viewUp);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(OpportunityMessageModel item, bool _isFirstLine)
        {
            try
            {
                BindData(item);
                _item = item;
                GradientDrawable gd = new GradientDrawable();
                gd.SetCornerRadius(30);
                gd.SetTintList(ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(item.Color)));
                txtBadgeAttachments.Background = gd;
                Utils.HtmlTextWithLink(_context, txtAttachmentsDescription, item.Body);
                // AttachmentIds must be non-null. With no attachments the strip is hidden, and an
                // existing nested adapter keeps its old list until the next row that has
                // attachments.
                if (item.AttachmentIds.Count > 0)
                {
                    recyclerViewAttachments.Visibility = ViewStates.Visible;
                    // One nested adapter is created per holder and then given new lists, so a
                    // recycled row keeps its adapter and only its data changes.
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
                // As in the other rows, the first row's connector is made invisible and every
                // later one is shown again, so recycled holders reset correctly.
                viewUp.Visibility = _isFirstLine ? ViewStates.Invisible : ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// E-mail row: a tinted badge and the body rendered as HTML with links.
    /// </summary>
    public class OpportunityHistoryEmailViewHolder : OpportunityDetailsBaseViewHolder
    {
        public TextView txtEmailDescription { get; set; }
        public TextView txtBadgeEmail { get; set; }
        public View viewUp { get; set; }

        private Android.App.Activity _context;
        private Android.Support.V7.Widget.RecyclerView.Adapter _adapter;
        private OpportunityMessageModel _item;

        /// <summary>
        /// Unlike the other rows, no typeface is set here, so the e-mail texts keep the fonts from
        /// the layout.
        /// </summary>
        public OpportunityHistoryEmailViewHolder(View v, Android.App.Activity context, Android.Support.V7.Widget.RecyclerView.Adapter adapter) : base(v, context, adapter)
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
        /// Follows the same order as the other rows: base bind, tinted badge, HTML body, then the
        /// connector.
        /// </summary>
        public void BindData(OpportunityMessageModel item, bool _isFirstLine)
        {
            try
            {
                BindData(item);
                _item = item;
                // A fresh drawable is made on every bind, so badges of different rows never share
                // a tint.
                GradientDrawable gd = new GradientDrawable();
                gd.SetCornerRadius(30);
                gd.SetTintList(ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(item.Color)));
                txtBadgeEmail.Background = gd;
                Utils.HtmlTextWithLink(_context, txtEmailDescription, item.Body);
                viewUp.Visibility = _isFirstLine ? ViewStates.Invisible : ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
