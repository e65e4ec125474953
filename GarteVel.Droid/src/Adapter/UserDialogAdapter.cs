/*
 * Feeds a single-choice list of users to a list view in UserDialogFragment, each row showing an
 * avatar or initial, a name, an email and a check mark. GetView inflates the dialog_task_item
 * layout only for views without a holder, hides its delete icon, keeps the widgets in a holder
 * stored in the view's Tag and rebinds the row for the current position. Tapping anywhere on a
 * row's main layout clears all selections, marks that user, hands it to the fragment through
 * AddAssignTo and redraws. UpdateItem swaps in a new list and fragment.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter
{
    class UserDialogAdapter : BaseAdapter<UserSearchModel>
    {
        #region Declaration

        Android.App.Activity _context;
        List<UserSearchModel> _lstUser;
        UserDialogFragment _userDialogFrg;
        #endregion

        public UserDialogAdapter(Android.App.Activity context, List<UserSearchModel> lstUser, UserDialogFragment userDialogFrg)
        {
            _context = context;
            _lstUser = lstUser;
            _userDialogFrg = userDialogFrg;
        }

        public override int Count => _lstUser.Count;

        public override UserSearchModel this[int position] => _lstUser == null ? null : _lstUser[position];

        /// <summary>
        /// Get item
        /// </summary>
        /// <returns></returns>
        public override Java.Lang.Object GetItem(int position)
        {
            // Returns the position converted to a Java object, not the user; the typed indexer
            // gives the model, or null when no list is set.
            return position;
        }

        /// <summary>
        /// Get item id
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Update list item
        /// </summary>
        /// <param name="lstUser"></param>
        /// <param name="userDialogFrg"></param>
        public void UpdateItem(List<UserSearchModel> lstUser, UserDialogFragment userDialogFrg)
        {
            try
            {
                // The click handler indexes this list with positions from row tags, so the rows
                // are redrawn right away to match it.
                _lstUser = lstUser;
                _userDialogFrg = userDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Get view item
        /// </summary>
        /// <returns></returns>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            var item = _lstUser[position];
            UserDialogAdapterViewHolder holder = null;
            try
            {
                holder = view?.Tag as UserDialogAdapterViewHolder;
                //If holder is null then inflate view and initlaize holder
                if (holder == null)
                {
                    holder = new UserDialogAdapterViewHolder();
                    // Inflated without a parent, so the row root's layout attributes are not
                    // applied against the list.
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.dialog_task_item, null);
                    holder.txtLogo = view.FindViewById<TextView>(Resource.Id.txtLogo);
                    holder.imgUserIcon = view.FindViewById<ImageView>(Resource.Id.imgUserIcon);
                    // The delete icon is only hidden, once at inflation, so it is not kept in the
                    // holder.
                    var imgDelete = view.FindViewById<ImageView>(Resource.Id.imgDelete);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);
                    holder.lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                    holder.txtFollowerName = view.FindViewById<TextView>(Resource.Id.txtFollowerName);
                    holder.txtFollowerEmail = view.FindViewById<TextView>(Resource.Id.txtFollowerEmail);
                    imgDelete.Visibility = ViewStates.Gone;

                    holder.txtFollowerName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtFollowerEmail.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtLogo.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // The handler sits on the whole main layout, so a tap anywhere on the row
                    // selects the user; unsubscribing first keeps it attached once.
                    holder.lnrMain.Click -= LnrMain_Click;
                    holder.lnrMain.Click += LnrMain_Click;
                    view.Tag = holder;
                }

                // Written on every bind since recycled rows move between positions; LnrMain_Click
                // reads it back.
                holder.lnrMain.Tag = position;
                holder.txtFollowerName.Text = item.Name;
                holder.txtFollowerEmail.Text = item.Email;

                // A non-empty ImageUrl shows the remote picture with the noprofile drawable as
                // fallback, otherwise the initial-letter badge takes its place; both visibilities
                // are set in each branch so a recycled row never shows both.
                if (!string.IsNullOrEmpty(item.ImageUrl))
                {
                    Utils.SetRemoteImage(holder.imgUserIcon, item.ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.noprofile));
                    holder.imgUserIcon.Visibility = ViewStates.Visible;
                    holder.txtLogo.Visibility = ViewStates.Gone;
                }
                else
                {
                    holder.imgUserIcon.Visibility = ViewStates.Gone;
                    holder.txtLogo.Visibility = ViewStates.Visible;
                    // E.g. "Maria" gives "M"; Name must hold at least one character here.
                    holder.txtLogo.Text = item.Name.Substring(0, 1);
                }
                // Set for every row because a recycled view may still show another user's check
                // mark.
                holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        /// <summary>
        /// Main linear layout click event of user item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                var position = (int)(sender as LinearLayout).Tag;
                // The lambda assigns false and returns false, so FindAll walks the whole list
                // clearing each IsSelected, and its empty result is dropped.
                _lstUser.FindAll(x => x.IsSelected = false);
                _lstUser[position].IsSelected = true;
                // The fragment receives the chosen user before the list redraws.
                _userDialogFrg.AddAssignTo(_lstUser[position]);

                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Holds the row widgets found at inflation so rebinding does not look them up again.
    /// </summary>
    class UserDialogAdapterViewHolder : Java.Lang.Object
    {
        public ImageView imgUserIcon { get; set; }
        public TextView txtLogo { get; set; }
        public TextView txtFollowerName { get; set; }
        public TextView txtFollowerEmail { get; set; }
        public ImageView imgSelect { get; set; }
        public LinearLayout lnrMain { get; set; }
    }
}
