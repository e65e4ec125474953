/*
 * Shows one RecyclerView row that counts late, today and upcoming activities for a single record
 * type, and turns taps on the row into navigation. The constructor looks up the child views, sets
 * fonts and the name colour, and attaches four click handlers; BindData then stores the record and
 * fills in texts, image and colours. Each handler builds a list of InvoiceFilterType values,
 * serializes it to JSON and starts the screen chosen by the record's Model string, passing that
 * list and an isFromActivity flag. A tap on a count navigates only when that count is positive,
 * while a tap on the row navigates for any known model. Every method catches and logs its own
 * exceptions, so failures are never rethrown to the adapter or the UI loop.
 */
using System;
using Android.App;
using Android.Content;
using Android.Provider;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Droid.Activity.Meeting;
using GarteVel.Helpers;
using GarteVel.Models;
using Newtonsoft.Json;

namespace GarteVel.Droid
{
    /// <summary>
    /// One activity-summary row; tapping a count opens that record type's screen filtered to late,
    /// today or upcoming activities.
    /// </summary>
    public class UserActivityViewHolder : RecyclerView.ViewHolder
    {
        #region Variables

        /// <summary>
        /// The child views are found once in the constructor and reused for every record this
        /// holder shows; only their contents change in BindData.
        /// </summary>
        public ImageView imgActivity { get; set; }
        public TextView txtActivityName { get; set; }
        public TextView txtLate { get; set; }
        public TextView txtToday { get; set; }
        public TextView txtFuture { get; set; }
        public RelativeLayout rltMain { get; set; }
        /// <summary>
        /// Rows are reused, so _item is the record from the latest BindData call and the click
        /// handlers read it.
        /// </summary>
        private Android.App.Activity _context;
        /// <summary>
        /// Null until the first BindData call; every handler reads it, so a tap before binding
        /// throws inside that handler's try and is only logged.
        /// </summary>
        private UserActivityModel _item;

        #endregion

        #region Constructors

