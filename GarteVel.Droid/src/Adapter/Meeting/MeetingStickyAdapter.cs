/*
 * Feeds a sticky-header list of meetings, where each MeetingStickyItem pairs a meeting with the
 * header text of its group. Rows are built and styled once per recycled view. Each bind refills a
 * row with the meeting's name, partner count, location, date and duration. Tapping a row opens
 * MeetingDetailsActivity for the meeting at that position. Header views show the item's HeaderKey,
 * and GetHeaderId turns runs of equal keys into groups so the list shows one header per run.
 * UpdateItem swaps the whole list and redraws it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarteVel.Models;
using com.refractored.components.stickylistheaders;
using Com.Balysv.Materialripple;
using AppCompatActivity = Android.Support.V7.App.AppCompatActivity;

namespace GarteVel.Droid.Adapter.Meeting
{
    class MeetingStickyAdapter : BaseAdapter<MeetingStickyItem>, IStickyListHeadersAdapter
    {
        #region Constructors
        public MeetingStickyAdapter(Android.App.Activity context, List<MeetingStickyItem> lstMeeting)
        {
            _context = context;
            _lstMeeting = lstMeeting;
        }
        #endregion
        #region Overrides
        public override MeetingStickyItem this[int position]
        {
            get
            {
                // The indexer returns null when no list has been set.
                return _lstMeeting?[position];
            }
        }

        public override int Count
        {
            get
            {
                return _lstMeeting.Count;
            }
        }
        /// <summary>
        /// The position of the first row in the run of equal HeaderKey strings is the group id, so
        /// items in one group should be next to each other.
        /// </summary>
        public long GetHeaderId(int position)
        {
            int first = position;
            // The loop walks back while the previous row has the same key. For example, keys Mon,
            // Mon, Tue give position 1 the id 0 and position 2 the id 2. Each call scans back to
            // the start of its run, so the cost grows with the run's length.
            while (first > 0 && _lstMeeting[first - 1].HeaderKey == _lstMeeting[position].HeaderKey)
                first--;
            return first;
        }

        public View GetHeaderView(int position, View convertView, ViewGroup parent)
        {
            try
            {                
                // The header text comes from the item at the given position, and every item in a
                // run shares it.
                MeetingStickyItem mUserModel = _lstMeeting[position];
                MeetingHeaderViewHolder holder = null;
                // A non-null convertView is taken to carry a MeetingHeaderViewHolder in its Tag.
                if (convertView == null)
                {
                    holder = new MeetingHeaderViewHolder();
                    convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.meeting_header_item, null);
                    holder.txtHeader = convertView.FindViewById<TextView>(Resource.Id.txtHeader);
                    holder.txtHeader.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    convertView.Tag = holder;
                }
                else
                {
                    holder = convertView.Tag as MeetingHeaderViewHolder;
                }
                holder.txtHeader.Text = mUserModel.HeaderKey;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return convertView;
        }

        public override long GetItemId(int position)
        {
            return position;
        }
        #endregion
        #region Public Methods
        public void UpdateItem(List<MeetingStickyItem> lstMeeting)
        {
            try
            {
                // The caller's list is kept by reference, so changes to it show after the next
                // notify.
                _lstMeeting = lstMeeting;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
        #region Private Members
        Android.App.Activity _context;
        List<MeetingStickyItem> _lstMeeting;
        #endregion
        #region Overrides
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The meeting for this row is read before the try and used throughout the bind below.
            var meeting = _lstMeeting[position].meetingitem;
            View view = convertView;
            MeetingViewHolder holder = null;
            try
            {
                // A recycled view is reused only if its Tag holds the nested MeetingViewHolder
                // defined in this class.
                if (view != null)
                {
                    holder = view.Tag as MeetingViewHolder;
                }
                if (holder == null)
                {
                    holder = new MeetingViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.meeting_items, null);
                    MaterialRippleLayout rippleLayout = view.FindViewById<MaterialRippleLayout>(Resource.Id.rippleLayout);
                    LinearLayout txtNameLayout = view.FindViewById<LinearLayout>(Resource.Id.txtNameLayout);
                    LinearLayout txtRecordLayout = view.FindViewById<LinearLayout>(Resource.Id.txtRecordLayout);
                    holder.rltMain = view.FindViewById<RelativeLayout>(Resource.Id.rltMain);
                    holder.txtName = view.FindViewById<TextView>(Resource.Id.txtName);
                    holder.txtRecord = view.FindViewById<TextView>(Resource.Id.txtRecord);
                    holder.txtAddress = view.FindViewById<TextView>(Resource.Id.txtAddress);
                    holder.txtMeetingDate = view.FindViewById<TextView>(Resource.Id.txtMeetingDate);
                    holder.txtMeetingDuration = view.FindViewById<TextView>(Resource.Id.txtMeetingDuration);
                    holder.txtName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtRecord.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtAddress.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtMeetingDate.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtMeetingDuration.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    ImageView imgRight = view.FindViewById<ImageView>(Resource.Id.imgRight);
                    imgRight.SetColorFilter(Utils.TopNavBackgroundColor);
                    holder.txtMeetingDate.SetTextColor(Utils.TopNavBackgroundColor);
                    // The click handler is subscribed once per new row. Removing it before adding
                    // avoids a second subscription.
                    holder.rltMain.Click -= RltMain_Click;
                    holder.rltMain.Click += RltMain_Click;
                    // Store your holder for recycle view it speeds scroll momentum of scroll list.
                    view.Tag = holder;
                }            
                // The position is refreshed on every bind, so a recycled row opens the meeting it
                // now shows.
                holder.rltMain.Tag = position;
                holder.txtName.Text = meeting.Name;
                // Exactly one partner uses the singular string, and any other count, zero
                // included, uses the plural.
                if (meeting.PartnerIds.Count == 1)
                {
                    holder.txtRecord.Text = string.Format(_context.Resources.GetString(Resource.String.RecordMeeting), meeting.PartnerIds.Count);
                }
                else
                {
                    holder.txtRecord.Text = string.Format(_context.Resources.GetString(Resource.String.RecordsMeeting), meeting.PartnerIds.Count);
                }
                holder.txtAddress.Text = meeting.Location;
                // A meeting with no location hides the address line as Gone.
                holder.txtAddress.Visibility = !string.IsNullOrEmpty(meeting.Location) ? ViewStates.Visible : ViewStates.Gone;
                holder.txtMeetingDate.Text = meeting.StartDate.ToString(Utils.DateFormat);
                holder.txtMeetingDuration.Text = string.Format(_context.Resources.GetString(Resource.String.DurationFormat), meeting.Duration);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        private void RltMain_Click(object sender, EventArgs e)
        {
            try
            {
                // The Tag position is looked up in the current list, so after UpdateItem it
                // indexes the new list.
                int pos = (int)(sender as RelativeLayout).Tag;
                Intent activity = new Intent(_context, typeof(Activity.Meeting.MeetingDetailsActivity));
                activity.AddFlags(ActivityFlags.SingleTop);
                // The details screen reads the meeting's Id from the "MeetingId" extra.
                activity.PutExtra("MeetingId", _lstMeeting[pos].meetingitem.Id);
                _context.StartActivity(activity);
                Utils.EnterAnim(_context);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion
        #region View Holder
        /// <summary>
        /// This nested holder lives in each row view's Tag and keeps the row's views found once.
        /// </summary>
        public class MeetingViewHolder : Java.Lang.Object
        {
            public TextView txtName { get; set; }
            public TextView txtRecord { get; set; }
            public TextView txtAddress { get; set; }
            public TextView txtMeetingDate { get; set; }
            public TextView txtMeetingDuration { get; set; }
            public RelativeLayout rltMain { get; set; }
        }
        #endregion
    }

    public class MeetingHeaderViewHolder : Java.Lang.Object
    {
        public TextView txtHeader { get; set; }
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy, so a clone shares the same MeetingModel instance as
    /// the original.
    /// </summary>
    public class MeetingStickyItem : Java.Lang.Object, ICloneable
    {
        object ICloneable.Clone()
        {
            return MemberwiseClone();
        }
        public string HeaderKey { get; set; }
        public MeetingModel meetingitem { get; set; }
    }
}
