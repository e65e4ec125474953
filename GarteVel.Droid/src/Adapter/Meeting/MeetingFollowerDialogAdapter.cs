/*
 * Backs the list in the meeting followers dialog, in one of two modes chosen by the search flag.
 * In follower mode it shows the meeting's current followers, each with a cancel icon that
 * unfollows that user on the server and then drops them from the list. In search mode it shows
 * user search results. Tapping a result follows the meeting for that user unless they already
 * appear in a separately supplied follower list, and then tells the dialog fragment to add them or
 * to refresh. Both server calls go through the view model of the hosting MeetingDetailsActivity
 * and are skipped when no network is available. Each constructor and update method sets one list
 * plus the mode, and Count and GetView read the list that matches the current flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarteVel.Models;
using AppCompatActivity = Android.Support.V7.App.AppCompatActivity;

namespace GarteVel.Droid.Adapter.Meeting
{
    public class MeetingFollowerDialogAdapter : BaseAdapter<InvoiceFollowerModel>
    {

        #region Member Variables

        Android.App.Activity _context;
        List<InvoiceFollowerModel> _lstMeetingFollow;
        List<UserSearchModel> _lstMeetingSearchFollower;
        /// <summary>
        /// This flag chooses which list Count and GetView read: true means the search results,
        /// false means the follower list.
        /// </summary>
        bool _isSearch = false;
        /// <summary>
        /// This field and meetingFollower are set at the start of each GetView call. They hold the
        /// row being bound for the current mode and are read later in that same call.
        /// </summary>
        UserSearchModel userSearch;
        InvoiceFollowerModel meetingFollower;
        Fragments.Meeting.MeetingFollowerDialogFragment _meetingFollowerDialog;
        int _meetingId = 0;
        /// <summary>
        /// This is the row position, taken from the tapped view's Tag in the click handlers.
        /// </summary>
        private int pos;
        /// <summary>
        /// These are the existing followers, used in search mode to tell whether a tapped user
        /// already follows the meeting.
        /// </summary>
        private List<InvoiceFollowerModel> _lstSearchMeetingFollow;
        #endregion
        #region Constructors
        public MeetingFollowerDialogAdapter(Android.App.Activity context, List<InvoiceFollowerModel> lstMeetingFollow, bool isSearch = false, Fragments.Meeting.MeetingFollowerDialogFragment meetingFollowerDialog = null, int meetingId = 0)
        {
            _context = context;
            _lstMeetingFollow = lstMeetingFollow;
            _isSearch = isSearch;
            _meetingFollowerDialog = meetingFollowerDialog;
            _meetingId = meetingId;
        }

        public MeetingFollowerDialogAdapter(Android.App.Activity context, List<UserSearchModel> lstMeetingSearchFollower, bool isSearch, Fragments.Meeting.MeetingFollowerDialogFragment meetingFollowerDialog = null, int meetingId = 0, List<InvoiceFollowerModel> lstSearchMeetingFollow = null)
        {
            _context = context;
            _lstMeetingSearchFollower = lstMeetingSearchFollower;
            _isSearch = isSearch;
            _meetingFollowerDialog = meetingFollowerDialog;
            _meetingId = meetingId;
            _lstSearchMeetingFollow = lstSearchMeetingFollow;
        }
        #endregion

        #region Overrides
        public override InvoiceFollowerModel this[int position]
        {
            get
            {
                // The indexer always reads the follower list, whatever the mode, and yields null
                // when that list is not set.
                if (_lstMeetingFollow != null)
                {
                    return _lstMeetingFollow[position];
                }
                return null;
            }
        }

        public override int Count
        {
            get
            {
                if (!_isSearch)
                {
                    // Count reads only the list for the current mode, so the other list may be
                    // null without harm here.
                    return _lstMeetingFollow.Count;
                }
                else
                {
                    return _lstMeetingSearchFollower.Count;
                }
            }
        }

        public override long GetItemId(int position)
        {
            // Row ids are just positions, so they do not stay with an item when the data changes.
            return position;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Every argument overwrites its field, so leaving out the dialog or meeting id resets them
        /// to null or 0. The search lists are left as they were.
        /// </summary>
        public void UpdateItem(List<InvoiceFollowerModel> lstMeetingFollow, bool isSearch = false, Fragments.Meeting.MeetingFollowerDialogFragment meetingFollowerDialog = null, int meetingId = 0)
        {
            try
            {
                _lstMeetingFollow = lstMeetingFollow;
                _isSearch = isSearch;
                _meetingFollowerDialog = meetingFollowerDialog;
                _meetingId = meetingId;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This sets the search results and the follower list used for the duplicate check. The
        /// follower list set by UpdateItem keeps its old value.
        /// </summary>
        public void UpdateItemSearch(List<UserSearchModel> lstMeetingSearchFollower, bool isSearch, Fragments.Meeting.MeetingFollowerDialogFragment meetingFollowerDialog = null, int meetingId = 0, List<InvoiceFollowerModel> lstSearchMeetingFollow = null)
        {
            try
            {
                _lstMeetingSearchFollower = lstMeetingSearchFollower;
                _isSearch = isSearch;
                _meetingFollowerDialog = meetingFollowerDialog;
                _meetingId = meetingId;
                _lstSearchMeetingFollow = lstSearchMeetingFollow;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Private Function
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The row item for this position goes into the shared field for the current mode
            // before any view work starts.
            if (_isSearch)
            {
                userSearch = _lstMeetingSearchFollower[position];
            }
            else
            {
                meetingFollower = _lstMeetingFollow[position];
            }
            View view = convertView;
            MeetingsFolloweDailogViewHolder holder = null;
            try
            {
                // A recycled view is reused only if its Tag holds this adapter's holder type.
                // Otherwise a fresh row is inflated.
                if (view != null)
                {
                    holder = view.Tag as MeetingsFolloweDailogViewHolder;
                }
                if (holder == null)
                {
                    holder = new MeetingsFolloweDailogViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.meeting_follower_dialog_item, null);
                    holder.txtLogo = view.FindViewById<TextView>(Resource.Id.txtLogo);
                    holder.imgUserIcon = view.FindViewById<ImageView>(Resource.Id.imgUserIcon);
                    holder.imgCancel = view.FindViewById<ImageView>(Resource.Id.imgCancel);
                    holder.lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                    holder.txtFollowerName = view.FindViewById<TextView>(Resource.Id.txtFollowerName);
                    holder.txtFollowerEmail = view.FindViewById<TextView>(Resource.Id.txtFollowerEmail);
                    holder.txtFollowerName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtFollowerEmail.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtLogo.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    // Handlers are attached only when a row is first built. Removing first
                    // guarantees a single subscription per view.
                    holder.imgCancel.Click -= ImgCancel_Click;
                    holder.imgCancel.Click += ImgCancel_Click;
                    holder.lnrMain.Click -= LnrMain_Click;
                    holder.lnrMain.Click += LnrMain_Click;
                    // Store your holder for recycle view it speeds scroll momentum of scroll list.
                    view.Tag = holder;
                }
                // The position is written to the clickable views on every bind. A recycled row's
                // handlers then act on the item it now shows, not the one it was built for.
                holder.imgCancel.Tag = position;
                holder.lnrMain.Tag = position;
                if (_isSearch)
                {
                    // Search rows show only the name and its initial, with no cancel icon, photo
                    // or email.
                    holder.imgCancel.Visibility = ViewStates.Gone;
                    holder.imgUserIcon.Visibility = ViewStates.Gone;
                    holder.txtLogo.Visibility = ViewStates.Visible;
                    holder.txtFollowerName.Text = userSearch.Name;
                    holder.txtFollowerEmail.Visibility = ViewStates.Gone;
                    // The initial is the name's first character. An empty name makes Substring
                    // throw, and the catch logs it and returns the row only partly bound.
                    holder.txtLogo.Text = userSearch.Name.Substring(0, 1);
                }
                else
                {
                    holder.imgCancel.Visibility = ViewStates.Visible;
                    holder.txtFollowerName.Text = meetingFollower.Name;
                    holder.txtFollowerEmail.Text = meetingFollower.Email;
                    // With an image URL, the remote photo is shown with the default profile
                    // drawable and a border width of 3, and the initial is hidden. Without a URL,
                    // the initial letter shows instead.
                    if (!string.IsNullOrEmpty(meetingFollower.ImageUrl))
                    {
                        Utils.SetRemoteImage(holder.imgUserIcon, meetingFollower.ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.user_profile_image), borderWidth: 3);
                        holder.imgUserIcon.Visibility = ViewStates.Visible;
                        holder.txtLogo.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        holder.imgUserIcon.Visibility = ViewStates.Gone;
                        holder.txtLogo.Visibility = ViewStates.Visible;
                        holder.txtLogo.Text = meetingFollower.Name.Substring(0, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        private async void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                // Row taps do nothing in follower mode; only search results react.
                if (_isSearch)
                {
                    pos = (int)(sender as LinearLayout).Tag;
                    // Without a network the tap is dropped and no message is shown.
                    if (!Utils.IsNetworkAvailable)
                    {
                        return;
                    }
                    var tappedUser = _lstMeetingSearchFollower[pos];
                    // The tapped user's Id is compared with each existing follower's UserId, and
                    // any match means the user already follows.
                    var lstItem = _lstSearchMeetingFollow.Where(x => x.UserId.Equals(tappedUser.Id)).ToList();
                    if (lstItem.Count == 0)
                    {
                        // The host is cast to MeetingDetailsActivity to reach its view model,
                        // which follows the meeting for the tapped user.
                        bool isSuccess = await (_context as Activity.Meeting.MeetingDetailsActivity)._viewModel.FollowMeetingAsync(tappedUser.Id);
                        if (isSuccess)
                        {
                            // The dialog is updated only after the server call succeeds, so a
                            // failed follow leaves the list unchanged; the user kept before the
                            // await is added, so a second tap cannot change who is added.
                            _meetingFollowerDialog.AddFollower(tappedUser);
                        }
                    }
                    else
                    {
                        // A user who already follows triggers no server call, and the dialog is
                        // only asked to refresh.
                        _meetingFollowerDialog.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void ImgCancel_Click(object sender, EventArgs e)
        {
            try
            {

                // The position comes from the Tag set in GetView, so it matches the row as
                // currently bound.
                pos = (int)(sender as ImageView).Tag;
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                var follower = _lstMeetingFollow[pos];
                // The unfollow request is made with the follower's UserId.
                bool isSuccess = await (_context as Activity.Meeting.MeetingDetailsActivity)._viewModel.UnFollowMeetingAsync(follower.UserId);
                if (isSuccess)
                {
                    // The follower kept before the await is removed, so another tap while the
                    // call is pending cannot change which one goes.
                    _lstMeetingFollow.Remove(follower);
                    // The list is redrawn without the removed follower. If the server reports
                    // failure, nothing is removed or redrawn.
                    NotifyDataSetChanged();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
        #region View Holder
        /// <summary>
        /// The holder lives in a row view's Tag, which is why it derives from Java.Lang.Object.
        /// </summary>
        private class MeetingsFolloweDailogViewHolder : Java.Lang.Object
        {
            public ImageView imgUserIcon { get; set; }
            public TextView txtLogo { get; set; }
            public TextView txtFollowerName { get; set; }
            public TextView txtFollowerEmail { get; set; }
            public ImageView imgCancel { get; set; }
            public LinearLayout lnrMain { get; set; }
        }
        #endregion
    }
}
