/*
 * Backs a list in a lead follower dialog. The list runs in one of two modes chosen by the search
 * flag: current followers of a lead or opportunity, or user search results. In follower mode, each
 * row's cancel icon unfollows that user through the dialog's detail view model and drops the row
 * once the call succeeds. In search mode, tapping a row follows that user unless the user is
 * already in the supplied follower list, then asks the dialog to add them. Constructors or the
 * Update methods set which list and mode are active, and GetView binds rows from whichever list
 * the flag selects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using GarteVel.Models;
using static Android.Views.View;

namespace GarteVel.Droid.Adapter.CRM
{
    using Activity = Android.App.Activity;
    public class LeadFollowerDialogAdapter : BaseAdapter<LeadFollowerModel>
    {
        private Activity _context;
        /// <summary>
        /// Followers shown in follower mode; removed from in place after a successful unfollow.
        /// </summary>
        private List<LeadFollowerModel> _lstLeadFollower;
        /// <summary>
        /// Search results shown in search mode; indexed by the position stored in each row's tag.
        /// </summary>
        private List<UserSearchModel> _lstLeadSearchFollower;
        private UserSearchModel userSearch;
        private LeadFollowerModel leadFollower;
        private Fragments.CRM.LeadFollowerDialogFragment _followerDialog;
        /// <summary>
        /// Current followers passed in search mode, used only to tell whether a tapped search
        /// result already follows.
        /// </summary>
        private List<LeadFollowerModel> _lstSearchLeadFollower;
        private bool _isSearch;
        private int _leadId;
        private int _position;
        /// <summary>
        /// Builds the adapter in follower mode by default; the search-result list stays null, so
        /// Count fails if the flag is true here.
        /// </summary>
        public LeadFollowerDialogAdapter(Activity context,
            List<LeadFollowerModel> lstLeadFollower,
            bool isSearch = false,
            Fragments.CRM.LeadFollowerDialogFragment followerDialog = null,
            int leadId = 0)
        {
            _context = context;
            _lstLeadFollower = lstLeadFollower;
            _isSearch = isSearch;
            _followerDialog = followerDialog;
            _leadId = leadId;
        }
        /// <summary>
        /// Builds the adapter for search results; the follower list stays null, so the flag must
        /// stay true for Count and GetView to work.
        /// </summary>
        public LeadFollowerDialogAdapter(Activity context,
            List<UserSearchModel> lstLeadSearchFollower,
            bool isSearch,
            Fragments.CRM.LeadFollowerDialogFragment followerDialog = null,
            int leadId = 0, 
            List<LeadFollowerModel> lstSearchLeadFollower = null)
        {
            _context = context;
            _lstLeadSearchFollower = lstLeadSearchFollower;
            _isSearch = isSearch;
            _followerDialog = followerDialog;
            _leadId = leadId;
            _lstSearchLeadFollower = lstSearchLeadFollower;
        }

        /// <summary>
        /// Reads only the follower list, whatever the mode, and returns null when that list was
        /// never set.
        /// </summary>
        public override LeadFollowerModel this[int position] => _lstLeadFollower != null ?_lstLeadFollower[position] : null;

        /// <summary>
        /// Counts the list for the active mode; that list must be non-null, or this throws.
        /// </summary>
        public override int Count => _isSearch ? _lstLeadSearchFollower.Count : _lstLeadFollower.Count;

        public override long GetItemId(int position) => position;

        /// <summary>
        /// Swaps in a new follower list and mode and redraws; omitted arguments reset the dialog to
        /// null and the id to 0 rather than keeping earlier values.
        /// </summary>
        public void UpdateItem(List<LeadFollowerModel> lstLeadFollower,
            bool isSearch = false,
            Fragments.CRM.LeadFollowerDialogFragment followerDialog = null,
            int leadId = 0)
        {
            try
            {
                _lstLeadFollower = lstLeadFollower;
                _isSearch = isSearch;
                _followerDialog = followerDialog;
                _leadId = leadId;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Search counterpart of UpdateItem; the same defaults overwrite the dialog, id and
        /// follower list when omitted.
        /// </summary>
        public void UpdateItemSearch(List<UserSearchModel> lstLeadSearchFollower, 
            bool isSearch, 
            Fragments.CRM.LeadFollowerDialogFragment followerDialog = null,
            int leadId = 0,
            List<LeadFollowerModel> lstSearchLeadFollower = null)
        {
            try
            {
                _lstLeadSearchFollower = lstLeadSearchFollower;
                _isSearch = isSearch;
                _followerDialog = followerDialog;
                _leadId = leadId;
                _lstSearchLeadFollower = lstSearchLeadFollower;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Runs outside the try block, so a position past the active list's end throws to the
            // caller instead of being logged.
            if (_isSearch)
            {
                userSearch = _lstLeadSearchFollower[position];
            }
            else
            {
                leadFollower = _lstLeadFollower[position];
            }

            View row = convertView;
            LeadFolloweDailogViewHolder holder = null;
            try
            {
                if (row != null)
                {
                    holder = row.Tag as LeadFolloweDailogViewHolder;
                }

                // A recycled row without a holder tag, or no row at all, gets a fresh layout, so
                // holder setup runs once per inflated row.
                if (holder == null)
                {
                    holder = new LeadFolloweDailogViewHolder();
                    row = LayoutInflater.From(_context).Inflate(Resource.Layout.listitem_leadfollower, null);
                    // Locate the views in the layout
                    holder.txtLogo = row.FindViewById<TextView>(Resource.Id.txtLogo);
                    holder.imgUserIcon = row.FindViewById<ImageView>(Resource.Id.imgUserIcon);
                    holder.imgCancel = row.FindViewById<ImageView>(Resource.Id.imgCancel);
                    holder.lnrMain = row.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                    holder.txtFollowerName = row.FindViewById<TextView>(Resource.Id.txtFollowerName);
                    holder.txtFollowerEmail = row.FindViewById<TextView>(Resource.Id.txtFollowerEmail);
                    holder.txtFollowerName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtFollowerEmail.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtLogo.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

                    // Removing before adding keeps each view with a single subscription of each
                    // handler.
                    holder.imgCancel.Click -= ImgCancel_Click;
                    holder.imgCancel.Click += ImgCancel_Click;
                    holder.lnrMain.Click -= LnrMain_Click;
                    holder.lnrMain.Click += LnrMain_Click;
                    row.Tag = holder;
                }

                // Recycled rows are rebound to new positions, so the tags are refreshed on every
                // call for the click handlers to read.
                holder.imgCancel.Tag = position;
                holder.lnrMain.Tag = position;
                if (_isSearch)
                {
                    holder.imgCancel.Visibility = ViewStates.Gone;
                    holder.imgUserIcon.Visibility = ViewStates.Gone;
                    holder.txtLogo.Visibility = ViewStates.Visible;
                    holder.txtFollowerName.Text = userSearch.Name;
                    holder.txtFollowerEmail.Visibility = ViewStates.Gone;
                    // The first character of the name stands in for an avatar, so a name starting
                    // with J shows J; an empty name throws here, the error is logged, and the row
                    // comes back partly bound.
                    holder.txtLogo.Text = userSearch.Name.Substring(0, 1);
                }
                else
                {
                    holder.imgCancel.Visibility = ViewStates.Visible;
                    holder.txtFollowerName.Text = leadFollower.Name;
                    holder.txtFollowerEmail.Text = leadFollower.Email;
                    // A non-empty image URL shows the remote image with the default avatar as
                    // placeholder; otherwise the initial letter is shown instead.
                    if (!string.IsNullOrEmpty(leadFollower.ImageUrl))
                    {
                        Utils.SetRemoteImage(holder.imgUserIcon, leadFollower.ImageUrl, true, false,
                                 ContextCompat.GetDrawable(_context, Resource.Drawable.defaultavatar), 0, 0);
                        holder.imgUserIcon.Visibility = ViewStates.Visible;
                        holder.txtLogo.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        holder.imgUserIcon.Visibility = ViewStates.Gone;
                        holder.txtLogo.Visibility = ViewStates.Visible;
                        holder.txtLogo.Text = leadFollower.Name.Substring(0, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return row;
        }

        /// <summary>
        /// Acts only in search mode and only when the network is available; otherwise a tap does
        /// nothing.
        /// </summary>
        private async void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                if (_isSearch)
                {
                    _position = (int)(sender as LinearLayout).Tag;
                    UserSearchModel selectedUser = _lstLeadSearchFollower[_position];
                    if (Utils.IsNetworkAvailable)
                    {
                        bool isFollow;
                        // Matches follower UserId against the search result's Id to find whether
                        // this user already follows.
                        List<LeadFollowerModel> lstOnlyFollower = _lstSearchLeadFollower.Where(x => x.UserId.Equals(_lstLeadSearchFollower[_position].Id)).ToList();
                        if (lstOnlyFollower.Count == 0)
                        {
                            // The dialog's isFromOpportunity flag picks the opportunity or lead
                            // view model; the dialog is assumed non-null here.
                            isFollow = _followerDialog.isFromOpportunity
                                ? await _followerDialog._opportunityDetailViewModel.FollowOpportunityAsync(_lstLeadSearchFollower[_position].Id)
                                : await _followerDialog._leadDetailViewModel.FollowLeadAsync(_lstLeadSearchFollower[_position].Id);
                            if (isFollow)
                            {
                                // Only a successful follow call adds the user to the dialog.
                                _followerDialog.AddFollower(selectedUser);
                            }
                        }
                        else
                        {
                            // An existing follower is not followed again; the dialog reloads its
                            // data instead.
                            _followerDialog.RefreshData();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Unfollows the tapped follower if the network is available; a failed call leaves the list
        /// untouched.
        /// </summary>
        private async void ImgCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // The tag holds the position set during the last bind of this row.
                _position = (int)(sender as ImageView).Tag;
                if(Utils.IsNetworkAvailable)
                {
                    bool isUnFollow;
                    // This runs across an await, so the tapped follower is kept and removed by
                    // reference rather than by position.
                    LeadFollowerModel selectedFollower = _lstLeadFollower[_position];
                    isUnFollow = _followerDialog.isFromOpportunity
                        ? await _followerDialog._opportunityDetailViewModel.UnFollowOpportunityAsync(selectedFollower.UserId)
                        : await _followerDialog._leadDetailViewModel.UnFollowLeadAsync(selectedFollower.UserId);
                    if (isUnFollow)
                    {
                        _lstLeadFollower.Remove(selectedFollower);
                        // Redraws so the removed follower disappears and later rows take new
                        // position tags.
                        NotifyDataSetChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so an instance can be stored in a View's Tag and read back
        /// when the row is recycled.
        /// </summary>
        private class LeadFolloweDailogViewHolder : Java.Lang.Object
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
