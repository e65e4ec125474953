/*
 * Shows meetings in a RecyclerView and opens a meeting's details when a row is tapped.
 * MeetingAdapter holds the list and hands each position to a MeetingViewHolder. The holder looks
 * up and styles its row views once, when it is created, and fills them in BindData each time the
 * row is reused. The holder remembers the last item bound to it, and its click handler sends that
 * item's Id to MeetingDetailsActivity. UpdateItem swaps in a new list and redraws every row.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Content;
using GarteVel.Models;
using AppCompatActivity = Android.Support.V7.App.AppCompatActivity;
using Com.Balysv.Materialripple;
using Android.Graphics;
using Android.Util;

namespace GarteVel.Droid.Adapter.Meeting
{
    public class MeetingAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The activity is used for fonts, string resources and starting the details screen, and it
        /// is passed on to every holder.
        /// </summary>
        private Android.App.Activity _context;
        /// <summary>
        /// The caller's list is kept by reference, not copied, so ItemCount and binding read its
        /// current contents after each notify.
        /// </summary>
        private List<MeetingModel> _lstMeeting;

        public MeetingAdapter(Android.App.Activity context, List<MeetingModel> lstMeeting)
        {
            _context = context;
            _lstMeeting = lstMeeting;
        }

        public override int ItemCount
        {
            get { return _lstMeeting.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                MeetingViewHolder vh = holder as MeetingViewHolder;
                // Holders come only from OnCreateViewHolder below, so this cast matches. A binding
                // error is logged here rather than thrown into the RecyclerView.
                vh.BindData(_lstMeeting[position]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflating against the parent with attach set to false gives the row the parent's
            // layout parameters. The RecyclerView attaches the row itself.
            View itemView = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.meeting_items, parent, false);
            return new MeetingViewHolder(itemView, _context);
        }


        public void UpdateItem(List<MeetingModel> lstMeeting)
        {
            try
            {
                // The new list replaces the old one whole, and the full data-set notification
                // rebinds every visible row. No per-item change is reported.
                _lstMeeting = lstMeeting;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    public class MeetingViewHolder : RecyclerView.ViewHolder
    {
        private Android.App.Activity _context;
        /// <summary>
        /// This is the item last bound to this holder, and the click handler reads it. A recycled
        /// holder therefore opens whichever meeting it currently shows.
        /// </summary>
        private MeetingModel _item;

        private TextView txtName;
        private TextView txtRecord;
        private TextView txtAddress;
        private TextView txtMeetingDate;
        private TextView txtMeetingDuration;

        public MeetingViewHolder(View itemView, Android.App.Activity context) : base(itemView)
        {

            try
            {
                _context = context;
                MaterialRippleLayout rippleLayout = itemView.FindViewById<MaterialRippleLayout>(Resource.Id.rippleLayout);
                LinearLayout txtNameLayout = itemView.FindViewById<LinearLayout>(Resource.Id.txtNameLayout);
                LinearLayout txtRecordLayout = itemView.FindViewById<LinearLayout>(Resource.Id.txtRecordLayout);
                txtName = itemView.FindViewById<TextView>(Resource.Id.txtName);
                txtRecord = itemView.FindViewById<TextView>(Resource.Id.txtRecord);
                txtAddress = itemView.FindViewById<TextView>(Resource.Id.txtAddress);
                txtMeetingDate = itemView.FindViewById<TextView>(Resource.Id.txtMeetingDate);
                txtMeetingDuration = itemView.FindViewById<TextView>(Resource.Id.txtMeetingDuration);
                txtName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtRecord.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtAddress.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtMeetingDate.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtMeetingDuration.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                ImageView imgRight = itemView.FindViewById<ImageView>(Resource.Id.imgRight);
                imgRight.SetColorFilter(Utils.TopNavBackgroundColor);
                txtMeetingDate.SetTextColor(Utils.TopNavBackgroundColor);
                // Removing the handler before adding it keeps a single subscription even if the
                // same view is wired twice.
                rippleLayout.Click -= RippleLayout_Click;
                rippleLayout.Click += RippleLayout_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        public void BindData(MeetingModel item)
        {
            try
            {
                _item = item;
                txtName.Text = _item.Name;
                // Exactly one partner picks the singular string, and zero or more than one pick
                // the plural. For example, three partners formats RecordsMeeting with 3.
                if (_item.PartnerIds.Count == 1)
                {
                    txtRecord.Text = string.Format(_context.Resources.GetString(Resource.String.RecordMeeting), _item.PartnerIds.Count);
                }
                else
                {
                    txtRecord.Text = string.Format(_context.Resources.GetString(Resource.String.RecordsMeeting), _item.PartnerIds.Count);
                }
                txtAddress.Text = _item.Location;
                // Rows without a location hide the address line as Gone, so it takes no space.
                txtAddress.Visibility = !string.IsNullOrEmpty(_item.Location) ? ViewStates.Visible : ViewStates.Gone;
                txtMeetingDate.Text = _item.StartDate.ToString(Utils.DateFormat);
                txtMeetingDuration.Text = string.Format(_context.Resources.GetString(Resource.String.DurationFormat), _item.Duration);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void RippleLayout_Click(object sender, EventArgs e)
        {
            try
            {
                Intent activity = new Intent(_context, typeof(Activity.Meeting.MeetingDetailsActivity));
                // With SingleTop, a details activity already at the top of the task is reused
                // instead of a new one being stacked on it.
                activity.AddFlags(ActivityFlags.SingleTop);
                // The details screen receives the meeting's Id under the "MeetingId" key.
                activity.PutExtra("MeetingId", _item.Id);
                _context.StartActivity(activity);
                Utils.EnterAnim(_context);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
