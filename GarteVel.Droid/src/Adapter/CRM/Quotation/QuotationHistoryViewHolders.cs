/*
 * Binds quotation history rows to QuotationMessageModel items in three layouts: rows that list
 * tracking details or show an HTML body, rows with a horizontal attachment strip, and email rows.
 * Each holder looks up its views once in its constructor. On every BindData call it runs the base
 * single-argument BindData, paints a rounded badge tinted with the item's Color, fills its own
 * body views and sets the connector line above the row. The bool passed to BindData hides that
 * connector when true. Exceptions in constructors and binds are logged and swallowed, so a failing
 * step leaves the rest of that row unbound.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Balysv.Materialripple;
using GarteVel.Droid.Helper;
using GarteVel.Models;
using DrawableUtils = GarteVel.Droid.Helper.DrawableUtils;

namespace GarteVel.Droid.Adapter.CRM.Quotation
{
    using Activity = Android.App.Activity;

    /// <summary>
    /// Row holder that either lists each tracking detail of an item as its own inflated line or,
    /// when there are none, shows the item's body as HTML text with links.
    /// </summary>
    public class QuotationHistoryNotificationViewHolder : QuotationHistoryBaseViewHolder
    {
        #region "--Variables--"
        /// <summary>
        /// Kept for inflating the tracking lines and for rendering the HTML body during binds.
        /// </summary>
        private Activity _context;
        private Android.Support.V7.Widget.RecyclerView.Adapter _adapter;
        #endregion

        #region "--Objects--"

        public LinearLayout lnrAddComment { get; set; }
        public TextView txtBody { get; set; }
        public TextView txtBadgeComment { get; set; }
        public View viewUp { get; set; }
        GarteVel.Models.QuotationMessageModel _item;
        #endregion

        #region "--Class Constructor--"
        public QuotationHistoryNotificationViewHolder(View v, Activity context, Android.Support.V7.Widget.RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            // A failure here is only logged, so the holder is still created with whichever views
            // were found before the error.
            try
            {
                _context = context;
                _adapter = adapter;

                lnrAddComment = v.FindViewById<LinearLayout>(Resource.Id.lnrAddComment);
                txtBody = v.FindViewById<TextView>(Resource.Id.txtBody);
                txtBadgeComment = v.FindViewById<TextView>(Resource.Id.txtBadgeComment);
                viewUp = v.FindViewById<View>(Resource.Id.viewUp);
            }
            catch(Exception e)
            {
                e.LogException();
            }
        }
        #endregion

        #region "--Custom Method--"
        /// <summary>
        /// This method is used to bind data
        /// </summary>
        /// <param name="item">Indicates the data to be bound</param>
        public void BindData(QuotationMessageModel item, bool _isFirstLine)
        {
            try
            {
                // Calls the base holder's single-argument overload first; this overload then adds
                // the parts only this row type has.
                BindData(item);

                _item = item;

                // A fresh drawable is built on every bind with a 30 px corner radius and tinted
                // from item.Color, e.g. "#FF9800" gives an orange badge. If the string can't be
                // parsed, ParseColor throws and the catch below skips the rest of the bind.
                GradientDrawable shapeBadgeComment = new GradientDrawable();
                shapeBadgeComment.SetCornerRadius(30);
                shapeBadgeComment.SetTintList(Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(item.Color)));
                txtBadgeComment.Background = shapeBadgeComment;

                // A null Trackingvalue list throws here and ends the bind in the catch.
                if (item.Trackingvalue.Count > 0)
                {
                    // Holders are recycled, so the previous item's tracking lines must be cleared
                    // or they would pile up beneath the new ones.
                    lnrAddComment.RemoveAllViews();
                    txtBody.Visibility = ViewStates.Gone;
                    lnrAddComment.Visibility = ViewStates.Visible;

                    for (int i = 0; i < item.Trackingvalue.Count; i++)
                    {

                        // Each detail gets its own inflated line; with a null root, AddView later
                        // gives it the container's default layout parameters.
                        View view = LayoutInflater.From(_context).Inflate(Resource.Layout.simple_list_item_crm, null);
                        TextView[] txtviewC = new TextView[item.Trackingvalue.Count];
                        txtviewC[i] = view.FindViewById<TextView>(Resource.Id.txtSimpleList);
                        // Lines are added in list order, e.g. three tracking values produce three
                        // stacked lines, first value on top.
                        txtviewC[i].Text = item.Trackingvalue[i].TrackingDetail;
                        lnrAddComment.AddView(view);
                    }
                }
                else
                {
                    txtBody.Visibility = ViewStates.Visible;
                    lnrAddComment.Visibility = ViewStates.Gone;
                    // The body is rendered only in this no-tracking case; otherwise txtBody stays
                    // hidden and the list is shown instead.
                    Utils.HtmlTextWithLink(_context, txtBody, item.Body);
                }
                // Invisible rather than Gone keeps the space the connector takes, so the row keeps
                // its alignment while the line above it is hidden.
                viewUp.Visibility = _isFirstLine ? ViewStates.Invisible : ViewStates.Visible;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        #endregion
    }

    /// <summary>
    /// Row holder that shows an item's body as a description plus a horizontal strip of its
    /// attachment ids, driven by a nested AttachmentsAdapter.
    /// </summary>
    public class QuotationHistoryAttachmentsViewHolder : QuotationHistoryBaseViewHolder
    {
        #region "--Variables--"
        private Activity _context;
        private Android.Support.V7.Widget.RecyclerView.Adapter _adapter;
        /// <summary>
        /// Created on the first bind that has attachments and reused afterwards, so a recycled
        /// holder keeps a single adapter and only swaps its items.
        /// </summary>
        private AttachmentsAdapter _attachmentsadapter;
        GarteVel.Models.QuotationMessageModel _item;
        #endregion

        #region "--Objects--"
        public Android.Support.V7.Widget.RecyclerView recyclerViewAttachments { get; set; }
        public TextView txtAttachmentsDescription { get; set; }
        public TextView txtBadgeAttachments { get; set; }
        public View viewUp { get; set; }
        #endregion

        #region "--Class Constructor--"
        public QuotationHistoryAttachmentsViewHolder(View v, Activity context, Android.Support.V7.Widget.RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;

                recyclerViewAttachments = v.FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.recyclerViewAttachments);
                txtAttachmentsDescription = v.FindViewById<TextView>(Resource.Id.txtAttachmentsDescription);
                txtAttachmentsDescription.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtBadgeAttachments = v.FindViewById<TextView>(Resource.Id.txtBadgeAttachments);
                // Horizontal and not reversed, so attachments scroll sideways from the start; the
                // scroll calls place the strip at its first item when the holder is built.
                LinearLayoutManager linearLayoutManager = new LinearLayoutManager(context, Android.Support.V7.Widget.LinearLayoutManager.Horizontal, false);
                
                linearLayoutManager.ScrollToPosition(0);
                recyclerViewAttachments.SetLayoutManager(linearLayoutManager);
                recyclerViewAttachments.SmoothScrollToPosition(0);
                viewUp = v.FindViewById<View>(Resource.Id.viewUp);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        #endregion

        #region "--Custom Method--"
        /// <summary>
        /// This method is used to bind data
        /// </summary>
        /// <param name="item">Indicates the data to be bound</param>
        public void BindData(QuotationMessageModel item, bool _isFirstLine)
        {
            try
            {
                BindData(item);
                _item = item;
                GradientDrawable shapeBadgeAttachments = new GradientDrawable();
                shapeBadgeAttachments.SetCornerRadius(30);
                shapeBadgeAttachments.SetTintList(Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(item.Color)));
                txtBadgeAttachments.Background = shapeBadgeAttachments;
                Utils.HtmlTextWithLink(_context, txtAttachmentsDescription, item.Body);

                // A null AttachmentIds list throws here into the catch, after the badge and
                // description are already set.
                if (item.AttachmentIds.Count > 0)
                {
                    recyclerViewAttachments.Visibility = ViewStates.Visible;
                    // The first bind creates and attaches the adapter; later binds hand the new
                    // ids to UpdateItem instead of creating a second one.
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
                    // With no attachments the strip is collapsed entirely, while the description
                    // set above still shows.
                    recyclerViewAttachments.Visibility = ViewStates.Gone;
                }
                viewUp.Visibility = _isFirstLine ? ViewStates.Invisible : ViewStates.Visible;
               
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        #endregion
    }

    /// <summary>
    /// Row holder with only the tinted badge, the email body rendered as HTML with links, and the
    /// connector line.
    /// </summary>
    public class QuotationHistoryEmailViewHolder : QuotationHistoryBaseViewHolder
    {

        #region "--Variables--"
        private Activity _context;
        private Android.Support.V7.Widget.RecyclerView.Adapter _adapter;
        #endregion

        #region "--Objects--"
        GarteVel.Models.QuotationMessageModel _item;
        public TextView txtEmailDescription { get; set; }
        public TextView txtBadgeEmail { get; set; }
        public View viewUp { get; set; }
        #endregion

        #region "--Class Constructor--"
        public QuotationHistoryEmailViewHolder(View v, Activity context, Android.Support.V7.Widget.RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;

                txtEmailDescription = v.FindViewById<TextView>(Resource.Id.txtEmailDescription);
                txtBadgeEmail = v.FindViewById<TextView>(Resource.Id.txtBadgeEmail);
                viewUp = v.FindViewById<View>(Resource.Id.viewUp);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        #endregion

        #region "--Custom Method--"
        /// <summary>
        /// This method is used to bind data
        /// </summary>
        /// <param name="item">Indicates the data to be bound</param>
        public void BindData(QuotationMessageModel item, bool _isFirstLine)
        {
            try
            {
                BindData(item);
                _item = item;
                GradientDrawable shapeBadgeEmail = new GradientDrawable();
                shapeBadgeEmail.SetCornerRadius(30);
                shapeBadgeEmail.SetTintList(Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(item.Color)));
                txtBadgeEmail.Background = shapeBadgeEmail;
                Utils.HtmlTextWithLink(_context, txtEmailDescription, item.Body);
                // Same rule as the other holders: Invisible keeps the connector's space while
                // hiding it.
                viewUp.Visibility = _isFirstLine ? ViewStates.Invisible : ViewStates.Visible;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        #endregion
    }
}
