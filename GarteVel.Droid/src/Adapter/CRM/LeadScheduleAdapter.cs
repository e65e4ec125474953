/*
 * Shows lead schedule entries in a RecyclerView. Each row is the lead_schedule_user layout wrapped
 * in a MaterialRippleLayout, which gives it a touch ripple. OnCreateViewHolder builds a
 * LeadScheduleHolder that looks up the row's child views once and sets their fonts.
 * OnBindViewHolder writes the row position into the tags of the main and action layouts, then
 * hands the list item to BindData. UpdateItems swaps in a new list and redraws every row, so the
 * adapter only ever shows the list it was last given.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Balysv.Materialripple;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.CRM
{
    public class LeadScheduleAdapter : RecyclerView.Adapter
    {

        private Android.App.Activity _context;
        /// <summary>
        /// Holds the caller's list by reference, not a copy, so changes the caller makes to it
        /// appear at the next bind or count.
        /// </summary>
        private List<LeadScheduleModel> _lstLeadSchedule;

        public LeadScheduleAdapter(Android.App.Activity context, List<LeadScheduleModel> lstLeadSchedule)
        {
            _context = context;
            _lstLeadSchedule = lstLeadSchedule;
        }

        /// <summary>
        /// Reads the count from whichever list was last assigned, so it changes immediately after
        /// UpdateItems.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                return _lstLeadSchedule.Count;
            }
        }

        /// <summary>
        /// The RecyclerView calls this for each visible position, including recycled holders, so
        /// every field and tag is rewritten on each call rather than only at creation.
        /// </summary>
        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                LeadScheduleHolder viewHolder = holder as LeadScheduleHolder;
                // Writing the position into each layout's Tag on every bind lets code that reads
                // those tags map a view back to its current row, even after the holder was
                // recycled for another position.
                viewHolder.lnrMain.Tag = position;
                viewHolder.rltMarkDone.Tag = position;
                viewHolder.rltEdit.Tag = position;
                viewHolder.rltCancel.Tag = position;
                LeadScheduleModel modal = _lstLeadSchedule[position];
                // Any exception here, including from a holder that is not a LeadScheduleHolder
                // (the as-cast yields null), is logged, and the row keeps whatever the holder
                // showed before.
                viewHolder.BindData(modal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the list reference, then calls NotifyDataSetChanged so all rows rebind and
        /// ItemCount is read again.
        /// </summary>
        public void UpdateItems(List<LeadScheduleModel> lstLeadSchedule)
        {
            try
            {
                _lstLeadSchedule = lstLeadSchedule;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflates with attachToRoot false because the RecyclerView attaches the row itself.
            // The ripple wrapper becomes the holder's item view. The unchecked cast is needed
            // because the hex literal is above int.MaxValue.
            MaterialRippleLayout layout = (MaterialRippleLayout)MaterialRippleLayout.On(LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.lead_schedule_user, parent, false))
                        .RippleOverlay(true)
                        .RippleAlpha(0.2f)
                        .RippleColor(unchecked((int)0x8096989A))
                        .RippleHover(true)
                        .Create();
            LeadScheduleHolder vh = new LeadScheduleHolder(layout, _context);
            return vh;
        }

        /// <summary>
        /// Caches the row's child views so that binding does not repeat FindViewById lookups.
        /// FindViewById on the ripple wrapper still finds them, because it searches descendants.
        /// </summary>
        public class LeadScheduleHolder : Android.Support.V7.Widget.RecyclerView.ViewHolder
        {
            public ImageView imgUserIcon { get; set; }
            public TextView txtTime { get; set; }
            public TextView txtSummary { get; set; }
            public TextView txtDescription { get; set; }           
            public RelativeLayout rltMarkDone { get; set; }
            public RelativeLayout rltEdit { get; set; }
            public RelativeLayout rltCancel { get; set; }
            public LinearLayout lnrMain { get; set; }

            private Android.App.Activity _activity;
            private LeadScheduleModel _item;

            public LeadScheduleHolder(View v, Android.App.Activity activity) : base(v)
            {
                try
                {
                    _activity = activity;
                    imgUserIcon = v.FindViewById<ImageView>(Resource.Id.imgUserIcon);
                    txtTime = v.FindViewById<TextView>(Resource.Id.txtTime);
                    txtSummary = v.FindViewById<TextView>(Resource.Id.txtSummary);
                    txtDescription = v.FindViewById<TextView>(Resource.Id.txtDescription);
                    rltMarkDone = v.FindViewById<RelativeLayout>(Resource.Id.rltMarkDone);
                    // The mark-done, edit and cancel labels are kept only as locals. They are
                    // looked up just to set their typeface and are never touched again when
                    // binding.
                    TextView txtMarkDone = v.FindViewById<TextView>(Resource.Id.txtMarkDone);
                    rltEdit = v.FindViewById<RelativeLayout>(Resource.Id.rltEdit);
                    TextView txtEdit = v.FindViewById<TextView>(Resource.Id.txtEdit);
                    rltCancel = v.FindViewById<RelativeLayout>(Resource.Id.rltCancel);
                    TextView txtCancel = v.FindViewById<TextView>(Resource.Id.txtCancel);
                    lnrMain = v.FindViewById<LinearLayout>(Resource.Id.lnrMain);

                    // If any lookup above returned null, this call throws. The catch then logs it
                    // and skips every font assignment after the failing one.
                    txtTime.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtSummary.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtDescription.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtMarkDone.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtEdit.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtCancel.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            /// <summary>
            /// Sets the time text from DateDeadline, then the summary and description texts, then
            /// loads the assigned user's image. If one of these throws, the fields set before it
            /// keep their new values and later ones keep the values left by the previous item.
            /// </summary>
            public void BindData(LeadScheduleModel item)
            {
                try
                {
                    _item = item;
                    txtTime.Text = item.DateDeadline;
                    txtSummary.Text = item.Summary;
                    txtDescription.Text = item.Description;

                    // Passes the user_icon_material mipmap drawable together with AssignUserUrl
                    // into the shared image loader.
                    Utils.SetRemoteImage(imgUserIcon, item.AssignUserUrl, true, true, ContextCompat.GetDrawable(_activity, Resource.Mipmap.user_icon_material), 0, 0, 3, 0);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }
    }
}
