/*
 * Renders an invoice's message history as a RecyclerView list with three row layouts:
 * notifications, comments with attachments, and emails. The adapter maps each message's
 * MessageType to a view-type constant. OnCreateViewHolder inflates the matching layout and holder,
 * and OnBindViewHolder casts the holder back and calls its two-argument BindData. Each holder
 * extends a shared base that fills the author name, avatar and time line, then adds its own body
 * and colored badge. Outside LeadHistoryActivity the list is cut to its first three messages, and
 * UpdateItem swaps the whole list and redraws it.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Helpers;
using GarteVel.Models;
using SH = GarteVel.Droid.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using static Android.Content.Res.Resources;

namespace GarteVel.Droid.Adapter.Invoice
{
    /// <summary>
    /// Holds the caller's message list by reference, and that list stays the data source until
    /// UpdateItem replaces it.
    /// </summary>
    public class InvoiceDetailsHistoryAdapter : RecyclerView.Adapter
    {
        private Android.App.Activity _context;
        private List<InvoiceMessageModel> _lstInvoiceMessage;
        /// <summary>
        /// The three type constants must stay distinct, because OnCreateViewHolder and
        /// OnBindViewHolder both switch on them to pair a layout with its holder.
        /// </summary>
        public const int ITEM_TYPE_COMMENT = 3;
        public const int ITEM_TYPE_NOTIFICATION = 2;
        public const int ITEM_TYPE_EMAIL = 4;
        /// <summary>
        /// Reset on every bind to whether the row is at position 0. The holders use it to hide the
        /// connector line above the first entry.
        /// </summary>
        public bool _isFirstLine = false;

        public InvoiceDetailsHistoryAdapter(Android.App.Activity context, List<InvoiceMessageModel> lstInvoiceMessage)
        {
            _context = context;
            _lstInvoiceMessage = lstInvoiceMessage;
        }
        public override int ItemCount
        {
            get
            {
                // The cast returns the same reference only when the context is a
                // LeadHistoryActivity, so that screen shows the full history. A null context also
                // takes this branch, since null equals null.
                if (_context == _context as LeadHistoryActivity)
                    return _lstInvoiceMessage.Count;
                // Every other screen shows a preview of at most three rows: 5 messages give 3
                // rows, and 2 messages give 2.
                if (_lstInvoiceMessage.Count < 3)
                    return _lstInvoiceMessage.Count;
                return 3;
            }
        }
        public override int GetItemViewType(int position)
        {
            // The row type comes from each message, so a mixed list gets a different layout per
            // row.
            switch (_lstInvoiceMessage[position].MessageType)
            {
                case MessageType.Notification:
                    return ITEM_TYPE_NOTIFICATION;
                case MessageType.Comment:
                    return ITEM_TYPE_COMMENT;
                case MessageType.Email:
                    return ITEM_TYPE_EMAIL;
                default:
                    return position;
            }
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The type is recomputed from the data rather than read from the holder, so the
                // cast below matches the holder that OnCreateViewHolder built for the same type.
                int type = GetItemViewType(position);
                _isFirstLine = position == 0;
                switch (type)
                {
                    case ITEM_TYPE_NOTIFICATION:
                        (holder as InvoiceHistoryNotificationViewHolder).BindData(_lstInvoiceMessage[position], _isFirstLine);
                        break;
                    case ITEM_TYPE_COMMENT:
                        (holder as InvoiceHistoryAttachmentsViewHolder).BindData(_lstInvoiceMessage[position], _isFirstLine);
                        break;
                    case ITEM_TYPE_EMAIL:
                        (holder as InvoiceHistoryEmailViewHolder).BindData(_lstInvoiceMessage[position], _isFirstLine);
                        break;
                }
            }
            catch (Exception ex) { ex.LogException(); }
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case ITEM_TYPE_NOTIFICATION:
                    // Inflating with attachToRoot false lets the RecyclerView attach the row
                    // itself while the parent's layout params are still applied.
                    View view1 = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.LVInvoiceHistoryNotification, parent, false);
                    return new InvoiceHistoryNotificationViewHolder(view1, _context, this);
                case ITEM_TYPE_COMMENT:
                    View view2 = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.LVInvoiceHistoryComment, parent, false);
                    return new InvoiceHistoryAttachmentsViewHolder(view2, _context, this);
                case ITEM_TYPE_EMAIL:
                    View view3 = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.LVInvoiceHistoryEmail, parent, false);
                    return new InvoiceHistoryEmailViewHolder(view3, _context, this);
                default:
                    return null;
            }
        }
        public void UpdateItem(List<InvoiceMessageModel> lstInvoiceMessage)
        {
            try
            {
                // Only the reference is replaced and every row is redrawn. ItemCount then applies
                // the three-row limit to the new list.
                _lstInvoiceMessage = lstInvoiceMessage;
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }

    /// <summary>
    /// Base holder for all three row kinds. It owns the author header, so each row layout needs
    /// imgAssignIcon, txtUserName and txtTime, or the constructor's SetTypeface calls fail and are
    /// only logged.
    /// </summary>
    public class InvoiceHistoryBaseViewHolder : RecyclerView.ViewHolder
    {
        private Android.App.Activity _context;
        private RecyclerView.Adapter _adapter;
        private InvoiceMessageModel _item;

        public ImageView imgAssignIcon { get; set; }
        public TextView txtUserName { get; set; }
        public TextView txtTime { get; set; }
        public InvoiceHistoryBaseViewHolder(View v, Android.App.Activity context, RecyclerView.Adapter adapter) : base(v)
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
            catch (Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Each subclass's two-argument BindData calls this first to fill the header before it
        /// fills its own views.
        /// </summary>
        public void BindData(InvoiceMessageModel item)
        {
            try
            {
                _item = item;

                txtUserName.Text = _item.AuthorUserName;
                // With a subtype description the line reads "description • relative time".
                // Otherwise it shows the creation date and clock time joined by the same bullet.
                if (!string.IsNullOrEmpty(_item.SubTypeDescription))
                    txtTime.Text = $"{_item.SubTypeDescription} • {Utility.GetRelativeTime(_item.CreateDate)}";
                else
                    txtTime.Text = $"{_item.CreateDate.ToString(Utils.DateFormat)} • {_item.CreateDate.ToString(Utils.TimeFormat)}";
                // A remote avatar uses ic_avatar as its fallback drawable, which is the same image
                // shown when no URL is given.
                if (!string.IsNullOrEmpty(_item.AuthorUserUrl))
                    Utils.SetRemoteImage(imgAssignIcon, _item.AuthorUserUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_avatar));
                else
                    imgAssignIcon.SetImageResource(Resource.Drawable.ic_avatar);
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }

    public class InvoiceHistoryNotificationViewHolder : InvoiceHistoryBaseViewHolder
    {
        /// <summary>
        /// These are this class's own copies of the context, adapter and item, because the base
        /// keeps its fields private.
        /// </summary>
        private Android.App.Activity _context;
        private RecyclerView.Adapter _adapter;
        private InvoiceMessageModel _item;
        public LinearLayout lnrAddComment { get; set; }
        public TextView txtBody { get; set; }
        public TextView txtBadgeComment { get; set; }
        public View viewUp { get; set; }
        public InvoiceHistoryNotificationViewHolder(View v, Android.App.Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                lnrAddComment = v.FindViewById<LinearLayout>(Resource.Id.lnrAddComment);
                txtBody = v.FindViewById<TextView>(Resource.Id.txtBody);
                txtBadgeComment = v.FindViewById<TextView>(Resource.Id.txtBadgeComment);
                viewUp = v.FindViewById<View>(Resource.Id.viewUp);

            }
            catch (Exception ex) { ex.LogException(); }
        }
        public void BindData(InvoiceMessageModel item, bool IsFirstLine)
        {
            try
            {
                // A one-argument call resolves to the base overload, which fills the header. The
                // item is then stored again in this class's own field.
                BindData(item);
                _item = item;
                // A new rounded drawable is made on each bind and tinted with the message's color
                // string. Color.ParseColor throws on a string it cannot parse, and the catch then
                // logs it and skips the rest of this bind.
                GradientDrawable gradientDrawable = new GradientDrawable();
                gradientDrawable.SetCornerRadius(30);
                gradientDrawable.SetTintList(Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(_item.Color)));
                txtBadgeComment.Background = gradientDrawable;

                // Tracking entries replace the HTML body. The container is cleared first because a
                // recycled holder still holds the rows of its previous message.
                if (_item.Trackingvalue.Count > 0)
                {
                    lnrAddComment.RemoveAllViews();
                    txtBody.Visibility = ViewStates.Gone;
                    lnrAddComment.Visibility = ViewStates.Visible;
                    for (int i = 0; i < item.Trackingvalue.Count; i++)
                    {
                        // Each entry inflates one RowCustomTextStagingInvoice row showing its
                        // TrackingDetail text, so three entries give three stacked rows.
                        View customLayout = LayoutInflater.From(_context).Inflate(Resource.Layout.RowCustomTextStagingInvoice, null);
                        TextView[] txtCustomData;
                        txtCustomData = new TextView[_item.Trackingvalue.Count];
                        txtCustomData[i] = customLayout.FindViewById<TextView>(Resource.Id.txtCustomData);
                        txtCustomData[i].Text = _item.Trackingvalue[i].TrackingDetail;
                        lnrAddComment.AddView(customLayout);
                    }
                }
                else
                {
                    // With no tracking entries, the body is rendered as HTML with links instead.
                    txtBody.Visibility = ViewStates.Visible;
                    lnrAddComment.Visibility = ViewStates.Gone;
                    Utils.HtmlTextWithLink(_context, txtBody, _item.Body);
                }
                // Invisible rather than Gone hides the line above the first row while keeping its
                // space, so the first row lines up with the rest.
                viewUp.Visibility = IsFirstLine ? ViewStates.Invisible : ViewStates.Visible;
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }

    /// <summary>
    /// Comment row: an HTML description plus a horizontal strip of attachments.
    /// </summary>
    public class InvoiceHistoryAttachmentsViewHolder : InvoiceHistoryBaseViewHolder
    {
        private Android.App.Activity _context;
        private RecyclerView.Adapter _adapter;
        private InvoiceMessageModel _item;
        private AttachmentsAdapter _attachmentsadapter;

        public RecyclerView recyclerViewAttachments { get; set; }
        public TextView txtAttachmentsDescription { get; set; }
        public TextView txtBadgeAttachments { get; set; }
        public View viewUp { get; set; }
        public InvoiceHistoryAttachmentsViewHolder(View v, Android.App.Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                recyclerViewAttachments = v.FindViewById<RecyclerView>(Resource.Id.recyclerViewAttachments);
                txtAttachmentsDescription = v.FindViewById<TextView>(Resource.Id.txtAttachmentsDescription);
                txtAttachmentsDescription.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtBadgeAttachments = v.FindViewById<TextView>(Resource.Id.txtBadgeAttachments);
                // A horizontal layout lets attachments scroll sideways inside the vertical history
                // list.
                LinearLayoutManager layoutManager = new LinearLayoutManager(_context, LinearLayoutManager.Horizontal, false);
                layoutManager.ScrollToPosition(0);
                recyclerViewAttachments.SetLayoutManager(layoutManager);
                recyclerViewAttachments.SmoothScrollToPosition(0);
                viewUp = v.FindViewById<View>(Resource.Id.viewUp);
            }
            catch (Exception ex) { ex.LogException(); }
        }
        public void BindData(InvoiceMessageModel item, bool IsFirstLine)
        {
            try
            {
                BindData(item);
                _item = item;

                GradientDrawable gradientDrawable = new GradientDrawable();
                gradientDrawable.SetCornerRadius(30);
                gradientDrawable.SetTintList(Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(_item.Color)));
                txtBadgeAttachments.Background = gradientDrawable;
                Utils.HtmlTextWithLink(_context, txtAttachmentsDescription, _item.Body);

                // The nested adapter is created once per holder and reused on later binds with the
                // new attachment ids, so recycling does not build a fresh adapter each time.
                if (_item.AttachmentIds.Count > 0)
                {
                    recyclerViewAttachments.Visibility = ViewStates.Visible;
                    if (_attachmentsadapter == null)
                    {
                        _attachmentsadapter = new AttachmentsAdapter(_context, _item.AttachmentIds);
                        recyclerViewAttachments.SetAdapter(_attachmentsadapter);
                    }
                    else
                        _attachmentsadapter.UpdateItem(_item.AttachmentIds);
                }
                else
                {
                    // A hidden strip keeps its nested adapter and old ids until a later bind that
                    // has attachments updates them.
                    recyclerViewAttachments.Visibility = ViewStates.Gone;

                }
                viewUp.Visibility = IsFirstLine ? ViewStates.Invisible : ViewStates.Visible;
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }

    /// <summary>
    /// Email row: the shared header plus an HTML description and a tinted badge, with no nested
    /// list.
    /// </summary>
    public class InvoiceHistoryEmailViewHolder : InvoiceHistoryBaseViewHolder
    {
        private Android.App.Activity _context;
        private RecyclerView.Adapter _adapter;
        private InvoiceMessageModel _item;
        public TextView txtEmailDescription { get; set; }
        public TextView txtBadgeEmail { get; set; }
        public View viewUp { get; set; }

        public InvoiceHistoryEmailViewHolder(View v, Android.App.Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                txtEmailDescription = v.FindViewById<TextView>(Resource.Id.txtEmailDescription);
                txtBadgeEmail = v.FindViewById<TextView>(Resource.Id.txtBadgeEmail);
                viewUp = v.FindViewById<View>(Resource.Id.viewUp);
            }
            catch (Exception ex) { ex.LogException(); }
        }

        public void BindData(InvoiceMessageModel item, bool IsFirstLine)
        {
            try
            {
                // Same order as the other holders: the base header first, then the badge tint, the
                // body and the connector line.
                BindData(item);
                _item = item;
                GradientDrawable gradientDrawable = new GradientDrawable();
                gradientDrawable.SetCornerRadius(30);
                gradientDrawable.SetTintList(Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(_item.Color)));
                txtBadgeEmail.Background = gradientDrawable;
                Utils.HtmlTextWithLink(_context, txtEmailDescription, _item.Body);
                viewUp.Visibility = IsFirstLine ? ViewStates.Invisible : ViewStates.Visible;
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }
}
