/*
 * Feeds a list of ContactModel rows to an Android list view. Count and the indexer read the
 * current list. GetView inflates the lstContact layout and fills a ContactHolder with the
 * contact's picture, name, category, email, location and three count badges. A tap on a row opens
 * ContactDetailActivity for that contact. UpdateItem swaps in a new list and asks the view to
 * redraw, so later positions, including those the click handler reads, refer to the new list.
 * Failures while binding or navigating are logged through LogException rather than thrown.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Com.Balysv.Materialripple;
using GarteVel.Models;
using GarteVel.Helpers;
using Java.Util;
using static Android.Support.V7.Widget.RecyclerView;
using Android.Support.V7.Widget;
using Java.Net;
using Android.Support.V4.Content;
using GarteVel.Droid.Helper;

namespace GarteVel.Droid
{
    public class ContactsListAdapter : BaseAdapter<ContactModel>
    {
        /// <summary>
        /// Current rows. UpdateItem replaces this list as a whole, and the indexer, GetView and the
        /// click handler index it by position without bounds checks.
        /// </summary>
        List<ContactModel> _lstContacts;
        /// <summary>
        /// Used to inflate rows, load fonts and drawables, and start the detail activity; the click
        /// handler also casts it to Activity for the enter animation.
        /// </summary>
        Context _context;

        public ContactsListAdapter(Context context, List<ContactModel> lstContacts)
        {
            _context = context;
            _lstContacts = lstContacts;
        }

        public override ContactModel this[int position]
        {
            get { return _lstContacts[position]; }
        }

        public override int Count
        {
            get { return _lstContacts.Count; }
        }

        /// <summary>
        /// The row id is just its position, so an id does not stay with a contact when the list is
        /// replaced.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Stores the list reference it is given. NotifyDataSetChanged makes the list view call
        /// Count and GetView again.
        /// </summary>
        public void UpdateItem(List<ContactModel> lstContacts)
        {
            try
            {
                _lstContacts = lstContacts;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The contact is read before the try block, so a position outside the list throws to
            // the caller instead of being logged.
            ContactModel objContact = _lstContacts[position];

            View view = convertView;

            try
            {
                ContactHolder holder = null;
                if (view != null)
                {
                    // The as-cast yields null for any Tag that is not a ContactHolder, which sends
                    // the code down the inflation branch.
                    holder = view.Tag as ContactHolder;
                }
                // Inflation, view lookup, font setup and data binding all happen inside this
                // branch.
                if (holder == null)
                {
                    holder = new ContactHolder();

                    // Inflated without a parent, so the row is not attached here; the list view
                    // adds the returned view itself.
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.lstContact, null);

                    holder.imgContact = view.FindViewById<ImageView>(Resource.Id.imgContact);
                    holder.txtContactName = view.FindViewById<TextView>(Resource.Id.txtContactName);
                    holder.txtContactCategoryName = view.FindViewById<TextView>(Resource.Id.txtContactCategoryName);
                    holder.txtContactEmail = view.FindViewById<TextView>(Resource.Id.txtContactEmail);
                    holder.txtContactCityCountry = view.FindViewById<TextView>(Resource.Id.txtContactCityCountry);
                    holder.txtContactOpportunity = view.FindViewById<TextView>(Resource.Id.txtContactOpportunity);
                    holder.txtContactMeeting = view.FindViewById<TextView>(Resource.Id.txtContactMeeting);
                    holder.txtContactSaleOrder = view.FindViewById<TextView>(Resource.Id.txtContactSaleOrder);
                    holder.txtCardSaleOrder = view.FindViewById<TextView>(Resource.Id.txtCardSaleOrder);
                    holder.cardOpportunity = view.FindViewById<CardView>(Resource.Id.cardOpportunity);
                    holder.cardMeeting = view.FindViewById<CardView>(Resource.Id.cardMeeting);
                    holder.cardSaleOrder = view.FindViewById<CardView>(Resource.Id.cardSaleOrder);

                    // The name uses the medium weight, the currency label bold and the other texts
                    // regular; txtContactOpportunity keeps its layout font.
                    holder.txtContactName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtContactCategoryName.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtContactEmail.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtContactCityCountry.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtContactMeeting.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtContactSaleOrder.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtCardSaleOrder.SetTypeface(FontFactory.GetRobotoBold(_context), TypefaceStyle.Normal);

                    MaterialRippleLayout MainRipple = view.FindViewById<MaterialRippleLayout>(Resource.Id.MainRipple);

                    LinearLayout lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);

                    // The row's position is stored in the tags so the shared click handler can
                    // find which contact was tapped.
                    MainRipple.Tag = position;
                    lnrMain.Tag = position;
                    // Removing before adding keeps the handler subscribed only once to this
                    // LinearLayout, even if this code runs again for the same view.
                    lnrMain.Click -= LnrMain_Click;
                    lnrMain.Click += LnrMain_Click;

                    // Contacts without an image URL get the bundled user drawable. Otherwise the
                    // image is requested remotely as a bordered circle, with that same drawable as
                    // placeholder.
                    if (!string.IsNullOrEmpty(objContact.ImageUrl))
                        Utils.SetRemoteImage(holder.imgContact, objContact.ImageUrl, true, true, ContextCompat.GetDrawable(_context, Resource.Drawable.user), 0, 0, 3, 0, Utils.TopNavBackgroundColor);
                    else
                        holder.imgContact.SetImageResource(Resource.Drawable.user);

                    // Each text view is hidden (Gone, taking no space) when its value is null or
                    // empty.
                    holder.txtContactName.Visibility = string.IsNullOrEmpty(objContact.DisplayName) ? ViewStates.Gone : ViewStates.Visible;
                    holder.txtContactName.Text = objContact.DisplayName;

                    holder.txtContactCategoryName.Visibility = string.IsNullOrEmpty(objContact.CategoryName) ? ViewStates.Gone : ViewStates.Visible;
                    holder.txtContactCategoryName.Text = objContact.CategoryName;

                    holder.txtContactEmail.Visibility = string.IsNullOrEmpty(objContact.Email) ? ViewStates.Gone : ViewStates.Visible;
                    holder.txtContactEmail.Text = objContact.Email;

                    // Hidden only when both parts are empty; with City "Pune" and no CountryName
                    // the text still reads "Pune, ".
                    holder.txtContactCityCountry.Visibility = string.IsNullOrEmpty(objContact.City) && string.IsNullOrEmpty(objContact.CountryName) ? ViewStates.Gone : ViewStates.Visible;
                    holder.txtContactCityCountry.Text = string.Format("{0}, {1}", objContact.City, objContact.CountryName);

                    // A badge card shows only for a count above zero. The number text is set
                    // either way, so a MeetingCount of 0 writes "0" into a hidden card.
                    holder.cardOpportunity.Visibility = objContact.OpportunityCount <= 0 ? ViewStates.Gone : ViewStates.Visible;
                    holder.txtContactOpportunity.Text = objContact.OpportunityCount.ToString();

                    holder.cardMeeting.Visibility = objContact.MeetingCount <= 0 ? ViewStates.Gone : ViewStates.Visible;
                    holder.txtContactMeeting.Text = objContact.MeetingCount.ToString();

                    holder.cardSaleOrder.Visibility = objContact.SaleOrderCount <= 0 ? ViewStates.Gone : ViewStates.Visible;
                    holder.txtContactSaleOrder.Text = objContact.SaleOrderCount.ToString();

                    // A fixed currency sign, drawn in bold on the sale-order card for every row.
                    holder.txtCardSaleOrder.Text = "₹";
                }
            }
            catch (Exception ex)
            {
                // Errors during binding are logged, and the row view, possibly only partly bound,
                // is still returned.
                ex.LogException();
            }

            return view;
        }

        /// <summary>
        /// One handler serves every row. It gets the position from the tag set in GetView and looks
        /// it up in the current list, so the Id sent belongs to the contact now at that position.
        /// </summary>
        private void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                LinearLayout lnrMain = (LinearLayout)sender;
                int position = (int)lnrMain.Tag;

                Intent intent = new Intent(_context, typeof(ContactDetailActivity));
                // ClearTop: if a ContactDetailActivity is already running in the task, the
                // activities above it are closed instead of another one being stacked.
                intent.AddFlags(ActivityFlags.ClearTop);
                // The contact's Id travels under the "ContactId" extra key, so the receiving
                // activity must read it by that exact name.
                intent.PutExtra("ContactId", _lstContacts[position].Id);
                _context.StartActivity(intent);

                // This needs _context to be an Activity. If it is not, the cast throws after
                // StartActivity has already run, and the exception is only logged.
                Utils.EnterAnim((Android.App.Activity)_context);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Caches the views found in a row. It derives from Java.Lang.Object so it can be stored in
        /// a view's Tag, which holds Java objects.
        /// </summary>
        private class ContactHolder : Java.Lang.Object
        {
            public ImageView imgContact { get; set; }
            public TextView txtContactName { get; set; }
            public TextView txtContactCategoryName { get; set; }
            public TextView txtContactEmail { get; set; }
            public TextView txtContactCityCountry { get; set; }
            public TextView txtContactOpportunity { get; set; }
            public TextView txtContactMeeting { get; set; }
            public TextView txtContactSaleOrder { get; set; }
            public TextView txtCardSaleOrder { get; set; }
            public CardView cardOpportunity { get; set; }
            public CardView cardMeeting { get; set; }
            public CardView cardSaleOrder { get; set; }
        }
    }
}
