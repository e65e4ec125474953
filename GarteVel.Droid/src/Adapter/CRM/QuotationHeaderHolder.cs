/*
 * Binds one quotation's header card inside a RecyclerView and drives its schedule and history
 * area, plus a second holder that draws one quotation message row. The constructor finds every
 * child view once, styles it and wires click handlers; BindData then copies a QuotationModel and
 * its two lists into the views and picks which panel to show. The click handlers read the model
 * and lists stored by BindData, so BindData must run before any tap is handled. Taps on the
 * order-lines row, the history line or View More start other activities with the quotation
 * serialized to JSON. The history tab swaps in a message adapter, and a schedule adapter's
 * ReloadData event is passed on to the owning QuotationDetailsAdapter.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.CRM.Quotation;
using GarteVel.Helpers;
using GarteVel.Models;
using Square.Picasso;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using RecyclerView = Android.Support.V7.Widget.RecyclerView;
using Android.Content;
using Newtonsoft.Json;
using GarteVel.Droid.Activity.CRM;
using Com.Google.Android.Flexbox;
using Android.Support.V4.View;
using GarteVel.Droid.Helper;

namespace GarteVel.Droid.Adapter.CRM
{
    using Activity = Android.App.Activity;
    /// <summary>
    /// Header row holder for the quotation details list; one instance can be rebound to new data as
    /// the RecyclerView recycles it.
    /// </summary>
    public class QuotationHeaderHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Host activity used for fonts, colors, resources, adapters and starting other activities.
        /// </summary>
        Activity _activity;
        /// <summary>
        /// Quotation from the latest BindData call; the click handlers serialize it or read its Id,
        /// so they fail (and log) if tapped before binding.
        /// </summary>
        QuotationModel _item;
        /// <summary>
        /// Messages shown on the history tab; RltHistory_Click reads the count and builds the
        /// history adapter from this list.
        /// </summary>
        List<QuotationMessageModel> _lstQuotationMessage;
        /// <summary>
        /// Scheduled activities stored by BindData alongside the messages.
        /// </summary>
        List<LeadScheduleModel> _lstQuotationSchedule;
        /// <summary>
        /// Owning adapter, kept only so ReloadData can invoke its MarkDoneLoad callback.
        /// </summary>
        QuotationDetailsAdapter _quotationDetailsAdapter;
        /// <summary>
        /// The public view properties are looked up once in the constructor and reused on every
        /// bind.
        /// </summary>
        public TextView txtQuotationName { get; set; }
        public TextView txtCustomerValue { get; set; }
        public TextView txtInvoiceAddressValue { get; set; }
        public TextView txtDeliveryAddressValue { get; set; }
        public LinearLayout lnrExpirationDate { get; set; }
        public TextView txtExpirationDateValue { get; set; }

        public TextView txtPriceListValue { get; set; }
        public LinearLayout lnrPaymentTerms { get; set; }
        public TextView txtPaymentTermsValue { get; set; }

        public LinearLayout lnrWarehouse { get; set; }
        public TextView txtWarehouseValue { get; set; }

        public View viewUperOrder { get; set; }

        public RelativeLayout rltOrderLines { get; set; }
        public TextView txtScheduleActivity { get; set; }
        public TextView txtHistory { get; set; }
        public View viewHistory { get; set; }
        public View viewScheduleActivity { get; set; }
        public RecyclerView recyclerViewLeadHistorySchedule { get; set; }
        public LinearLayout lnrEmptyviewlayout { get; set; }
        public LinearLayout lnrEmptyView { get; set; }
        public TextView txtViewMore { get; set; }
        public View viewViewMore { get; set; }
        public View lineViewMore { get; set; }
        public TextView txtEmptyView { get; set; }
        public TextView txtEmptySecondText { get; set; }

        /// <summary>
        /// Chooses which panel BindData draws: true shows the schedule list, false shows history.
        /// It starts true and RltHistory_Click sets it to false, so once history is picked, later
        /// binds of this same holder keep showing history.
        /// </summary>
        bool isSchedule = true;
        public TextView txtOrderLinesValue { get; set; }
        public LinearLayout lnrTags { get; set; }
        public Com.Google.Android.Flexbox.FlexboxLayout tagFlexLayout { get; set; }
        public View lineHistoryLineTop { get; set; }
        public View lineHistoryLineBottom { get; set; }
        public RelativeLayout rltHistoryLine { get; set; }
        public LinearLayout lnrTabView { get; set; }
        public View lineTag { get; set; }
        /// <summary>
        /// Finds all child views, applies fonts and theme colors, sets the starting visibility and
        /// hooks up the click handlers. Any exception is logged and swallowed, so a missing view id
        /// leaves the fields after it unassigned.
        /// </summary>
        public QuotationHeaderHolder(View v, Activity activity, QuotationDetailsAdapter quotationDetailsAdapter) : base(v)
        {
            try
            {
                _activity = activity;
                _quotationDetailsAdapter = quotationDetailsAdapter;

                txtQuotationName = v.FindViewById<TextView>(Resource.Id.txtQuotationName);

                // Caption labels and row containers that are only styled here are kept as locals
                // instead of properties.
                var lnrCustomer = v.FindViewById<LinearLayout>(Resource.Id.lnrCustomer);
                var txtVCustomer = v.FindViewById<TextView>(Resource.Id.txtVCustomer);
                txtCustomerValue = v.FindViewById<TextView>(Resource.Id.txtCustomerValue);

                var lnrInvoiceAddress = v.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceAddress);
                var txtVInvoiceAddress = v.FindViewById<TextView>(Resource.Id.txtVInvoiceAddress);
                txtInvoiceAddressValue = v.FindViewById<TextView>(Resource.Id.txtInvoiceAddressValue);

                var lnrDeliveryAddress = v.FindViewById<LinearLayout>(Resource.Id.lnrDeliveryAddress);
                var txtVDeliveryAddress = v.FindViewById<TextView>(Resource.Id.txtVDeliveryAddress);
                txtDeliveryAddressValue = v.FindViewById<TextView>(Resource.Id.txtDeliveryAddressValue);

                lnrExpirationDate = v.FindViewById<LinearLayout>(Resource.Id.lnrExpirationDate);
                var txtVExpirationDate = v.FindViewById<TextView>(Resource.Id.txtVExpirationDate);
                txtExpirationDateValue = v.FindViewById<TextView>(Resource.Id.txtExpirationDateValue);

                var lnrPriceList = v.FindViewById<LinearLayout>(Resource.Id.lnrPriceList);
                var txtVPriceList = v.FindViewById<TextView>(Resource.Id.txtVPriceList);
                txtPriceListValue = v.FindViewById<TextView>(Resource.Id.txtPriceListValue);

                lnrPaymentTerms = v.FindViewById<LinearLayout>(Resource.Id.lnrPaymentTerms);
                var txtVPaymentTerms = v.FindViewById<TextView>(Resource.Id.txtVPaymentTerms);
                txtPaymentTermsValue = v.FindViewById<TextView>(Resource.Id.txtPaymentTermsValue);

                lnrWarehouse = v.FindViewById<LinearLayout>(Resource.Id.lnrWarehouse);
                var txtVWarehouse = v.FindViewById<TextView>(Resource.Id.txtVWarehouse);
                txtWarehouseValue = v.FindViewById<TextView>(Resource.Id.txtWarehouseValue);

                viewUperOrder = v.FindViewById<View>(Resource.Id.viewUperOrder);

                rltOrderLines = v.FindViewById<RelativeLayout>(Resource.Id.rltOrderLines);
                var txtVOrderLines = v.FindViewById<TextView>(Resource.Id.txtVOrderLines);
                txtOrderLinesValue = v.FindViewById<TextView>(Resource.Id.txtOrderLinesValue);

                lnrTags = v.FindViewById<LinearLayout>(Resource.Id.lnrTags);
                tagFlexLayout = v.FindViewById<Com.Google.Android.Flexbox.FlexboxLayout>(Resource.Id.tagFlexLayout);

                var rltHistory = v.FindViewById<RelativeLayout>(Resource.Id.rltHistory);
                var rltScheduleActivity = v.FindViewById<RelativeLayout>(Resource.Id.rltScheduleActivity);
                txtHistory = v.FindViewById<TextView>(Resource.Id.txtHistory);
                txtScheduleActivity = v.FindViewById<TextView>(Resource.Id.txtScheduleActivity);
                viewHistory = v.FindViewById<View>(Resource.Id.viewHistory);
                viewScheduleActivity = v.FindViewById<View>(Resource.Id.viewScheduleActivity);
                recyclerViewLeadHistorySchedule = v.FindViewById<RecyclerView>(Resource.Id.recyclerViewLeadHistorySchedule);
                // A RecyclerView shows nothing without a layout manager; it is set once here
                // because BindData and the history tab only swap adapters.
                recyclerViewLeadHistorySchedule.SetLayoutManager(new LinearLayoutManager(activity));
                lnrEmptyviewlayout = v.FindViewById<LinearLayout>(Resource.Id.lnrEmptyviewlayout);
                lnrEmptyView = v.FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                txtViewMore = v.FindViewById<TextView>(Resource.Id.txtViewMore);
                viewViewMore = v.FindViewById<View>(Resource.Id.viewViewMore);
                lineViewMore = v.FindViewById<View>(Resource.Id.lineViewMore);
                txtEmptyView = v.FindViewById<TextView>(Resource.Id.txtEmptyView);
                txtEmptySecondText = v.FindViewById<TextView>(Resource.Id.txtEmptySecondText);
                lineHistoryLineTop = v.FindViewById<View>(Resource.Id.lineHistoryLineTop);
                lineHistoryLineBottom = v.FindViewById<View>(Resource.Id.lineHistoryLineBottom);
                rltHistoryLine = v.FindViewById<RelativeLayout>(Resource.Id.rltHistoryLine);
                var txtHistoryComment = v.FindViewById<TextView>(Resource.Id.txtHistoryComment);
                lnrTabView = v.FindViewById<LinearLayout>(Resource.Id.lnrTabView);
                lineTag = v.FindViewById<View>(Resource.Id.lineTag);

                // Value texts use the medium weight and caption labels the regular weight; the
                // order-lines count is the one value text that uses regular.
                txtQuotationName.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtVCustomer.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtCustomerValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtVInvoiceAddress.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtInvoiceAddressValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtVDeliveryAddress.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtDeliveryAddressValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtVExpirationDate.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtExpirationDateValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtVPriceList.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtPriceListValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtVPaymentTerms.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtPaymentTermsValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtVWarehouse.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtWarehouseValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtVOrderLines.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtOrderLinesValue.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtHistory.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtScheduleActivity.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtViewMore.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtEmptyView.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                // The second line of the empty-state block is hidden for good; only txtEmptyView
                // carries the empty message.
                txtEmptySecondText.Visibility = ViewStates.Gone;
                // The View More link, both tab indicators and the log triangle icon take the app's
                // top navigation color.
                txtViewMore.SetTextColor(Utils.TopNavBackgroundColor);
                viewHistory.SetBackgroundColor(Utils.TopNavBackgroundColor);
                viewScheduleActivity.SetBackgroundColor(Utils.TopNavBackgroundColor);

                var imgLogTriangle = v.FindViewById<ImageView>(Resource.Id.imgLogTriangle);
                imgLogTriangle.SetColorFilter(Utils.TopNavBackgroundColor);

                // View More and its separators start hidden; the history tab handler and BindData
                // show them only when there are more than three messages.
                txtViewMore.Visibility = ViewStates.Gone;
                viewViewMore.Visibility = ViewStates.Gone;
                lineViewMore.Visibility = ViewStates.Gone;
                // The history tab row starts hidden, so its click handler only fires if this row
                // is made visible again.
                rltHistory.Visibility = ViewStates.Gone;

                // Tag chips wrap onto new lines, start from the leading edge and are spaced
                // around, with dividers only between chips.
                tagFlexLayout.FlexWrap = FlexWrap.Wrap;
                tagFlexLayout.AlignItems = AlignItems.FlexStart;
                tagFlexLayout.AlignContent = AlignContent.SpaceAround;
                tagFlexLayout.SetShowDivider((int)ShowDividers.Middle);

                // Removing each handler before adding it keeps exactly one subscription per event,
                // even if this wiring runs again on the same views.
                this.rltOrderLines.Click -= RltOrderLines_Click;
                this.rltOrderLines.Click += RltOrderLines_Click;
                rltHistory.Click -= RltHistory_Click;
                rltHistory.Click += RltHistory_Click;
                this.txtViewMore.Click -= TxtViewMore_Click;
                this.txtViewMore.Click += TxtViewMore_Click;
                this.rltHistoryLine.Click -= RltHistoryLine_Click;
                this.rltHistoryLine.Click += RltHistoryLine_Click;
            }
            catch (Exception ex)
            {
                // A failure while building the holder is logged so the list keeps rendering
                // instead of crashing.
                ex.LogException();
            }
        }
        /// <summary>
        /// Opens the full history screen for this quotation.
        /// </summary>
        void RltHistoryLine_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(_activity, typeof(LeadHistoryActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                // The receiving screen reads the quotation Id under "LeadDetail", the
                // IsOpportunity flag, "Quotation" under WhichLead, and the whole model as JSON
                // under "objQuotation"; these keys must match what it reads.
                intent.PutExtra("LeadDetail", _item.Id);
                intent.PutExtra("IsOpportunity", true);
                intent.PutExtra("WhichLead", "Quotation");
                // SerializeObject flattens the current _item, so the next screen gets a snapshot
                // taken at tap time.
                intent.PutExtra("objQuotation", JsonConvert.SerializeObject(_item));
                _activity.StartActivity(intent);
                Utils.EnterAnim(_activity);
            }
            catch (Exception e1)
            {
                e1.LogException();
            }
        }
        /// <summary>
        /// Sends View More to the full schedule screen or the full history screen, depending on
        /// which tab indicator is visible.
        /// </summary>
        void TxtViewMore_Click(object sender, EventArgs e)
        {
            try
            {
                // The schedule indicator is checked first; if neither indicator is visible, the
                // tap does nothing. Both branches send the same extras and differ only in the
                // target activity.
                if (viewScheduleActivity.Visibility == ViewStates.Visible)
                {
                    Intent intent = new Intent(_activity, typeof(LeadScheduleActivity));
                    intent.AddFlags(ActivityFlags.SingleTop);
                    intent.PutExtra("LeadDetail", _item.Id);
                    intent.PutExtra("IsOpportunity", true);
                    intent.PutExtra("WhichLead", "Quotation");
                    intent.PutExtra("objQuotation", JsonConvert.SerializeObject(_item));
                    _activity.StartActivity(intent);
                    Utils.EnterAnim(_activity);
                }
                else if (viewHistory.Visibility == ViewStates.Visible)
                {
                    Intent intent = new Intent(_activity, typeof(LeadHistoryActivity));
                    intent.AddFlags(ActivityFlags.SingleTop);
                    intent.PutExtra("LeadDetail", _item.Id);
                    intent.PutExtra("IsOpportunity", true);
                    intent.PutExtra("WhichLead", "Quotation");
                    intent.PutExtra("objQuotation", JsonConvert.SerializeObject(_item));
                    _activity.StartActivity(intent);
                    Utils.EnterAnim(_activity);
                }
            }
            catch (Exception e1)
            {
                e1.LogException();
            }
        }
        /// <summary>
        /// Called through each schedule adapter's ReloadData event and passes the signal on to the
        /// owning adapter's MarkDoneLoad callback, if one is set.
        /// </summary>
        private void ReloadData()
        {
            try
            {
                _quotationDetailsAdapter.MarkDoneLoad?.Invoke();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        /// <summary>
        /// Switches the shared list area to history: it marks the history tab, recolors both tab
        /// labels and either fills the list with messages or shows the empty message.
        /// </summary>
        void RltHistory_Click(object sender, EventArgs e)
        {
            try
            {
                // Recording the choice lets a later BindData on this holder redraw the history tab
                // instead of the schedule panel.
                isSchedule = false;
                viewHistory.Visibility = ViewStates.Visible;
                viewScheduleActivity.Visibility = ViewStates.Gone;

                txtHistory.SetTextColor(Utils.TopNavBackgroundColor);
                txtScheduleActivity.SetTextColor(ContextCompat.GetColorStateList(_activity, Resource.Color.colorText));

                // Needs BindData to have stored _lstQuotationMessage first; if it is still null,
                // the count read throws and the error is only logged.
                if (_lstQuotationMessage.Count > 0)
                {
                    lnrEmptyviewlayout.Visibility = ViewStates.Gone;
                    lnrEmptyView.Visibility = ViewStates.Gone;

                    // Only more than three messages reveal View More; for example 4 messages show
                    // the link and 3 hide it.
                    if (_lstQuotationMessage.Count > 3)
                    {
                        viewViewMore.Visibility = ViewStates.Visible;
                        lineViewMore.Visibility = ViewStates.Visible;
                        txtViewMore.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        viewViewMore.Visibility = ViewStates.Gone;
                        lineViewMore.Visibility = ViewStates.Gone;
                        txtViewMore.Visibility = ViewStates.Gone;
                    }

                    recyclerViewLeadHistorySchedule.Visibility = ViewStates.Visible;
                    // A new history adapter replaces whatever adapter the shared RecyclerView
                    // held, including a schedule adapter from BindData.
                    QuotationDetailsHistoryAdapter historyAdapter = new QuotationDetailsHistoryAdapter(_activity, _lstQuotationMessage);
                    this.recyclerViewLeadHistorySchedule.SetAdapter(historyAdapter);
                }
                else
                {
                    viewViewMore.Visibility = ViewStates.Gone;
                    lineViewMore.Visibility = ViewStates.Gone;
                    txtViewMore.Visibility = ViewStates.Gone;
                    lnrEmptyviewlayout.Visibility = ViewStates.Visible;
                    lnrEmptyView.Visibility = ViewStates.Visible;
                    // With no messages, the empty block is shown with the no-history text and the
                    // list is hidden.
                    txtEmptyView.Text = _activity.Resources.GetString(Resource.String.message_no_history);
                    recyclerViewLeadHistorySchedule.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception e1)
            {
                e1.LogException();
            }
        }
        /// <summary>
        /// Opens the order-line list for this quotation.
        /// </summary>
        void RltOrderLines_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(_activity, typeof(OrderLineListActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                // This extra is keyed "ObjQuotation" with a capital O, unlike the "objQuotation"
                // key used by the history and schedule screens; keys are case-sensitive.
                intent.PutExtra("ObjQuotation", JsonConvert.SerializeObject(_item));
                _activity.StartActivity(intent);
                Utils.EnterAnim(_activity);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Copies a quotation and its message and schedule lists into the header and stores them
        /// for the click handlers. Both lists must be non-null, because their Count is read
        /// directly; a null list throws and is logged, leaving the rest unbound.
        /// </summary>
        public void BindData(QuotationModel item, List<QuotationMessageModel> lstQuotationMessage, List<LeadScheduleModel> lstQuotationSchedule)
        {
            try
            {
                // These fields must be set before any view work, because the click handlers read
                // them later.
                _item = item;
                _lstQuotationMessage = lstQuotationMessage;
                _lstQuotationSchedule = lstQuotationSchedule;
                txtQuotationName.Text = item.Name;
                txtCustomerValue.Text = item.PartnerName;
                txtInvoiceAddressValue.Text = item.PartnerInvoiceName;
                txtDeliveryAddressValue.Text = item.PartnerShippingName;
                // Optional rows (expiration date, payment terms, warehouse) collapse when their
                // value is null or empty.
                lnrExpirationDate.Visibility = !string.IsNullOrEmpty(item.ValidityDate) ? ViewStates.Visible : ViewStates.Gone;
                // ValidityDate is parsed with DateTime.Parse and reformatted with
                // Utils.DateFormat; an unparseable string throws here, so the fields after this
                // line stay as they were from the previous binding.
                txtExpirationDateValue.Text = !string.IsNullOrEmpty(item.ValidityDate) ? DateTime.Parse(item.ValidityDate).ToString(Utils.DateFormat) : string.Empty;
                txtPriceListValue.Text = item.PricelistName;
                lnrPaymentTerms.Visibility = !string.IsNullOrEmpty(item.PaymentTermName) ? ViewStates.Visible : ViewStates.Gone;
                txtPaymentTermsValue.Text = item.PaymentTermName;
                lnrWarehouse.Visibility = !string.IsNullOrEmpty(item.WarehouseName) ? ViewStates.Visible : ViewStates.Gone;
                txtWarehouseValue.Text = item.WarehouseName;

                // The order-lines row and the divider above it appear only when there are lines;
                // for example 4 line ids show the row with the text "4".
                if (item.OrderLineIds.Count > 0)
                {
                    rltOrderLines.Visibility = ViewStates.Visible;
                    viewUperOrder.Visibility = ViewStates.Visible;
                    txtOrderLinesValue.Text = item.OrderLineIds.Count.ToString();
                }
                else
                {
                    rltOrderLines.Visibility = ViewStates.Gone;
                    viewUperOrder.Visibility = ViewStates.Gone;
                }

                // Any message shows the history line row and its bottom divider; the top divider
                // also needs at least one schedule. For example, 2 messages and 0 schedules show
                // the bottom line but hide the top one. With no messages, these three views are
                // left as they were.
                if (lstQuotationMessage.Count > 0)
                {
                    lineHistoryLineBottom.Visibility = ViewStates.Visible;
                    rltHistoryLine.Visibility = ViewStates.Visible;
                    lineHistoryLineTop.Visibility = lstQuotationSchedule.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
                }
                // Schedule mode clears both tab indicators and resets both labels to the plain
                // text color.
                if (isSchedule)
                {
                    viewHistory.Visibility = ViewStates.Gone;
                    viewScheduleActivity.Visibility = ViewStates.Gone;

                    txtHistory.SetTextColor(ContextCompat.GetColorStateList(_activity, Resource.Color.colorText));
                    txtScheduleActivity.SetTextColor(ContextCompat.GetColorStateList(_activity, Resource.Color.colorText));

                    // With schedules, the tab strip and list are shown and View More stays hidden
                    // whatever the count.
                    if (lstQuotationSchedule.Count > 0)
                    {
                        lnrTabView.Visibility = ViewStates.Visible;

                        lnrEmptyviewlayout.Visibility = ViewStates.Gone;
                        lnrEmptyView.Visibility = ViewStates.Gone;

                        viewViewMore.Visibility = ViewStates.Gone;
                        lineViewMore.Visibility = ViewStates.Gone;
                        txtViewMore.Visibility = ViewStates.Gone;

                        recyclerViewLeadHistorySchedule.Visibility = ViewStates.Visible;
                        // The schedule adapter gets the list, the quotation and false as its last
                        // argument; a new adapter is built on every bind.
                        var scheduleAdapter = new LeadDetailsScheduleAdapter(_activity, lstQuotationSchedule, item, false);
                        this.recyclerViewLeadHistorySchedule.SetAdapter(scheduleAdapter);
                        // Each new schedule adapter's ReloadData event is routed to this holder's
                        // ReloadData, which notifies the owning adapter.
                        scheduleAdapter.ReloadData += ReloadData;
                    }
                    else
                    {
                        viewViewMore.Visibility = ViewStates.Gone;
                        lineViewMore.Visibility = ViewStates.Gone;
                        txtViewMore.Visibility = ViewStates.Gone;

                        lnrEmptyviewlayout.Visibility = ViewStates.Gone;
                        lnrEmptyView.Visibility = ViewStates.Gone;
                        // With no schedules, the no-schedule text is set, but the empty block, the
                        // list and the tab strip all end up hidden.
                        txtEmptyView.Text = _activity.Resources.GetString(Resource.String.message_no_scheduleactivity);
                        recyclerViewLeadHistorySchedule.Visibility = ViewStates.Gone;
                        lnrTabView.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    // History mode mirrors RltHistory_Click, so a rebind after the history tab was
                    // picked redraws the same state.
                    viewHistory.Visibility = ViewStates.Visible;
                    viewScheduleActivity.Visibility = ViewStates.Gone;

                    txtHistory.SetTextColor(Utils.TopNavBackgroundColor);
                    txtScheduleActivity.SetTextColor(ContextCompat.GetColorStateList(_activity, Resource.Color.colorText));

                    if (lstQuotationMessage.Count > 0)
                    {
                        lnrEmptyviewlayout.Visibility = ViewStates.Gone;
                        lnrEmptyView.Visibility = ViewStates.Gone;

                        // The same rule as the tab handler: more than three messages reveal View
                        // More.
                        if (lstQuotationMessage.Count > 3)
                        {
                            viewViewMore.Visibility = ViewStates.Visible;
                            lineViewMore.Visibility = ViewStates.Visible;
                            txtViewMore.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            viewViewMore.Visibility = ViewStates.Gone;
                            lineViewMore.Visibility = ViewStates.Gone;
                            txtViewMore.Visibility = ViewStates.Gone;
                        }
                        recyclerViewLeadHistorySchedule.Visibility = ViewStates.Visible;
                        QuotationDetailsHistoryAdapter historyAdapter = new QuotationDetailsHistoryAdapter(_activity, lstQuotationMessage);
                        this.recyclerViewLeadHistorySchedule.SetAdapter(historyAdapter);
                        // Scrolling to the top keeps a rebound holder from keeping the scroll
                        // offset of the previous list.
                        this.recyclerViewLeadHistorySchedule.ScrollToPosition(0);
                    }
                    else
                    {
                        viewViewMore.Visibility = ViewStates.Gone;
                        lineViewMore.Visibility = ViewStates.Gone;
                        txtViewMore.Visibility = ViewStates.Gone;
                        lnrEmptyviewlayout.Visibility = ViewStates.Visible;
                        lnrEmptyView.Visibility = ViewStates.Visible;
                        txtEmptyView.Text = _activity.Resources.GetString(Resource.String.message_no_history);
                        recyclerViewLeadHistorySchedule.Visibility = ViewStates.Gone;
                    }
                }
                // The tag layout is configured again on every bind, not only in the constructor.
                tagFlexLayout.FlexWrap = FlexWrap.Wrap;
                tagFlexLayout.AlignItems = AlignItems.FlexStart;
                tagFlexLayout.AlignContent = AlignContent.SpaceAround;
                tagFlexLayout.SetShowDivider((int)ShowDividers.Middle);
                // Clears tag views from a previous binding, since the holder may be reused for
                // another quotation; nothing in this method adds new tags.
                tagFlexLayout.RemoveAllViews();
            }
            catch (Exception ex)
            {
                // Any binding error is logged and swallowed, so the header can appear partly
                // filled.
                ex.LogException();
            }
        }
    }//QuotationHeaderHolder
    /// <summary>
    /// Holder for one quotation message row, showing the author, a time line and an avatar.
    /// </summary>
    public class QuotationBaseViewHolder : RecyclerView.ViewHolder
    {
        Activity _context;
        /// <summary>
        /// The adapter passed in is stored but not read by the code here.
        /// </summary>
        RecyclerView.Adapter _adapter;
        public ImageView imgAssignIcon { get; set; }
        public TextView txtUserName { get; set; }
        public TextView txtTime { get; set; }
        QuotationMessageModel _item;
        /// <summary>
        /// Finds the author, time and avatar views and styles the name in medium weight and the
        /// time in regular weight.
        /// </summary>
        public QuotationBaseViewHolder(View v, Activity context, RecyclerView.Adapter adapter) : base(v)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                imgAssignIcon = v.FindViewById<ImageView>(Resource.Id.imgAssignIcon);
                txtUserName = v.FindViewById<TextView>(Resource.Id.txtUserName);
                txtTime = v.FindViewById<TextView>(Resource.Id.txtTime);

                txtUserName.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtTime.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Fills the row from a message; a null item throws on the first property read and is only
        /// logged.
        /// </summary>
        public void BindData(QuotationMessageModel item)
        {
            try
            {
                _item = item;
                txtUserName.Text = item.AuthorUserName;
                // The time line takes one of two forms, depending on whether a subtype description
                // is present.
                if (!string.IsNullOrEmpty(item.SubTypeDescription))
                {
                    // With a description the line reads description, a bullet, then a relative
                    // time from Utility.GetRelativeTime.
                    txtTime.Text = string.Format("{0} • {1}", item.SubTypeDescription, GarteVel.Helpers.Utility.GetRelativeTime(item.CreateDate));
                }
                else
                {
                    // Without one it shows the absolute creation date and time, each formatted
                    // with the app's date and time formats and joined by a bullet.
                    txtTime.Text = string.Format("{0} • {1}", item.CreateDate.ToString(Utils.DateFormat), item.CreateDate.ToString(Utils.TimeFormat));
                }
                // A non-empty author URL loads a remote avatar with the default profile picture as
                // placeholder; an empty one sets that default picture directly.
                if (!string.IsNullOrEmpty(item.AuthorUserUrl))
                {
                    // SetRemoteImage is an extension from this codebase; the default drawable is
                    // passed in as its placeholder.
                    imgAssignIcon.SetRemoteImage(item.AuthorUserUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.profile_picture));
                }
                else
                {
                    imgAssignIcon.SetImageResource(Resource.Drawable.profile_picture);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
