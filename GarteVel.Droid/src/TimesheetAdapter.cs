/*
 * Binds timesheet models to the rows of a RecyclerView and opens the detail screen for a tapped
 * row. OnCreateViewHolder inflates each row inside a ripple wrapper and builds a
 * TimesheetViewHolder, which looks up and styles its views once. OnBindViewHolder then hands the
 * model at each position to the holder's BindData. The holder remembers the last bound model, and
 * its click handler passes that model's Id to TimeSheetDetailActivity. UpdateItem swaps the
 * backing list and redraws every row.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content; using Android.Graphics; using Android.Util; using Android.Views; using Android.Widget;
using Com.Balysv.Materialripple;
using GarteVel.Helpers;
using GarteVel.Models;
using Android.Support.V4.Content;
using RecyclerView = Android.Support.V7.Widget.RecyclerView;
using System.Globalization;

namespace GarteVel.Droid
{
    public class TimesheetAdapter : RecyclerView.Adapter
    {
        private Android.App.Activity _context;
        private List<TimesheetModel> _timesheetModels;
        /// <summary>
        /// Holds only the holder bound most recently; each bind overwrites it.
        /// </summary>
        private TimesheetViewHolder viewHolder;

        public TimesheetAdapter(Android.App.Activity context, List<TimesheetModel> timesheetModels)
        {
            _context = context;
            _timesheetModels = timesheetModels;
        }

        public override int ItemCount
        {
            get
            {
                return _timesheetModels.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                viewHolder = holder as TimesheetViewHolder;
                // Both Tags are rewritten on each bind because the holder may be recycled for
                // another position.
                viewHolder._itemView.Tag = position;
                viewHolder.lnrtimesheetsRowLayout.Tag = position;
                TimesheetModel item = _timesheetModels[position];
                viewHolder.BindData(item);
            }
            catch (Exception ex) { ex.LogException(); }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflates with the parent for layout parameters but does not attach the view (false),
            // because RecyclerView adds it itself. The view is then wrapped in a ripple layout,
            // which becomes the holder's item view.
            var itemView = MaterialRippleLayout.On(LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.RawTimesheetLayout, parent, false))
               .RippleOverlay(true)
               .RippleAlpha(0.2f)
               .RippleColor(Android.Graphics.Color.ParseColor("#8096989A"))
               .RippleHover(true)
               .Create();
            return new TimesheetViewHolder(_context, itemView, _timesheetModels);
        }

        public void UpdateItem(List<TimesheetModel> lstTimesheets)
        {
            try
            {
                // Replaces the list reference and redraws every row; the activity calls this with
                // each new filter result.
                _timesheetModels = lstTimesheets;
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }

    /// <summary>
    /// Styles its row views once when created and rebinds them through BindData. As its own click
    /// listener, it opens the detail screen for whichever model it currently shows.
    /// </summary>
    public class TimesheetViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        public ImageView imgTimeSheet { get; set; }
        public TextView txtTitle { get; set; }
        public TextView txtDescription { get; set; }
        public TextView txtDate { get; set; }
        public TextView txtDuration { get; set; }
        public LinearLayout lnrDateLayout { get; set; }
        public LinearLayout lnrtimesheetsRowLayout { get; set; }

        private Android.App.Activity _context;
        private List<TimesheetModel> _timesheetModels;
        public MaterialRippleLayout _itemView;
        private TimesheetModel _item;

        public TimesheetViewHolder(Android.App.Activity context, MaterialRippleLayout itemView, List<TimesheetModel> timesheetModels) : base(itemView)
        {
            try
            {
                _context = context;
                _timesheetModels = timesheetModels;
                _itemView = itemView;
                imgTimeSheet = itemView.FindViewById<ImageView>(Resource.Id.imgTimesheet);
                txtTitle = itemView.FindViewById<TextView>(Resource.Id.txtTitle);
                txtDescription = itemView.FindViewById<TextView>(Resource.Id.txtDescription);
                txtDate = itemView.FindViewById<TextView>(Resource.Id.txtDate);
                txtDuration = itemView.FindViewById<TextView>(Resource.Id.txtDuration);
                var lnrTimSheetImg = itemView.FindViewById<LinearLayout>(Resource.Id.lnrImage);
                lnrDateLayout = itemView.FindViewById<LinearLayout>(Resource.Id.lnrDate);
                var lnrMain = itemView.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                lnrtimesheetsRowLayout = itemView.FindViewById<LinearLayout>(Resource.Id.lnrtimesheetsRowLayout);
                var imgDisclouserIndicator = this.ItemView.FindViewById<ImageView>(Resource.Id.imgDisclouserIndicator);
                imgDisclouserIndicator.SetColorFilter(Utils.TopNavBackgroundColor);
                txtDate.SetTextColor(Utils.TopNavBackgroundColor);
                 txtTitle.SetTypeface(FontFactory.GetRobotoMedium(_context ), TypefaceStyle.Normal);
                txtDescription.SetTypeface(FontFactory.GetRobotoRegular(_context ), TypefaceStyle.Normal);
                txtDate.SetTypeface(FontFactory.GetRobotoMedium(_context ), TypefaceStyle.Normal);
                txtDuration.SetTypeface(FontFactory.GetRobotoMedium(_context ), TypefaceStyle.Normal);
                 // The whole row, not a single child view, receives the click.
                 this.ItemView.SetOnClickListener(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public void BindData(TimesheetModel item)
        {
            try
            {
                // Kept so that OnClick opens the model this recycled row shows now, not the one it
                // was created for.
                _item = item;
                // Without a user URL the placeholder avatar is set directly. With one, the remote
                // image is loaded, and the same avatar drawable is passed along with it.
                if (!string.IsNullOrEmpty(_item.UserUrl))
                {
                    Utils.SetRemoteImage(imgTimeSheet, _item.UserUrl, true, true, ContextCompat.GetDrawable(_context, Resource.Drawable.avatar_group_null_gradient), 0, 0, 3, 0,Utils.TopNavBackgroundColor);
                }
                else
                {
                    imgTimeSheet.SetImageResource(Resource.Drawable.avatar_group_null_gradient);
                }
                txtTitle.Text = _item.ProjectName;
                txtDescription.Text = _item.Name;
                // The date is parsed with the invariant culture, so the parse does not depend on
                // the device locale, and is shown in Utils.DateFormat; an empty date hides the
                // date row on the line below.
                txtDate.Text = string.IsNullOrEmpty(_item.Date) ? string.Empty : DateTime.Parse(_item.Date, CultureInfo.InvariantCulture).ToString(Utils.DateFormat);
                // The duration value is inserted into the lbl_TimesheetDurationDisplay format
                // string from resources.
                txtDuration.Text = string.Format(_context.GetString(Resource.String.lbl_TimesheetDurationDisplay), _item.Duration);
                lnrDateLayout.Visibility = string.IsNullOrEmpty(_item.Date) ? ViewStates.Gone : ViewStates.Visible;
            }
            catch (Exception ex) { ex.LogException(); }
        }


        public void OnClick(View v)
        {
            try
            {
                var intent = new Android.Content.Intent(_context, typeof(Activity.TimeSheetDetailActivity));
                intent.AddFlags(Android.Content.ActivityFlags.SingleTop);
                // The detail screen receives only the Id of the last bound model.
                intent.PutExtra("TimeSheetId", _item.Id);
                _context.StartActivity(intent);
                Utils.EnterAnim(_context);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
