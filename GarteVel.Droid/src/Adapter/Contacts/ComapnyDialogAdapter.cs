/*
 * Shows a list of companies in a dialog and lets the user pick exactly one. GetView builds or
 * recycles each row and shows either the remote image or the first letter of the name, plus a
 * checkmark for the selected item. Each bind stores the row's position on its tappable layout.
 * LnrMain_Click reads that position back, moves the IsSelected flag to the tapped item and passes
 * the item to the owning dialog fragment. It then redraws the list.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarteVel.Models;
using GarteVel.Droid.Fragments.Contacts;
using Android.Support.V4.Content;
using static Android.Views.View;

namespace GarteVel.Droid.Adapter.Contacts
{
    public class ComapnyDialogAdapter : BaseAdapter<UserSearchModel>
    {
        /// <summary>
        /// Activity used to inflate rows, load fonts and resolve the default avatar drawable.
        /// </summary>
        Android.App.Activity _context;
        List<UserSearchModel> _lstCompany;
        /// <summary>
        /// Fragment that receives each picked company through AddComapny. UpdateItem replaces it
        /// together with the list.
        /// </summary>
        private ComapanyDialogFragment _companyDialogFrg;
        public ComapnyDialogAdapter(Android.App.Activity context, List<UserSearchModel> lstCompany, ComapanyDialogFragment companyDialogFrg)
        {
            _context = context;
            _lstCompany = lstCompany;
            _companyDialogFrg = companyDialogFrg;
        }

        /// <summary>
        /// Returns null while no list is set instead of indexing into it.
        /// </summary>
        public override UserSearchModel this[int position]
        {
            get
            {
                if (_lstCompany != null)
                    return _lstCompany[position];
                return null;
            }
        }

        //Item Count
        public override int Count
        {
            get
            {
                return _lstCompany.Count;
            }
        }

        //Item id
        public override long GetItemId(int position)
        {
            // The id is just the position, so ids do not follow an item once UpdateItem swaps in a
            // reordered list.
            return position;
        }

        /// <summary>
        /// Swaps in a new list and fragment and asks the ListView to rebind every visible row
        /// against them. Exceptions are logged, not rethrown.
        /// </summary>
        public void UpdateItem(List<UserSearchModel> lstCompany, ComapanyDialogFragment companyDialogFrg)
        {
            try
            {
                _lstCompany = lstCompany;
                _companyDialogFrg = companyDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        //Fill content of each row
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;
            UserSearchModel item = _lstCompany[position];
            ComapnyDialogAdapterViewHolder holder = null;
            try
            {
                // Re-use the recycled view if we can. If the view is null we need
                // to inflate a view and wire up the UI components ourselves
                if (row != null)
                    holder = row.Tag as ComapnyDialogAdapterViewHolder;
                // A holder is missing when no recycled row was passed in, or when the row's Tag is
                // not this holder type. Only then is a row inflated and its lookups cached, so
                // this block runs once per physical row.
                if (holder == null)
                {
                    holder = new ComapnyDialogAdapterViewHolder();
                    row = _context.LayoutInflater.Inflate(Resource.Layout.UserListRowItem, null);

                    holder.txtLogo = row.FindViewById<TextView>(Resource.Id.txt_logo);
                    holder.imgUserIcon = row.FindViewById<ImageView>(Resource.Id.img_user_icon);
                    holder.imgSelect = row.FindViewById<ImageView>(Resource.Id.img_check);
                    var imgSwitch = row.FindViewById<ImageView>(Resource.Id.img_is_follow);
                    holder.lnrMain = row.FindViewById<LinearLayout>(Resource.Id.lnr_main);
                    holder.txtFollowerName = row.FindViewById<TextView>(Resource.Id.txt_FollowerName);
                    holder.txtFollowerEmail = row.FindViewById<TextView>(Resource.Id.txt_FollowerEmail);

                    // In this dialog the follow switch and the e-mail line stay hidden. The e-mail
                    // text is still assigned below but never shown.
                    imgSwitch.Visibility = ViewStates.Gone;
                    holder.txtFollowerEmail.Visibility = ViewStates.Gone;

                    holder.txtFollowerName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtLogo.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // Removing before adding keeps the handler subscribed exactly once on this
                    // layout.
                    holder.lnrMain.Click -= LnrMain_Click;
                    holder.lnrMain.Click += LnrMain_Click;
                    row.Tag = holder;
                }

                // This is set on every bind because a recycled row keeps its single click handler.
                // For example, a row inflated for item 0 and later scrolled to show item 7 gets
                // Tag 7, so a tap selects item 7.
                holder.lnrMain.Tag = position;

                holder.txtFollowerName.Text = item.Name;
                holder.txtFollowerEmail.Text = item.Email;
                // With an image URL the remote picture replaces the letter logo. Without one, the
                // letter logo replaces the picture.
                if (!string.IsNullOrEmpty(item.ImageUrl))
                {
                    Utils.SetRemoteImage(holder.imgUserIcon, item.ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.userphotodefault), 0, 0, 3, 0, null);
                    holder.imgUserIcon.Visibility = ViewStates.Visible;
                    holder.txtLogo.Visibility = ViewStates.Gone;
                }
                else
                {
                    holder.imgUserIcon.Visibility = ViewStates.Gone;
                    holder.txtLogo.Visibility = ViewStates.Visible;
                    // The text logo is the first character of the name, for example "Acme" gives
                    // "A". An empty name throws here, and the catch below logs it.
                    holder.txtLogo.Text = item.Name.Substring(0, 1);
                }

                // The checkmark mirrors IsSelected, which only LnrMain_Click changes in this
                // class.
                holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception e)
            {
                e.LogException();
            }

            return row;
        }

        private void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                // Reads back the position stored during GetView to find which item was tapped.
                var position = (int)(sender as LinearLayout).Tag;
                // The predicate assigns false to each element and evaluates to false, so every
                // item is cleared and the returned list is empty and discarded.
                _lstCompany.FindAll((x) => x.IsSelected = false);
                _lstCompany[position].IsSelected = true;

                // The fragment is told about the pick before the redraw.
                _companyDialogFrg.AddComapny(_lstCompany[position]);
                // The redraw moves the checkmark from the previous choice to the new one.
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in the row's View.Tag.
        /// </summary>
        public class ComapnyDialogAdapterViewHolder : Java.Lang.Object
        {
            public ImageView imgUserIcon { get; set; }
            public TextView txtLogo { get; set; }
            public TextView txtFollowerName { get; set; }
            public TextView txtFollowerEmail { get; set; }
            public ImageView imgSelect { get; set; }
            public LinearLayout lnrMain { get; set; }
        }
    }
}
