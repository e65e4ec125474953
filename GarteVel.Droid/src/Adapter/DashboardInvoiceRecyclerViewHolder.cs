/*
 * Renders one dashboard activity card for a UserActivityModel and turns taps on it into navigation
 * to another screen. The constructor looks up the card's views, styles them and wires four click
 * handlers, and BindData then stores the item and fills in its name and its late, today and future
 * counts. Each handler reads the stored item's Model string to pick a target activity, builds a
 * filter list, serializes it to JSON with Newtonsoft.Json and starts that activity with the
 * SingleTop flag. Taps on the late, today or future labels open a single-filter view only when
 * that count is above zero. A tap on the card body navigates whatever the counts are.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Square.Picasso;
using GarteVel.Models;
using Android.App;
using GarteVel.Helpers;
using Android.Content;
using Android.Graphics;
using Android.Content.Res;

namespace GarteVel.Droid.Adapter
{
    /// <summary>
    /// One holder wraps the views of one card; BindData can be called again on the same holder to
    /// point it at a different item, and the handlers always act on the latest one.
    /// </summary>
    public class DashboardInvoiceRecyclerViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// The hosting activity, used for fonts, string and color resources, and as the caller of
        /// StartActivity and Utils.EnterAnim.
        /// </summary>
        Android.App.Activity _context;
        /// <summary>
        /// Null until BindData first runs; every click handler dereferences it, so a tap handled
        /// before binding throws and is only logged by that handler's catch.
        /// </summary>
        UserActivityModel _item;
        public TextView txtInvoice { get; set; }
        public TextView txtLate { get; set; }
        public TextView txtToday { get; set; }
        public TextView txtFuture { get; set; }
        public CardView card_view { get; set; }
        public RelativeLayout rltMain { get; set; }
        /// <summary>
        /// If any view id is missing, the first call on the null view throws and the catch logs it,
        /// so every later step, including the handler wiring, is left undone for this holder.
        /// </summary>
        public DashboardInvoiceRecyclerViewHolder(View view, Android.App.Activity context) : base(view)
        {
            try
            {
                _context = context;
                card_view = view.FindViewById<CardView>(Resource.Id.card_view);
                // Kept as a local because only its tint is set, once, here; nothing else in the
                // holder touches the image.
                ImageView imgInvoice = view.FindViewById<ImageView>(Resource.Id.imgInvoice);
                txtInvoice = view.FindViewById<TextView>(Resource.Id.txtInvoice);
                txtLate = view.FindViewById<TextView>(Resource.Id.txtLate);
                txtToday = view.FindViewById<TextView>(Resource.Id.txtToday);
                txtFuture = view.FindViewById<TextView>(Resource.Id.txtFuture);
                rltMain = view.FindViewById<RelativeLayout>(Resource.Id.rltMain);
                // The title color and the icon tint come from Utils, so the card follows the app's
                // status bar and top navigation colors rather than a fixed resource.
                txtInvoice.SetTextColor(Utils.StatusbarBackgroundColor);
                txtInvoice.SetTypeface(FontFactory.GetRobotoDemi(_context), TypefaceStyle.Normal);
                txtLate.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtToday.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtFuture.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);

                imgInvoice.SetColorFilter(Utils.TopNavBackgroundColor);
                // Removing each handler before adding it leaves at most one subscription of that
                // handler on the view, so one tap starts one screen.
                rltMain.Click -= RltMain_Click;
                rltMain.Click += RltMain_Click;
                txtLate.Click -= TxtLate_Click;
                txtLate.Click += TxtLate_Click;
                txtToday.Click -= TxtToday_Click;
                txtToday.Click += TxtToday_Click;
                txtFuture.Click -= TxtFuture_Click;
                txtFuture.Click += TxtFuture_Click;
            }
            catch (Exception e)
            {
                ExceptionExtension.LogException(e);
            }
        }

        /// <summary>
        /// Card-body tap: opens the screen that matches _item.Model, passing either the buckets
        /// that have a nonzero count or a fixed filter set, depending on the model.
        /// </summary>
        private void RltMain_Click(object sender, EventArgs e)
        {
            try
            {
                // Built from the counts but sent only to the contact and invoice screens. For
                // example, TodayCount 2, LateCount 0 and FutureCount 5 give [TodayActivities,
                // FutureActivities], and all-zero counts send an empty list.
                List<InvoiceFilterType> SelectedList = new List<InvoiceFilterType>();
                if (_item.TodayCount > 0)
                {
                    SelectedList.Add(InvoiceFilterType.TodayActivities);
                }
                if (_item.LateCount > 0)
                {
                    SelectedList.Add(InvoiceFilterType.LateActivities);
                }
                if (_item.FutureCount > 0)
                {
                    SelectedList.Add(InvoiceFilterType.FutureActivities);
                }
                // Model is compared as an exact, case-sensitive string. A null Model throws and is
                // logged, and a value matching no branch makes the tap do nothing.
                if (_item.Model.Equals("sale.order"))
                {
                    // Quotations always get the today and late filters, even when both counts are
                    // zero, and never the future filter on this tap.
                    List<QuotationFilterType> QueList = new List<QuotationFilterType>();
                    QueList.Add(QuotationFilterType.TodayActivities);
                    QueList.Add(QuotationFilterType.LateActivities);
                    Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.CRM.QuotationActivity));
                    // SingleTop makes Android reuse the target activity when it is already at the
                    // top of the task instead of stacking a second copy.
                    intent.AddFlags(ActivityFlags.SingleTop);
                    // The extra keys are plain strings, so renaming one here changes what the
                    // target screen receives under that name.
                    intent.PutExtra("isFromActivity", true);
                    // The filter list travels as a JSON string, which the receiving screen has to
                    // deserialize back into the same enum list type.
                    intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(QueList));
                    _context.StartActivity(intent);
                    // Called right after StartActivity on the same activity, as in every branch of
                    // every handler.
                    Utils.EnterAnim(_context);
                }
                else if (_item.Model.Equals("crm.lead"))
                {
                    // Leads always open with the today and late activity filters, whatever the counts.
                    List<PipelineFilterType> PipelineList = new List<PipelineFilterType>();
                    PipelineList.Add(PipelineFilterType.TodayActivities);
                    PipelineList.Add(PipelineFilterType.LateActivities);
                    Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.CRM.LeadOpportunityActivity));
                    intent.AddFlags(ActivityFlags.SingleTop);
                    intent.PutExtra("isFromActivity", true);
                    intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(PipelineList));
                    // Of all the targets, only the lead screen is also given IsBack set to true.
                    intent.PutExtra("IsBack", true);
                    _context.StartActivity(intent);
                    Utils.EnterAnim(_context);
                }
                else if (_item.Model.Equals("res.partner"))
                {
                    // Contacts receive the count-based SelectedList, so the contact screen can be
                    // opened with an empty filter list.
                    Intent intent = new Intent(_context, typeof(ContactActivity));
                    intent.AddFlags(ActivityFlags.SingleTop);
                    intent.PutExtra("isFromActivity", true);
                    intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(SelectedList));
                    _context.StartActivity(intent);
                    Utils.EnterAnim(_context);
                }
                else if (_item.Model.Equals("account.invoice"))
                {
                    // Invoices also receive the count-based SelectedList, built with the
                    // InvoiceFilterType values.
                    Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.Invoice.InvoicesActivity));
                    intent.AddFlags(ActivityFlags.SingleTop);
                    intent.PutExtra("isFromActivity", true);
                    intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(SelectedList));
                    _context.StartActivity(intent);
                    Utils.EnterAnim(_context);
                }
                else if (_item.Model.Equals("calendar.event"))
                {
                    // Meetings get no filter list at all, only the isFromActivity flag, so every
                    // tap on a meeting card opens the same view.
                    Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.Meeting.MeetingActivity));
                    intent.AddFlags(ActivityFlags.SingleTop);
                    intent.PutExtra("isFromActivity", true);
                    _context.StartActivity(intent);
                    Utils.EnterAnim(_context);
                }
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }

        /// <summary>
        /// Late-label tap: the same model dispatch as the card body, but with only the late filter.
        /// It runs only when LateCount is above zero, so a tap on a zero count does nothing.
        /// </summary>
        private void TxtLate_Click(object sender, EventArgs e)
        {
            try
            {
                if (_item.LateCount > 0)
                {
                    // This one-entry list is shared by the contact and invoice branches, while the
                    // quotation and lead branches build their own list with their own enum type.
                    List<InvoiceFilterType> SelectedList = new List<InvoiceFilterType>();
                    SelectedList.Add(InvoiceFilterType.LateActivities);
                    if (_item.Model.Equals("sale.order"))
                    {
                        List<QuotationFilterType> QueList = new List<QuotationFilterType>();
                        QueList.Add(QuotationFilterType.LateActivities);
                        Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.CRM.QuotationActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("isFromActivity", true);
                        intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(QueList));
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("crm.lead"))
                    {
                        List<PipelineFilterType> PipelineList = new List<PipelineFilterType>();
                        // For leads, the late tap filters on late activities.
                        PipelineList.Add(PipelineFilterType.LateActivities);
                        Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.CRM.LeadOpportunityActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("isFromActivity", true);
                        intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(PipelineList));
                        intent.PutExtra("IsBack", true);
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("res.partner"))
                    {
                        Intent intent = new Intent(_context, typeof(ContactActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("isFromActivity", true);
                        intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(SelectedList));
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("account.invoice"))
                    {
                        Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.Invoice.InvoicesActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("isFromActivity", true);
                        intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(SelectedList));
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("calendar.event"))
                    {
                        Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.Meeting.MeetingActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("isFromActivity", true);
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }

        /// <summary>
        /// Today-label tap: mirrors TxtLate_Click, with TodayActivities as the only filter and
        /// TodayCount as the gate.
        /// </summary>
        private void TxtToday_Click(object sender, EventArgs e)
        {
            try
            {
                // With TodayCount at zero the whole dispatch is skipped, including the meeting
                // branch that sends no filter.
                if (_item.TodayCount > 0)
                {
                    List<InvoiceFilterType> SelectedList = new List<InvoiceFilterType>();
                    SelectedList.Add(InvoiceFilterType.TodayActivities);
                    if (_item.Model.Equals("sale.order"))
                    {
                        List<QuotationFilterType> QueList = new List<QuotationFilterType>();
                        QueList.Add(QuotationFilterType.TodayActivities);
                        Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.CRM.QuotationActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("isFromActivity", true);
                        intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(QueList));
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("crm.lead"))
                    {
                        List<PipelineFilterType> PipelineList = new List<PipelineFilterType>();
                        // For leads, the today tap filters on today's activities.
                        PipelineList.Add(PipelineFilterType.TodayActivities);
                        Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.CRM.LeadOpportunityActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("isFromActivity", true);
                        intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(PipelineList));
                        intent.PutExtra("IsBack", true);
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("res.partner"))
                    {
                        Intent intent = new Intent(_context, typeof(ContactActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("isFromActivity", true);
                        intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(SelectedList));
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("account.invoice"))
                    {
                        Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.Invoice.InvoicesActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("isFromActivity", true);
                        intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(SelectedList));
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("calendar.event"))
                    {
                        Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.Meeting.MeetingActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("isFromActivity", true);
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }

        /// <summary>
        /// Future-label tap: mirrors TxtLate_Click, with FutureActivities gated on FutureCount.
        /// Here quotations do receive a future filter, which the card-body tap never sends them.
        /// </summary>
        private void TxtFuture_Click(object sender, EventArgs e)
        {
            try
            {
                if (_item.FutureCount > 0)
                {
                    List<InvoiceFilterType> SelectedList = new List<InvoiceFilterType>();
                    SelectedList.Add(InvoiceFilterType.FutureActivities);
                    if (_item.Model.Equals("sale.order"))
                    {
                        List<QuotationFilterType> QueList = new List<QuotationFilterType>();
                        QueList.Add(QuotationFilterType.FutureActivities);
                        Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.CRM.QuotationActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("isFromActivity", true);
                        intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(QueList));
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("crm.lead"))
                    {
                        List<PipelineFilterType> PipelineList = new List<PipelineFilterType>();
                        // For leads, the future tap filters on future activities.
                        PipelineList.Add(PipelineFilterType.FutureActivities);
                        Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.CRM.LeadOpportunityActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("isFromActivity", true);
                        intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(PipelineList));
                        intent.PutExtra("IsBack", true);
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("res.partner"))
                    {
                        Intent intent = new Intent(_context, typeof(ContactActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("isFromActivity", true);
                        intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(SelectedList));
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("account.invoice"))
                    {
                        Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.Invoice.InvoicesActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("isFromActivity", true);
                        intent.PutExtra("SlectedList", Newtonsoft.Json.JsonConvert.SerializeObject(SelectedList));
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Model.Equals("calendar.event"))
                    {
                        Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.Meeting.MeetingActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("isFromActivity", true);
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }

        /// <summary>
        /// Must run before any tap is handled, because it sets the _item the handlers read. Calling
        /// it again rebinds the holder to the new item, and any failure is logged rather than
        /// thrown.
        /// </summary>
        public void BindData(UserActivityModel item)
        {
            try
            {
                _item = item;
                txtInvoice.Text = _item.Name;
                // Each label formats its string resource with the count, and the count appears
                // only if that resource text has a format placeholder for it.
                txtLate.Text = string.Format(_context.GetString(Resource.String.lbl_invoice_filter_type_late), _item.LateCount);
                txtToday.Text = string.Format(_context.GetString(Resource.String.lbl_invoice_filter_type_today), _item.TodayCount);
                txtFuture.Text = string.Format(_context.GetString(Resource.String.lbl_invoice_filter_type_future), _item.FutureCount);
                // Each count label gets a fixed color from ContextCompat: expenseColor for future,
                // rejectedexpenseColor for late and Yellow for today.
                if (_item.FutureCount > 0)
                {
                    txtFuture.SetTextColor(Android.Support.V4.Content.ContextCompat.GetColorStateList(_context, Resource.Color.expenseColor));
                }
                else
                {
                    txtFuture.SetTextColor(Android.Support.V4.Content.ContextCompat.GetColorStateList(_context, Resource.Color.expenseColor));
                }
                if (_item.LateCount > 0)
                {
                    txtLate.SetTextColor(Android.Support.V4.Content.ContextCompat.GetColorStateList(_context, Resource.Color.rejectedexpenseColor));
                }
                else
                {
                    txtLate.SetTextColor(Android.Support.V4.Content.ContextCompat.GetColorStateList(_context, Resource.Color.rejectedexpenseColor));
                }
                if (_item.TodayCount > 0)
                {
                    txtToday.SetTextColor(Android.Support.V4.Content.ContextCompat.GetColorStateList(_context, Resource.Color.Yellow));
                }
                else
                {
                    txtToday.SetTextColor(Android.Support.V4.Content.ContextCompat.GetColorStateList(_context, Resource.Color.Yellow));
                }
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }
    }
}
