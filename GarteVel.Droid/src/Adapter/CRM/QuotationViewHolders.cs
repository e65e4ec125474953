/*
 * Binds the message stream of a quotation and runs the quotation's follower dialog. Three
 * RecyclerView holders cover notification, attachment and email messages. Each calls
 * QuotationBaseViewHolder.BindData first and then fills its own views, logging any failure instead
 * of throwing. QuotationFollowerDialogAdapter lists either the current followers, each with a
 * remove button, or user search results, where a tap follows the quotation; the _isSearch flag
 * chooses which list it reads. Its click handlers take the row index from the view's Tag and call
 * the view model of the hosting QuotationDetailsActivity. On success they update the dialog
 * fragment or their own list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Support.V4.Content;
using GarteVel.Models;
using Android.App;
using Newtonsoft.Json;
using Android.OS;
using Square.Picasso;
using Android.Graphics;
using GarteVel.Droid;
using GarteVel.Droid.Activity.CRM;
using Android.Support.Design.Widget;
using Newtonsoft.Json.Linq;
using Android.Support.V4.Widget;
using Java.IO; 
using Android.Provider;
using System.Timers;
using System.Collections.Concurrent;
using GarteVel.Droid.Fragments.CRM;
using AndroidSwipeLayout;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Text.Method;
using Java.Util;
using Android.Support.V7.App;
using AlertDialog = Android.App.AlertDialog;
using Android.Support.V4.View;
using Android.Content.PM;
using Android.Text;
using System.Linq.Expressions;
using Android.Support.V4.App;

namespace GarteVel.Droid.Adapter.CRM
{
    using Activity = Android.App.Activity;

    /// <summary>
    /// When a message has tracking values it shows them as comment rows. Otherwise it shows the
    /// HTML body.
    /// </summary>
    public class QuotationNotificationViewHolder : QuotationBaseViewHolder
    {

        Activity _context;
        RecyclerView.Adapter _adapter;
        QuotationMessageModel _item;

        public LinearLayout lnrAddComment { get; set; }
        public TextView txtBody { get; set; }

        /// <summary>
        /// Views are looked up once here. If this fails, the error is only logged, and a later
        /// BindData fails inside its own try.
        /// </summary>
        public QuotationNotificationViewHolder(View v, Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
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

        public void BindData(QuotationMessageModel item)
        {
            try
            {
                // The base fields are bound before this holder's own views.
                base.BindData(item);


                _item = item;

                // Each tracking value becomes one inflated AddCommentLayout row, so three entries
                // give three rows and hide the body. The container is cleared first because the
                // holder is recycled.
                if (item.Trackingvalue.Count > 0)
                {
                    lnrAddComment.RemoveAllViews();
                    txtBody.Visibility = ViewStates.Gone;
                    lnrAddComment.Visibility = ViewStates.Visible;

                    for (int i = 0; i < item.Trackingvalue.Count; i++)
                    {
                        View lnrComment = LayoutInflater.From(_context).Inflate(Resource.Layout.AddCommentLayout, null);
                        TextView[] txtComments = new TextView[item.Trackingvalue.Count];
                        txtComments[i] = lnrComment.FindViewById<TextView>(Resource.Id.txtComment);

                        txtComments[i].Text = item.Trackingvalue[i].TrackingDetail;
                        lnrAddComment.AddView(lnrComment);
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
    /// Shows the body as a description, with a horizontal strip of the message's attachments below
    /// it.
    /// </summary>
    public class QuotationAttachmentsViewHolder : QuotationBaseViewHolder
    {


        Activity _context;
        RecyclerView.Adapter _adapter;
        QuotationMessageModel _item;
        AttachmentsAdapter _attachmentsadapter;

        public RecyclerView recyclerViewAttachments { get; set; }
        public TextView txtAttachmentsDescription { get; set; }

        public QuotationAttachmentsViewHolder(View v, Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;

                recyclerViewAttachments = v.FindViewById<RecyclerView>(Resource.Id.recyclerViewAttachments);
                txtAttachmentsDescription = v.FindViewById<TextView>(Resource.Id.txtAttachmentsDescription);
                txtAttachmentsDescription.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);

                // A horizontal, non-reversed layout that starts scrolled to the first attachment.
                LinearLayoutManager layout = new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
                layout.ScrollToPosition(0);
                recyclerViewAttachments.SetLayoutManager(layout);
                recyclerViewAttachments.SmoothScrollToPosition(0);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        public void BindData(QuotationMessageModel item)
        {
            try
            {
                base.BindData(item);

                _item = item;

                Utils.HtmlTextWithLink(_context, txtAttachmentsDescription, item.Body);

                if (item.AttachmentIds.Count > 0)
                {
                    recyclerViewAttachments.Visibility = ViewStates.Visible;
                    // The nested adapter is created on the first bind that has attachments. After
                    // that, UpdateItem reuses it, so one recycled holder keeps a single adapter.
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
                    // Only the strip is hidden. The nested adapter keeps its old data until the
                    // next bind that has attachments.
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
    /// Shows nothing beyond the base fields and the HTML body of the message.
    /// </summary>
    public class QuotationEmailViewHolder : QuotationBaseViewHolder
    {

        Activity _context;
        RecyclerView.Adapter _adapter;
        QuotationMessageModel _item;

        public TextView txtEmailDescription { get; set; }

        public QuotationEmailViewHolder(View v, Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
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


        public void BindData(QuotationMessageModel item)
        {
            try
            {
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


    /// <summary>
    /// Works in one of two modes. In follower mode _lstQuotationFollow is used and rows can be
    /// removed. In search mode _lstSearchFollower is used and a tap follows the quotation.
    /// </summary>
    public class QuotationFollowerDialogAdapter : BaseAdapter<QuotationFollowerModel>
    {

        Activity _context;
        List<QuotationFollowerModel> _lstQuotationFollow;
        List<UserSearchModel> _lstSearchFollower;
        /// <summary>
        /// Decides which list Count and GetView read. It is set by the constructors and by both
        /// update methods.
        /// </summary>
        bool _isSearch;
        UserSearchModel userSearch;
        /// <summary>
        /// These two hold the item last bound in GetView and are overwritten for every row.
        /// </summary>
        QuotationFollowerModel quotationFollower;
        QuotationFollowerDialogFragment _quotationFollowerDialog;
        int _quotationId;
        /// <summary>
        /// Shared by both click handlers. Each handler sets it from the tapped view's Tag.
        /// </summary>
        int pos;
        List<QuotationFollowerModel> _lstSearchQuotationFollow;
    

        /// <summary>
        /// Fills only the follower list.
        /// </summary>
        public QuotationFollowerDialogAdapter(Activity context, List<QuotationFollowerModel> lstQuotationFollow, bool isSearch = false, QuotationFollowerDialogFragment quotationFollowerDialog = null, int quotationId =0)
        {
            _context = context;
            _lstQuotationFollow = lstQuotationFollow;
            _isSearch = isSearch;
            _quotationFollowerDialog = quotationFollowerDialog;
            _quotationId = quotationId;

        }

      
        /// <summary>
        /// Fills the search list and the list of current followers that LnrMain_Click checks before
        /// following.
        /// </summary>
        public QuotationFollowerDialogAdapter(Activity context, List<UserSearchModel> lstSearchFollower, bool isSearch, QuotationFollowerDialogFragment quotationFollowerDialog = null, int quotationId = 0, List<QuotationFollowerModel> lstSearchQuotationFollow = null)
        {
            _context = context;
            _lstSearchFollower = lstSearchFollower;
            _isSearch = isSearch;
            _quotationFollowerDialog = quotationFollowerDialog;
            _quotationId = quotationId;
            _lstSearchQuotationFollow = lstSearchQuotationFollow;
        }



        /// <summary>
        /// Reads only the follower list and returns null when that list is null, as happens after
        /// the search constructor.
        /// </summary>
        public override QuotationFollowerModel this[int position]
        {
            get
            {
                if (_lstQuotationFollow != null)
                {
                    return _lstQuotationFollow[position];
                }
                return null;
            }
        }

        public override int Count
        {
            get
            {
                if (!_isSearch)
                    return _lstQuotationFollow.Count;
                else
                    return _lstSearchFollower.Count;

            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Any optional argument left out resets its field, so a call with only a list sets the
        /// dialog to null and the quotation id to 0.
        /// </summary>
        public void UpdateItem(List<QuotationFollowerModel> lstQuotationFollow, bool isSearch = false, QuotationFollowerDialogFragment quotationFollowerDialog = null, int quotationId = 0)
        {
            try
            {
                _lstQuotationFollow = lstQuotationFollow;
                _isSearch = isSearch;
                _quotationFollowerDialog = quotationFollowerDialog;
                _quotationId = quotationId;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Likewise resets the dialog, the id and the current-follower list to their defaults when
        /// they are left out.
        /// </summary>
        public void UpdateItemSearch(List<UserSearchModel> lstSearchFollower, bool isSearch, QuotationFollowerDialogFragment quotationFollowerDialog = null, int quotationId = 0, List<QuotationFollowerModel> lstSearchQuotationFollow = null)
        {
            try
            {
                _lstSearchFollower = lstSearchFollower;
                _isSearch = isSearch;
                _quotationFollowerDialog = quotationFollowerDialog;
                _quotationId = quotationId;
                _lstSearchQuotationFollow = lstSearchQuotationFollow;

                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }



        private class QuotationFolloweDailogViewHolder : Java.Lang.Object
        {
            public ImageView imgUserIcon { get; set; }
            public TextView txtLogo { get; set; }
            public TextView txtFollowerName { get; set; }
            public TextView txtFollowerEmail { get; set; }
            public ImageView imgCancel { get; set; }
            public LinearLayout lnrMain { get; set; }

        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The item is picked before the try, so an index out of range reaches the caller
            // rather than being logged.
            if (_isSearch)
            {
                userSearch = _lstSearchFollower[position];
            }
            else
            {
                quotationFollower = _lstQuotationFollow[position];
            }

            View row = convertView;
            QuotationFolloweDailogViewHolder holder = null;

            try
            {
                if (row != null)
                {
                    holder = row.Tag as QuotationFolloweDailogViewHolder;
                }

                if (holder == null)
                {
                    holder = new QuotationFollowerDialogAdapter.QuotationFolloweDailogViewHolder();


                    row = LayoutInflater.From(_context).Inflate(Resource.Layout.QuotationFollowerDailogViewLayout, null);

                    holder.txtLogo = row.FindViewById<TextView>(Resource.Id.txtLogo);

                    holder.imgUserIcon = row.FindViewById<ImageView>(Resource.Id.imgUserIcon);
                    holder.imgCancel = row.FindViewById<ImageView>(Resource.Id.imgCancel);
                    holder.lnrMain = row.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                    holder.txtFollowerName = row.FindViewById<TextView>(Resource.Id.txtFollowerName);
                    holder.txtFollowerEmail = row.FindViewById<TextView>(Resource.Id.txtFollowerEmail);

                    holder.txtFollowerName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtFollowerEmail.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtLogo.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

                    // This removal before adding keeps exactly one handler subscribed. It runs
                    // only when a holder is first created.
                    holder.imgCancel.Click -= ImgCancel_Click;
                    holder.imgCancel.Click += ImgCancel_Click;

                    holder.lnrMain.Click -= LnrMain_Click;
                    holder.lnrMain.Click += LnrMain_Click;


                    row.Tag = holder;
                }

                // The position is written on every bind because a recycled row moves to new
                // positions. The click handlers read it back from here.
                holder.imgCancel.Tag = position;

                holder.lnrMain.Tag = position;
                
                // Search results show only the name and its first letter as the logo, for example
                // "N" for "Name". An empty name makes Substring throw, and the error is logged.
                if (_isSearch)
                {
                    holder.imgCancel.Visibility = ViewStates.Gone;
                    holder.imgUserIcon.Visibility = ViewStates.Gone;
                    holder.txtLogo.Visibility = ViewStates.Visible;

                    holder.txtFollowerName.Text = userSearch.Name;
                    holder.txtFollowerEmail.Visibility = ViewStates.Gone;

                    holder.txtLogo.Text = userSearch.Name.Substring(0, 1);
                }
                else
                {
                    // Followers show the remove button and their email.
                    holder.imgCancel.Visibility = ViewStates.Visible;

                    holder.txtFollowerName.Text = quotationFollower.Name;
                    holder.txtFollowerEmail.Text = quotationFollower.Email;

                    // The avatar is shown when there is an image URL. Otherwise the first letter
                    // of the name stands in for it.
                    if (!string.IsNullOrEmpty(quotationFollower.ImageUrl))
                    {
                        Utils.SetRemoteImage(holder.imgUserIcon, quotationFollower.ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_defaultuser));
                        holder.imgUserIcon.Visibility = ViewStates.Visible;
                        holder.txtLogo.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        holder.imgUserIcon.Visibility = ViewStates.Gone;
                        holder.txtLogo.Visibility = ViewStates.Visible;
                        holder.txtLogo.Text = quotationFollower.Name.Substring(0, 1);
                    }
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return row;

        }

        /*--Method called when click on Add Follow--*/
        private async void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                if (_isSearch)
                {
                    // The position is read before the network check and stored in the shared pos
                    // field; the tapped user is taken from it before the await, so a later tap
                    // cannot change who is added.
                    pos = (int)((LinearLayout)sender).Tag;

                    // With no network the tap does nothing and shows no message.
                    if (!Utils.IsNetworkAvailable) return;

                    // Matches the follower's UserId against the search result's Id to spot a user
                    // who already follows. A null current-follower list throws here, and the error
                    // is logged.
                    var result = _lstSearchQuotationFollow.Where(x => x.UserId.Equals(_lstSearchFollower[pos].Id)).ToList();
                    if (result.Count == 0)
                    {

                        UserSearchModel selectedUser = _lstSearchFollower[pos];
                        // Depends on the context being a QuotationDetailsActivity. If it is not, a
                        // null reference is thrown and logged, because async void has no caller to
                        // receive it.
                        bool isSuccess = await (_context as QuotationDetailsActivity)._quotationViewModel.FollowQuotationAsync(selectedUser.Id);
                        if (isSuccess)
                        {
                            // Only a successful follow changes the dialog. A false result is
                            // ignored without notice.
                            _quotationFollowerDialog.AddFollower(selectedUser);
                        }
                    }
                    else
                    {
                        // A user who already follows is not sent to the server again. The dialog
                        // just reloads.
                        _quotationFollowerDialog.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /*--Method called when click on Remove Follow--*/
        private async void ImgCancel_Click(object sender, EventArgs e)
        {

            try
            {
                // Reads the tapped row's index from the Tag that GetView set.
                pos = (int)((ImageView)sender).Tag;

                if (!Utils.IsNetworkAvailable) return;

                // The follower is taken before the await, so the later removal hits this object
                // even if the list has shifted meanwhile.
                QuotationFollowerModel selectedFollower = _lstQuotationFollow[pos];
                // Unfollows by the follower's UserId. A false result leaves the list as it was.
                bool isSuccess = await (_context as QuotationDetailsActivity)._quotationViewModel.UnFollowQuotationAsync(selectedFollower.UserId);
                if (isSuccess)
                {

                    // Remove uses the follower captured at tap time. The indexes of the rows after
                    // it shift down, and NotifyDataSetChanged rebinds their tags.
                    _lstQuotationFollow.Remove(selectedFollower);
                    NotifyDataSetChanged();

                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


    }
}
