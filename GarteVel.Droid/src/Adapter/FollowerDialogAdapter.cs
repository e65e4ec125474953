/*
 * Adapts a dialog's list of people to rows in one of two modes chosen by _isSearch: the task's
 * current followers, each with name, email, picture or initial and a cancel button, or user search
 * results shown as a name and its initial only. The constructors and the two Update methods set
 * the list, mode, dialog and task id, and the Update methods then call NotifyDataSetChanged so the
 * list rebinds. GetView tags each row's cancel button and main layout with the row's position. The
 * click handlers read that tag to find the item, call the dialog's view model to follow or
 * unfollow, and on success update the dialog or the list.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarteVel.Droid.Adapter
{
    using Activity = Android.App.Activity;
    public class FollowerDialogAdapter : BaseAdapter<TasksFollowerModel>
    {
        Activity _context;
        List<TasksFollowerModel> _lstTaskFollow;
        List<UserSearchModel> _lstSearchFollower;
        /// <summary>
        /// Chooses which list Count and GetView read: false for _lstTaskFollow, true for
        /// _lstSearchFollower; the list for the other mode may be null.
        /// </summary>
        bool _isSearch;
        /// <summary>
        /// userSearch and taskFollower hold the item GetView is binding; each call overwrites one
        /// of them at its top before use, so they are only meaningful within a single GetView call.
        /// </summary>
        UserSearchModel userSearch;
        /// <summary>
        /// Position last read from a clicked row's Tag by either click handler.
        /// </summary>
        int pos;
        TasksFollowerModel taskFollower;
        /// <summary>
        /// Dialog whose view model performs follow and unfollow requests and which receives
        /// AddFollower and RefreshData; both click handlers dereference it.
        /// </summary>
        FollowerDialogFragment _followerDialog;
        int _taskId;
        /// <summary>
        /// Followers already on the task, checked in search mode so a tapped user who already
        /// follows is not followed again.
        /// </summary>
        List<TasksFollowerModel> _lstSearchTaskFollow;

        /// <summary>
        /// Follower-list constructor: it leaves _lstSearchFollower and _lstSearchTaskFollow null,
        /// so search mode needs UpdateItemSearch to supply them.
        /// </summary>
        public FollowerDialogAdapter(Activity context, List<TasksFollowerModel> lstTaskFollow, bool isSearch = false, FollowerDialogFragment followerDialog = null, int taskId = 0)
        {
            _context = context;
            _lstTaskFollow = lstTaskFollow;
            _isSearch = isSearch;
            _followerDialog = followerDialog;
            _taskId = taskId;

        }

        /// <summary>
        /// Search constructor: _lstTaskFollow stays null, so the indexer returns null for every
        /// position in an adapter built this way.
        /// </summary>
        public FollowerDialogAdapter(Activity context, List<UserSearchModel> lstSearchFollower, bool isSearch, FollowerDialogFragment followerDialog = null, int taskId = 0, List<TasksFollowerModel> lstSearchTaskFollow = null)
        {
            _context = context;
            _lstSearchFollower = lstSearchFollower;
            _isSearch = isSearch;
            _followerDialog = followerDialog;
            _taskId = taskId;
            _lstSearchTaskFollow = lstSearchTaskFollow;
        }

        public override TasksFollowerModel this[int position]
        {
            get
            {
                if (_lstTaskFollow != null)
                    return _lstTaskFollow[position];
                else
                    return null;
            }
        }

        /// <summary>
        /// Count follows the mode; e.g. with 3 followers and 5 search hits, Count is 3 when
        /// _isSearch is false and 5 when it is true.
        /// </summary>
        public override int Count
        {
            get
            {
                if (!_isSearch)
                {
                    return _lstTaskFollow.Count;
                }
                else
                {
                    return _lstSearchFollower.Count;
                }
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Swaps in a new follower list and mode, then NotifyDataSetChanged makes the list call
        /// Count and GetView again; omitted optional arguments reset the dialog to null and the
        /// task id to 0.
        /// </summary>
        public void UpdateItem(List<TasksFollowerModel> lstTaskFollow, bool isSearch = false, FollowerDialogFragment followerDialog = null, int taskId = 0)
        {
            try
            {
                _lstTaskFollow = lstTaskFollow;
                _isSearch = isSearch;
                _followerDialog = followerDialog;
                _taskId = taskId;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same as UpdateItem for search results; LnrMain_Click filters lstSearchTaskFollow, so
        /// leaving it null makes a tap end in that handler's catch.
        /// </summary>
        public void UpdateItemSearch(List<UserSearchModel> lstSearchFollower, bool isSearch, FollowerDialogFragment followerDialog = null, int taskId = 0, List<TasksFollowerModel> lstSearchTaskFollow = null)
        {
            try
            {
                _lstSearchFollower = lstSearchFollower;
                _isSearch = isSearch;
                _followerDialog = followerDialog;
                _taskId = taskId;
                _lstSearchTaskFollow = lstSearchTaskFollow;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The item is read before the try, so a position past the end of the chosen list
            // throws out of GetView instead of being logged.
            if (_isSearch)
            {
                userSearch = _lstSearchFollower[position];
            }
            else
            {
                taskFollower = _lstTaskFollow[position];
            }
            View view = convertView;
            FolloweDailogViewHolder holder = null;

            try
            {
                // convertView is a recycled row whose Tag carries the holder built the first time,
                // so the lookups and font setup below run once per row view.
                if (view != null)
                    holder = view.Tag as FolloweDailogViewHolder;

                if (holder == null)
                {
                    holder = new FolloweDailogViewHolder();

                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.row_repeat_task_chatter_dialog, null);
                    holder.txtLogo = view.FindViewById<TextView>(Resource.Id.txtLogo);
                    holder.imgUserIcon = view.FindViewById<ImageView>(Resource.Id.imgUserIcon);
                    holder.imgCancel = view.FindViewById<ImageView>(Resource.Id.imgCancel);
                    holder.lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                    holder.txtFollowerName = view.FindViewById<TextView>(Resource.Id.txtFollowerName);
                    holder.txtFollowerEmail = view.FindViewById<TextView>(Resource.Id.txtFollowerEmail);


                    holder.txtFollowerName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtFollowerEmail.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtLogo.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);


                    // Handlers are attached only when a holder is first built, and removing before
                    // adding keeps exactly one subscription; because the position lives in Tag, a
                    // recycled row needs no rewiring.
                    holder.imgCancel.Click -= ImgCancel_Click;
                    holder.imgCancel.Click += ImgCancel_Click;

                    holder.lnrMain.Click -= LnrMain_Click;
                    holder.lnrMain.Click += LnrMain_Click;

                    view.Tag = holder;
                }

                // Reset on every bind so tags name the row's current position; e.g. a view first
                // shown at 0 and reused at 7 reports 7 when clicked.
                holder.imgCancel.Tag = position;
                holder.lnrMain.Tag = position;

                // Search rows hide the cancel button, picture and email, leaving only the name and
                // its first letter.
                if (_isSearch)
                {
                    holder.imgCancel.Visibility = ViewStates.Gone;
                    holder.imgUserIcon.Visibility = ViewStates.Gone;
                    holder.txtLogo.Visibility = ViewStates.Visible;
                    holder.txtFollowerName.Text = userSearch.Name;
                    holder.txtFollowerEmail.Visibility = ViewStates.Gone;

                    // Substring(0, 1) takes the first character, e.g. "Alex" gives "A"; an empty
                    // or null name throws, the catch below logs it, and the remaining bind steps
                    // are skipped.
                    holder.txtLogo.Text = userSearch.Name.Substring(0, 1);
                }
                else
                {
                    holder.imgCancel.Visibility = ViewStates.Visible;
                    holder.txtFollowerEmail.Visibility = ViewStates.Visible;
                    holder.txtFollowerName.Text = taskFollower.Name;
                    holder.txtFollowerEmail.Text = taskFollower.Email;
                    // With a picture URL the remote image replaces the initial; otherwise the
                    // initial is shown as in search mode.
                    if (!string.IsNullOrEmpty(taskFollower.ImageUrl))
                    {
                        Utils.SetRemoteImage(holder.imgUserIcon, taskFollower.ImageUrl, true, false, Android.Support.V4.Content.ContextCompat.GetDrawable(_context, Resource.Drawable.ic_user_icon), 0, 0, 3);
                        holder.imgUserIcon.Visibility = ViewStates.Visible;
                        holder.txtLogo.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        holder.imgUserIcon.Visibility = ViewStates.Gone;
                        holder.txtLogo.Visibility = ViewStates.Visible;
                        holder.txtLogo.Text = taskFollower.Name.Substring(0, 1);
                    }
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // Returned even after a caught exception, so a partly bound row is still displayed.
            return view;
        }


        /// <summary>
        /// Acts only in search mode, so taps on the main layout of follower rows do nothing;
        /// offline, the tap also does nothing.
        /// </summary>
        async void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                if (_isSearch)
                {
                    pos = (int)((sender as LinearLayout).Tag);
                    if (!Utils.IsNetworkAvailable)
                    {
                        return;
                    }
                    var tappedUser = _lstSearchFollower[pos];
                    // Matches the tapped user's Id against each existing follower's UserId; any
                    // match means they already follow, so the dialog is only refreshed and no
                    // follow request is sent.
                    var lstResponse = _lstSearchTaskFollow.Where(x => x.UserId.Equals(tappedUser.Id)).ToList();

                    if (lstResponse.Count == 0)
                    {
                        // The tapped user is kept before the await, so a second tap during the
                        // request cannot change which user gets added.
                        var response = await _followerDialog._taskDetailViewModel.FollowTaskAsync(tappedUser.Id);

                        // Only a true response adds the user to the dialog; false leaves
                        // everything unchanged.
                        if (response)
                        {
                            _followerDialog.AddFollower(tappedUser);
                        }
                    }
                    else
                    {
                        _followerDialog.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Unfollows the row's follower; the cancel button is visible only in follower mode, where
        /// _lstTaskFollow is the list Count reads.
        /// </summary>
        async void ImgCancel_Click(object sender, EventArgs e)
        {
            try
            {
                pos = (int)((sender as ImageView).Tag);
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                var follower = _lstTaskFollow[pos];
                // The unfollow request goes by the follower's UserId through the dialog's view
                // model; on false the follower stays in the list.
                var response = await _followerDialog._taskDetailViewModel.UnFollowTaskAsync(follower.UserId);

                if (response)
                {
                    // The follower kept before the await is removed, and NotifyDataSetChanged
                    // rebinds so each row's Tag matches its new position.
                    _lstTaskFollow.Remove(follower);
                    NotifyDataSetChanged();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Cached child views of one row, stored in the row's Tag; it derives from Java.Lang.Object
        /// because View.Tag takes a Java object.
        /// </summary>
        class FolloweDailogViewHolder : Java.Lang.Object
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
