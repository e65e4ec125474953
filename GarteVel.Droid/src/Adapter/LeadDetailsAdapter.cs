/*
 * Fills a RecyclerView with a single header row showing one lead's details: name, partner,
 * description, contact fields, a three-star priority, tag chips, and an embedded list of either
 * schedules or messages. The adapter holds the lead, message list and schedule list, and passes
 * them to the header holder on each bind. Right after each bind it redraws the tag chips through
 * the holder it kept. The holder wires click handlers that dial, email, open a website, open the
 * history or schedule screens, or send a new priority to LeadService and redraw the stars. A
 * reload from the embedded schedule list is passed outward through the adapter's MarkDoneLoad
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Adapter.CRM;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;
using Com.Google.Android.Flexbox;
using MaterialChipView;
using static Android.Support.V7.Widget.RecyclerView;

namespace GarteVel.Droid.Adapter
{
    /// <summary>
    /// Adapter whose item count is fixed at the header value, so only position 0 is requested and
    /// only LeadDetaisHeaderHolder is created; the message row types remain in OnBindViewHolder but
    /// sit behind that count.
    /// </summary>
    public class LeadDetailsAdapter : RecyclerView.Adapter
    {
        #region Properties

        /// <summary>
        /// Activity used as context for the header holder, the tag chip views and the nested
        /// adapters the holder creates.
        /// </summary>
        Android.App.Activity _context;
        /// <summary>
        /// Messages passed to the header; the message row branches would index it at position minus
        /// one, skipping the header slot.
        /// </summary>
        List<LeadMessageModel> _lstLeadMessage;
        /// <summary>
        /// Holder from the most recent header bind; UpdateTagView works only on it and does nothing
        /// while it is null.
        /// </summary>
        LeadDetaisHeaderHolder headerHolder;
        /// <summary>
        /// Lead being shown; its Tags list feeds UpdateTagView after every header bind.
        /// </summary>
        LeadModel _objLeaddetail;
        List<LeadScheduleModel> _lstLeadSchedule;
        /// <summary>
        /// View type of the header and also the value returned by ItemCount, so changing it changes
        /// how many rows the list reports.
        /// </summary>
        public static int View_Header = 1;
        public static int ITEM_TYPE_COMMENT = 3;
        public static int ITEM_TYPE_NOTIFICATION = 2;
        public static int ITEM_TYPE_EMAIL = 4;
        /// <summary>
        /// Set by the adapter's owner; invoked when the embedded schedule adapter raises its
        /// ReloadData event, so the owner can refetch and call UpdateItems.
        /// </summary>
        public Action MarkDoneLoad;
        /// <summary>
        /// Kept from the constructor and UpdateItems; the header holder decides its schedule or
        /// history mode from its own isSchedule field instead.
        /// </summary>
        bool _isSchedule;

        #endregion

        #region Constructor

        /// <summary>
        /// Only stores the references; no views exist until the RecyclerView asks for the header
        /// through OnCreateViewHolder and OnBindViewHolder.
        /// </summary>
        public LeadDetailsAdapter(Android.App.Activity context, List<LeadMessageModel> lstLeadMessage, LeadModel objLeaddetail, List<LeadScheduleModel> lstLeadSchedule, bool isSchedule)
        {
            this._context = context;
            this._lstLeadMessage = lstLeadMessage;
            this._objLeaddetail = objLeaddetail;
            this._lstLeadSchedule = lstLeadSchedule;
            this._isSchedule = isSchedule;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Returns View_Header, which is 1, so the RecyclerView asks for exactly one row, at
        /// position 0.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                return View_Header;
            }
        }



        /// <summary>
        /// Swaps in new data and calls NotifyDataSetChanged, which makes the RecyclerView rebind
        /// the header with these lists and redraw the tags.
        /// </summary>
        public void UpdateItems(List<LeadMessageModel> lstLeadMessage, LeadModel objLeaddetail, List<LeadScheduleModel> lstLeadSchedule, bool isSchedule)
        {
            try
            {
                _lstLeadMessage = lstLeadMessage;
                _objLeaddetail = objLeaddetail;
                _lstLeadSchedule = lstLeadSchedule;
                _isSchedule = isSchedule;
                // Inside the try, so an exception raised while notifying is logged and not
                // rethrown.
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Dispatches on the view type; for the header it binds the lead data first and then
        /// rebuilds the tag chips, so headerHolder is set before UpdateTagView reads it.
        /// </summary>
        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            try
            {
                // Gets the type from this adapter's own GetItemViewType; position 0 gives
                // View_Header, so the header branch runs.
                var itemViewType = GetItemViewType(position);

                if (itemViewType == View_Header)
                {
                    // Keeps the bound holder so UpdateTagView, including outside calls, can reach
                    // its FlexboxLayout.
                    headerHolder = holder as LeadDetaisHeaderHolder;

                    headerHolder.BindData(_objLeaddetail, _lstLeadMessage, _lstLeadSchedule);
                    // A null _objLeaddetail or Tags list throws here; the catch logs it and the
                    // header stays as BindData left it.
                    UpdateTagView(_objLeaddetail.Tags);

                }
                else if (itemViewType == ITEM_TYPE_NOTIFICATION)
                {
                    ((LeadDetaisNotificationViewHolder)holder).BindData(_lstLeadMessage[position - 1]);
                }
                else if (itemViewType == ITEM_TYPE_COMMENT)
                {
                    ((LeadDetailsAttachmentsViewHolder)holder).BindData(_lstLeadMessage[position - 1]);
                }
                else if (itemViewType == ITEM_TYPE_EMAIL)
                {
                    ((LeadDetailsEmailViewHolder)holder).BindData(_lstLeadMessage[position - 1]);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Position 0 maps to View_Header, which is 1; any other position is returned unchanged as
        /// its own type, so position 2 would give ITEM_TYPE_NOTIFICATION and position 3
        /// ITEM_TYPE_COMMENT.
        /// </summary>
        public override int GetItemViewType(int position)
        {

            if (position == 0)
            {
                return View_Header;
            }
            // Reached only for positions above 0, which the item count of 1 does not produce.
            return position;

        }

        /// <summary>
        /// Inflates lead_details_header without attaching it to the parent, because the
        /// RecyclerView attaches the row itself; the holder gets the activity and this adapter so
        /// it can start screens and raise MarkDoneLoad.
        /// </summary>
        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == View_Header)
            {
                var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.lead_details_header, parent, false);
                return new LeadDetaisHeaderHolder(itemView, _context, this);
            }
            // No holder is built for any view type other than the header.
            return null;
        }

        #endregion

        #region Header Holder
        /// <summary>
        /// Holder for the header row: the constructor finds views, sets fonts and colours and wires
        /// click handlers once, and BindData fills them for the current lead and picks the schedule
        /// or history list.
        /// </summary>
        public class LeadDetaisHeaderHolder : ViewHolder
        {
            #region Properties

            /// <summary>
            /// Activity used for fonts, colour lookups, string resources and starting the history
            /// and schedule screens.
            /// </summary>
            Android.App.Activity _activity;
            /// <summary>
            /// Set by BindData; read by RltHistory_Click to choose between the message list and the
            /// empty view.
            /// </summary>
            List<LeadMessageModel> _lstLeadMessage;
            List<LeadScheduleModel> _lstLeadSchedule;
            /// <summary>
            /// Set by BindData; every click handler reads it, so a click before the first bind
            /// throws and is logged by that handler's catch.
            /// </summary>
            LeadModel _objLeaddetail;
            /// <summary>
            /// Owning adapter, used only to reach its MarkDoneLoad callback from ReloadData.
            /// </summary>
            LeadDetailsAdapter _leadDetailsAdapter;

            public TextView txtLeadName { get; set; }

            public TextView txtLeadPatnerName { get; set; }
            public LinearLayout lnrLeadTagDescription { get; set; }
            public LinearLayout lnrLeadDetailsDescription { get; set; }
            public TextView txtDescriptionHtml { get; set; }
            public TextView txtContactNameValue { get; set; }

            public TextView txtPhoneValue { get; set; }
            public TextView txtEmailValue { get; set; }
            public TextView txtMobileValue { get; set; }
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
            public LinearLayout lnrMobile { get; set; }
            public LinearLayout lnrWebsite { get; set; }
            public LinearLayout lnrSalesperson { get; set; }
            public LinearLayout lnrLocation { get; set; }
            public View viewDescription { get; set; }
            public View lineHistoryLineTop { get; set; }
            public View lineHistoryLineBottom { get; set; }
            public RelativeLayout rltHistoryLine { get; set; }

            public View viewTags { get; set; }

            public LinearLayout lnrTabView { get; set; }
            /// <summary>
            /// Starts true, so BindData shows the schedule list; RltHistory_Click sets it false,
            /// and later binds of this holder then take the history branch.
            /// </summary>
            private Boolean isSchedule = true;
            #endregion
            #region Constructor
            /// <summary>
            /// Finds all header views, styles them and attaches handlers; everything runs in one
            /// try, so a missing view id stops the remaining setup and the exception is only
            /// logged.
            /// </summary>
            public LeadDetaisHeaderHolder(View v, Android.App.Activity activity, LeadDetailsAdapter leadDetailsAdapter) : base(v)
            {

                try
                {
                    _activity = activity;
                    _leadDetailsAdapter = leadDetailsAdapter;


                    txtLeadName = v.FindViewById<TextView>(Resource.Id.txtLeadName);

                    txtLeadPatnerName = v.FindViewById<TextView>(Resource.Id.txtLeadPatnerName);
                    lnrLeadTagDescription = v.FindViewById<LinearLayout>(Resource.Id.lnrLeadTagDescription);
                    lnrLeadDetailsDescription = v.FindViewById<LinearLayout>(Resource.Id.lnrLeadDetailsDescription);
                    TextView txtdescriptionheader = v.FindViewById<TextView>(Resource.Id.txtdescriptionheader);
                    txtDescriptionHtml = v.FindViewById<TextView>(Resource.Id.txtDescriptionHtml);
                    flexLayout = v.FindViewById<FlexboxLayout>(Resource.Id.flexLayout);
                    TextView txtContactNametitle = v.FindViewById<TextView>(Resource.Id.txtContactNametitle);
                    txtContactNameValue = v.FindViewById<TextView>(Resource.Id.txtContactNameValue);
                    TextView txtPhonetitle = v.FindViewById<TextView>(Resource.Id.txtPhonetitle);
                    txtPhoneValue = v.FindViewById<TextView>(Resource.Id.txtPhoneValue);
                    TextView txtEmailtitle = v.FindViewById<TextView>(Resource.Id.txtEmailtitle);
                    txtEmailValue = v.FindViewById<TextView>(Resource.Id.txtEmailValue);
                    TextView txtMobiletitle = v.FindViewById<TextView>(Resource.Id.txtMobiletitle);
                    txtMobileValue = v.FindViewById<TextView>(Resource.Id.txtMobileValue);
                    TextView txtWebsitetitle = v.FindViewById<TextView>(Resource.Id.txtWebsitetitle);
                    txtWebsiteValue = v.FindViewById<TextView>(Resource.Id.txtWebsiteValue);
                    TextView txtSalespersontitle = v.FindViewById<TextView>(Resource.Id.txtSalespersontitle);
                    txtSalespersonValue = v.FindViewById<TextView>(Resource.Id.txtSalespersonValue);
                    TextView txtLocationtitle = v.FindViewById<TextView>(Resource.Id.txtLocationtitle);
                    txtLocationValue = v.FindViewById<TextView>(Resource.Id.txtLocationValue);
                    TextView txtLeadActivityTitle = v.FindViewById<TextView>(Resource.Id.txtLeadActivityTitle);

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
                    // The nested list gets a vertical LinearLayoutManager once here; BindData and
                    // RltHistory_Click later only swap its adapter.
                    recyclerViewLeadHistorySchedule.SetLayoutManager(new LinearLayoutManager(activity));

                    lnrEmptyviewlayout = v.FindViewById<LinearLayout>(Resource.Id.lnrEmptyviewlayout);
                    lnrEmptyView = v.FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                    txtViewMore = v.FindViewById<TextView>(Resource.Id.txtViewMore);
                    viewViewMore = v.FindViewById<View>(Resource.Id.viewViewMore);
                    lineViewMore = v.FindViewById<View>(Resource.Id.lineViewMore);
                    txtEmptyView = v.FindViewById<TextView>(Resource.Id.txtEmptyView);
                    TextView txtTEXT = v.FindViewById<TextView>(Resource.Id.txtTEXT);


                    lnrContactName = v.FindViewById<LinearLayout>(Resource.Id.lnrContactName);
                    lnrPhone = v.FindViewById<LinearLayout>(Resource.Id.lnrPhone);
                    lnrEmail = v.FindViewById<LinearLayout>(Resource.Id.lnrEmail);
                    lnrMobile = v.FindViewById<LinearLayout>(Resource.Id.lnrMobile);
                    lnrWebsite = v.FindViewById<LinearLayout>(Resource.Id.lnrWebsite);
                    lnrSalesperson = v.FindViewById<LinearLayout>(Resource.Id.lnrSalesperson);
                    lnrLocation = v.FindViewById<LinearLayout>(Resource.Id.lnrLocation);
                    viewDescription = v.FindViewById<View>(Resource.Id.viewDescription);
                    lineHistoryLineTop = v.FindViewById<View>(Resource.Id.lineHistoryLineTop);
                    lineHistoryLineBottom = v.FindViewById<View>(Resource.Id.lineHistoryLineBottom);
                    rltHistoryLine = v.FindViewById<RelativeLayout>(Resource.Id.rltHistoryLine);
                    TextView txtactivityHeader = v.FindViewById<TextView>(Resource.Id.txtactivityHeader);
                    viewTags = v.FindViewById<View>(Resource.Id.viewTags);
                    lnrTabView = v.FindViewById<LinearLayout>(Resource.Id.lnrTabView);
                    TextView txtcurrency = v.FindViewById<TextView>(Resource.Id.txtcurrency);



                    // Titles and labels use Roboto Regular and values use Roboto Medium; the
                    // lookup view variables exist only to receive these fonts.
                    txtLeadName.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtLeadPatnerName.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtdescriptionheader.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtDescriptionHtml.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtContactNametitle.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtContactNameValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtPhonetitle.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtPhoneValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtEmailtitle.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtEmailValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtMobiletitle.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtMobileValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtWebsitetitle.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtWebsiteValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtSalespersontitle.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtSalespersonValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtLocationtitle.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtLocationValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtLeadActivityTitle.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtHistory.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtScheduleActivity.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtViewMore.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtEmptyView.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtactivityHeader.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtcurrency.SetTypeface(FontFactory.GetRobotoBold(activity), TypefaceStyle.Normal);

                    // Tints the empty-state image with the app's top bar colour, the same colour
                    // used below for the location text, the "view more" link and the tab
                    // indicators.
                    ImageView imgNotItemBackground = v.FindViewById<ImageView>(Resource.Id.imgNotItemBackground);
                    imgNotItemBackground.SetColorFilter(Utils.TopNavBackgroundColor);

                    // Hidden at creation; nothing in this holder makes it visible again.
                    txtTEXT.Visibility = ViewStates.Gone;

                    txtLocationValue.SetTextColor(Utils.TopNavBackgroundColor);
                    txtViewMore.SetTextColor(Utils.TopNavBackgroundColor);
                    viewHistory.SetBackgroundColor(Utils.TopNavBackgroundColor);
                    viewScheduleActivity.SetBackgroundColor(Utils.TopNavBackgroundColor);

                    // The "view more" link and its separators start hidden; only the history
                    // branch, with more than three messages, shows them.
                    txtViewMore.Visibility = ViewStates.Gone;
                    viewViewMore.Visibility = ViewStates.Gone;
                    lineViewMore.Visibility = ViewStates.Gone;

                    // The history tab starts hidden and BindData does not change it, so its click
                    // handler only runs if other code shows the tab.
                    rltHistory.Visibility = ViewStates.Gone;
                    // Fixed rupee sign; it does not depend on any value from the lead.
                    txtcurrency.Text = "₹";
                    // Removing before adding keeps exactly one subscription per handler, so a
                    // click never runs the same handler twice.
                    rltHistory.Click -= RltHistory_Click;
                    rltHistory.Click += RltHistory_Click;
                    txtViewMore.Click -= TxtViewMore_Click;
                    txtViewMore.Click += TxtViewMore_Click;
                    // Each star sends its own fixed priority through PriorityApi: the first star
                    // 1, the second 2, the third 3.
                    imgStar1.Click -= ImageStar1_Click; imgStar2.Click -= ImageStar2_Click; imgStar3.Click -= ImageStar3_Click;
                    imgStar1.Click += ImageStar1_Click; imgStar2.Click += ImageStar2_Click; imgStar3.Click += ImageStar3_Click;
                    lnrPhone.Click -= LnrPhone_Click;
                    lnrPhone.Click += LnrPhone_Click;
                    lnrEmail.Click -= LnrEmail_Click;
                    lnrEmail.Click += LnrEmail_Click;
                    lnrMobile.Click -= LnrMobile_Click;
                    lnrMobile.Click += LnrMobile_Click;
                    lnrWebsite.Click -= LnrWebsite_Click;
                    lnrWebsite.Click += LnrWebsite_Click;
                    rltHistoryLine.Click -= RltHistoryLine_Click;
                    rltHistoryLine.Click += RltHistoryLine_Click;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            #endregion

            #region Events

            /// <summary>
            /// Dials the lead's mobile number, which is different from the phone number that
            /// LnrPhone_Click uses.
            /// </summary>
            private void LnrMobile_Click(object sender, EventArgs e)
            {
                try
                {
                    Utils.DialPhone(_activity, _objLeaddetail.MobileNumber);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
            /// <summary>
            /// Opens LeadHistoryActivity for this lead, passing only its Id under the "LeadDetail"
            /// extra.
            /// </summary>
            private void RltHistoryLine_Click(object sender, EventArgs e)
            {
                try
                {
                    Intent intent = new Intent(_activity, typeof(LeadHistoryActivity));
                    // SingleTop reuses the activity if it is already on top of the task instead of
                    // stacking a second copy.
                    intent.AddFlags(ActivityFlags.SingleTop);
                    intent.PutExtra("LeadDetail", _objLeaddetail.Id);
                    _activity.StartActivity(intent);
                    Utils.EnterAnim(_activity);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
            /// <summary>
            /// Passes the website string as stored on the lead; the row is visible only when that
            /// string is non-empty.
            /// </summary>
            private void LnrWebsite_Click(object sender, EventArgs e)
            {
                try
                {
                    Utils.OpenWebsite(_activity, _objLeaddetail.Website);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
            /// <summary>
            /// Starts mail to the lead's Email field through Utils.SendEmail.
            /// </summary>
            private void LnrEmail_Click(object sender, EventArgs e)
            {
                try
                {
                    Utils.SendEmail(_activity, _objLeaddetail.Email);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
            /// <summary>
            /// Uses PhoneNumber, the field behind the phone row, while the mobile row uses
            /// MobileNumber.
            /// </summary>
            private void LnrPhone_Click(object sender, EventArgs e)
            {
                try
                {
                    Utils.DialPhone(_activity, _objLeaddetail.PhoneNumber);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
            /// <summary>
            /// The star click handlers differ only in the priority they send; all of the request
            /// and redraw work is in PriorityApi.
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
            /// Sends the priority to the server and redraws the stars only when the call reports
            /// success, so the stars show the server-accepted value; the lead's Priority string is
            /// not changed here, and a later BindData draws the stars from the model again.
            /// </summary>
            private async void PriorityApi(int priorityValue)
            {
                try
                {
                    // With no network the method returns without showing the loader or sending
                    // anything, so the stars keep their previous state.
                    if (Utils.IsNetworkAvailable)
                    {
                        LoadingIndicator.Instance.Show("Loading...");
                        using (LeadService objLeadService = new LeadService())
                        {
                            // The await returns to the UI thread, so the star images can be
                            // changed directly afterwards.
                            ServiceResult<Boolean> objresult = await objLeadService.SetLeadPriority(_objLeaddetail.Id, priorityValue);
                            // Dismissed as soon as the call completes, before the result is
                            // checked, so the loader also closes on a null or failed result.
                            LoadingIndicator.Instance.Dismiss();
                            // A null result or a non-success status leaves the stars untouched,
                            // with no message to the user.
                            if (objresult != null)
                            {
                                if (objresult.Status == StatusType.Success)
                                {
                                    // Filled stars equal the priority: 2 fills the first two and
                                    // leaves the third outlined; 0 clears all three, although the
                                    // star handlers only send 1, 2 or 3.
                                    if (priorityValue == 0)
                                    {
                                        imgStar1.SetImageResource(Resource.Mipmap.ic_star_outlined);
                                        imgStar2.SetImageResource(Resource.Mipmap.ic_star_outlined);
                                        imgStar3.SetImageResource(Resource.Mipmap.ic_star_outlined);
                                    }
                                    else if (priorityValue == 1)
                                    {
                                        imgStar1.SetImageResource(Resource.Mipmap.ic_star_filled);
                                        imgStar2.SetImageResource(Resource.Mipmap.ic_star_outlined);
                                        imgStar3.SetImageResource(Resource.Mipmap.ic_star_outlined);
                                    }
                                    else if (priorityValue == 2)
                                    {
                                        imgStar1.SetImageResource(Resource.Mipmap.ic_star_filled);
                                        imgStar2.SetImageResource(Resource.Mipmap.ic_star_filled);
                                        imgStar3.SetImageResource(Resource.Mipmap.ic_star_outlined);
                                    }
                                    else if (priorityValue == 3)
                                    {
                                        imgStar1.SetImageResource(Resource.Mipmap.ic_star_filled);
                                        imgStar2.SetImageResource(Resource.Mipmap.ic_star_filled);
                                        imgStar3.SetImageResource(Resource.Mipmap.ic_star_filled);
                                    }
                                }
                            }
                        }


                    }
                }
                catch (Exception ex)
                {
                    // Closes the loader on failure as well, because a throw from the service call
                    // skips the dismiss that follows the await.
                    LoadingIndicator.Instance.Dismiss();
                    ex.LogException();
                }
            }

            /// <summary>
            /// Chooses the target screen by which tab indicator is visible; in schedule mode
            /// BindData hides both indicators, so neither branch runs and the click does nothing.
            /// </summary>
            private void TxtViewMore_Click(object sender, EventArgs e)
            {
                try
                {

                    // Schedule takes precedence when both indicators happen to be visible; each
                    // branch passes the lead Id as "LeadDetail".
                    if (viewScheduleActivity.Visibility == ViewStates.Visible)
                    {
                        Intent intent = new Intent(_activity, typeof(LeadScheduleActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("LeadDetail", _objLeaddetail.Id);
                        _activity.StartActivity(intent);
                        Utils.EnterAnim(_activity);

                    }
                    else if (viewHistory.Visibility == ViewStates.Visible)
                    {
                        Intent intent = new Intent(_activity, typeof(LeadHistoryActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("LeadDetail", _objLeaddetail.Id);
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
            /// Subscribed to the nested schedule adapter's ReloadData event; it forwards the reload
            /// to whoever set MarkDoneLoad on the outer adapter.
            /// </summary>
            void ReloadData()
            {
                try
                {
                    // The null-conditional call skips the callback when no owner has set
                    // MarkDoneLoad.
                    _leadDetailsAdapter.MarkDoneLoad?.Invoke();

                }
                catch (Exception ex)
                {
                    ex.LogException();
                }

            }
            /// <summary>
            /// Switches the header to history mode: it marks the history tab active, shows the
            /// messages or an empty message, and sets isSchedule false so later binds of this
            /// holder stay in history mode.
            /// </summary>
            private void RltHistory_Click(object sender, EventArgs e)
            {
                try
                {

                    // Set before the views change, so the next BindData also takes the history
                    // branch.
                    isSchedule = false;

                    viewHistory.Visibility = ViewStates.Visible;
                    viewScheduleActivity.Visibility = ViewStates.Gone;
                    txtHistory.SetTextColor(Utils.TopNavBackgroundColor);
                    // The inactive tab label gets the grey black_48 colour; the active one gets
                    // the top bar colour.
                    txtScheduleActivity.SetTextColor(ContextCompat.GetColorStateList(_activity, Resource.Color.black_48));

                    // Uses the message list from the last BindData; at least one message shows the
                    // list and hides the empty view.
                    if (_lstLeadMessage.Count > 0)
                    {
                        lnrEmptyviewlayout.Visibility = ViewStates.Gone;
                        lnrEmptyView.Visibility = ViewStates.Gone;
                        // The embedded list is followed by a "view more" link only above three
                        // messages: 4 messages show it, 3 do not.
                        if (_lstLeadMessage.Count > 3)
                        {
                            viewViewMore.Visibility = ViewStates.Visible;
                            lineViewMore.Visibility = ViewStates.Visible;
                            txtViewMore.Visibility = ViewStates.Visible;
                            txtViewMore.Text = _activity.Resources.GetString(Resource.String.txt_view_more);
                        }
                        else
                        {
                            viewViewMore.Visibility = ViewStates.Gone;
                            lineViewMore.Visibility = ViewStates.Gone;
                            txtViewMore.Visibility = ViewStates.Gone;
                        }
                        recyclerViewLeadHistorySchedule.Visibility = ViewStates.Visible;
                        // A new history adapter is created on each click and replaces whatever
                        // adapter the nested list had.
                        GarteVel.Droid.Adapter.CRM.LeadDetailsHistoryAdapter LeadDetailsHistoryAdapter = new CRM.LeadDetailsHistoryAdapter(_activity, _lstLeadMessage);
                        recyclerViewLeadHistorySchedule.SetAdapter(LeadDetailsHistoryAdapter);
                    }
                    else
                    {
                        viewViewMore.Visibility = ViewStates.Gone;
                        lineViewMore.Visibility = ViewStates.Gone;
                        txtViewMore.Visibility = ViewStates.Gone;
                        lnrEmptyviewlayout.Visibility = ViewStates.Visible;
                        lnrEmptyView.Visibility = ViewStates.Visible;
                        txtEmptyView.Text = _activity.Resources.GetString(Resource.String.lbl_lead_message_empty);
                        recyclerViewLeadHistorySchedule.Visibility = ViewStates.Gone;
                    }

                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Stores the data for the click handlers and then sets the header in a fixed order:
            /// the history line, the schedule or history list, the text fields, and the stars; tags
            /// are drawn afterwards by the outer adapter's UpdateTagView.
            /// </summary>
            public void BindData(LeadModel objLeaddetail, List<LeadMessageModel> lstLeadMessage, List<LeadScheduleModel> lstLeadSchedule)
            {
                try
                {
                    _objLeaddetail = objLeaddetail;
                    _lstLeadMessage = lstLeadMessage;
                    _lstLeadSchedule = lstLeadSchedule;


                    // The history line row shows only when messages exist; its top line also needs
                    // at least one schedule, so 2 messages and 0 schedules show the row with only
                    // the bottom line.
                    if (lstLeadMessage.Count > 0)
                    {
                        lineHistoryLineBottom.Visibility = ViewStates.Visible;
                        rltHistoryLine.Visibility = ViewStates.Visible;
                        // A null schedule list throws here; the catch logs it and the rest of the
                        // header stays as it was before this bind.
                        lineHistoryLineTop.Visibility = lstLeadSchedule.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
                    }
                    else
                    {
                        lineHistoryLineTop.Visibility = ViewStates.Gone;
                        lineHistoryLineBottom.Visibility = ViewStates.Gone;
                        rltHistoryLine.Visibility = ViewStates.Gone;
                    }

                    // In schedule mode neither tab is highlighted: both indicators are hidden and
                    // both labels are grey.
                    if (isSchedule)
                    {
                        viewHistory.Visibility = ViewStates.Gone;
                        viewScheduleActivity.Visibility = ViewStates.Gone;
                        txtHistory.SetTextColor(ContextCompat.GetColorStateList(_activity, Resource.Color.black_48));
                        txtScheduleActivity.SetTextColor(ContextCompat.GetColorStateList(_activity, Resource.Color.black_48));
                        // Adds left alignment to the schedule label within its RelativeLayout; the
                        // rule is added on every bind to the same params object.
                        var lparm = (RelativeLayout.LayoutParams)txtScheduleActivity.LayoutParameters;
                        lparm.AddRule(LayoutRules.AlignParentLeft);
                        txtScheduleActivity.LayoutParameters = lparm;
                        // With schedules present the tab strip and list are shown and "view more"
                        // is hidden whatever the count; with none, the whole tab strip and list
                        // are hidden.
                        if (lstLeadSchedule.Count > 0)
                        {
                            lnrTabView.Visibility = ViewStates.Visible;
                            lnrEmptyviewlayout.Visibility = ViewStates.Gone;
                            lnrEmptyView.Visibility = ViewStates.Gone;
                            rltScheduleActivity.Visibility = ViewStates.Visible;
                            viewViewMore.Visibility = ViewStates.Gone;
                            lineViewMore.Visibility = ViewStates.Gone;
                            txtViewMore.Visibility = ViewStates.Gone;
                            recyclerViewLeadHistorySchedule.Visibility = ViewStates.Visible;
                            // The fourth argument is false; the adapter gets the full schedule
                            // list together with the lead.
                            GarteVel.Droid.Adapter.CRM.LeadDetailsScheduleAdapter LeadDetailsScheduleAdapter = new CRM.LeadDetailsScheduleAdapter(_activity, lstLeadSchedule, objLeaddetail, false);

                            recyclerViewLeadHistorySchedule.SetAdapter(LeadDetailsScheduleAdapter);
                            // Connects the nested adapter's reload request to ReloadData, which
                            // forwards it to the outer adapter's MarkDoneLoad.
                            LeadDetailsScheduleAdapter.ReloadData += ReloadData;
                        }
                        else
                        {
                            rltScheduleActivity.Visibility = ViewStates.Gone;
                            viewViewMore.Visibility = ViewStates.Gone;
                            lineViewMore.Visibility = ViewStates.Gone;
                            txtViewMore.Visibility = ViewStates.Gone;
                            lnrEmptyviewlayout.Visibility = ViewStates.Gone;
                            lnrEmptyView.Visibility = ViewStates.Gone;
                            // The empty text is set, but the empty view stays hidden in this
                            // branch, so a lead with no schedules shows no activity section.
                            txtEmptyView.Text = _activity.Resources.GetString(Resource.String.lbl_lead_schedule_empty);
                            recyclerViewLeadHistorySchedule.Visibility = ViewStates.Gone;
                            lnrTabView.Visibility = ViewStates.Gone;
                        }

                    }
                    else
                    {
                        // History mode: the history tab is highlighted in the top bar colour and
                        // the schedule tab stays grey.
                        viewHistory.Visibility = ViewStates.Visible;
                        viewScheduleActivity.Visibility = ViewStates.Gone;
                        txtHistory.SetTextColor(Utils.TopNavBackgroundColor);
                        txtScheduleActivity.SetTextColor(ContextCompat.GetColorStateList(_activity, Resource.Color.black_48));


                        if (lstLeadMessage.Count > 0)
                        {
                            lnrEmptyviewlayout.Visibility = ViewStates.Gone;
                            lnrEmptyView.Visibility = ViewStates.Gone;
                            // The same threshold as RltHistory_Click: above three messages the
                            // "view more" link to the full history screen is shown.
                            if (lstLeadMessage.Count > 3)
                            {
                                viewViewMore.Visibility = ViewStates.Visible;
                                lineViewMore.Visibility = ViewStates.Visible;
                                txtViewMore.Visibility = ViewStates.Visible;
                                txtViewMore.Text = _activity.Resources.GetString(Resource.String.txt_view_more);
                            }
                            else
                            {
                                viewViewMore.Visibility = ViewStates.Gone;
                                lineViewMore.Visibility = ViewStates.Gone;
                                txtViewMore.Visibility = ViewStates.Gone;
                            }
                            recyclerViewLeadHistorySchedule.Visibility = ViewStates.Visible;
                            // Each bind creates a fresh history adapter for the new message list
                            // rather than updating the old one.
                            GarteVel.Droid.Adapter.CRM.LeadDetailsHistoryAdapter LeadDetailsHistoryAdapter = new CRM.LeadDetailsHistoryAdapter(_activity, lstLeadMessage);
                            recyclerViewLeadHistorySchedule.SetAdapter(LeadDetailsHistoryAdapter);
                            // Goes back to the first message after the adapter is swapped, so a
                            // rebind does not keep the old scroll offset.
                            recyclerViewLeadHistorySchedule.ScrollToPosition(0);

                        }
                        else
                        {
                            viewViewMore.Visibility = ViewStates.Gone;
                            lineViewMore.Visibility = ViewStates.Gone;
                            txtViewMore.Visibility = ViewStates.Gone;
                            lnrEmptyviewlayout.Visibility = ViewStates.Visible;
                            lnrEmptyView.Visibility = ViewStates.Visible;
                            txtEmptyView.Text = _activity.Resources.GetString(Resource.String.lbl_lead_message_empty);
                            recyclerViewLeadHistorySchedule.Visibility = ViewStates.Gone;

                        }
                    }


                    // Name and partner are set without an empty check, so their views stay visible
                    // even when the values are empty.
                    txtLeadName.Text = objLeaddetail.Name;

                    txtLeadPatnerName.Text = objLeaddetail.PartnerName;


                    // An empty or null description hides the description block, its label row and
                    // its divider together.
                    if (!string.IsNullOrEmpty(objLeaddetail.Description))
                    {
                        lnrLeadTagDescription.Visibility = ViewStates.Visible;
                        lnrLeadDetailsDescription.Visibility = ViewStates.Visible;
                        viewDescription.Visibility = ViewStates.Visible;
                        txtDescriptionHtml.Text = objLeaddetail.Description;
                    }
                    else
                    {
                        lnrLeadTagDescription.Visibility = ViewStates.Gone;
                        lnrLeadDetailsDescription.Visibility = ViewStates.Gone;
                        viewDescription.Visibility = ViewStates.Gone;
                    }

                    // Builds the contact line from whichever parts exist: ContactName "X" and
                    // TitleName "Y" give "X Y", only one of them gives that one alone, and neither
                    // hides the row.
                    if (!string.IsNullOrEmpty(objLeaddetail.ContactName) && !string.IsNullOrEmpty(objLeaddetail.TitleName))
                    {
                        // The name comes first and the title second, joined by one space.
                        txtContactNameValue.Text = objLeaddetail.ContactName + " " + objLeaddetail.TitleName;
                        lnrContactName.Visibility = ViewStates.Visible;
                    }
                    else if (!string.IsNullOrEmpty(objLeaddetail.ContactName))
                    {
                        txtContactNameValue.Text = objLeaddetail.ContactName;
                        lnrContactName.Visibility = ViewStates.Visible;
                    }
                    else if (!string.IsNullOrEmpty(objLeaddetail.TitleName))
                    {
                        txtContactNameValue.Text = objLeaddetail.TitleName;
                        lnrContactName.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        lnrContactName.Visibility = ViewStates.Gone;
                    }

                    // Each contact row is shown only for a non-empty value, and its text is set
                    // either way, so a hidden row may hold an empty or null string.
                    lnrPhone.Visibility = (!string.IsNullOrEmpty(objLeaddetail.PhoneNumber)) ? ViewStates.Visible : ViewStates.Gone;
                    txtPhoneValue.Text = objLeaddetail.PhoneNumber;

                    txtEmailValue.Text = objLeaddetail.Email;
                    lnrEmail.Visibility = (!string.IsNullOrEmpty(objLeaddetail.Email)) ? ViewStates.Visible : ViewStates.Gone;
                    txtMobileValue.Text = objLeaddetail.MobileNumber;
                    lnrMobile.Visibility = (!string.IsNullOrEmpty(objLeaddetail.MobileNumber)) ? ViewStates.Visible : ViewStates.Gone;
                    txtWebsiteValue.Text = objLeaddetail.Website;
                    lnrWebsite.Visibility = (!string.IsNullOrEmpty(objLeaddetail.Website)) ? ViewStates.Visible : ViewStates.Gone;
                    txtSalespersonValue.Text = objLeaddetail.SalePersonName;
                    lnrSalesperson.Visibility = (!string.IsNullOrEmpty(objLeaddetail.SalePersonName)) ? ViewStates.Visible : ViewStates.Gone;
                    txtLocationValue.Text = objLeaddetail.Location;
                    lnrLocation.Visibility = (!string.IsNullOrEmpty(objLeaddetail.Location)) ? ViewStates.Visible : ViewStates.Gone;

                    #region Priority Value

                    // Priority is a string here; only "0" to "3" change the stars, and any other
                    // value keeps the images left from the previous bind of this holder.
                    if (objLeaddetail.Priority == "0")
                    {
                        imgStar1.SetImageResource(Resource.Mipmap.ic_star_outlined);
                        imgStar2.SetImageResource(Resource.Mipmap.ic_star_outlined);
                        imgStar3.SetImageResource(Resource.Mipmap.ic_star_outlined);
                    }
                    else if (objLeaddetail.Priority == "1")
                    {
                        imgStar1.SetImageResource(Resource.Mipmap.ic_star_filled);
                        imgStar2.SetImageResource(Resource.Mipmap.ic_star_outlined);
                        imgStar3.SetImageResource(Resource.Mipmap.ic_star_outlined);
                    }
                    else if (objLeaddetail.Priority == "2")
                    {
                        imgStar1.SetImageResource(Resource.Mipmap.ic_star_filled);
                        imgStar2.SetImageResource(Resource.Mipmap.ic_star_filled);
                        imgStar3.SetImageResource(Resource.Mipmap.ic_star_outlined);
                    }
                    else if (objLeaddetail.Priority == "3")
                    {
                        imgStar1.SetImageResource(Resource.Mipmap.ic_star_filled);
                        imgStar2.SetImageResource(Resource.Mipmap.ic_star_filled);
                        imgStar3.SetImageResource(Resource.Mipmap.ic_star_filled);
                    }

                    #endregion


                    // Makes the name and partner text views focusable after every bind;
                    // UpdateTagView sets the name again after rebuilding the tags.
                    txtLeadName.Focusable = true;
                    txtLeadPatnerName.Focusable = true;
                }

                catch (Exception ex)
                {
                    ex.LogException();
                }

            }


            #endregion

        }
        #endregion

        /// <summary>
        /// Rebuilds the tag chips of the last bound header from the given list; OnBindViewHolder
        /// calls it after BindData, and outside callers can call it to refresh the tags alone.
        /// </summary>
        public void UpdateTagView(List<LeadTagModel> lstTags)
        {
            try
            {

                // With no header bound yet, the method returns here and also skips the focus line
                // after the catch.
                if (headerHolder == null)
                    return;

                // Clears existing chips first, so a rebind or repeated call does not add duplicate
                // tags.
                headerHolder.flexLayout.RemoveAllViews();

                // An empty list hides both the chip area and the tag divider; a null list throws
                // and is logged by the catch.
                if (lstTags.Count > 0)
                {
                    headerHolder.flexLayout.Visibility = ViewStates.Visible;
                    headerHolder.viewTags.Visibility = ViewStates.Visible;
                    foreach (var tag in lstTags)
                    {
                        // Each chip sits inside its own RelativeLayout so the padding spaces chips
                        // apart inside the FlexboxLayout.
                        var tagView = new RelativeLayout(_context);
                        RelativeLayout.LayoutParams tagParm = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        tagView.LayoutParameters = tagParm;
                        // Converts 5 dp to pixels on each side through Utils.DpToPixels, so the
                        // spacing looks the same at every screen density.
                        tagView.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                        var tagChip = new Chip(_context);
                        RelativeLayout.LayoutParams chiparm = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        tagChip.LayoutParameters = chiparm;
                        tagChip.ChipText = tag.Name;
                        tagChip.TextColor = Color.White.ToArgb();
                        // Color.ParseColor throws on a colour string it cannot parse; the catch
                        // then logs it, and chips already added stay while the remaining tags are
                        // not drawn.
                        tagChip.BackgroundColor = Color.ParseColor(tag.Color).ToArgb();
                        tagChip.StrokeSize = 1;
                        // Stores the tag Id on the chip so code that receives the chip view can
                        // tell which tag it represents.
                        tagChip.Tag = tag.Id;
                        tagView.AddView(tagChip);

                        // The FlexboxLayout wraps the chips onto new lines when they exceed the
                        // header width.
                        headerHolder.flexLayout.AddView(tagView);
                    }
                }
                else
                {
                    // Hides the whole tag area instead of leaving an empty FlexboxLayout and
                    // divider on screen.
                    headerHolder.flexLayout.Visibility = ViewStates.Gone;
                    headerHolder.viewTags.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // Runs after the try, whether it succeeded or logged an error, but only when
            // headerHolder was non-null.
            headerHolder.txtLeadName.Focusable = true;




        }


    }
}