        /// <summary>
        /// The hosting activity is kept because the font lookups, string and colour resources, and
        /// every StartActivity call all go through it.
        /// </summary>
        public UserActivityViewHolder(View itemview, Android.App.Activity context)
        : base(itemview)
        {
            // If any FindViewById below returns null, the first call on that view throws, and
            // every later step, including the click wiring, is skipped and only logged.
            try
            {
                // Stored first because the typeface calls below read _context.
                _context = context;
                imgActivity = itemview.FindViewById<ImageView>(Resource.Id.img_activity);
                txtActivityName = itemview.FindViewById<TextView>(Resource.Id.txt_activity_name);
                txtLate = itemview.FindViewById<TextView>(Resource.Id.txt_late_activity);
                txtToday = itemview.FindViewById<TextView>(Resource.Id.txt_today_activity);
                txtFuture = itemview.FindViewById<TextView>(Resource.Id.txt_future_activity);
                // The whole row's layout; the click wiring below uses it without a null check, so
                // the layout must contain this id.
                rltMain = itemview.FindViewById<RelativeLayout>(Resource.Id.rltMain);

                // Only the name is coloured here; the three count texts get their colours in
                // BindData, where they depend on the counts.
                txtActivityName.SetTextColor(Utils.StatusbarBackgroundColor);

                // The name gets the medium typeface and the three counts the regular one, each
                // with Normal style.
                txtActivityName.SetTypeface(FontFactory.GetRobotoMedium(_context), Android.Graphics.TypefaceStyle.Normal);
                txtLate.SetTypeface(FontFactory.GetRobotoRegular(_context), Android.Graphics.TypefaceStyle.Normal);
                txtToday.SetTypeface(FontFactory.GetRobotoRegular(_context), Android.Graphics.TypefaceStyle.Normal);
                txtFuture.SetTypeface(FontFactory.GetRobotoRegular(_context), Android.Graphics.TypefaceStyle.Normal);

                // Removing each handler before adding it keeps one handler per event even if this
                // runs again.
                rltMain.Click -= RltMain_Click;
                // The row handler covers taps outside the three count views; a tap on a count goes
                // to that view's own handler instead.
                rltMain.Click += RltMain_Click;

                txtLate.Click -= TxtLate_Click;
                txtLate.Click += TxtLate_Click;

                txtToday.Click -= TxtToday_Click;
                txtToday.Click += TxtToday_Click;

                txtFuture.Click -= TxtFuture_Click;
                txtFuture.Click += TxtFuture_Click;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        /// <summary>
        /// Does nothing when there are no upcoming activities, matching the greyed-out text.
        /// </summary>
        void TxtFuture_Click(object sender, EventArgs e)
        {
            try
            {
                // The count is checked first, so a zero count returns before Model is read; with a
                // positive count, a null Model throws at the first Equals and is only logged.
                if (_item.FutureCount > 0)
                {
                    // A new list is built on every tap and holds just one filter, so the target
                    // screen receives a one-element JSON array.
                    var selectedActivity = new System.Collections.Generic.List<InvoiceFilterType>();
                    selectedActivity.Add(InvoiceFilterType.FutureActivities);
                    // Model names are compared exactly; a name not listed here opens nothing.
                    if (_item.Model.Equals("sale.order"))
                    {
                        // Each branch pairs one Model string with one screen type and sends the
                        // same two extras. Example: Model "crm.lead" with FutureCount 3 goes to
                        // LeadOpportunityActivity with isFromActivity true and a one-element list.
                        Intent quotationIntent = new Intent(_context, typeof(Droid.Activity.CRM.QuotationActivity));
                        // ClearTop brings an existing instance of the target screen to the top
                        // instead of stacking another.
                        quotationIntent.AddFlags(ActivityFlags.ClearTop);
                        // Set to true on every navigation from this row, in all four handlers,
                        // including the meeting branches that send no list.
                        quotationIntent.PutExtra("isFromActivity", true);
                        // The key "SlectedList" is used as spelled; the receiving screen has to
                        // read the same key.
                        quotationIntent.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                        _context.StartActivity(quotationIntent);
                        // Called right after StartActivity in every branch, with the same activity
                        // that started the new screen.
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("crm.lead"))
                    {
                        Intent lead = new Intent(_context, typeof(LeadOpportunityActivity));
                        lead.AddFlags(ActivityFlags.ClearTop);
                        lead.PutExtra("isFromActivity", true);
                        lead.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                        _context.StartActivity(lead);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("res.partner"))
                    {
                        Intent lead = new Intent(_context, typeof(ContactActivity));
                        lead.AddFlags(ActivityFlags.ClearTop);
                        lead.PutExtra("isFromActivity", true);
                        lead.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                        _context.StartActivity(lead);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("account.invoice"))
                    {
                        // Invoices are opened with the same flag, extras and order of calls as the
                        // other list screens.
                        Intent extInvoice = new Intent(_context, typeof(GarteVel.Droid.Activity.Invoice.InvoicesActivity));
                        extInvoice.AddFlags(ActivityFlags.ClearTop);
                        extInvoice.PutExtra("isFromActivity", true);
                        extInvoice.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                        _context.StartActivity(extInvoice);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("calendar.event"))
                    {
                        // The meeting screen gets only the flag and no filter list, so it opens
                        // unfiltered.
                        Intent meeting = new Intent(_context, typeof(MeetingActivity));
                        // ClearTop is added here as well, so this branch differs from the others
                        // only in the missing list.
                        meeting.AddFlags(ActivityFlags.ClearTop);
                        meeting.PutExtra("isFromActivity", true);
                        _context.StartActivity(meeting);
                        Utils.EnterAnim(_context);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Does nothing when nothing is due today.
        /// </summary>
        void TxtToday_Click(object sender, EventArgs e)
        {
            try
            {
                // Same routing as the upcoming handler; only the count checked and the single
                // filter added differ.
                if (_item.TodayCount > 0)
                {
                    var selectedActivity = new System.Collections.Generic.List<InvoiceFilterType>();
                    // Only TodayActivities is sent, whatever the late and upcoming counts are, so
                    // the target screen shows just today's entries.
                    selectedActivity.Add(InvoiceFilterType.TodayActivities);
                    if (_item.Model.Equals("sale.order"))
                    {
                        Intent quotationIntent = new Intent(_context, typeof(Droid.Activity.CRM.QuotationActivity));
                        quotationIntent.AddFlags(ActivityFlags.ClearTop);
                        quotationIntent.PutExtra("isFromActivity", true);
                        quotationIntent.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                        _context.StartActivity(quotationIntent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("crm.lead"))
                    {
                        Intent lead = new Intent(_context, typeof(LeadOpportunityActivity));
                        lead.AddFlags(ActivityFlags.ClearTop);
                        lead.PutExtra("isFromActivity", true);
                        lead.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                        _context.StartActivity(lead);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("res.partner"))
                    {
                        Intent lead = new Intent(_context, typeof(ContactActivity));
                        lead.AddFlags(ActivityFlags.ClearTop);
                        lead.PutExtra("isFromActivity", true);
                        lead.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                        _context.StartActivity(lead);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("account.invoice"))
                    {
                        Intent extInvoice = new Intent(_context, typeof(GarteVel.Droid.Activity.Invoice.InvoicesActivity));
                        extInvoice.AddFlags(ActivityFlags.ClearTop);
                        extInvoice.PutExtra("isFromActivity", true);
                        extInvoice.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                        _context.StartActivity(extInvoice);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("calendar.event"))
                    {
                        // As in the other count handlers, a positive today count still opens the
                        // meeting screen with no filter at all.
                        Intent meeting = new Intent(_context, typeof(MeetingActivity));
                        meeting.AddFlags(ActivityFlags.ClearTop);
                        meeting.PutExtra("isFromActivity", true);
                        _context.StartActivity(meeting);
                        Utils.EnterAnim(_context);
                    }
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Does nothing when nothing is late.
        /// </summary>
        void TxtLate_Click(object sender, EventArgs e)
        {
            try
            {
                // Same routing again, gated on the late count, so a row showing zero late
                // activities ignores taps on that text.
                if (_item.LateCount > 0)
                {
                    var selectedActivity = new System.Collections.Generic.List<InvoiceFilterType>();
                    // LateActivities is the only filter sent here, even when the today or upcoming
                    // counts are also positive.
                    selectedActivity.Add(InvoiceFilterType.LateActivities);

                    // Same five Model strings as the other handlers; a model added to one handler
                    // has to be added to all four to keep taps consistent.
                    if (_item.Model.Equals("sale.order"))
                    {
                        Intent quotationIntent = new Intent(_context, typeof(Droid.Activity.CRM.QuotationActivity));
                        quotationIntent.AddFlags(ActivityFlags.ClearTop);
                        quotationIntent.PutExtra("isFromActivity", true);
                        quotationIntent.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                        _context.StartActivity(quotationIntent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("crm.lead"))
                    {
                        Intent lead = new Intent(_context, typeof(LeadOpportunityActivity));
                        lead.AddFlags(ActivityFlags.ClearTop);
                        lead.PutExtra("isFromActivity", true);
                        lead.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                        _context.StartActivity(lead);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("res.partner"))
                    {
                        Intent lead = new Intent(_context, typeof(ContactActivity));
                        lead.AddFlags(ActivityFlags.ClearTop);
                        lead.PutExtra("isFromActivity", true);
                        lead.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                        _context.StartActivity(lead);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("account.invoice"))
                    {
                        Intent extInvoice = new Intent(_context, typeof(GarteVel.Droid.Activity.Invoice.InvoicesActivity));
                        extInvoice.AddFlags(ActivityFlags.ClearTop);
                        extInvoice.PutExtra("isFromActivity", true);
                        extInvoice.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                        _context.StartActivity(extInvoice);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("calendar.event"))
                    {
                        // The late filter built above is not passed to the meeting screen.
                        Intent meeting = new Intent(_context, typeof(MeetingActivity));
                        meeting.AddFlags(ActivityFlags.ClearTop);
                        meeting.PutExtra("isFromActivity", true);
                        _context.StartActivity(meeting);
                        Utils.EnterAnim(_context);
                    }
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Opens the screen with a filter for every non-zero count; if all are zero the list sent
        /// is empty "[]".
        /// </summary>
        void RltMain_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike the count handlers there is no count check, so the row always navigates
                // for the five known models. Example: TodayCount 2, LateCount 0, FutureCount 5
                // gives a two-element list, TodayActivities then FutureActivities.
                var selectedActivity = new System.Collections.Generic.List<InvoiceFilterType>();
                // The filters are added in the order today, late, upcoming.
                if (_item.TodayCount > 0)
                {
                    selectedActivity.Add(InvoiceFilterType.TodayActivities);
                }
                if (_item.LateCount > 0)
                {
                    selectedActivity.Add(InvoiceFilterType.LateActivities);
                }
                if (_item.FutureCount > 0)
                {
                    selectedActivity.Add(InvoiceFilterType.FutureActivities);
                }

                // A null Model throws here whatever the counts are, and the exception is only
                // logged, so the tap opens nothing.
                if (_item.Model.Equals("sale.order"))
                {
                    Intent quotationIntent = new Intent(_context, typeof(Droid.Activity.CRM.QuotationActivity));
                    quotationIntent.AddFlags(ActivityFlags.ClearTop);
                    quotationIntent.PutExtra("isFromActivity", true);
                    quotationIntent.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                    _context.StartActivity(quotationIntent);
                    Utils.EnterAnim(_context);
                }
                else if (_item.Model.Equals("crm.lead"))
                {
                    Intent lead = new Intent(_context, typeof(LeadOpportunityActivity));
                    lead.AddFlags(ActivityFlags.ClearTop);
                    lead.PutExtra("isFromActivity", true);
                    lead.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                    _context.StartActivity(lead);
                    Utils.EnterAnim(_context);
                }
                else if (_item.Model.Equals("res.partner"))
                {
                    Intent lead = new Intent(_context, typeof(ContactActivity));
                    lead.AddFlags(ActivityFlags.ClearTop);
                    lead.PutExtra("isFromActivity", true);
                    lead.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                    _context.StartActivity(lead);
                    Utils.EnterAnim(_context);
                }
                else if (_item.Model.Equals("account.invoice"))
                {
                    Intent extInvoice = new Intent(_context, typeof(GarteVel.Droid.Activity.Invoice.InvoicesActivity));
                    extInvoice.AddFlags(ActivityFlags.ClearTop);
                    extInvoice.PutExtra("isFromActivity", true);
                    extInvoice.PutExtra("SlectedList", JsonConvert.SerializeObject(selectedActivity));
                    _context.StartActivity(extInvoice);
                    Utils.EnterAnim(_context);
                }
                else if (_item.Model.Equals("calendar.event"))
                {
                    // The meeting screen again receives no list, so the filters gathered above do
                    // not reach it.
                    Intent meeting = new Intent(_context, typeof(MeetingActivity));
                    meeting.AddFlags(ActivityFlags.ClearTop);
                    meeting.PutExtra("isFromActivity", true);
                    _context.StartActivity(meeting);
                    Utils.EnterAnim(_context);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #region Methods

        /// <summary>
        /// Sets the row to the given record; it has to run before any tap handler, since they read
        /// _item.
        /// </summary>
        public void BindData(UserActivityModel item)
        {
            try
            {
                // Stored before anything else so the handlers see the new record even if a later
                // step in this method throws.
                _item = item;

                // Only a null or empty URL takes the fallback; a whitespace-only URL still goes to
                // SetRemoteImage.
                if (!string.IsNullOrEmpty(_item.ImageUrl))
                {
                    // A remote image uses default_image as its placeholder; a row with no URL
                    // shows default_option_icon.
                    Utils.SetRemoteImage(imgActivity, _item.ImageUrl, false, false, _context.Resources.GetDrawable(Resource.Drawable.default_image), 0, 0, 3, 0, Utils.TopNavBackgroundColor);
                }
                else
                {
                    // Set explicitly so a reused row does not keep the image drawn for the record
                    // it showed before.
                    imgActivity.SetImageResource(Resource.Drawable.default_option_icon);
                }

                // The name text is replaced on every bind, so a reused row keeps no earlier name.
                txtActivityName.Text = _item.Name;
                // Each resource string is a format with a {0} slot for its count.
                txtLate.Text = string.Format(_context.GetString(Resource.String.LateActivity),_item.LateCount);
                // Example: with TodayCount 2, the count 2 fills the {0} slot of the TodayActivity
                // string.
                txtToday.Text = string.Format(_context.GetString(Resource.String.TodayActivity),_item.TodayCount);
                txtFuture.Text = string.Format(_context.GetString(Resource.String.FutureActivity),_item.FutureCount);

                // Non-zero counts use the highlight colour and zero counts use the muted state
                // list; every branch resets the colour so a reused row keeps no old colour.
                if (_item.FutureCount > 0)
                {
                    // StatusbarBackgroundColor is the colour the constructor gives the name, so a
                    // non-zero count matches the heading.
                    txtFuture.SetTextColor(Utils.StatusbarBackgroundColor);        
                }
                else
                {
                    // A ColorStateList instead of a single colour, so the muted text can follow
                    // the view's state, for example while pressed.
                    txtFuture.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.textView_hilight_color));
                }

                if (_item.LateCount > 0)
                {
                    txtLate.SetTextColor(Utils.StatusbarBackgroundColor);
                }
                else
                {
                    txtLate.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.textView_hilight_color));
                }

                if (_item.TodayCount > 0)
                {
                    txtToday.SetTextColor(Utils.StatusbarBackgroundColor);
                }
                else
                {
                    txtToday.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.textView_hilight_color));
                }
            }
            catch (Exception ex)
            {
                // A failure here leaves the row partly bound: steps done before the exception keep
                // the new values, later ones keep the previous record's.
                ex.LogException();
            }
        }
        #endregion
    }
}
