/*
 * Lists project leader candidates in a dialog as rows with a name, an email and an avatar. The
 * avatar is a remote image or, when there is no image URL, a text initial. Tapping a row passes
 * that entry to ProjectLeaderDialogFragment via AddProjectLeader. Unlike the single-select
 * adapters, this one keeps no selection flag and does not redraw after a tap. GetView keeps row
 * widgets in a holder stored in the row's Tag and records the position in the main layout's Tag
 * for the click handler. UpdateItem swaps the list and fragment and then refreshes.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter
{
    class ProjectLeaderDialogAdapter : BaseAdapter<UserSearchModel>
    {
        Android.App.Activity _context;
        /// <summary>
        /// The entries are read for display and passed to the fragment on tap; this adapter never
        /// modifies them.
        /// </summary>
        List<UserSearchModel> _lstProjectLeader;
        ProjectLeaderDialogFragment _projectLeaderDialogFrg;
        
        public ProjectLeaderDialogAdapter(Android.App.Activity context, List<UserSearchModel> lstProjectLeader, ProjectLeaderDialogFragment projectLeaderDialogFrg)
        {
            _context = context;
            _lstProjectLeader = lstProjectLeader;
            _projectLeaderDialogFrg = projectLeaderDialogFrg;
        }

        #region override
        /// <summary>
        /// Gives null when no list is set; the Java-facing GetItem returns only the position.
        /// </summary>
        public override UserSearchModel this[int position] { get { return (_lstProjectLeader != null) ? _lstProjectLeader[position] : null; } }

        public override int Count
        {
            get
            {
                return _lstProjectLeader.Count;
            }
        }

        /// <summary>
        /// The position is boxed and returned in place of the entry.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Replacing both fields before NotifyDataSetChanged keeps later taps indexing into the
        /// list now on screen.
        /// </summary>
        public void UpdateItem(List<UserSearchModel> lstProjectLeader, ProjectLeaderDialogFragment projectLeaderDialogFrg)
        {
            try
            {
                _lstProjectLeader = lstProjectLeader;
                _projectLeaderDialogFrg = projectLeaderDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View mView = convertView;
            // This happens before the try block, so an out-of-range position is not logged by the
            // handler below.
            UserSearchModel mLeader = _lstProjectLeader[position];

            ProjectLeaderDialogAdapterViewHolder mHolder = null;

            try
            {
                if (mView != null)
                    mHolder = mView.Tag as ProjectLeaderDialogAdapterViewHolder;

                // Inflates the follower-style row when there is no recycled view or when its Tag
                // is not this holder type.
                if (mHolder == null)
                {
                    mHolder = new ProjectLeaderDialogAdapterViewHolder();
                    mView = Android.Views.LayoutInflater.From(_context).Inflate(Resource.Layout.Row_FOLLOWER_DATA, null);
                    mHolder.txtLogo = mView.FindViewById<TextView>(Resource.Id.txtLogo);
                    mHolder.imgUserIcon = mView.FindViewById<ImageView>(Resource.Id.imgUserIcon);
                    mHolder.imgCancel = mView.FindViewById<ImageView>(Resource.Id.imgCancel);
                    mHolder.lnrMain = mView.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                    mHolder.txtFollowerName = mView.FindViewById<TextView>(Resource.Id.txtFollowerName);
                    mHolder.txtFollowerEmail = mView.FindViewById<TextView>(Resource.Id.txtFollowerEmail);

                    // The shared row layout has a cancel icon that is hidden in this dialog.
                    mHolder.imgCancel.Visibility = ViewStates.Gone;

                    mHolder.txtFollowerName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    mHolder.txtFollowerEmail.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    mHolder.txtLogo.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

                    // The click is bound on the whole row layout, not just the name, and only once
                    // per inflated row.
                    mHolder.lnrMain.Click -= LnrMain_Click;
                    mHolder.lnrMain.Click += LnrMain_Click;

                    mView.Tag = mHolder;
                }

                // Stamped on every bind because a recycled row may now represent a different
                // position.
                mHolder.lnrMain.Tag = position;

                mHolder.txtFollowerName.Text = mLeader.Name;
                mHolder.txtFollowerEmail.Text = mLeader.Email;
                
                // A non-empty ImageUrl shows the remote image with a placeholder drawable.
                // Otherwise the image is hidden and a text initial shows in its place.
                if (!string.IsNullOrEmpty(mLeader.ImageUrl))
                {
                    Utils.SetRemoteImage(mHolder.imgUserIcon, mLeader.ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_placeholder));
                    mHolder.imgUserIcon.Visibility = ViewStates.Visible;
                    mHolder.txtLogo.Visibility = ViewStates.Gone;
                }
                else
                {
                    mHolder.imgUserIcon.Visibility = ViewStates.Gone;
                    mHolder.txtLogo.Visibility = ViewStates.Visible;

                    // Uses the first character of Name, for example "A" for "Anna". An empty Name
                    // makes Substring throw, and the exception is logged by the catch below.
                    mHolder.txtLogo.Text = mLeader.Name.Substring(0, 1);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return mView;
        }
        #endregion

        #region Listener
               
        private void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                // The sender is the row's LinearLayout, whose Tag holds the position set in
                // GetView.
                int position = (int)(sender as LinearLayout).Tag;
                // Only notifies the fragment. No selection flag is changed and the list is not
                // redrawn.
                _projectLeaderDialogFrg.AddProjectLeader(_lstProjectLeader[position]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }

    /// <summary>
    /// Caches all six row widgets; it is a Java object so the row's Tag can hold it.
    /// </summary>
    class ProjectLeaderDialogAdapterViewHolder : Java.Lang.Object
    {
        public ImageView imgUserIcon { get; set; }
        public TextView txtLogo { get; set; }
        public TextView txtFollowerName { get; set; }
        public TextView txtFollowerEmail { get; set; }
        public ImageView imgCancel { get; set; }
        public LinearLayout lnrMain { get; set; }
    }
}
