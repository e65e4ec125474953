/*
 * Lists sales people in a dialog and lets the user pick one. Each row shows the name and e-mail,
 * plus a remote photo or, without a URL, the name's first letter, and a checkmark for the selected
 * entry. GetView recycles rows and records each row's current position on its tappable layout.
 * LnrMain_Click uses that position to move the IsSelected flag to the tapped person and pass that
 * person to the owning fragment through AddChannel. It then redraws the list.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarteVel.Models;
using GarteVel.Droid.Fragments.Contacts;
using Android.Support.V4.Content;
using static Android.Views.View;

namespace GarteVel.Droid.Adapter.Contacts
{
    public class CompanySalesPersonDialogAdapter : BaseAdapter<UserSearchModel>
    {
        /// <summary>
        /// Activity used for inflation, fonts and the default photo drawable.
        /// </summary>
        Android.App.Activity _context;
        List<UserSearchModel> _lstSalesPerson;
        /// <summary>
        /// Fragment notified of each pick. UpdateItem can swap it along with the list.
        /// </summary>
        private CompanySalesPersonDialogFragment _companySalesPersonDialogFrg;
        public CompanySalesPersonDialogAdapter(Android.App.Activity context, List<UserSearchModel> lstSalesPerson, CompanySalesPersonDialogFragment companySalesPersonDialogFrg)
        {
            _context = context;
            _lstSalesPerson = lstSalesPerson;
            _companySalesPersonDialogFrg = companySalesPersonDialogFrg;
        }

        /// <summary>
        /// Returns null when no list is present.
        /// </summary>
        public override UserSearchModel this[int position]
        {
            get
            {
                if (_lstSalesPerson != null)
                    return _lstSalesPerson[position];
                return null;
            }
        }

        //Item Count
        public override int Count
        {
            get
            {
                return _lstSalesPerson.Count;
            }
        }

        //Item id
        public override long GetItemId(int position)
        {
            // The id equals the position and is not tied to a particular person.
            return position;
        }

        /// <summary>
        /// Replaces the list and the receiving fragment and rebinds the visible rows. Any exception
        /// is logged and swallowed.
        /// </summary>
        public void UpdateItem(List<UserSearchModel> lstSalesPerson, CompanySalesPersonDialogFragment companySalesPersonDialogFrg)
        {
            try
            {
                _lstSalesPerson = lstSalesPerson;
                _companySalesPersonDialogFrg = companySalesPersonDialogFrg;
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
            UserSearchModel item = _lstSalesPerson[position];
            CompanySalespersonViewHolder holder = null;
            try
            {
                // Re-use the recycled view if we can. If the view is null we need
                // to inflate a view and wire up the UI components ourselves
                if (row != null)
                    holder = row.Tag as CompanySalespersonViewHolder;
                // Inflation and view lookups happen only when there is no recycled row carrying
                // this holder type. Recycled rows skip straight to binding.
                if (holder == null)
                {
                    holder = new CompanySalespersonViewHolder();
                    row = _context.LayoutInflater.Inflate(Resource.Layout.UserListRowItem, null);

                    holder.txtLogo = row.FindViewById<TextView>(Resource.Id.txt_logo);
                    holder.imgUserIcon = row.FindViewById<ImageView>(Resource.Id.img_user_icon);
                    var imgSwitch = row.FindViewById<ImageView>(Resource.Id.img_is_follow);
                    holder.imgSelect = row.FindViewById<ImageView>(Resource.Id.img_check);
                    holder.lnrMain = row.FindViewById<LinearLayout>(Resource.Id.lnr_main);
                    holder.txtFollowerName = row.FindViewById<TextView>(Resource.Id.txt_FollowerName);
                    holder.txtFollowerEmail = row.FindViewById<TextView>(Resource.Id.txt_FollowerEmail);

                    // Only the follow switch is hidden. Unlike the company dialog, the e-mail line
                    // stays visible and gets the regular font.
                    imgSwitch.Visibility = ViewStates.Gone;

                    holder.txtFollowerName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtFollowerEmail.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtLogo.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // The subscription is removed before it is added, so the handler is attached
                    // once per layout.
                    holder.lnrMain.Click -= LnrMain_Click;
                    holder.lnrMain.Click += LnrMain_Click;
                    row.Tag = holder;
                }

                // The position is rewritten on every bind so a recycled row reports the item it
                // currently shows. A row first bound to item 2 and rebound to item 9 reports 9
                // when tapped.
                holder.lnrMain.Tag = position;

                holder.txtFollowerName.Text = item.Name;
                holder.txtFollowerEmail.Text = item.Email;
                // With a URL the remote photo replaces the letter logo. With none, the letter logo
                // replaces the photo.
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
                    // Shows the first character of the name, for example "Maria" gives "M". An
                    // empty name throws here and the exception is logged by the catch below.
                    holder.txtLogo.Text = item.Name.Substring(0, 1);
                }

                // The checkmark follows IsSelected, which the click handler keeps to a single
                // item.
                holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception e)
            {
                e.LogException();
            }

            return row;
        }

        /// <summary>
        /// Handles a tap on a row's main layout.
        /// </summary>
        private void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                var position = (int)(sender as LinearLayout).Tag;
                // The assignment inside the predicate clears IsSelected on every element. Because
                // it evaluates to false, FindAll's result is empty and ignored.
                _lstSalesPerson.FindAll((x) => x.IsSelected = false);
                _lstSalesPerson[position].IsSelected = true;

                // Passes the chosen person to the fragment before redrawing so the checkmark
                // moves.
                _companySalesPersonDialogFrg.AddChannel(_lstSalesPerson[position]);
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so the row's Tag can store it.
        /// </summary>
        class CompanySalespersonViewHolder : Java.Lang.Object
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
