/*
 * Lists the actions of a bottom sheet shared by several detail screens and runs the chosen one on
 * the screen that opened it. Each BottomSheet row carries its text, an icon resource, a name color
 * and an Id. BottomSheetAdapter inflates LeadBottomSheetLayout and hands every holder the
 * activity, and BindData stores the row. A tap reads the stored Id and casts the activity to the
 * screen type that owns that Id: lead, opportunity, quotation or sale order, invoice, leave,
 * meeting, or lead schedule activity. The enums name some of those Ids, and ActivityIcon names
 * drawables for the schedule-activity rows.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Runtime;
using Android.OS;
using Android.Views;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Square.Picasso;
using GarteVel.Droid.Activity;
using Android.Support.V4.App;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Droid.Activity.Leave;
using GarteVel.Droid.Activity.Meeting;

namespace GarteVel.Droid.Adapter
{
    /// <summary>
    /// Adapter over BottomSheet rows; it only passes the activity to each holder and binds rows,
    /// while the action logic lives in BottomSheetDetailHolder.
    /// </summary>
    public class BottomSheetAdapter : RecyclerView.Adapter
    {
        Android.App.Activity _context;
        private List<BottomSheet> _lstBottomSheet;
        /// <summary>
        /// Holds whichever holder was bound last, since each bind overwrites it.
        /// </summary>
        BottomSheetDetailHolder viewHolder;
        public BottomSheetAdapter(Android.App.Activity context, List<BottomSheet> lstBottomSheet)
        {
            _context = context;
            _lstBottomSheet = lstBottomSheet;
        }
        /// <summary>
        /// The count follows the list set last, either by the constructor or by UpdateItem.
        /// </summary>
        public override int ItemCount => _lstBottomSheet.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                var item = _lstBottomSheet[position];
                // If the holder is not a BottomSheetDetailHolder or the position lies past the end
                // of the list, the exception is logged and the row stays as it was.
                viewHolder = holder as BottomSheetDetailHolder;
                viewHolder.BindData(item);
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }

        /// <summary>
        /// Swaps in a new list reference and redraws every row; the list is not copied, so it stays
        /// shared with the caller.
        /// </summary>
        public void UpdateItem(List<BottomSheet> lstBottomSheet)
        {
            try
            {
                _lstBottomSheet = lstBottomSheet;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView adds the row to the parent itself.
            View itemView = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.LeadBottomSheetLayout, parent, false);
            var vh = new BottomSheetDetailHolder(itemView,_context);
            return vh;

        }
    }

    public class BottomSheetDetailHolder : RecyclerView.ViewHolder
    {
        public TextView txtName { get; set; }
        public TextView txtDescription { get; set; }
        public ImageView imgIcon { get; set; }

        /// <summary>
        /// _context is stored first because the font lookups below take it. The whole rltMain row
        /// is the tap target, and removing the handler before adding it keeps RltMain_Click
        /// subscribed only once.
        /// </summary>
        public BottomSheetDetailHolder(View itemview, Android.App.Activity context) : base(itemview)
        {
            try
            {
                _context = context;
                //Finding Views
                var rltMain = itemview.FindViewById<RelativeLayout>(Resource.Id.rltMain);
                txtName = itemview.FindViewById<TextView>(Resource.Id.txtName);
                txtDescription = itemview.FindViewById<TextView>(Resource.Id.txtDescription);
                imgIcon = itemview.FindViewById<ImageView>(Resource.Id.imgIcon);
                txtName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtDescription.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                rltMain.Click -= RltMain_Click;
                rltMain.Click += RltMain_Click;
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }
        /// <summary>
        /// The row from the latest BindData; RltMain_Click reads its Id, so a tap before any bind
        /// throws on null and is only logged.
        /// </summary>
        BottomSheet _item;
        /// <summary>
        /// The activity this holder fonts its text with and dispatches actions to.
        /// </summary>
        Android.App.Activity _context;

        /// <summary>
        /// Sets every view on each bind, so a recycled holder shows nothing of its previous row;
        /// Image goes to SetImageResource and must be a drawable resource id.
        /// </summary>
        public void BindData(BottomSheet item)
        {
            try
            {
                _item = item;
                txtName.Text = _item.Name;
                txtDescription.Text = _item.Description;
                imgIcon.SetImageResource(_item.Image);
                txtName.SetTextColor(_item.NameColor);
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }

        private void RltMain_Click(object sender, EventArgs e)
        {
            try
            {
                // Each case casts the activity with as and calls one method on it, so the activity
                // type in a case must match the screen that built those rows. An Id with no case
                // does nothing.
                switch (_item.Id)
                {
                    // Lead Detail
                    case 0:
                        (_context as LeadDetailsActivity).AddTag();
                        break;
                    case 4:
                        (_context as LeadDetailsActivity).ConvertToOpportunity();
                        break;
                    // Ids 1 and 2 both reach FollowerLead, and 12 and 13 do the same on the
                    // opportunity screen.
                    case 1:
                        (_context as LeadDetailsActivity).FollowerLead();
                        break;
                    case 2:
                        (_context as LeadDetailsActivity).FollowerLead();
                        break;

                    // Lead Opportunity Detail
                    case 11:
                        (_context as LeadsOpportunityDetailActivity).AddTag();
                        break;
                    case 12:
                        (_context as LeadsOpportunityDetailActivity).FollowerLead();
                        break;
                    case 13:
                        (_context as LeadsOpportunityDetailActivity).FollowerLead();
                        break;
                    case 14:
                        (_context as LeadsOpportunityDetailActivity).NewQuotation();
                        break;
                    case 15:
                        (_context as LeadsOpportunityDetailActivity).MarlWonApi();
                        break;
                    case 16:
                        (_context as LeadsOpportunityDetailActivity).MarkLostDialog();
                        break;
                    case 17:
                        (_context as LeadsOpportunityDetailActivity).MarkAllApi();
                        break;
                    case 18:
                        (_context as LeadsOpportunityDetailActivity).MarkLateApi();
                        break;
                    case 19:
                        (_context as LeadsOpportunityDetailActivity).Duplicate();
                        break;
                    case 20:
                        (_context as LeadsOpportunityDetailActivity).ScheduleActivity();
                        break;

                    // Quotation Detail
                    case 21:
                        (_context as QuotationDetailsActivity).ConfirmSaleApi();
                        break;
                    // Quotation ids run from 21 to 26, and 42 further down reaches the same
                    // activity type.
                    case 22:
                        (_context as QuotationDetailsActivity).PrintQuotationDetails();
                        break;
                    case 23:
                        (_context as QuotationDetailsActivity).CancelApi();
                        break;
                    case 24:
                        (_context as QuotationDetailsActivity).SetQuotation();
                        break;
                     case 25:
                        (_context as QuotationDetailsActivity).AddTag();
                        break;
                    case 26:
                        (_context as QuotationDetailsActivity).ScheduleActivity();
                        break;

                    // Invoice
                    case (int)BottomSheetIcon.Print:
                        (_context as InvoiceDetailActivity).PrintInvoice();
                        break;
                    case (int)BottomSheetIcon.RegisterPayment:
                        (_context as InvoiceDetailActivity).RegisterPayment();
                        break;
                    case (int)BottomSheetIcon.AddNote:
                        (_context as InvoiceDetailActivity).AddCreaditNotes();
                        break;
                    case (int)BottomSheetIcon.Validate:
                        (_context as InvoiceDetailActivity).Validate();
                        break;
                    case (int)BottomSheetIcon.Cancel:
                        (_context as InvoiceDetailActivity).Cancel();
                        break;
                    // Case labels must be distinct, so giving a BottomSheetIcon or ActivityTypeId
                    // member a value already used by a literal case in this switch stops
                    // compilation.
                    case 36:
                        (_context as InvoiceDetailActivity).ScheduleActivity();
                        break;
                    case (int)BottomSheetIcon.DraftReset:
                        (_context as InvoiceDetailActivity).ResetToDraft();
                        break;
                    

                    // Leave Module 
                    case 38:
                        (_context as LeaveDetailsActivity).DuplicateLeave();
                        break;
                    case 39:
                        (_context as LeaveDetailsActivity).ResetLeave();
                        break;
                    case 40:
                        (_context as LeaveDetailsActivity).ConfirmLeave();
                        break;
                    case 41:
                        (_context as LeaveDetailsActivity).LeaveFollowUnfollow();
                        break;
                     
                    //Sale Order Module
                    case 42:
                        (_context as QuotationDetailsActivity).OpenCreateInvoice();
                        break;
                    // Meeting
                    case 43:
                        (_context as MeetingDetailsActivity).DeleteMeeting();
                        break;
                    case 44:
                        (_context as MeetingDetailsActivity).DuplicateMeeting();
                        break;
                   
                    case 46:
                        (_context as MeetingDetailsActivity).UnFollowMeeting();
                        break;
                    case 47:
                        (_context as MeetingDetailsActivity).FollowMeeting();
                        break;


                    //Lead Actions
                    case (int)ActivityTypeId.Task:
                        (_context as LeadDetailsActivity).AddScheduleActivity(_item);
                        break;
                    // This and the other ActivityTypeId cases pass the tapped row itself to
                    // AddScheduleActivity; every other case calls a method with no arguments.
                    case (int)ActivityTypeId.Call:
                        (_context as LeadDetailsActivity).AddScheduleActivity(_item);
                        break;
                    case (int)ActivityTypeId.Email:
                        (_context as LeadDetailsActivity).AddScheduleActivity(_item);
                        break;
                    case (int)ActivityTypeId.Lunch:
                        (_context as LeadDetailsActivity).AddScheduleActivity(_item);
                        break;
                    case (int)ActivityTypeId.Meeting:
                        (_context as LeadDetailsActivity).AddScheduleActivity(_item);
                        break;
                    case (int)ActivityTypeId.ToDo:
                        (_context as LeadDetailsActivity).AddScheduleActivity(_item);
                        break;
                    case (int)ActivityTypeId.UploadDocument:
                        (_context as LeadDetailsActivity).AddScheduleActivity(_item);
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }
    }

    /// <summary>
    /// One sheet row as the calling activity builds it: Id selects the action in RltMain_Click,
    /// Image is a drawable resource id, and NameColor tints only the name text.
    /// </summary>
    public class BottomSheet
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Image { get; set; }
        public string Description { get; set; }
        public Android.Graphics.Color NameColor { get; set; }
        public int ActivityId { get; set; }
    }

    /// <summary>
    /// Sheet row ids of the invoice actions, as RltMain_Click dispatches them.
    /// </summary>
    public enum BottomSheetIcon
    {
        /// <summary>
        /// Id 36, the invoice ScheduleActivity row, lies inside this range as a literal case and
        /// has no member here.
        /// </summary>
        Print = 31,
        RegisterPayment = 32,
        AddNote = 33,
        Validate = 34,
        Cancel = 35,
        DraftReset = 37
    }

    /// <summary>
    /// Sheet row ids of the lead's schedule-activity actions (48 to 54 open AddScheduleActivity).
    /// </summary>
    public enum ActivityTypeId
    {
        Task = 48,
        Call = 49,
        Email = 50,
        Lunch = 51,
        Meeting = 52,
        ToDo = 53,
        UploadDocument = 54
    }

    /// <summary>
    /// Drawable shown on each schedule-activity row of the lead's sheet.
    /// </summary>
    public enum ActivityIcon
    {
        /// <summary>
        /// The values are resource ids, which an enum initializer accepts only because they are
        /// compile-time constants. Task and Lunch share scheduleActivity, so those two members are
        /// equal, and converting that value to a name can give either one.
        /// </summary>
        Task = Resource.Drawable.scheduleActivity,
        Call = Resource.Mipmap.phone_1x,
        Email = Resource.Drawable.email_icon,
        Lunch = Resource.Drawable.scheduleActivity,
        Meeting = Resource.Drawable.meetings_menu_icon,
        ToDo = Resource.Drawable.ic_done,
        DownloadDocument = Resource.Drawable.ic_attach_doc_color
    }
}
