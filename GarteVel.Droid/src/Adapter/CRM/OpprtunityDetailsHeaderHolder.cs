/*
 * Builds and drives the header row of an opportunity detail list. The constructor looks up every
 * widget once, sets fonts, colours and fixed visibility, and attaches click handlers. BindData
 * then stores the opportunity, its message list and its schedule list, and fills text, row
 * visibility, star rating and the schedule/history area from them. Every click handler reads those
 * stored values, so BindData must run before any tap; otherwise the handler throws and the
 * exception is only logged. Star taps go through PriorityApi to the host activity's view model.
 * The schedule adapter's ReloadData event is forwarded to the outer adapter's MarkDoneLoad
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using com.refractored.components.stickylistheaders;
using Com.Balysv.Materialripple;
using Com.Google.Android.Flexbox;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Activity.Meeting;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Services;
using Newtonsoft.Json;

namespace GarteVel.Droid.Adapter.CRM
{
    using Activity = Android.App.Activity;
    public class OpprtunityDetailsHeaderHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Host screen; used for resources, colours and starting activities. Several handlers cast
        /// it to LeadsOpportunityDetailActivity, and if it is another type the cast gives null and
        /// the resulting exception is caught and logged.
        /// </summary>
        private Activity _activity;
        /// <summary>
        /// Message list from the latest BindData call. It is null until then, and RltHistory_Click
        /// reads its Count, so tapping before binding throws and the exception is logged.
        /// </summary>
        private List<OpportunityMessageModel> _lstLeadMessage;
        /// <summary>
        /// Schedule list from the latest BindData call; it decides whether the schedule list and
        /// tab strip are shown.
        /// </summary>
        private List<LeadScheduleModel> _lstLeadSchedule;
        /// <summary>
        /// Opportunity from the latest BindData call. Every navigation, dial, email and website
        /// handler reads fields from it, and it is serialized whole into the history and schedule
        /// intents.
        /// </summary>
        private OpportunityModel _objOpportunityDetail;
        /// <summary>
        /// Chooses which list BindData renders. It starts true (schedule mode), and
        /// RltHistory_Click sets it to false. No code in this class sets it back to true, so once
        /// history is chosen, later BindData calls keep showing history.
        /// </summary>
        private bool isSchedule = true;
        public TextView txtLeadName { get; set; }
        public TextView txtLeadPatnerName { get; set; }
        public LinearLayout lnrLeadTagDescription { get; set; }
        public LinearLayout lnrLeadDetailsDescription { get; set; }
        public TextView txtDescriptionHtml { get; set; }
        public TextView txtContactName { get; set; }
        public TextView txtContactNameValue { get; set; }
        public TextView txtPhoneValue { get; set; }
        public TextView txtEmailValue { get; set; }
        public TextView txtWebsiteValue { get; set; }
        public TextView txtSalespersonValue { get; set; }
        public TextView txtLocationValue { get; set; }
        public FlexboxLayout flexLayout { get; set; }
        public ImageView imgStar1 { get; set; }
        public ImageView imgStar2 { get; set; }
        public ImageView imgStar3 { get; set; }
        public RelativeLayout rltHistory { get; set; }
        public RelativeLayout rltScheduleActivity { get; set; }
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
        public LinearLayout lnrContactName { get; set; }
        public LinearLayout lnrPhone { get; set; }
        public LinearLayout lnrEmail { get; set; }
        public LinearLayout lnrWebsite { get; set; }
        public LinearLayout lnrSalesperson { get; set; }
        public View viewDescription { get; set; }
        public LinearLayout lnrContactInfo { get; set; }
        public TextView txtContactInformation { get; set; }
        public LinearLayout lnrCustomerName { get; set; }
        public TextView txtCustomerNameValue { get; set; }
        public LinearLayout lnrAddress { get; set; }
        public TextView txtAddressValue { get; set; }
        public LinearLayout lnrContactWesite { get; set; }
        public TextView txtContactWesiteValue { get; set; }
        public LinearLayout lnrContactContactName { get; set; }
        public TextView txtContactContactNameValue { get; set; }
        public LinearLayout lnrJobPosition { get; set; }
        public TextView txtJobPositionValue { get; set; }
        public TextView txtMeetingValue { get; set; }
        public TextView txtQuotationValue { get; set; }
        public TextView txOrdersValue { get; set; }
        /// <summary>
        /// Outer adapter. This holder uses it only to call its MarkDoneLoad callback when a
        /// schedule item asks for a reload.
        /// </summary>
        private LeadsOpportunityDetailAdapter _leadsOpportunityDetailAdapter;
        public View lineHistoryLineTop { get; set; }
        public View lineHistoryLineBottom { get; set; }
        public RelativeLayout rltHistoryLine { get; set; }
        public View viewTags { get; set; }
        public LinearLayout lnrTabView { get; set; }
        public LinearLayout lnrMobilePipline { get; set; }
        public TextView txtMobilePiplineValue { get; set; }

        /// <summary>
        /// Runs once per holder. It looks up all widgets, styles them and attaches handlers. If any
        /// lookup returns null, the next call on that widget throws, and the catch only logs it.
        /// The widgets after that point are then left unstyled and their handlers unattached.
        /// </summary>
        public OpprtunityDetailsHeaderHolder(View v, Activity activity, LeadsOpportunityDetailAdapter leadsOpportunityDetailAdapter) : base(v)
        {
            try
            {
                _activity = activity;
                _leadsOpportunityDetailAdapter = leadsOpportunityDetailAdapter;
                txtLeadName = v.FindViewById<TextView>(Resource.Id.txtLeadName);
                txtLeadPatnerName = v.FindViewById<TextView>(Resource.Id.txtLeadPatnerName);
                lnrLeadTagDescription = v.FindViewById<LinearLayout>(Resource.Id.lnrLeadTagDescription);
                lnrLeadDetailsDescription = v.FindViewById<LinearLayout>(Resource.Id.lnrLeadDetailsDescription);
                var txtDescription = v.FindViewById<TextView>(Resource.Id.txtDescription);
                txtDescriptionHtml = v.FindViewById<TextView>(Resource.Id.txtDescriptionHtml);
                flexLayout = v.FindViewById<FlexboxLayout>(Resource.Id.flexLayout);
                txtContactName = v.FindViewById<TextView>(Resource.Id.txtContactName);
                txtContactNameValue = v.FindViewById<TextView>(Resource.Id.txtContactNameValue);
                var txtPhone = v.FindViewById<TextView>(Resource.Id.txtPhone);
                txtPhoneValue = v.FindViewById<TextView>(Resource.Id.txtPhoneValue);
                var txtEmail = v.FindViewById<TextView>(Resource.Id.txtEmail);
                txtEmailValue = v.FindViewById<TextView>(Resource.Id.txtEmailValue);
                var txtWebsite = v.FindViewById<TextView>(Resource.Id.txtWebsite);
                txtWebsiteValue = v.FindViewById<TextView>(Resource.Id.txtWebsiteValue);
                var txtSalesperson = v.FindViewById<TextView>(Resource.Id.txtSalesperson);
                txtSalespersonValue = v.FindViewById<TextView>(Resource.Id.txtSalespersonValue);
                var txtLocation = v.FindViewById<TextView>(Resource.Id.txtLocation);
                txtLocationValue = v.FindViewById<TextView>(Resource.Id.txtLocationValue);
                var txtNotes = v.FindViewById<TextView>(Resource.Id.txtNotes);
                imgStar1 = v.FindViewById<ImageView>(Resource.Id.imgStar1);
                imgStar2 = v.FindViewById<ImageView>(Resource.Id.imgStar2);
                imgStar3 = v.FindViewById<ImageView>(Resource.Id.imgStar3);
                rltHistory = v.FindViewById<RelativeLayout>(Resource.Id.rltHistory);
                rltScheduleActivity = v.FindViewById<RelativeLayout>(Resource.Id.rltScheduleActivity);
                txtHistory = v.FindViewById<TextView>(Resource.Id.txtHistory);
                txtScheduleActivity = v.FindViewById<TextView>(Resource.Id.txtScheduleActivity);
                viewHistory = v.FindViewById<View>(Resource.Id.viewHistory);
                viewScheduleActivity = v.FindViewById<View>(Resource.Id.viewScheduleActivity);
                recyclerViewLeadHistorySchedule = v.FindViewById<RecyclerView>(Resource.Id.recyclerViewLeadHistorySchedule);
                // The RecyclerView needs a layout manager before the adapters set in BindData and
                // RltHistory_Click can lay out items. It is set once here so each rebind only
                // swaps the adapter.
                recyclerViewLeadHistorySchedule.SetLayoutManager(new LinearLayoutManager(activity));
                lnrEmptyviewlayout = v.FindViewById<LinearLayout>(Resource.Id.lnrEmptyviewlayout);
                lnrEmptyView = v.FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                txtViewMore = v.FindViewById<TextView>(Resource.Id.txtViewMore);
                viewViewMore = v.FindViewById<View>(Resource.Id.viewViewMore);
                lineViewMore = v.FindViewById<View>(Resource.Id.lineViewMore);
                txtEmptyView = v.FindViewById<TextView>(Resource.Id.txtEmptyView);
                var txtContactInfo = v.FindViewById<TextView>(Resource.Id.txtContactInfo);
                lnrContactName = v.FindViewById<LinearLayout>(Resource.Id.lnrContactName);
                lnrPhone = v.FindViewById<LinearLayout>(Resource.Id.lnrPhone);
                lnrEmail = v.FindViewById<LinearLayout>(Resource.Id.lnrEmail);
                lnrWebsite = v.FindViewById<LinearLayout>(Resource.Id.lnrWebsite);
                lnrSalesperson = v.FindViewById<LinearLayout>(Resource.Id.lnrSalesperson);
                var lnrKnowledgeProcess = v.FindViewById<LinearLayout>(Resource.Id.lnrKnowledgeProcess);
                viewDescription = v.FindViewById<View>(Resource.Id.viewDescription);
                lnrContactInfo = v.FindViewById<LinearLayout>(Resource.Id.lnrContactInfo);
                txtContactInformation = v.FindViewById<TextView>(Resource.Id.txtContactInformation);
                lnrCustomerName = v.FindViewById<LinearLayout>(Resource.Id.lnrCustomerName);
                var txtCustomerName = v.FindViewById<TextView>(Resource.Id.txtCustomerName);
                txtCustomerNameValue = v.FindViewById<TextView>(Resource.Id.txtCustomerNameValue);
                lnrAddress = v.FindViewById<LinearLayout>(Resource.Id.lnrAddress);
                var txtAddress = v.FindViewById<TextView>(Resource.Id.txtAddress);
                txtAddressValue = v.FindViewById<TextView>(Resource.Id.txtAddressValue);
                lnrContactWesite = v.FindViewById<LinearLayout>(Resource.Id.lnrContactWesite);
                var txtContactWesite = v.FindViewById<TextView>(Resource.Id.txtContactWesite);
                txtContactWesiteValue = v.FindViewById<TextView>(Resource.Id.txtContactWesiteValue);
                lnrContactContactName = v.FindViewById<LinearLayout>(Resource.Id.lnrContactContactName);
                var txtContactContactName = v.FindViewById<TextView>(Resource.Id.txtContactContactName);
                txtContactContactNameValue = v.FindViewById<TextView>(Resource.Id.txtContactContactNameValue);
                lnrJobPosition = v.FindViewById<LinearLayout>(Resource.Id.lnrJobPosition);
                var txtJobPosition = v.FindViewById<TextView>(Resource.Id.txtJobPosition);
                txtJobPositionValue = v.FindViewById<TextView>(Resource.Id.txtJobPositionValue);
                var txtMeeting = v.FindViewById<TextView>(Resource.Id.txtMeeting);
                txtMeetingValue = v.FindViewById<TextView>(Resource.Id.txtMeetingValue);
                var txtQuotation = v.FindViewById<TextView>(Resource.Id.txtQuotation);
                var txtOrders = v.FindViewById<TextView>(Resource.Id.txtOrders);
                txtQuotationValue = v.FindViewById<TextView>(Resource.Id.txtQuotationValue);
                var text_Orders = v.FindViewById<TextView>(Resource.Id.text_Orders);
                var text_OrdersValue = v.FindViewById<TextView>(Resource.Id.text_OrdersValue);
                txOrdersValue = v.FindViewById<TextView>(Resource.Id.txOrdersValue);
                var imgMeeting = v.FindViewById<CardView>(Resource.Id.imgMeeting);
                var imgQuotation = v.FindViewById<CardView>(Resource.Id.imgQuotation);
                var imgOrders = v.FindViewById<CardView>(Resource.Id.imgOrders);
                var rippleMeeting = v.FindViewById<MaterialRippleLayout>(Resource.Id.rippleMeeting);
                var ripplQuotation = v.FindViewById<MaterialRippleLayout>(Resource.Id.ripplQuotation);
                var rippleOrders = v.FindViewById<MaterialRippleLayout>(Resource.Id.rippleOrders);
                lineHistoryLineTop = v.FindViewById<View>(Resource.Id.lineHistoryLineTop);
                lineHistoryLineBottom = v.FindViewById<View>(Resource.Id.lineHistoryLineBottom);
                rltHistoryLine = v.FindViewById<RelativeLayout>(Resource.Id.rltHistoryLine);
                var txtTags = v.FindViewById<TextView>(Resource.Id.txtTags);
                viewTags = v.FindViewById<View>(Resource.Id.viewTags);
                lnrTabView = v.FindViewById<LinearLayout>(Resource.Id.lnrTabView);
                lnrMobilePipline = v.FindViewById<LinearLayout>(Resource.Id.lnrMobilePipline);
                var txtMobilePipline = v.FindViewById<TextView>(Resource.Id.txtMobilePipline);
                txtMobilePiplineValue = v.FindViewById<TextView>(Resource.Id.txtMobilePiplineValue);
                var lnrCardSpace = v.FindViewById<LinearLayout>(Resource.Id.lnrCardSpace);
                // Styling convention: field labels use the regular face and field values the
                // medium face. The meeting, quotation and order statistics mix bold and medium.
                txtLeadName.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtLeadPatnerName.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtDescription.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtDescriptionHtml.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtContactName.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtContactNameValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtPhone.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtPhoneValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtEmail.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtEmailValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtWebsite.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtWebsiteValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtSalesperson.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtSalespersonValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtLocation.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtLocationValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtNotes.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtHistory.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtScheduleActivity.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtViewMore.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtEmptyView.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtContactInformation.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtCustomerName.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtCustomerNameValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtAddress.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtAddressValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtContactWesite.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtContactWesiteValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtContactContactName.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtContactContactNameValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtJobPosition.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtJobPositionValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtMeeting.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtMeetingValue.SetTypeface(FontFactory.GetRobotoBold(activity), TypefaceStyle.Normal);
                txtQuotation.SetTypeface(FontFactory.GetRobotoBold(activity), TypefaceStyle.Normal);
                txtOrders.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                text_Orders.SetTypeface(FontFactory.GetRobotoBold(activity), TypefaceStyle.Normal);
                text_OrdersValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                txtQuotationValue.SetTypeface(FontFactory.GetRobotoBold(activity), TypefaceStyle.Normal);
                txOrdersValue.SetTypeface(FontFactory.GetRobotoBold(activity), TypefaceStyle.Normal);
                txtMobilePipline.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                txtMobilePiplineValue.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);


                // The three statistic cards (meetings, quotations, orders) are always shown for an
                // opportunity. Only their values change in BindData.
                imgOrders.Visibility = ViewStates.Visible;
                imgQuotation.Visibility = ViewStates.Visible;
                imgMeeting.Visibility = ViewStates.Visible;
                text_OrdersValue.Text = LocalizationResources.Orders;
                // Fixed layout choices for this header. The card spacer and knowledge-process
                // block are hidden, and the contact-info block starts visible.
                lnrCardSpace.Visibility = ViewStates.Gone;
                // Tag chips wrap onto new lines, align at the start, share spare space between
                // rows, and get a divider between items.
                flexLayout.FlexWrap= FlexWrap.Wrap;
                flexLayout.AlignItems = AlignItems.FlexStart;
                flexLayout.AlignContent = AlignContent.SpaceAround;
                flexLayout.SetShowDivider(FlexboxLayout.ShowDividerMiddle);
                lnrKnowledgeProcess.Visibility = ViewStates.Gone;
                lnrContactInfo.Visibility = ViewStates.Visible;
                ImageView imgEmailProfle = v.FindViewById<ImageView>(Resource.Id.imgEmailProfle);
                // The accent colour Utils.TopNavBackgroundColor is applied to the email icon, the
                // location value, the View more link and both tab underline views. This keeps them
                // matching the top bar.
                imgEmailProfle.SetColorFilter(Utils.TopNavBackgroundColor);
                // The older contact-info caption is hidden. BindData toggles the separate
                // txtContactInformation header together with lnrContactInfo.
                txtContactInfo.Visibility = ViewStates.Gone;
                txtLocationValue.SetTextColor(Utils.TopNavBackgroundColor);
                txtViewMore.SetTextColor(Utils.TopNavBackgroundColor);
                viewHistory.SetBackgroundColor(Utils.TopNavBackgroundColor);
                viewScheduleActivity.SetBackgroundColor(Utils.TopNavBackgroundColor);
                // The quotation and order cards show the same currency symbol that BindData also
                // appends to the order amount.
                txtQuotation.Text = "₹";
                text_Orders.Text = "₹";
                // The View more controls and the history tab start hidden. BindData shows View
                // more only in history mode when there are more than three messages.
                txtViewMore.Visibility = ViewStates.Gone;
                viewViewMore.Visibility = ViewStates.Gone;
                lineViewMore.Visibility = ViewStates.Gone;
                rltHistory.Visibility = ViewStates.Gone;
                // Removing each handler before adding it means a handler is attached at most once
                // per widget, even if this code runs again on the same views.
                rltHistory.Click -= RltHistory_Click;
                rltHistory.Click += RltHistory_Click;
                txtViewMore.Click -= TxtViewMore_Click;
                txtViewMore.Click += TxtViewMore_Click;
                imgStar1.Click -= ImageStar1_Click;
                imgStar1.Click += ImageStar1_Click;

                imgStar2.Click -= ImageStar2_Click;
                imgStar2.Click += ImageStar2_Click;

                imgStar3.Click -= ImageStar3_Click;
                imgStar3.Click += ImageStar3_Click;
                rippleMeeting.Click -= RippleMeeting_Click;
                rippleMeeting.Click += RippleMeeting_Click;

                ripplQuotation.Click -= RippleQuotation_Click;
                ripplQuotation.Click += RippleQuotation_Click;
                rippleOrders.Click -= RippleOrders_Click;
                rippleOrders.Click += RippleOrders_Click;
                lnrPhone.Click -= LnrPhone_Click;
                lnrPhone.Click += LnrPhone_Click;
                lnrEmail.Click -= LnrEmail_Click;
                lnrEmail.Click += LnrEmail_Click;
                lnrWebsite.Click -= LnrWebsite_Click;
                lnrWebsite.Click += LnrWebsite_Click;
                lnrContactWesite.Click -= LnrContactWesite_Click;
                lnrContactWesite.Click += LnrContactWesite_Click;
                rltHistoryLine.Click -= RltHistoryLine_Click;
                rltHistoryLine.Click += RltHistoryLine_Click;
                lnrMobilePipline.Click -= LnrMobilePipline_Click;
                lnrMobilePipline.Click += LnrMobilePipline_Click;
            }
            catch (Exception ex)
            {
                // Logged only. A failure part way through leaves the holder partly initialised,
                // not removed.
                ex.LogException();
            }
        }

        /// <summary>
        /// Dials the opportunity's Mobile number. The separate phone row dials the Phone field
        /// instead.
        /// </summary>
        private void LnrMobilePipline_Click(object sender, EventArgs e)
        {
            try
            {
                Utils.DialPhone(_activity, _objOpportunityDetail.Mobile);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Tapping the history line opens the full history screen for this opportunity. It sends
        /// the same extras as the history branch of TxtViewMore_Click.
        /// </summary>
        private void RltHistoryLine_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(_activity, typeof(LeadHistoryActivity));
                // With SingleTop, Android reuses the target activity if it is already at the top
                // of the task, so a double tap does not stack two copies.
                intent.AddFlags(ActivityFlags.SingleTop);
                // The receiving screen gets the opportunity Id and an IsOpportunity flag. It also
                // gets "Opportunity" as the WhichLead value, so it can tell this caller apart from
                // lead screens.
                intent.PutExtra("LeadDetail", _objOpportunityDetail.Id);
                intent.PutExtra("IsOpportunity", true);
                intent.PutExtra("WhichLead", "Opportunity");
                // The whole model is sent as a Json.NET string so the next screen can rebuild it
                // without another lookup.
                intent.PutExtra("objOpportunity", JsonConvert.SerializeObject(_objOpportunityDetail));
                _activity.StartActivity(intent);
                // The transition animation runs after StartActivity so it applies to the screen
                // change just requested.
                Utils.EnterAnim(_activity);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The contact-info website row and the main website row (LnrWebsite_Click) both open the
        /// same Website value.
        /// </summary>
        private void LnrContactWesite_Click(object sender, EventArgs e)
        {
            try
            {
                Utils.OpenWebsite(_activity, _objOpportunityDetail.Website);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void LnrWebsite_Click(object sender, EventArgs e)
        {
            try
            {
                Utils.OpenWebsite(_activity, _objOpportunityDetail.Website);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Starts an email to the EmailFrom address. This is the same value that BindData shows in
        /// txtEmailValue and uses to decide whether the email row is visible.
        /// </summary>
        private void LnrEmail_Click(object sender, EventArgs e)
        {
            try
            {
                Utils.SendEmail(_activity, _objOpportunityDetail.EmailFrom);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Dials Phone. The row is visible only when Phone is non-empty, so a tap normally has a
        /// number to pass.
        /// </summary>
        private void LnrPhone_Click(object sender, EventArgs e)
        {
            try
            {
                Utils.DialPhone(_activity, _objOpportunityDetail.Phone);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Each star sets the priority to its own position: star 1 sends 1, star 2 sends 2 and star
        /// 3 sends 3. Tapping the star that matches the current priority sends the same value
        /// again.
        /// </summary>
        private void ImageStar1_Click(object sender, EventArgs e)
        {
            try
            {
                PriorityApi(1);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImageStar2_Click(object sender, EventArgs e)
        {
            try
            {
                PriorityApi(2);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImageStar3_Click(object sender, EventArgs e)
        {
            try
            {
                PriorityApi(3);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the meeting screen for this opportunity. It passes the follower user ids and, when
        /// applicable, a partner to pre-fill.
        /// </summary>
        private void RippleMeeting_Click(object sender, EventArgs e)
        {
            try
            {

                // Follower user ids come from the host activity's view model, not from the bound
                // model. For example, three followers become a JSON array of three ids in
                // FollowerList.
                var followerItems = (_activity as LeadsOpportunityDetailActivity)._opportunityViewModel.OpportunityFollowerItems.Select(x => x.UserId).ToList();
                Intent intent = new Intent(_activity, typeof(MeetingActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("OpportunityId", _objOpportunityDetail.Id);
                intent.PutExtra("FollowerList", JsonConvert.SerializeObject(followerItems));
                // The partner pre-fill is added only when the opportunity has a partner name and
                // its PartnerId differs from Settings.User.PartnerId. If either condition fails,
                // the meeting screen gets no IsAddPipeline extra.
                if (!string.IsNullOrEmpty(_objOpportunityDetail.PartnerName) && _objOpportunityDetail.PartnerId != Settings.User.PartnerId)
                {
                    intent.PutExtra("IsAddPipeline", true);
                    // The partner is packed into a BaseTitleModel with Id and Title and sent as
                    // JSON under IsPipelineMeetingName.
                    BaseTitleModel objPipelineMeeting = new BaseTitleModel();
                    objPipelineMeeting.Id = _objOpportunityDetail.PartnerId;
                    objPipelineMeeting.Title = _objOpportunityDetail.PartnerName;
                    intent.PutExtra("IsPipelineMeetingName", JsonConvert.SerializeObject(objPipelineMeeting));
                }


                // The opportunity name is added in both cases, after the optional partner extras.
                intent.PutExtra("OpportunityName", _objOpportunityDetail.Name);
                _activity.StartActivity(intent);
                Utils.EnterAnim(_activity);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the quotation screen in pipeline mode. The screen is filtered by the host
        /// activity's _leadId and the opportunity's PartnerId.
        /// </summary>
        private void RippleQuotation_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(_activity, typeof(QuotationActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("IsPipeline", true);
                // The pipeline id comes from the host activity's _leadId field, not from
                // _objOpportunityDetail.Id. Both handlers that open QuotationActivity use the same
                // source.
                intent.PutExtra("PipeLineId", (_activity as LeadsOpportunityDetailActivity)._leadId);
                intent.PutExtra("PatnerId", _objOpportunityDetail.PartnerId);
                _activity.StartActivity(intent);
                Utils.EnterAnim(_activity);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Reuses QuotationActivity for sales orders. It sends the same pipeline and partner extras
        /// as the quotation handler, plus an IsSalesOrder flag and a localized title.
        /// </summary>
        private void RippleOrders_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(_activity, typeof(QuotationActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("IsSalesOrder", true);
                intent.PutExtra("QuotationTitle", LocalizationResources.Orders);
                intent.PutExtra("IsPipeline", true);
                intent.PutExtra("PipeLineId", (_activity as LeadsOpportunityDetailActivity)._leadId);
                intent.PutExtra("PatnerId", _objOpportunityDetail.PartnerId);
                _activity.StartActivity(intent);
                Utils.EnterAnim(_activity);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Sends the new priority and, on success, redraws the three stars. Because the method is
        /// async void, the star handler gets control back at the first await. Exceptions after that
        /// point are caught by this method's own try block, not by the caller's.
        /// </summary>
        private async void PriorityApi(int priorityValue)
        {
            try
            {
                // When there is no network the method returns silently, and the stars keep their
                // current images.
                if (!Utils.IsNetworkAvailable) return;
                using (var service = new LeadService())
                {
                    // The request goes through the host activity's view model. The priority value
                    // is passed as an int, while BindData reads Priority as a string.
                    var isDone = await (_activity as LeadsOpportunityDetailActivity)._opportunityViewModel.SetPriorityAsync(priorityValue);
                    // Stars change only when the call reports success. A false result leaves the
                    // previous rating on screen.
                    if (isDone)
                    {
                        // The value fills that many stars from the left. For example, 2 makes
                        // stars 1 and 2 filled and star 3 an outline. A value outside 0 to 3
                        // matches no case and changes nothing.
                        switch (priorityValue)
                        {
                            case 0:
                                imgStar1.SetImageResource(Resource.Drawable.star_dark_blue_outline);
                                imgStar2.SetImageResource(Resource.Drawable.star_dark_blue_outline);
                                imgStar3.SetImageResource(Resource.Drawable.star_dark_blue_outline);
                                break;
                            case 1:
                                imgStar1.SetImageResource(Resource.Drawable.star_dark_blue_fill);
                                imgStar2.SetImageResource(Resource.Drawable.star_dark_blue_outline);
                                imgStar3.SetImageResource(Resource.Drawable.star_dark_blue_outline);
                                break;
                            case 2:
                                imgStar1.SetImageResource(Resource.Drawable.star_dark_blue_fill);
                                imgStar2.SetImageResource(Resource.Drawable.star_dark_blue_fill);
                                imgStar3.SetImageResource(Resource.Drawable.star_dark_blue_outline);
                                break;
                            case 3:
                                imgStar1.SetImageResource(Resource.Drawable.star_dark_blue_fill);
                                imgStar2.SetImageResource(Resource.Drawable.star_dark_blue_fill);
                                imgStar3.SetImageResource(Resource.Drawable.star_dark_blue_fill);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the full list for whichever tab is active. It decides by which tab underline is
        /// visible, checking schedule first.
        /// </summary>
        private void TxtViewMore_Click(object sender, EventArgs e)
        {
            try
            {
                // If neither underline is visible (the schedule-mode state set in BindData hides
                // both), neither branch runs and the tap does nothing.
                if (viewScheduleActivity.Visibility == ViewStates.Visible)
                {
                    Intent intent = new Intent(_activity, typeof(LeadScheduleActivity));
                    intent.AddFlags(ActivityFlags.SingleTop);
                    intent.PutExtra("LeadDetail", _objOpportunityDetail.Id);
                    intent.PutExtra("IsOpportunity", true);
                    intent.PutExtra("WhichLead", "Opportunity");
                    intent.PutExtra("objOpportunity", JsonConvert.SerializeObject(_objOpportunityDetail));
                    _activity.StartActivity(intent);
                    Utils.EnterAnim(_activity);
                }
                else if (viewHistory.Visibility == ViewStates.Visible)
                {
                    // History branch: it sends the same extras as RltHistoryLine_Click, so both
                    // entry points open the same screen state.
                    Intent intent = new Intent(_activity, typeof(LeadHistoryActivity));
                    intent.AddFlags(ActivityFlags.SingleTop);
                    intent.PutExtra("LeadDetail", _objOpportunityDetail.Id);
                    intent.PutExtra("IsOpportunity", true);
                    intent.PutExtra("WhichLead", "Opportunity");
                    intent.PutExtra("objOpportunity", JsonConvert.SerializeObject(_objOpportunityDetail));
                    _activity.StartActivity(intent);
                    Utils.EnterAnim(_activity);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Target of each schedule adapter's ReloadData event. The null-conditional call makes this
        /// a no-op when the outer adapter has no MarkDoneLoad callback set.
        /// </summary>
        private void ReloadData()
        {
            try
            {
                _leadsOpportunityDetailAdapter.MarkDoneLoad?.Invoke();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Switches the header to history mode. It moves the accent colour and underline to the
        /// history tab and rebuilds the list from the stored messages.
        /// </summary>
        private void RltHistory_Click(object sender, EventArgs e)
        {
            try
            {
                // Recorded so that later BindData calls also render history instead of the
                // schedule.
                isSchedule = false;
                viewHistory.Visibility = ViewStates.Visible;
                viewScheduleActivity.Visibility = ViewStates.Gone;
                txtHistory.SetTextColor(Utils.TopNavBackgroundColor);
                txtScheduleActivity.SetTextColor(ContextCompat.GetColorStateList(_activity, Resource.Color.topnavbar_grey));
                // With messages present, the empty views hide and the list shows. For example,
                // five messages make View more visible (5 > 3), and three messages keep it hidden.
                if (_lstLeadMessage.Count > 0)
                {
                    lnrEmptyviewlayout.Visibility = ViewStates.Gone;
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    if (_lstLeadMessage.Count > 3)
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
                    // A new history adapter is created on each tap, so the list always reflects
                    // the current _lstLeadMessage.
                    OpportunityDetailsHistoryAdapter _mAdapter = new OpportunityDetailsHistoryAdapter(_activity, _lstLeadMessage);
                    recyclerViewLeadHistorySchedule.SetAdapter(_mAdapter);

                }
                else
                {
                    viewViewMore.Visibility = ViewStates.Gone;
                    lineViewMore.Visibility = ViewStates.Gone;
                    txtViewMore.Visibility = ViewStates.Gone;
                    lnrEmptyviewlayout.Visibility = ViewStates.Gone;
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    txtEmptyView.Text = _activity.Resources.GetString(Resource.String.no_history_found);
                    recyclerViewLeadHistorySchedule.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Called on every bind. It stores the data the handlers use, draws the schedule or history
        /// area according to isSchedule, and then fills the opportunity fields, contact rows,
        /// statistics and stars. The lists are read with Count without a null check, so both must
        /// be non-null; otherwise the exception is caught and logged and the rest of the header is
        /// not filled.
        /// </summary>
        public void BindData(OpportunityModel objOpportunityDetail, List<OpportunityMessageModel> lstLeadMessage, List<LeadScheduleModel> lstLeadSchedule)
        {
            try
            {
                // Stored first because every click handler and RltHistory_Click read these fields.
                _objOpportunityDetail = objOpportunityDetail;
                _lstLeadMessage = lstLeadMessage;
                _lstLeadSchedule = lstLeadSchedule;
                // The history line is set only when messages exist. For example, four messages and
                // no schedule items show the bottom line and hide the top line. With no messages,
                // these views keep whatever visibility they had before.
                if (_lstLeadMessage.Count > 0)
                {
                    lineHistoryLineBottom.Visibility = ViewStates.Visible;
                    rltHistoryLine.Visibility = ViewStates.Visible;
                    lineHistoryLineTop.Visibility = _lstLeadSchedule.Count > 0 ? ViewStates.Visible : ViewStates.Gone;

                }
                // Schedule mode (the default) hides both tab underlines and greys both tab labels.
                // History mode marks the history tab as active.
                if (isSchedule)
                {
                    viewHistory.Visibility = ViewStates.Gone;
                    viewScheduleActivity.Visibility = ViewStates.Gone;
                    txtHistory.SetTextColor(ContextCompat.GetColorStateList(_activity, Resource.Color.topnavbar_grey));
                    txtScheduleActivity.SetTextColor(ContextCompat.GetColorStateList(_activity, Resource.Color.topnavbar_grey));
                    // With schedule items, the tab strip and schedule header appear, the empty
                    // views and View more hide, and the schedule list shows.
                    if (_lstLeadSchedule.Count > 0)
                    {
                        lnrTabView.Visibility = ViewStates.Visible;
                        rltScheduleActivity.Visibility = ViewStates.Visible;
                        lnrEmptyviewlayout.Visibility = ViewStates.Gone;
                        lnrEmptyView.Visibility = ViewStates.Gone;
                        viewViewMore.Visibility = ViewStates.Gone;
                        lineViewMore.Visibility = ViewStates.Gone;
                        txtViewMore.Visibility = ViewStates.Gone;
                        recyclerViewLeadHistorySchedule.Visibility = ViewStates.Visible;
                        // A new schedule adapter is built per bind from the stored list and the
                        // opportunity.
                        LeadDetailsScheduleAdapter _mAdapter = new LeadDetailsScheduleAdapter(_activity, _lstLeadSchedule, _objOpportunityDetail, false);
                        recyclerViewLeadHistorySchedule.SetAdapter(_mAdapter);
                        // Each new adapter gets one subscription, so a reload request from any
                        // schedule row reaches ReloadData and then the outer adapter.
                        _mAdapter.ReloadData += ReloadData;
                    }
                    else
                    {
                        // With no schedule items, the tab strip, the schedule header and the list
                        // all hide, and the empty-view text is set to the no-schedule string.
                        rltScheduleActivity.Visibility = ViewStates.Gone;
                        viewViewMore.Visibility = ViewStates.Gone;
                        lineViewMore.Visibility = ViewStates.Gone;
                        txtViewMore.Visibility = ViewStates.Gone;
                        lnrEmptyviewlayout.Visibility = ViewStates.Gone;
                        lnrEmptyView.Visibility = ViewStates.Gone;
                        txtEmptyView.Text = _activity.Resources.GetString(Resource.String.no_schedule_found);
                        recyclerViewLeadHistorySchedule.Visibility = ViewStates.Gone;
                        lnrTabView.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    // History mode repeats the RltHistory_Click layout so a rebind after choosing
                    // history keeps the same state.
                    viewHistory.Visibility = ViewStates.Visible;
                    viewScheduleActivity.Visibility = ViewStates.Gone;
                    txtHistory.SetTextColor(Utils.TopNavBackgroundColor);
                    txtScheduleActivity.SetTextColor(ContextCompat.GetColorStateList(_activity, Resource.Color.topnavbar_grey));
                    if (_lstLeadMessage.Count > 0)
                    {
                        lnrEmptyviewlayout.Visibility = ViewStates.Gone;
                        lnrEmptyView.Visibility = ViewStates.Gone;
                        // The same rule as in RltHistory_Click: View more appears only with more
                        // than three messages.
                        if (_lstLeadMessage.Count > 3)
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
                        OpportunityDetailsHistoryAdapter _mAdapter = new OpportunityDetailsHistoryAdapter(_activity, _lstLeadMessage);
                        recyclerViewLeadHistorySchedule.SetAdapter(_mAdapter);
                        // Scrolls to the top so a rebind starts the new history list at its first
                        // entry.
                        recyclerViewLeadHistorySchedule.ScrollToPosition(0);

                    }
                    else
                    {
                        viewViewMore.Visibility = ViewStates.Gone;
                        lineViewMore.Visibility = ViewStates.Gone;
                        txtViewMore.Visibility = ViewStates.Gone;
                        // In history mode, an empty message list shows the empty-view layout with
                        // the no-history text in place of the list.
                        lnrEmptyviewlayout.Visibility = ViewStates.Visible;
                        lnrEmptyView.Visibility = ViewStates.Visible;
                        txtEmptyView.Text = _activity.Resources.GetString(Resource.String.no_history_found);
                        recyclerViewLeadHistorySchedule.Visibility = ViewStates.Gone;
                    }

                }
                // Opportunity and partner names are assigned as given, so a null value shows as
                // empty text.
                txtLeadName.Text = _objOpportunityDetail.Name;
                txtLeadPatnerName.Text = _objOpportunityDetail.PartnerName;
                // The description block and its divider show only when Description is non-empty.
                // The else branch hides them but does not clear the old text.
                if (!string.IsNullOrEmpty(_objOpportunityDetail.Description))
                {
                    lnrLeadTagDescription.Visibility = ViewStates.Visible;
                    lnrLeadDetailsDescription.Visibility = ViewStates.Visible;
                    viewDescription.Visibility = ViewStates.Visible;
                    txtDescriptionHtml.Text = _objOpportunityDetail.Description;
                }
                else
                {
                    lnrLeadTagDescription.Visibility = ViewStates.Gone;
                    lnrLeadDetailsDescription.Visibility = ViewStates.Gone;
                    viewDescription.Visibility = ViewStates.Gone;
                }
                // The first contact row is labelled with the customers string but shows
                // PartnerName. It is visible only when PartnerName is non-empty.
                txtContactName.Text = _activity.Resources.GetString(Resource.String.customers);
                txtContactNameValue.Text = _objOpportunityDetail.PartnerName;
                lnrContactName.Visibility = !string.IsNullOrEmpty(_objOpportunityDetail.PartnerName) ? ViewStates.Visible : ViewStates.Gone;
                // Each detail row follows the same rule: its text is always assigned, and the row
                // is hidden when the value is null or empty.
                lnrPhone.Visibility = !string.IsNullOrEmpty(_objOpportunityDetail.Phone) ? ViewStates.Visible : ViewStates.Gone;
                txtPhoneValue.Text = _objOpportunityDetail.Phone;

                txtEmailValue.Text = _objOpportunityDetail.EmailFrom;
                lnrEmail.Visibility = !string.IsNullOrEmpty(_objOpportunityDetail.EmailFrom) ? ViewStates.Visible : ViewStates.Gone;
                txtWebsiteValue.Text = _objOpportunityDetail.Website;
                lnrWebsite.Visibility = !string.IsNullOrEmpty(_objOpportunityDetail.Website) ? ViewStates.Visible : ViewStates.Gone;
                txtSalespersonValue.Text = _objOpportunityDetail.UserName;
                lnrSalesperson.Visibility = !string.IsNullOrEmpty(_objOpportunityDetail.UserName) ? ViewStates.Visible : ViewStates.Gone;
                txtCustomerNameValue.Text = _objOpportunityDetail.CustomerName;
                lnrCustomerName.Visibility = !string.IsNullOrEmpty(_objOpportunityDetail.CustomerName) ? ViewStates.Visible : ViewStates.Gone;
                txtAddressValue.Text = _objOpportunityDetail.Location;
                // The address row shows Location but its visibility follows Street. A non-empty
                // Location with an empty Street stays hidden, and a non-empty Street shows the row
                // even with an empty Location.
                lnrAddress.Visibility = !string.IsNullOrEmpty(_objOpportunityDetail.Street) ? ViewStates.Visible : ViewStates.Gone;
                // Website is shown a second time inside the contact-info block. This row is
                // controlled independently of the website row above.
                txtContactWesiteValue.Text = _objOpportunityDetail.Website;
                lnrContactWesite.Visibility = !string.IsNullOrEmpty(_objOpportunityDetail.Website) ? ViewStates.Visible : ViewStates.Gone;
                txtContactContactNameValue.Text = _objOpportunityDetail.ContactName;
                lnrContactContactName.Visibility = !string.IsNullOrEmpty(_objOpportunityDetail.ContactName) ? ViewStates.Visible : ViewStates.Gone;
                txtJobPositionValue.Text = _objOpportunityDetail.JobPosition;
                lnrJobPosition.Visibility = !string.IsNullOrEmpty(_objOpportunityDetail.JobPosition) ? ViewStates.Visible : ViewStates.Gone;
                txtMobilePiplineValue.Text = _objOpportunityDetail.Mobile;
                lnrMobilePipline.Visibility = !string.IsNullOrEmpty(_objOpportunityDetail.Mobile) ? ViewStates.Visible : ViewStates.Gone;
                // The counts are shown as plain numbers. The order amount gets a space and the
                // currency symbol appended, so 1500 becomes "1500" followed by the symbol.
                txtMeetingValue.Text = _objOpportunityDetail.MeetingCount.ToString();
                txtQuotationValue.Text = _objOpportunityDetail.QuotationCount.ToString();
                txOrdersValue.Text = string.Format("{0} {1}", _objOpportunityDetail.SaleAmountCount.ToString(), "₹");
                // The contact-info block and its header appear when at least one of CustomerName,
                // Street, Website, ContactName or JobPosition is non-empty. The non-short-circuit
                // | evaluates every check, which gives the same result here. For example, only
                // Website set still shows the block.
                if (!string.IsNullOrEmpty(_objOpportunityDetail.CustomerName) | !string.IsNullOrEmpty(_objOpportunityDetail.Street) | !string.IsNullOrEmpty(_objOpportunityDetail.Website) | !string.IsNullOrEmpty(_objOpportunityDetail.ContactName) | !string.IsNullOrEmpty(_objOpportunityDetail.JobPosition))
                {
                    lnrContactInfo.Visibility = ViewStates.Visible;
                    txtContactInformation.Visibility = ViewStates.Visible;
                }
                else
                {
                    lnrContactInfo.Visibility = ViewStates.Gone;
                    txtContactInformation.Visibility = ViewStates.Gone;
                }
                // Priority is a string here. "0" to "3" fill that many stars from the left, for
                // example "2" fills stars 1 and 2. Any other value, including null, matches no
                // case and leaves the star images from the previous bind.
                switch (_objOpportunityDetail.Priority)
                {
                    case "0":
                        imgStar1.SetImageResource(Resource.Drawable.star_dark_blue_outline);
                        imgStar2.SetImageResource(Resource.Drawable.star_dark_blue_outline);
                        imgStar3.SetImageResource(Resource.Drawable.star_dark_blue_outline);
                        break;
                    case "1":
                        imgStar1.SetImageResource(Resource.Drawable.star_dark_blue_fill);
                        imgStar2.SetImageResource(Resource.Drawable.star_dark_blue_outline);
                        imgStar3.SetImageResource(Resource.Drawable.star_dark_blue_outline);
                        break;
                    case "2":
                        imgStar1.SetImageResource(Resource.Drawable.star_dark_blue_fill);
                        imgStar2.SetImageResource(Resource.Drawable.star_dark_blue_fill);
                        imgStar3.SetImageResource(Resource.Drawable.star_dark_blue_outline);
                        break;
                    case "3":
                        imgStar1.SetImageResource(Resource.Drawable.star_dark_blue_fill);
                        imgStar2.SetImageResource(Resource.Drawable.star_dark_blue_fill);
                        imgStar3.SetImageResource(Resource.Drawable.star_dark_blue_fill);
                        break;
                }
                // The two name views are made focusable after all text is set.
                txtLeadName.Focusable = true;
                txtLeadPatnerName.Focusable = true;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
