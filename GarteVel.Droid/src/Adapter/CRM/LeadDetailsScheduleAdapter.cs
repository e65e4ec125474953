/*
 * Shows the scheduled activities of one CRM record (a lead, opportunity, quotation or invoice) as
 * RecyclerView rows and handles each row's actions. The adapter owns the schedule list. Each
 * holder built in OnCreateViewHolder keeps a link back to the adapter, and every button click
 * re-reads the adapter's current list and uses the position that OnBindViewHolder stored in the
 * button's Tag. Cancel asks for confirmation, calls the lead service and then removes the row
 * locally; mark-done opens a feedback dialog and posts the text; edit starts ScheduleActivity;
 * tapping the row opens a read-only detail dialog. After a successful cancel or feedback the owner
 * is told through ReloadData.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;
using System;
using System.Collections.Generic;
using System.Text;

namespace GarteVel.Droid.Adapter.CRM
{
    public class LeadDetailsScheduleAdapter : RecyclerView.Adapter
    {
        private Android.App.Activity _context;
        private List<LeadScheduleModel> _lstLeadSchedule;
        private LeadModel _objLeadDetail;
        private OpportunityModel _objOpportunityDetail;
        private QuotationModel _objQuotationDetail;
        private InvoiceModel _objInvoiceDetail;
        /// <summary>
        /// When true, ItemCount caps the visible rows at three.
        /// </summary>
        private bool _isLeadDetail;
        /// <summary>
        /// Optional callback raised after a schedule is cancelled or marked done successfully;
        /// every call uses the null-conditional operator, so it may stay unset.
        /// </summary>
        public Action ReloadData;

        /// <summary>
        /// Each of the four overloads stores exactly one detail model and leaves the other three
        /// null. The holders later pick the record id by testing opportunity, quotation and invoice
        /// in that order before falling back to the lead.
        /// </summary>
        public LeadDetailsScheduleAdapter(Android.App.Activity context, List<LeadScheduleModel> lstLeadSchedule, LeadModel objLeadDetail, bool isLeadDetail = false)
        {
            _context = context;
            _lstLeadSchedule = lstLeadSchedule;
            _objLeadDetail = objLeadDetail;
            _isLeadDetail = isLeadDetail;
        }

        public LeadDetailsScheduleAdapter(Android.App.Activity context, List<LeadScheduleModel> lstLeadSchedule, OpportunityModel objOpportunityDetail, bool isLeadDetail = false)
        {
            _context = context;
            _lstLeadSchedule = lstLeadSchedule;
            _objOpportunityDetail = objOpportunityDetail;
            _isLeadDetail = isLeadDetail;
        }

        public LeadDetailsScheduleAdapter(Android.App.Activity context, List<LeadScheduleModel> lstLeadSchedule, QuotationModel objQuotationDetail, bool isLeadDetail = false)
        {
            _context = context;
            _lstLeadSchedule = lstLeadSchedule;
            _objQuotationDetail = objQuotationDetail;
            _isLeadDetail = isLeadDetail;
        }

        public LeadDetailsScheduleAdapter(Android.App.Activity context, List<LeadScheduleModel> lstLeadSchedule, InvoiceModel objInvoiceDetail, bool isLeadDetail = false)
        {
            _context = context;
            _lstLeadSchedule = lstLeadSchedule;
            _objInvoiceDetail = objInvoiceDetail;
            _isLeadDetail = isLeadDetail;
        }

        /// <summary>
        /// Returns the list size, except that with _isLeadDetail set it returns at most three, so
        /// only positions 0 to 2 are ever bound. For example, five schedules give 3 rows and two
        /// schedules give 2.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (_isLeadDetail)
                {
                    if (_lstLeadSchedule.Count >= 3)
                    {
                        return 3;
                    }
                    else
                    {
                        return _lstLeadSchedule.Count;
                    }
                }
                else
                {
                    return _lstLeadSchedule.Count;
                }
            }
        }

        /// <summary>
        /// Replaces the list and redraws every row. Holders that already exist take this list
        /// from the adapter when a row button is tapped.
        /// </summary>
        public void UpdateItems(List<LeadScheduleModel> lstLeadSchedule)
        {
            try
            {
                _lstLeadSchedule = lstLeadSchedule;
                this.NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                var leadScheduleHolder = holder as LeadDetailsScheduleHolder;
                // The position goes into each clickable view's Tag so the click handlers can find
                // the matching list entry. It is rewritten on every bind because a holder is
                // reused for other positions.
                leadScheduleHolder.lnrMain.Tag = position;
                leadScheduleHolder.rltMarkDone.Tag = position;
                leadScheduleHolder.rltEdit.Tag = position;
                leadScheduleHolder.rltCancel.Tag = position;
                // The first row hides viewUp while every later row shows it, and viewDown is shown
                // on all rows. Both are set on each bind because a reused holder may still carry
                // the other state.
                if (position == 0)
                {
                    leadScheduleHolder.viewUp.Visibility = ViewStates.Invisible;
                }
                else
                {
                    leadScheduleHolder.viewUp.Visibility = ViewStates.Visible;
                }
                leadScheduleHolder.viewDown.Visibility = ViewStates.Visible;
                // Indexes whichever list the adapter holds now, from the constructor or the latest
                // UpdateItems call. An out-of-range index is caught and logged, and the row keeps
                // its old content.
                var mdlSchedule = _lstLeadSchedule[position];

                leadScheduleHolder.BindData(mdlSchedule);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because the RecyclerView attaches the row itself; the parent
            // is still passed so the layout's root parameters are applied.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.li_lead_slot, parent, false);
            // The holder receives the list reference current at creation time and the adapter
            // itself. Through the adapter its click handlers fetch whichever list the adapter
            // holds when a button is tapped.
            LeadDetailsScheduleHolder vh = new LeadDetailsScheduleHolder(itemView, _context, _lstLeadSchedule, _objLeadDetail, _objOpportunityDetail, _objQuotationDetail, _objInvoiceDetail, this);
            return vh;
        }

        /// <summary>
        /// Row view holder: it binds one schedule, owns the three button handlers and, as an
        /// IOnClickListener, also handles taps on the whole row.
        /// </summary>
        public class LeadDetailsScheduleHolder : RecyclerView.ViewHolder, View.IOnClickListener
        {
            private Android.App.Activity _activity;
            private List<LeadScheduleModel> _lstLeadSchedule;
            private LeadScheduleModel _item;
            private LeadModel _objLeadDetail;
            private OpportunityModel _objOpportunityDetail;
            private QuotationModel _objQuotationDetail;
            private InvoiceModel _objInvoiceDetail;
            private LeadDetailsScheduleAdapter _leadDetailsScheduleAdapter;
            private View view;
            /// <summary>
            /// Id and row index of the schedule awaiting cancel confirmation. They are kept in
            /// fields because the confirmation callback receives only a bool.
            /// </summary>
            private int scheduleid;
            private int cancelPosition;

            public ImageView imgUserIcon { get; set; }
            public TextView txtTime { get; set; }
            public TextView txtSummary { get; set; }
            public TextView txtDescription { get; set; }
            public RelativeLayout rltMarkDone { get; set; }
            public RelativeLayout rltEdit { get; set; }
            public RelativeLayout rltCancel { get; set; }
            public LinearLayout lnrMain { get; set; }
            public TextView txtScheduleFont { get; set; }
            public View viewUp { get; set; }
            public View viewDown { get; set; }

            /// <summary>
            /// Looks up the row's views, applies the Roboto typefaces and wires the handlers once
            /// per holder, since a holder is reused across many binds while its views stay the
            /// same. The three button label TextViews are needed here only to set their fonts.
            /// </summary>
            public LeadDetailsScheduleHolder(View v, Android.App.Activity activity, List<LeadScheduleModel> lstLeadSchedule, LeadModel objLeaddetail, OpportunityModel objOpportunityDetail, QuotationModel objQuotationDetail, InvoiceModel objInvoiceDetail, LeadDetailsScheduleAdapter leadDetailsScheduleAdapter) : base(v)
            {
                try
                {
                    _activity = activity;
                    _lstLeadSchedule = lstLeadSchedule;
                    _objLeadDetail = objLeaddetail;
                    _objOpportunityDetail = objOpportunityDetail;
                    _objQuotationDetail = objQuotationDetail;
                    _objInvoiceDetail = objInvoiceDetail;
                    view = v;
                    _leadDetailsScheduleAdapter = leadDetailsScheduleAdapter;
                    imgUserIcon = v.FindViewById<ImageView>(Resource.Id.imgUserIcon);
                    txtTime = v.FindViewById<TextView>(Resource.Id.txtTime);
                    txtSummary = v.FindViewById<TextView>(Resource.Id.txtSummary);
                    txtDescription = v.FindViewById<TextView>(Resource.Id.txtDescription);
                    rltMarkDone = v.FindViewById<RelativeLayout>(Resource.Id.rltMarkDone);
                    TextView txtMarkDone = v.FindViewById<TextView>(Resource.Id.txtMarkDone);
                    rltEdit = v.FindViewById<RelativeLayout>(Resource.Id.rltEdit);
                    TextView txtEdit = v.FindViewById<TextView>(Resource.Id.txtEdit);
                    rltCancel = v.FindViewById<RelativeLayout>(Resource.Id.rltCancel);
                    TextView txtCancel = v.FindViewById<TextView>(Resource.Id.txtCancel);
                    lnrMain = v.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                    txtScheduleFont = v.FindViewById<TextView>(Resource.Id.txtScheduleFont);
                    viewUp = v.FindViewById<View>(Resource.Id.viewUp);
                    viewDown = v.FindViewById<View>(Resource.Id.viewDown);
                    txtTime.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtSummary.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtDescription.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtMarkDone.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtEdit.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtCancel.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    // Removing each handler before adding it keeps at most one subscription per
                    // button, so one tap cannot run an action twice.
                    rltMarkDone.Click -= RltMarkDone_Click;
                    rltMarkDone.Click += RltMarkDone_Click;
                    rltEdit.Click -= RltEdit_Click;
                    rltEdit.Click += RltEdit_Click;
                    rltCancel.Click -= RltCancel_Click;
                    rltCancel.Click += RltCancel_Click;
                    // A tap elsewhere on the row reaches OnClick and opens the detail dialog.
                    view.SetOnClickListener(this);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            private void RltCancel_Click(object sender, EventArgs e)
            {
                try
                {
                    // Re-reading the adapter's list picks up a list given later through
                    // UpdateItems, so the Tag position indexes the same list the row was bound
                    // from.
                    _lstLeadSchedule = _leadDetailsScheduleAdapter._lstLeadSchedule;
                    cancelPosition = (int)(sender as RelativeLayout).Tag;
                    scheduleid = _lstLeadSchedule[cancelPosition].Id;
                    // The confirmation result arrives in Cancelclick, which reads the scheduleid
                    // and cancelPosition saved just above.
                    Utils.ShowAlert(_activity, _activity.Resources.GetString(Resource.String.lead_scheduler_cancel_confirmation), _activity.Resources.GetString(Resource.String.Ok), _activity.Resources.GetString(Resource.String.lbl_cancel), Cancelclick, _activity.Resources.GetString(Resource.String.MessageSchedulerCancelConfirmationInformation));
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            /// <summary>
            /// Does nothing unless IsClick is true. With no network it returns before the loading
            /// indicator appears and shows no message here. The indicator is dismissed after the
            /// service call returns and again in the catch block, so a thrown exception does not
            /// leave it on screen.
            /// </summary>
            private async void Cancelclick(bool IsClick)
            {
                try
                {
                    if (IsClick)
                    {
                        if (!Utils.IsNetworkAvailable)
                        {
                            return;
                        }
                        LoadingIndicator.Instance.Show();
                        using (var objLeadService = new LeadService())
                        {
                            var response = await objLeadService.CancelScheduleActivity(scheduleid);

                            LoadingIndicator.Instance.Dismiss();
                            if (response != null)
                            {
                                // The row is removed only when the status is Success and Result is
                                // also true. Any other reply shows the server message, and a null
                                // reply does nothing more.
                                if (response.Status == StatusType.Success && response.Result)
                                {
                                    // _lstLeadSchedule here is the adapter's list as re-read at
                                    // the tap. Removing the entry and passing the same list to
                                    // UpdateItems redraws the rows with fresh Tag positions; for
                                    // example, cancelling index 1 of three rows leaves two rows
                                    // tagged 0 and 1.
                                    _lstLeadSchedule.RemoveAt(cancelPosition);
                                    if (_leadDetailsScheduleAdapter != null)
                                    {
                                        _leadDetailsScheduleAdapter.UpdateItems(_lstLeadSchedule);
                                        // Raised after the local list has already been updated.
                                        _leadDetailsScheduleAdapter.ReloadData?.Invoke();
                                    }
                                }
                                else
                                {
                                    Utils.ShowAlertOnlyMessage(_activity, response.Message);
                                }
                            }
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoadingIndicator.Instance.Dismiss();
                    ex.LogException();
                }
            }

            /// <summary>
            /// Opens ScheduleActivity for the tapped schedule. SingleTop reuses an existing
            /// instance if one is already on top of the task.
            /// </summary>
            private void RltEdit_Click(object sender, EventArgs e)
            {
                try
                {
                    _lstLeadSchedule = _leadDetailsScheduleAdapter._lstLeadSchedule;
                    var pos = (int)(sender as RelativeLayout).Tag;
                    var intent = new Intent(_activity, typeof(ScheduleActivity));
                    intent.AddFlags(ActivityFlags.SingleTop);
                    // The record id is always sent under "leadId", whichever model is set. The
                    // IsQuotation and IsInvoice flags mark the record's kind, and neither flag is
                    // sent for a lead or an opportunity.
                    if (_objOpportunityDetail != null)
                    {
                        intent.PutExtra("leadId", _objOpportunityDetail.Id);
                    }
                    else if (_objQuotationDetail != null)
                    {
                        intent.PutExtra("leadId", _objQuotationDetail.Id);
                        intent.PutExtra("IsQuotation", true);
                    }
                    else if (_objInvoiceDetail != null)
                    {
                        intent.PutExtra("leadId", _objInvoiceDetail.Id);
                        intent.PutExtra("IsInvoice", true);
                    }
                    else
                    {
                        intent.PutExtra("leadId", _objLeadDetail.Id);
                    }
                    // The IsEdit extra carries the tapped schedule's Id.
                    intent.PutExtra("IsEdit", _lstLeadSchedule[pos].Id);
                    _activity.StartActivity(intent);
                    Utils.EnterAnim(_activity);

                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            /// <summary>
            /// Opens a feedback dialog for the tapped schedule. Feedback is sent only from the
            /// submit button; on success the dialog closes and ReloadData fires, while the local
            /// list is left unchanged.
            /// </summary>
            private void RltMarkDone_Click(object sender, EventArgs e)
            {
                try
                {
                    _lstLeadSchedule = _leadDetailsScheduleAdapter._lstLeadSchedule;
                    var pos = (int)(sender as RelativeLayout).Tag;
                    var dialog = new Android.App.Dialog(_activity);
                    // The no-title window feature must be requested before SetContentView.
                    dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                    dialog.SetContentView(Resource.Layout.lv_lead_mark_done);
                    dialog.SetCancelable(true);
                    // The params start as a copy of the dialog window's own attributes, so only
                    // width and height change to wrap content. They are applied after Show at the
                    // end of this method.
                    WindowManagerLayoutParams lp = new WindowManagerLayoutParams();
                    lp.CopyFrom(dialog.Window.Attributes);
                    lp.Width = WindowManagerLayoutParams.WrapContent;
                    lp.Height = WindowManagerLayoutParams.WrapContent;
                    var et_post = (EditText)dialog.FindViewById(Resource.Id.et_post);
                    var imgUserIcon = (ImageView)dialog.FindViewById(Resource.Id.imgUserIcon);
                    var txtTitle = (TextView)dialog.FindViewById(Resource.Id.txtTitle);
                    var txtMessageTitle = (TextView)dialog.FindViewById(Resource.Id.txtMessageTitle);
                    var bt_cancel = (Android.Support.V7.Widget.AppCompatButton)dialog.FindViewById(Resource.Id.bt_cancel);
                    var bt_submit = (Android.Support.V7.Widget.AppCompatButton)dialog.FindViewById(Resource.Id.bt_submit);
                    txtTitle.SetTypeface(FontFactory.GetRobotoRegular(_activity), TypefaceStyle.Normal);
                    txtMessageTitle.SetTypeface(FontFactory.GetRobotoRegular(_activity), TypefaceStyle.Normal);
                    et_post.SetTypeface(FontFactory.GetRobotoRegular(_activity), TypefaceStyle.Normal);
                    bt_cancel.SetTypeface(FontFactory.GetRobotoRegular(_activity), TypefaceStyle.Normal);
                    bt_submit.SetTypeface(FontFactory.GetRobotoRegular(_activity), TypefaceStyle.Normal);
                    // The message title is filled with the activity name below but stays hidden.
                    txtMessageTitle.Visibility = ViewStates.Gone;
                    bt_cancel.SetTextColor(Utils.TopNavBackgroundColor);
                    // Submit starts disabled and dimmed with alpha 80, because the text box is
                    // empty when the dialog opens.
                    bt_submit.Enabled = false;
                    bt_submit.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                    // Each text change first enables submit and then disables it again if the box
                    // is empty, so the button's state follows whether any text is present.
                    et_post.TextChanged += (sender2, e2) =>
                    {
                        bt_submit.Enabled = true;
                        bt_submit.SetTextColor(Utils.TopNavBackgroundColor);
                        if (string.IsNullOrEmpty(et_post.Text))
                        {
                            bt_submit.Enabled = false;
                            bt_submit.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                        }
                    };
                    // The dialog header shows the signed-in user's name and picture, not the
                    // schedule's assignee.
                    txtTitle.Text = Settings.User.Name;
                    txtMessageTitle.Text = _lstLeadSchedule[pos].ActivityName;
                    Utils.SetRemoteImage(imgUserIcon, Settings.User.ImageUrl, true, true, Android.Support.V4.Content.ContextCompat.GetDrawable(_activity, Resource.Drawable.defaultuser));
                    // The handler checks the text again itself, so an empty submission sends
                    // nothing even if the button was enabled.
                    bt_submit.Click += async (sender1, e1) =>
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(et_post.Text))
                            {
                                // With no network the tap returns without a message and the dialog
                                // stays open.
                                if (!Utils.IsNetworkAvailable)
                                {
                                    return;
                                }
                                LoadingIndicator.Instance.Show();
                                using (var objLeadService = new LeadService())
                                {
                                    // Uses the same order as RltEdit_Click: opportunity, then
                                    // quotation, then invoice, and otherwise the lead.
                                    int leadId;
                                    if (_objOpportunityDetail != null)
                                    {
                                        leadId = _objOpportunityDetail.Id;
                                    }
                                    else if (_objQuotationDetail != null)
                                    {
                                        leadId = _objQuotationDetail.Id;
                                    }
                                    else if (_objInvoiceDetail != null)
                                    {
                                        leadId = _objInvoiceDetail.Id;
                                    }
                                    else
                                    {
                                        leadId = _objLeadDetail.Id;
                                    }
                                    // pos was fixed when the dialog opened, but _lstLeadSchedule
                                    // is read again here at submit time.
                                    var response = await objLeadService.ActionFeedbackScheduleActivity(leadId, _lstLeadSchedule[pos].Id, et_post.Text);

                                    LoadingIndicator.Instance.Dismiss();
                                    if (response != null)
                                    {
                                        // Only a Success status closes the dialog. A failure shows
                                        // the server message and keeps the dialog open with its
                                        // text, and a null reply leaves it open with no message.
                                        if (response.Status == StatusType.Success)
                                        {
                                            dialog.Dismiss();
                                            _leadDetailsScheduleAdapter.ReloadData?.Invoke();
                                        }
                                        else
                                        {
                                            Utils.ShowAlertOnlyMessage(_activity, response.Message);
                                        }
                                    }
                                    return;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LoadingIndicator.Instance.Dismiss();
                            ex.LogException();
                        }
                    };
                    // Cancelling the dialog sends nothing.
                    bt_cancel.Click += (sender2, e2) =>
                    {
                        dialog.Dismiss();
                    };
                    dialog.Show();
                    dialog.Window.Attributes = lp;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            /// <summary>
            /// Fills the row from one schedule and stores it in _item for the detail dialog in
            /// OnClick. An exception, such as a color string ParseColor cannot read or a null text
            /// field used for a span length, is caught and logged, and the row is left partly
            /// filled.
            /// </summary>
            public void BindData(LeadScheduleModel item)
            {
                try
                {
                    _item = item;
                    txtTime.Text = item.DateWiseName;
                    txtTime.SetTextColor(Android.Graphics.Color.ParseColor(item.Color));
                    // The icon code is shown as text in the FontAwesome typeface on a rounded
                    // drawable (corner radius 33) tinted with the schedule's color.
                    txtScheduleFont.Text = item.IconCode;
                    txtScheduleFont.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                    txtScheduleFont.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(item.Color));
                    var graDrawable = new GradientDrawable();
                    graDrawable.SetCornerRadius(33);
                    graDrawable.SetTintList(Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(item.Color)));
                    txtScheduleFont.Background = graDrawable;
                    // txtSummary is filled but hidden further down; the combined sentence is shown
                    // in txtTime instead.
                    txtSummary.Text = $"{item.Summary} for {item.AssignUserName}";
                    // Builds "DateWiseName Summary for AssignUserName" and colors its three parts
                    // with spans whose bounds are computed from the lengths of the parts.
                    var txt = new SpannableString(item.DateWiseName + " " + item.Summary + " for " + item.AssignUserName);
                    // Trace with DateWiseName "Today" (5 chars), Summary "Call" (4) and
                    // AssignUserName "Ann" (3): the text is "Today Call for Ann", 18 chars. This
                    // span covers 0 to 6, "Today ", in the schedule's color.
                    txt.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor(item.Color)), 0, item.DateWiseName.Length + 1, 0);
                    // The 6 is the one space after the date plus the five chars of " for ". In the
                    // trace this span covers 5 to 15, " Call for ", and shares the space at index
                    // 5 with the first span.
                    txt.SetSpan(new ForegroundColorSpan(new Android.Graphics.Color(ContextCompat.GetColor(_activity, Resource.Color.app_theme_reverse_color))), item.DateWiseName.Length, item.DateWiseName.Length + item.Summary.Length + 6, 0);
                    // In the trace this span covers 15 to 18, "Ann", and ends exactly at the text
                    // length.
                    txt.SetSpan(new ForegroundColorSpan(new Android.Graphics.Color(ContextCompat.GetColor(_activity, Resource.Color.header_icon_color))), item.DateWiseName.Length + item.Summary.Length + 6, item.DateWiseName.Length + item.Summary.Length + item.AssignUserName.Length + 6, 0);

                    txtTime.SetText(txt, TextView.BufferType.Spannable);
                    txtSummary.Visibility = ViewStates.Gone;
                    txtSummary.Visibility = ViewStates.Gone;
                    // The description is rendered as HTML with links by the helper.
                    Utils.HtmlTextWithLink(_activity, txtDescription, item.Description);
                    Utils.SetRemoteImage(imgUserIcon, item.AssignUserUrl, true, true, Android.Support.V4.Content.ContextCompat.GetDrawable(_activity, Resource.Drawable.defaultuser));
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            /// <summary>
            /// Shows a read-only detail dialog for the schedule last bound to this holder through
            /// _item.
            /// </summary>
            public void OnClick(View v)
            {
                try
                {
                    var dialog = new Android.App.Dialog(_activity);
                    dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                    dialog.SetContentView(Resource.Layout.lv_lead_schedule_detail);
                    dialog.SetCancelable(true);
                    WindowManagerLayoutParams lp = new WindowManagerLayoutParams();
                    lp.CopyFrom(dialog.Window.Attributes);
                    lp.Width = WindowManagerLayoutParams.WrapContent;
                    lp.Height = WindowManagerLayoutParams.WrapContent;
                    var txtTitle = (TextView)dialog.FindViewById(Resource.Id.txtTitle);
                    var txtActivity = (TextView)dialog.FindViewById(Resource.Id.txtActivity);
                    var txtCreateLabel = (TextView)dialog.FindViewById(Resource.Id.txtCreateLabel);
                    var txtDateDetail = (TextView)dialog.FindViewById(Resource.Id.txtDateDetail);
                    var txtAssignLabel = (TextView)dialog.FindViewById(Resource.Id.txtAssignLabel);
                    var txtAssignToDetail = (TextView)dialog.FindViewById(Resource.Id.txtAssignToDetail);
                    var txtDueLabel = (TextView)dialog.FindViewById(Resource.Id.txtDueLabel);
                    var txtDueToDetail = (TextView)dialog.FindViewById(Resource.Id.txtDueToDetail);
                    var imgUserIcon = (ImageView)dialog.FindViewById(Resource.Id.imgUserIcon);
                    var txtDescription = (TextView)dialog.FindViewById(Resource.Id.txtDescription);
                    var txtSummary = (TextView)dialog.FindViewById(Resource.Id.txtSummary);
                    var lnrDesc = (LinearLayout)dialog.FindViewById(Resource.Id.lnrDesc);
                    var svDescription = (ScrollView)dialog.FindViewById(Resource.Id.svDescription);
                    txtTitle.SetTypeface(FontFactory.GetRobotoBold(_activity), TypefaceStyle.Normal);
                    txtActivity.SetTypeface(FontFactory.GetRobotoRegular(_activity), TypefaceStyle.Normal);
                    txtCreateLabel.SetTypeface(FontFactory.GetRobotoBold(_activity), TypefaceStyle.Normal);
                    txtDateDetail.SetTypeface(FontFactory.GetRobotoRegular(_activity), TypefaceStyle.Normal);
                    txtAssignLabel.SetTypeface(FontFactory.GetRobotoBold(_activity), TypefaceStyle.Normal);
                    txtAssignToDetail.SetTypeface(FontFactory.GetRobotoBold(_activity), TypefaceStyle.Normal);
                    txtDueLabel.SetTypeface(FontFactory.GetRobotoBold(_activity), TypefaceStyle.Normal);
                    txtDueToDetail.SetTypeface(FontFactory.GetRobotoRegular(_activity), TypefaceStyle.Normal);
                    txtSummary.SetTypeface(FontFactory.GetRobotoRegular(_activity), TypefaceStyle.Normal);
                    txtDescription.SetTypeface(FontFactory.GetRobotoBold(_activity), TypefaceStyle.Normal);
                    txtActivity.Text = _item.ActivityName;
                    txtDateDetail.Text = _item.CreateDate;
                    txtAssignToDetail.Text = _item.AssignUserName;
                    txtDueToDetail.Text = _item.DateDeadline;
                    txtDueToDetail.SetTextColor(Utils.TopNavBackgroundColor);
                    // In this dialog the description goes into txtSummary; txtDescription only
                    // gets its typeface.
                    Utils.HtmlTextWithLink(_activity, txtSummary, _item.Description);
                    // A description longer than 250 characters fixes the scroll view at 100 dp,
                    // and a shorter one keeps the layout's height. For example, 300 characters get
                    // the 100 dp box and 200 do not.
                    if (!string.IsNullOrEmpty(_item.Description) && _item.Description.Length > 250)
                    {
                        LinearLayout.LayoutParams svDesc = (LinearLayout.LayoutParams)svDescription.LayoutParameters;
                        svDesc.Height = Utils.DpToPixels(100);
                        svDescription.LayoutParameters = svDesc;
                    }
                    // With no description the whole description section is hidden.
                    lnrDesc.Visibility = !string.IsNullOrEmpty(_item.Description) ? ViewStates.Visible : ViewStates.Gone;
                    Utils.SetRemoteImage(imgUserIcon, _item.AssignUserUrl, true, true, Android.Support.V4.Content.ContextCompat.GetDrawable(_activity, Resource.Drawable.defaultuser));
                    dialog.Show();
                    // As in the mark-done dialog, the wrap-content params are assigned after Show.
                    dialog.Window.Attributes = lp;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }
    }
}
