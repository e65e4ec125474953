/*
 * Binds one contact record to a RecyclerView row and opens a detail screen when the row is tapped.
 * The constructor looks up the child views once, sets their typefaces and wires the ripple click
 * handler. BindData then fills those views for each item and stores the item in _item, which the
 * click handler reads to get the contact id. BindData has to run before a tap: otherwise _item is
 * null and the handler's exception is only logged. Every step sits in a try/catch that logs and
 * swallows exceptions, so a failure leaves the row partly set up instead of crashing the list.
 */
using System;
using Android.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Models;

namespace GarteVel.Droid
{
    public class ContactViewHolder : RecyclerView.ViewHolder
    {
        #region Class Variables

        /// <summary>
        /// The hosting activity. It supplies fonts and the default drawable, and it starts the
        /// detail activity.
        /// </summary>
        Android.App.Activity _context;
        /// <summary>
        /// The item most recently bound. It is replaced on every BindData call as the holder is
        /// recycled for other rows.
        /// </summary>
        ContactModel _item;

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

        public Com.Balysv.Materialripple.MaterialRippleLayout rippleLayout { get; set; }

        #endregion

        #region Constructor

        public ContactViewHolder(View itemview, Android.App.Activity context) : base(itemview)
        {
            try
            {
                _context = context;

                imgContact = itemview.FindViewById<ImageView>(Resource.Id.imgContact);
                txtContactName = itemview.FindViewById<TextView>(Resource.Id.txtContactName);
                txtContactCategoryName = itemview.FindViewById<TextView>(Resource.Id.txtContactCategoryName);
                txtContactEmail = itemview.FindViewById<TextView>(Resource.Id.txtContactEmail);
                txtContactCityCountry = itemview.FindViewById<TextView>(Resource.Id.txtContactCityCountry);

                txtContactOpportunity = itemview.FindViewById<TextView>(Resource.Id.txtContactOpportunity);
                txtContactMeeting = itemview.FindViewById<TextView>(Resource.Id.txtContactMeeting);
                txtContactSaleOrder = itemview.FindViewById<TextView>(Resource.Id.txtContactSaleOrder);
                txtCardSaleOrder = itemview.FindViewById<TextView>(Resource.Id.txtCardSaleOrder);

                cardOpportunity = itemview.FindViewById<CardView>(Resource.Id.cardOpportunity);
                cardMeeting = itemview.FindViewById<CardView>(Resource.Id.cardMeeting);
                cardSaleOrder = itemview.FindViewById<CardView>(Resource.Id.cardSaleOrder);

                // Typefaces are applied once per holder rather than per bind, because the same
                // views are reused for every item. txtContactOpportunity gets no typeface here, so
                // it keeps whatever the layout gives it.
                txtContactName.SetTypeface(FontFactory.GetRobotoMedium(_context), Android.Graphics.TypefaceStyle.Normal);
                txtContactCategoryName.SetTypeface(FontFactory.GetRobotoRegular(_context), Android.Graphics.TypefaceStyle.Normal);
                txtContactEmail.SetTypeface(FontFactory.GetRobotoRegular(_context), Android.Graphics.TypefaceStyle.Normal);
                txtContactCityCountry.SetTypeface(FontFactory.GetRobotoRegular(_context), Android.Graphics.TypefaceStyle.Normal);
                txtContactMeeting.SetTypeface(FontFactory.GetRobotoRegular(_context), Android.Graphics.TypefaceStyle.Normal);
                
                txtContactSaleOrder.SetTypeface(FontFactory.GetRobotoRegular(_context), Android.Graphics.TypefaceStyle.Normal);
                txtCardSaleOrder.SetTypeface(FontFactory.GetRobotoBold(_context), Android.Graphics.TypefaceStyle.Normal);


                rippleLayout = itemview.FindViewById<Com.Balysv.Materialripple.MaterialRippleLayout>(Resource.Id.rippleLayout);
                // Unsubscribing before subscribing keeps this holder's handler attached to the
                // ripple layout at most once.
                rippleLayout.Click -= RippleLayout_Click;
                rippleLayout.Click += RippleLayout_Click;
            }
            catch (Exception ex)
            {
                // If a lookup or typeface call throws, the fields after it stay null. BindData
                // then throws too and only logs.
                ex.LogException();
            }
        }

        #endregion

        #region Public Methods

        public void BindData(ContactModel item)
        {
            try
            {
                _item = item;
                // A null or empty URL sets the default drawable directly. Otherwise the URL goes
                // to Utils.SetRemoteImage together with the default drawable.
                if (!string.IsNullOrEmpty(_item.ImageUrl))
                {
                    Utils.SetRemoteImage(imgContact, _item.ImageUrl, true, true, ContextCompat.GetDrawable(_context, Resource.Drawable.img_contact_default), 0, 0, 3, 0, Utils.TopNavBackgroundColor);
                }
                else
                {
                    imgContact.SetImageResource(Resource.Drawable.img_contact_default);
                }

                // Gone, rather than Invisible, collapses the view's space. For example, a contact
                // with no email shows no blank email line.
                txtContactName.Visibility = (string.IsNullOrEmpty(_item.DisplayName)) ? ViewStates.Gone : ViewStates.Visible;
                txtContactName.Text = _item.DisplayName;

                txtContactCategoryName.Visibility = (string.IsNullOrEmpty(_item.CategoryName)) ? ViewStates.Gone : ViewStates.Visible;
                txtContactCategoryName.Text = _item.CategoryName;

                txtContactEmail.Visibility = (string.IsNullOrEmpty(_item.Email)) ? ViewStates.Gone : ViewStates.Visible;
                txtContactEmail.Text = _item.Email;

                txtContactCityCountry.Visibility = (string.IsNullOrEmpty(_item.Location)) ? ViewStates.Gone : ViewStates.Visible;
                txtContactCityCountry.Text = _item.Location;

                // Each count card shows only for a positive count, so a MeetingCount of 0 hides
                // the meeting card. The text is still written every time so a recycled row never
                // shows the previous contact's number.
                cardOpportunity.Visibility = (item.OpportunityCount > 0) ? ViewStates.Visible : ViewStates.Gone;
                txtContactOpportunity.Text = _item.OpportunityCount.ToString();

                cardMeeting.Visibility = (item.MeetingCount > 0) ? ViewStates.Visible : ViewStates.Gone;
                txtContactMeeting.Text = _item.MeetingCount.ToString();

                cardSaleOrder.Visibility = (item.SaleOrderCount > 0) ? ViewStates.Visible : ViewStates.Gone;
                txtContactSaleOrder.Text = _item.SaleOrderCount.ToString();
                // This constant currency symbol is rewritten on every bind, like the other fields.
                txtCardSaleOrder.Text = "₹";
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Opens ContactDetailActivity and passes the bound contact's Id under the extra key
        /// "ContactId", which the detail screen has to read with that same key.
        /// </summary>
        void RippleLayout_Click(object sender, EventArgs e)
        {
            try
            {
                Android.Content.Intent intent = new Android.Content.Intent(_context, typeof(ContactDetailActivity));
                // With SingleTop, if a ContactDetailActivity is already at the top of the task,
                // the intent goes to that instance instead of creating a second one.
                intent.AddFlags(Android.Content.ActivityFlags.SingleTop);
                intent.PutExtra("ContactId", _item.Id);
                _context.StartActivity(intent);
                Utils.EnterAnim(_context);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion
    }
}
