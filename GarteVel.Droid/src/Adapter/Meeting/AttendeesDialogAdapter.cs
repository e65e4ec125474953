/*
 * Shows attendees as checkable rows in the attendees dialog. Tapping a row flips IsSelected on the
 * model itself and tells AttendeesDialogFragment to add or remove that attendee. It then redraws,
 * and GetView picks the checked or unchecked icon from the flag. The selection therefore lives in
 * the shared model list, and UpdateItem can swap in a new list and fragment.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments.Meeting;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Meeting
{
    using Activity = Android.App.Activity;
    public class AttendeesDialogAdapter : BaseAdapter<AllAttendeesModel>
    {
        public override AllAttendeesModel this[int position] => _lstAttendees?[position];
        public override int Count => _lstAttendees.Count;

        Activity _context;
        List<AllAttendeesModel> _lstAttendees;
        AttendeesDialogFragment _attendeesFragment;

        public AttendeesDialogAdapter(Activity context, List<AllAttendeesModel> lstAttendees, AttendeesDialogFragment attendeesFragment)
        {
            _context = context;
            _lstAttendees = lstAttendees;
            _attendeesFragment = attendeesFragment;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView; // re-use an existing view, if one is available
            AllAttendeesModel model = _lstAttendees[position];
            AttendeesDialogViewHolder holder = null;
            try
            {
                if (view != null)
                    holder = view.Tag as AttendeesDialogViewHolder;
                // A new row is inflated only when convertView is null or its tag holds no holder.
                // The click handler is attached at that point and finds the row through the
                // position tag.
                if (holder == null)
                {
                    holder = new AttendeesDialogViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.timesheet_dialog_filter_item, null);
                    view.Tag = holder;
                    holder.txtAttendees = view.FindViewById<TextView>(Resource.Id.txtItem);
                    holder.imgCheckUnCheck = view.FindViewById<ImageView>(Resource.Id.imgCheckUnCheck);
                    holder.lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                    holder.txtAttendees.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.lnrMain.Click -= LnrMain_Click;
                    holder.lnrMain.Click += LnrMain_Click;
                }
                // Set on every bind so a recycled row's click toggles the attendee it now shows.
                holder.lnrMain.Tag = position;
                holder.txtAttendees.Text = model.Title;

                if (model.IsSelected)
                {
                    holder.imgCheckUnCheck.SetImageResource(Resource.Drawable.ic_check);
                    holder.imgCheckUnCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                }
                else
                {
                    // The tint is cleared first because a recycled row may still carry the nav-bar
                    // tint from a selected attendee.
                    holder.imgCheckUnCheck.ClearColorFilter();
                    holder.imgCheckUnCheck.SetImageResource(Resource.Drawable.ic_unceck);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return view;
        }

        /// <summary>
        /// Toggles the tapped attendee: a selected one is unselected and removed from the fragment,
        /// otherwise it is selected and added. The flag changes before the fragment call, so the
        /// model passed on already carries the new state.
        /// </summary>
        private void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                int pos = (int)(sender as LinearLayout).Tag;
                if (_lstAttendees[pos].IsSelected)
                {
                    _lstAttendees[pos].IsSelected = false;
                    _attendeesFragment.RemoveAttendee(_lstAttendees[pos]);
                }
                else
                {
                    _lstAttendees[pos].IsSelected = true;
                    _attendeesFragment.AddAttendee(_lstAttendees[pos]);
                }

                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces both the list and the fragment and redraws; rows take their checked state from
        /// the IsSelected flags in the new list's models.
        /// </summary>
        public void UpdateItem(List<AllAttendeesModel> lstAttendees, AttendeesDialogFragment attendeesFragment)
        {
            try
            {
                _lstAttendees = lstAttendees;
                _attendeesFragment = attendeesFragment;

                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Holder stored in each row's Tag; the Java.Lang.Object base lets it go into View.Tag.
    /// </summary>
    public class AttendeesDialogViewHolder : Java.Lang.Object
    {
        public TextView txtAttendees { get; set; }
        public ImageView imgCheckUnCheck { get; set; }
        public LinearLayout lnrMain { get; set; }
    }
}
