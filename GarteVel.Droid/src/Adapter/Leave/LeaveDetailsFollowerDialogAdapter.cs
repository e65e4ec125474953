/*
 * Lists the followers of a leave and lets the user remove one, or lists user search results and
 * lets the user add one as a follower. The adapter works in one of two modes, chosen by _isSearch
 * and set through either constructor or the matching Update method. Only the list for the current
 * mode is expected to be filled. Each row stores its position in the tags of its tappable views.
 * The click handlers read those tags and call the dialog fragment's view model, then update the
 * list or ask the fragment to add or refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Droid.Fragments.Leave;
using GarteVel.Models;
using Newtonsoft.Json;

namespace GarteVel.Droid.Adapter.Leave
{
	public class LeaveDetailsFollowerDialogAdapter : BaseAdapter<LeaveFollowerModel>
	{
		Android.App.Activity _context;
		List<LeaveFollowerModel> _lstLeaveFollow;
		/// <summary>
		/// Search results, used only when _isSearch is true; the first constructor leaves this
		/// null.
		/// </summary>
		List<UserSearchModel> _lstSearchFollower;
		bool _isSearch;
		/// <summary>
		/// Set at the top of GetView for the row being built and read later in the same call; the
		/// next GetView replaces it.
		/// </summary>
		UserSearchModel userSearch;
		LeaveFollowerModel leaveFollower;
		LeaveDetailsFollowerDialogFragment _leaveDetailsFollowerDialogFragment;
		int _leaveId;
		/// <summary>
		/// Position of the row last tapped, taken from the view tag.
		/// </summary>
		int pos;
		/// <summary>
		/// Followers already on the leave; LnrMain_Click matches tapped users against this by
		/// UserId.
		/// </summary>
		private List<LeaveFollowerModel> _lstSearchLeaveFollow;

		public LeaveDetailsFollowerDialogAdapter(Android.App.Activity context, List<LeaveFollowerModel> lstLeaveFollow, bool isSearch = false, LeaveDetailsFollowerDialogFragment leaveDetailsFollowerDialogFragment = null, int leaveId = 0)
		{
			_context = context;
			_lstLeaveFollow = lstLeaveFollow;
			_isSearch = isSearch;
			_leaveDetailsFollowerDialogFragment = leaveDetailsFollowerDialogFragment;
			_leaveId = leaveId;
		}

		public LeaveDetailsFollowerDialogAdapter(Android.App.Activity context, List<UserSearchModel> lstSearchFollower, bool isSearch, LeaveDetailsFollowerDialogFragment leaveDetailsFollowerDialogFragment = null, int leaveId = 0, List<LeaveFollowerModel> lstSearchLeaveFollow = null)
		{
			_context = context;
			_lstSearchFollower = lstSearchFollower;
			_isSearch = isSearch;
			_leaveDetailsFollowerDialogFragment = leaveDetailsFollowerDialogFragment;
			_leaveId = leaveId;
			_lstSearchLeaveFollow = lstSearchLeaveFollow;
		}

		public override LeaveFollowerModel this[int position] {
			get {
				if (_lstLeaveFollow != null) {
					return _lstLeaveFollow [position];
				}
				return null;
			}
		}

		public override int Count {
			get {
				// Counts the list for the current mode, so each constructor must be paired with
				// the matching _isSearch value.
				if (!_isSearch) {
					return _lstLeaveFollow.Count;
				} else {
					return _lstSearchFollower.Count;
				}
			}
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		/// <summary>
		/// Switches to follower mode with a new list; the search list is left as it was.
		/// </summary>
		public void UpdateItem(List<LeaveFollowerModel> lstLeaveFollow, bool isSearch = false, LeaveDetailsFollowerDialogFragment leaveDetailsFollowerDialogFragment = null, int leaveId = 0)
		{
			try
			{
				_lstLeaveFollow = lstLeaveFollow;
				_isSearch = isSearch;
				_leaveDetailsFollowerDialogFragment = leaveDetailsFollowerDialogFragment;
				_leaveId = leaveId;
				NotifyDataSetChanged();
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		public void UpdateItemSearch(List<UserSearchModel> lstSearchFollower, bool isSearch, LeaveDetailsFollowerDialogFragment leaveDetailsFollowerDialogFragment = null, int leaveId = 0, List<LeaveFollowerModel> lstSearchLeaveFollow = null)
		{
			try
			{
				_lstSearchFollower = lstSearchFollower;
				_isSearch = isSearch;
				_leaveDetailsFollowerDialogFragment = leaveDetailsFollowerDialogFragment;
				_leaveId = leaveId;
				_lstSearchLeaveFollow = lstSearchLeaveFollow;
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
			else {
				leaveFollower = _lstLeaveFollow[position];
			}

			View view = convertView;
			LeaveFolloweDailogViewHolder holder = null;
			try
			{
				if (view != null)
				{
					// Reuses the holder cached in the recycled view's Tag, which avoids inflating
					// the layout and looking up views again.
					holder = view.Tag as LeaveFolloweDailogViewHolder;
				}

				//If there is no precreated View, then instantiate view and holder
				if (holder == null)
				{
					holder = new LeaveFolloweDailogViewHolder();
					view = LayoutInflater.From(_context).Inflate(Resource.Layout.raw_leave_details_follower_dialog_item, null);

					holder.txtLogo = view.FindViewById<TextView>(Resource.Id.txtLogo);
					holder.imgUserIcon = view.FindViewById<ImageView>(Resource.Id.imgUserIcon);
					holder.imgCancel = view.FindViewById<ImageView>(Resource.Id.imgCancel);
					holder.lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);
					holder.txtFollowerName = view.FindViewById<TextView>(Resource.Id.txtFollowerName);
					holder.txtFollowerEmail = view.FindViewById<TextView>(Resource.Id.txtFollowerEmail);

					holder.txtFollowerName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
					holder.txtFollowerEmail.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
					holder.txtLogo.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

					// Handlers are attached only when the row is created; they work for any later
					// position because they read it from the tags.
					holder.imgCancel.Click -= ImgCancel_Click;
					holder.imgCancel.Click += ImgCancel_Click;

					holder.lnrMain.Click -= LnrMain_Click;
					holder.lnrMain.Click += LnrMain_Click;

					//Cache the whole thing
					view.Tag = holder;
				}

				//Data set specific values
				holder.imgCancel.Tag = position;
				// Positions are written on every bind, so a recycled row reports the position it
				// currently shows.
				holder.lnrMain.Tag = position;

				if (_isSearch)
				{
					holder.imgCancel.Visibility = ViewStates.Gone;
					holder.imgUserIcon.Visibility = ViewStates.Gone;
					holder.txtLogo.Visibility = ViewStates.Visible;

					holder.txtFollowerName.Text = userSearch.Name;
					holder.txtFollowerEmail.Visibility = ViewStates.Gone;
					// The first letter of the name serves as a text avatar; an empty name makes
					// Substring throw, which is logged, and the partly bound view is still
					// returned.
					holder.txtLogo.Text = userSearch.Name.Substring(0, 1);
				}
				else {
					holder.imgCancel.Visibility = ViewStates.Visible;
					holder.txtFollowerName.Text = leaveFollower.Name;
					holder.txtFollowerEmail.Text = leaveFollower.Email;

					// A follower with an image URL gets the remote picture, with a fallback
					// drawable; otherwise the letter avatar is shown.
					if (!string.IsNullOrEmpty(leaveFollower.ImageUrl))
					{
						Utils.SetRemoteImage(holder.imgUserIcon, leaveFollower.ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.email_icon));
						holder.imgUserIcon.Visibility = ViewStates.Visible;
						holder.txtLogo.Visibility = ViewStates.Gone;
					}
					else {
						holder.imgUserIcon.Visibility = ViewStates.Gone;
						holder.txtLogo.Visibility = ViewStates.Visible;
						holder.txtLogo.Text = leaveFollower.Name.Substring(0, 1);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}

			return view;
		}

		async void LnrMain_Click(object sender, EventArgs e)
		{
			try
			{
				// Tapping a row does something only in search mode; follower rows react only to
				// the cancel icon.
				if (_isSearch)
				{
					pos = (int)(sender as LinearLayout).Tag;
					if (Utils.IsNetworkAvailable)
					{
						var tappedUser = _lstSearchFollower[pos];
						var lstFol = _lstSearchLeaveFollow.Where(x => x.UserId.Equals(tappedUser.Id)).ToList();
						// If the user is not yet a follower, the follow call runs and the fragment
						// adds the user only when it succeeds. If the user already follows, the
						// fragment just refreshes.
						if (lstFol.Count == 0)
						{
							var result = await _leaveDetailsFollowerDialogFragment._leaveDetailViewModel.FollowLeaveAsync(tappedUser.Id);
							if (result)
							{
								_leaveDetailsFollowerDialogFragment.AddFollower(tappedUser);
							}
						}
						else {
							_leaveDetailsFollowerDialogFragment.RefreshData();
						}
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		async void ImgCancel_Click(object sender, EventArgs e)
		{
			try
			{
				// Position comes from the tag set at bind time; the follower is taken before the
				// await and removed by reference after it.
				pos = (int)(sender as ImageView).Tag;
				// With no network the tap does nothing.
				if (Utils.IsNetworkAvailable)
				{
					var follower = _lstLeaveFollow[pos];
					var result = await _leaveDetailsFollowerDialogFragment._leaveDetailViewModel.UnFollowLeaveAsync(follower.UserId);
					if (result)
					{
						_lstLeaveFollow.Remove(follower);
						// The list changes only after the server confirms the unfollow, and the
						// redraw then reassigns the position tags.
						NotifyDataSetChanged();
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		class LeaveFolloweDailogViewHolder : Java.Lang.Object
		{
			public ImageView imgUserIcon{ get; set; }
			public TextView  txtLogo{ get; set; }
			public TextView txtFollowerName	{ get; set; }
			public TextView txtFollowerEmail { get; set; }
			public ImageView imgCancel { get; set; }
			public LinearLayout lnrMain { get; set; }
		}
	}
}
