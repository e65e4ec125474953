/*
 * Drives the list in the employee follower dialog in one of two modes, chosen by _isSearch. In
 * follower mode it shows current followers, each with a cancel icon to unfollow; in search mode it
 * shows user search results, and tapping a row follows that user. Count, GetView and the click
 * handlers all read the list for the active mode, so that list must be set by the matching
 * constructor or by UpdateItem or UpdateItemSearch, each of which resets the mode and redraws.
 * Rows store their position in view tags, and the handlers read it back to find the model. They
 * then call the dialog fragment's view model asynchronously and, on success, update the local list
 * or the fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments.Employee;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Employee
{
    using Activity = Android.App.Activity;
    public class EmployeeFollowerDialogAdapter : BaseAdapter<EmployeeFollowerModel>
    {
        public override EmployeeFollowerModel this[int position] => _lstEmployeeFollow?[position];
        /// <summary>
        /// Only the list of the current mode is counted; the other may still be null, since each
        /// constructor fills just one of them.
        /// </summary>
        public override int Count => _isSearch ? _lstSearchFollower.Count : _lstEmployeeFollow.Count;

        Activity _context;
        List<EmployeeFollowerModel> _lstEmployeeFollow;
        List<UserSearchModel> _lstSearchFollower;
        bool _isSearch;
        /// <summary>
        /// Set at the start of each GetView call and read later in the same call, so they only hold
        /// the row being bound, not a selection.
        /// </summary>
        UserSearchModel userSearch;
        EmployeeFollowerModel employeeFollower;
        EmployeeFollowerDialogFragment _employeeFollowerDialogFragment;
        int _employeeId;
        private int pos;

        /// <summary>
        /// Followers already known in search mode; a tapped search result is matched against it by
        /// UserId to decide between following and refreshing.
        /// </summary>
        List<EmployeeFollowerModel> _lstSearchEmployeeFollow;

        public EmployeeFollowerDialogAdapter(Activity context, List<EmployeeFollowerModel> lstEmployeeFollow, bool isSearch = false, EmployeeFollowerDialogFragment employeeFollowerDialogFragment = null, int employeeId = 0)
        {
            _context = context;
            _lstEmployeeFollow = lstEmployeeFollow;
            _isSearch = isSearch;
            _employeeFollowerDialogFragment = employeeFollowerDialogFragment;
            _employeeId = employeeId;
        }

        public EmployeeFollowerDialogAdapter(Activity context, List<UserSearchModel> lstSearchFollower, bool isSearch, EmployeeFollowerDialogFragment employeeFollowerDialogFragment = null, int employeeId = 0, List<EmployeeFollowerModel> lstSearchEmployeeFollow = null)
        {
            _context = context;
            _lstSearchFollower = lstSearchFollower;
            _isSearch = isSearch;
            _employeeFollowerDialogFragment = employeeFollowerDialogFragment;
            _employeeId = employeeId;
            _lstSearchEmployeeFollow = lstSearchEmployeeFollow;
        }

        /// <summary>
        /// The position doubles as the id, so ids change whenever the list is replaced or an item
        /// is removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Every argument is written back, so omitting the fragment or employee id resets them to
        /// null and 0 rather than keeping earlier values.
        /// </summary>
        public void UpdateItem(List<EmployeeFollowerModel> lstEmployeeFollow, bool isSearch = false, EmployeeFollowerDialogFragment employeeFollowerDialogFragment = null, int employeeId = 0)
        {
            try
            {
                _lstEmployeeFollow = lstEmployeeFollow;
                _isSearch = isSearch;
                _employeeFollowerDialogFragment = employeeFollowerDialogFragment;
                _employeeId = employeeId;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Search counterpart of UpdateItem; the list of known followers is replaced as well, with
        /// null when omitted.
        /// </summary>
        public void UpdateItemSearch(List<UserSearchModel> lstSearchFollower, bool isSearch, EmployeeFollowerDialogFragment employeeFollowerDialogFragment = null, int employeeId = 0, List<EmployeeFollowerModel> lstSearchEmployeeFollow = null)
        {
            try
            {
                _lstSearchFollower = lstSearchFollower;
                _isSearch = isSearch;
                _employeeFollowerDialogFragment = employeeFollowerDialogFragment;
                _employeeId = employeeId;
                _lstSearchEmployeeFollow = lstSearchEmployeeFollow;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (_isSearch)
            {
                userSearch = _lstSearchFollower[position];
            }
            else
            {
                employeeFollower = _lstEmployeeFollow[position];
            }

            View view = convertView; // re-use an existing view, if one is available
            EmployeeFolloweDailogViewHolder holder = null;
            try
            {
                if (view != null)
                    holder = view.Tag as EmployeeFolloweDailogViewHolder;
                if (holder == null)
                {
                    holder = new EmployeeFolloweDailogViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.sticky_list_header_alphabet, null);
                    holder.txtLogo = view.FindViewById<TextView>(Resource.Id.txtLogo);
                    holder.imgUserIcon = view.FindViewById<ImageView>(Resource.Id.imgUserIcon);
                    holder.imgCancel = view.FindViewById<ImageView>(Resource.Id.imgCancel);
                    holder.lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);

                    holder.txtFollowerName = view.FindViewById<TextView>(Resource.Id.txtFollowerName);
                    holder.txtFollowerEmail = view.FindViewById<TextView>(Resource.Id.txtFollowerEmail);

                    holder.txtFollowerName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtFollowerEmail.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtLogo.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

                    // Handlers are attached when the row is inflated, and the -= before += keeps
                    // the subscription single. They read the row position from the tag at click
                    // time, so a recycled row needs no rebinding.
                    holder.imgCancel.Click -= ImgCancel_Click;
                    holder.imgCancel.Click += ImgCancel_Click;

                    holder.lnrMain.Click -= LnrMain_Click;
                    holder.lnrMain.Click += LnrMain_Click;

                    view.Tag = holder;
                }
                // Refreshed on every bind so a recycled row reports the position it now shows, not
                // the one it was inflated for.
                holder.imgCancel.Tag = position;
                holder.lnrMain.Tag = position;
                if (_isSearch)
                {
                    // Search rows hide the cancel icon, photo and email and show the name with its
                    // first letter in txtLogo.
                    holder.imgCancel.Visibility = ViewStates.Gone;
                    holder.imgUserIcon.Visibility = ViewStates.Gone;
                    holder.txtLogo.Visibility = ViewStates.Visible;
                    holder.txtFollowerName.Text = userSearch.Name;
                    holder.txtFollowerEmail.Visibility = ViewStates.Gone;
                    holder.txtLogo.Text = userSearch.Name.Substring(0, 1);
                }
                else
                {
                    holder.imgCancel.Visibility = ViewStates.Visible;
                    holder.txtFollowerName.Text = employeeFollower.Name;
                    holder.txtFollowerEmail.Text = employeeFollower.Email;

                    // A follower with an image URL gets the remote image, with the empty_user
                    // drawable passed along. Without a URL, txtLogo shows the first letter, so a
                    // name starting with "M" shows "M".
                    if (!string.IsNullOrEmpty(employeeFollower.ImageUrl))
                    {
                        Utils.SetRemoteImage(holder.imgUserIcon, employeeFollower.ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.empty_user));
                        holder.imgUserIcon.Visibility = ViewStates.Visible;
                        holder.txtLogo.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        holder.imgUserIcon.Visibility = ViewStates.Gone;
                        holder.txtLogo.Visibility = ViewStates.Visible;
                        holder.txtLogo.Text = employeeFollower.Name.Substring(0, 1);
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
        /// Acts only in search mode and returns early when no network is available. The tapped
        /// user's Id is matched against the UserId of the known followers. With no match it asks
        /// the view model to follow and, on success, lets the fragment add the user; with a match
        /// it only asks the fragment to refresh. Being async void, it must catch its own
        /// exceptions, which is why the whole body is in try.
        /// </summary>
        private async void LnrMain_Click(object sender, EventArgs e)
        {
            try
            { 
                if (_isSearch)
                {
                    pos = (int) ((LinearLayout)sender).Tag;  
                    if (!Utils.IsNetworkAvailable) return; 
                    
                    var tappedUser = _lstSearchFollower[pos];
                    var searchData =  _lstSearchEmployeeFollow.Where(x=>x.UserId.Equals(tappedUser.Id)).ToList();
                    if (searchData.Count == 0) {
						bool result = await _employeeFollowerDialogFragment._employeeDetailViewModel.FollowEmployeeAsync( tappedUser.Id);
						if (result) 
							_employeeFollowerDialogFragment.AddFollower(tappedUser);
                    }else{
						_employeeFollowerDialogFragment.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            } 
        }
        /// <summary>
        /// Unfollows the follower on the tapped row. The follower is looked up before the await and
        /// removed by reference afterwards, so the removal targets that model even if positions
        /// shift meanwhile. On failure the list stays unchanged.
        /// </summary>
        private async void ImgCancel_Click(object sender, EventArgs e)
        {
            try
            {
                pos = (int) ((ImageView)sender).Tag; 

                if(!Utils.IsNetworkAvailable) return; 

                var follower = _lstEmployeeFollow[pos];
                bool result = await _employeeFollowerDialogFragment._employeeDetailViewModel.UnFollowEmployeeAsync(follower.UserId);
                if (result){ 
					_lstEmployeeFollow.Remove(follower);
					NotifyDataSetChanged();
				}	
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }  

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag and recovered when
        /// convertView is reused.
        /// </summary>
        private class EmployeeFolloweDailogViewHolder : Java.Lang.Object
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
