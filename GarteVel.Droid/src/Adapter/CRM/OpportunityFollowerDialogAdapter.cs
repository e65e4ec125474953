/*
 * Drives the rows of a follower dialog in two modes chosen by _isSearch. When _isSearch is false,
 * rows show an opportunity's current followers with name, email, avatar or initial, and a cancel
 * icon. When it is true, rows show user search results with only a name and an initial. The
 * constructors and UpdateItem/UpdateItemSearch set the mode and lists, and each update redraws.
 * GetView writes each row's position into the tags of the cancel icon and row container, which the
 * click handlers read back. A tap on a search result follows the opportunity through the hosting
 * activity's view model and then tells the dialog fragment. A tap on cancel unfollows and drops
 * the row from the list.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarteVel.Droid.Adapter.CRM
{
    public class OpportunityFollowerDialogAdapter : BaseAdapter<OpportunityFollowerModel>
    {
        /// <summary>
        /// Besides inflating views and loading fonts, this is cast to
        /// LeadsOpportunityDetailActivity by both click handlers to reach its view model, so the
        /// adapter relies on being hosted by that activity.
        /// </summary>
        private Android.App.Activity _context;
        private List<OpportunityFollowerModel> _lstOpportunityFollow;
        /// <summary>
        /// Search results, read by Count and GetView whenever _isSearch is true.
        /// </summary>
        private List<UserSearchModel> _lstOpportunitySearchFollower;
        /// <summary>
        /// userSearch and opportunityFollower are scratch fields that GetView overwrites at the
        /// start of every call with the model for the row being drawn.
        /// </summary>
        private UserSearchModel userSearch;
        private OpportunityFollowerModel opportunityFollower;
        private OpportunityFollowerDialogFragment _opportunityFollowerDialogFragment;
        /// <summary>
        /// Followers already on the opportunity; LnrMain_Click checks this list so that it does not
        /// send a follow request for a user who already follows.
        /// </summary>
        private List<OpportunityFollowerModel> _lstSearchOpportunityFollow;
        private bool _isSearch;
        private int _leadId;

        /// <summary>
        /// Sets only the follower list. Count and GetView read the search list when isSearch is
        /// true, so in that mode the search list must be supplied through UpdateItemSearch before
        /// drawing.
        /// </summary>
        public OpportunityFollowerDialogAdapter(Android.App.Activity context, List<OpportunityFollowerModel> lstOpportunityFollow, bool isSearch = false, OpportunityFollowerDialogFragment opportunityFollowerDialogFragment = null, int leadId = 0)
        {
            _context = context;
            _lstOpportunityFollow = lstOpportunityFollow;
            _isSearch = isSearch;
            _opportunityFollowerDialogFragment = opportunityFollowerDialogFragment;
            _leadId = leadId;
        }

        /// <summary>
        /// Search-mode constructor; lstSearchOpportunityFollow is the current follower list used to
        /// detect a user who already follows.
        /// </summary>
        public OpportunityFollowerDialogAdapter(Android.App.Activity context, List<UserSearchModel> lstOpportunitySearchFollower, bool isSearch, OpportunityFollowerDialogFragment opportunityFollowerDialogFragment = null, int leadId = 0, List<OpportunityFollowerModel> lstSearchOpportunityFollow = null)
        {
            _context = context;
            _lstOpportunitySearchFollower = lstOpportunitySearchFollower;
            _isSearch = isSearch;
            _opportunityFollowerDialogFragment = opportunityFollowerDialogFragment;
            _leadId = leadId;
            _lstSearchOpportunityFollow = lstSearchOpportunityFollow;
        }

        public override OpportunityFollowerModel this[int position]
        {
            // Reads the follower list in either mode and returns null while that list is unset.
            get { if (_lstOpportunityFollow != null) return _lstOpportunityFollow[position]; else return null; }
        }

        public override int Count
        {
            // The row count follows the mode: with 3 search results, 5 followers and _isSearch
            // true, the list shows 3 rows.
            get { if (_isSearch) return _lstOpportunitySearchFollower.Count; else return _lstOpportunityFollow.Count; }
        }

        public override long GetItemId(int position)
        {
            // The position doubles as the row id, so an id refers to a different follower after
            // the list changes.
            return position;
        }

        /// <summary>
        /// Every argument replaces the stored value. If the fragment and lead id are omitted, they
        /// are reset to null and 0 rather than kept.
        /// </summary>
        public void UpdateItem(List<OpportunityFollowerModel> lstOpportunityFollow, bool isSearch = false, OpportunityFollowerDialogFragment opportunityFollowerDialogFragment = null, int leadId = 0)
        {
            try
            {
                _lstOpportunityFollow = lstOpportunityFollow;
                _isSearch = isSearch;
                _opportunityFollowerDialogFragment = opportunityFollowerDialogFragment;
                _leadId = leadId;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same replacement rule as UpdateItem, for the search list and the list of existing
        /// followers.
        /// </summary>
        public void UpdateItemSearch(List<UserSearchModel> lstOpportunitySearchFollower, bool isSearch, OpportunityFollowerDialogFragment opportunityFollowerDialogFragment = null, int leadId = 0, List<OpportunityFollowerModel> lstSearchOpportunityFollow = null)
        {
            try
            {
                _lstOpportunitySearchFollower = lstOpportunitySearchFollower;
                _isSearch = isSearch;
                _opportunityFollowerDialogFragment = opportunityFollowerDialogFragment;
                _leadId = leadId;
                _lstSearchOpportunityFollow = lstSearchOpportunityFollow;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            // The model is picked before the view is reused, and outside the try, so a bad
            // position throws to the caller instead of being logged.
            if (_isSearch) userSearch = _lstOpportunitySearchFollower[position]; else opportunityFollower = _lstOpportunityFollow[position];

            View view = convertView;
            OpportunityFolloweDailogViewHolder holder = null;
            try
            {
                if (view != null)
                {
                    holder = view.Tag as OpportunityFolloweDailogViewHolder;
                }
                // A recycled view is reused only if its Tag holds this holder type; otherwise a
                // fresh row is inflated and its views, fonts and click handlers are set up once.
                if (holder == null || holder.GetType() != typeof(OpportunityFolloweDailogViewHolder))
                {
                    holder = new OpportunityFolloweDailogViewHolder();

                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.adapter_opportunityfollower_dialog, null);
                    holder.txtLogo = view.FindViewById<TextView>(Resource.Id.txtLogo);
                    holder.imgUserIcon = view.FindViewById<ImageView>(Resource.Id.imgUserIcon);
                    holder.imgCancel = view.FindViewById<ImageView>(Resource.Id.imgCancel);
                    holder.lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                    holder.txtFollowerName = view.FindViewById<TextView>(Resource.Id.txtFollowerName);
                    holder.txtFollowerEmail = view.FindViewById<TextView>(Resource.Id.txtFollowerEmail);

                    holder.txtFollowerName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtFollowerEmail.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtLogo.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

                    // Removing the handler before adding it keeps each view at exactly one
                    // subscription.
                    holder.imgCancel.Click -= ImgCancel_Click;
                    holder.imgCancel.Click += ImgCancel_Click;

                    holder.lnrMain.Click -= LnrMain_Click;
                    holder.lnrMain.Click += LnrMain_Click;

                    view.Tag = holder;
                }

                // Positions are rewritten on every bind, not only on creation, because a recycled
                // view can move to a different row.
                holder.imgCancel.Tag = position;
                holder.lnrMain.Tag = position;
                if (_isSearch)
                {
                    // Search rows hide the cancel icon, avatar and email, and show the name next
                    // to a one-letter badge.
                    holder.imgCancel.Visibility = ViewStates.Gone;
                    holder.imgUserIcon.Visibility = ViewStates.Gone;
                    holder.txtLogo.Visibility = ViewStates.Visible;
                    holder.txtFollowerName.Text = userSearch.Name;
                    holder.txtFollowerEmail.Visibility = ViewStates.Gone;
                    // The badge is the first character of the name, so "Ravi" shows "R". An empty
                    // name makes Substring throw; the catch logs it and the partly filled view is
                    // still returned.
                    holder.txtLogo.Text = userSearch.Name.Substring(0, 1);
                }
                else
                {
                    holder.imgCancel.Visibility = ViewStates.Visible;
                    holder.txtFollowerName.Text = opportunityFollower.Name;
                    holder.txtFollowerEmail.Text = opportunityFollower.Email;

                    // With an image URL, the remote image (placeholder, 3-pixel border) replaces
                    // the letter badge; without one, the badge shows the name's first letter
                    // instead.
                    if (!string.IsNullOrEmpty(opportunityFollower.ImageUrl))
                    {
                        Utils.SetRemoteImage(holder.imgUserIcon, opportunityFollower.ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.icon_placeholder), borderWidth: 3);
                        holder.imgUserIcon.Visibility = ViewStates.Visible;
                        holder.txtLogo.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        holder.imgUserIcon.Visibility = ViewStates.Gone;
                        holder.txtLogo.Visibility = ViewStates.Visible;
                        holder.txtLogo.Text = opportunityFollower.Name.Substring(0, 1);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        /// <summary>
        /// Acts only in search mode. It reads the tapped position from the tag and returns quietly
        /// when there is no network. A user missing from _lstSearchOpportunityFollow is followed,
        /// and added to the fragment only when the server call reports true. A user who already
        /// follows triggers only a fragment refresh.
        /// </summary>
        private async void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                if (_isSearch)
                {
                    int pos = (int)(sender as LinearLayout).Tag;
                    var searchUser = _lstOpportunitySearchFollower[pos];
                    if (!Utils.IsNetworkAvailable)
                    {
                        return;
                    }
                    // Matches the follower's UserId to the search user's Id. For search user 7 and
                    // followers 3 and 7, one match is found and no request is sent.
                    var lst = _lstSearchOpportunityFollow.Where(x => x.UserId.Equals(_lstOpportunitySearchFollower[pos].Id)).ToList();
                    if (lst.Count == 0)
                    {
                        if (await (_context as LeadsOpportunityDetailActivity)._opportunityViewModel.FollowOpportunityAsync(searchUser.Id))
                        {
                            _opportunityFollowerDialogFragment.AddFollower(searchUser);
                        }
                    }
                    else
                    {
                        _opportunityFollowerDialogFragment.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Unfollows the follower at the tapped position. Only when the view model reports success
        /// is the entry removed from _lstOpportunityFollow, which is the same list object the
        /// caller passed in, and the rows redrawn.
        /// </summary>
        private async void ImgCancel_Click(object sender, EventArgs e)
        {
            try
            {
                int pos = (int)(sender as ImageView).Tag;
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                var follower = _lstOpportunityFollow[pos];
                if (await (_context as LeadsOpportunityDetailActivity)._opportunityViewModel.UnFollowOpportunityAsync(follower.UserId))
                {
                    _lstOpportunityFollow.Remove(follower);
                    NotifyDataSetChanged();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Kept in each row's Tag, which needs a Java.Lang.Object, so the views are looked up once
        /// per inflated row.
        /// </summary>
        private class OpportunityFolloweDailogViewHolder : Java.Lang.Object
        {
            public ImageView imgUserIcon { get; set; }
            public TextView txtLogo { get; set; }
            public TextView txtFollowerName { get; set; }
            public TextView txtFollowerEmail { get; set; }
            public ImageView imgCancel { get; set; }
            public LinearLayout lnrMain { get; set; }
        }
    }
}
