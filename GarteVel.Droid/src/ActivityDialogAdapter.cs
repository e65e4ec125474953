/*
 * Feeds a list of activity types into an Android list view for the activity-choice dialog, so that
 * a tap leaves one type marked as selected. GetView builds rows with a cached holder. A tap on a
 * row's name clears every selection, marks the tapped type, hands it to the dialog fragment
 * through AddActivity and redraws the list. UpdateItem swaps in a new list and fragment so the
 * adapter can be reused when the dialog's data changes.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Helpers;
using GarteVel.Models;
namespace GarteVel.Droid
{
    public class ActivityDialogAdapter : Android.Widget.BaseAdapter<ActivityTypesModel>
    {
        private Android.App.Activity _context;
        private List<ActivityTypesModel> _lstActivityType; private ActivityDialogFragment _activityDialogFrg;
        public ActivityDialogAdapter(Android.App.Activity context, List<ActivityTypesModel> lstActivityType, ActivityDialogFragment activityDialogFrg)
        {
            _context = context;
            _lstActivityType = lstActivityType; _activityDialogFrg = activityDialogFrg;
        }
        public override ActivityTypesModel this[int position]
        {
            get
            {
                // Returns null instead of throwing when no list has been given; an out-of-range
                // position still throws from the list.
                return _lstActivityType != null ? _lstActivityType[position] : null;
            }
        }

        public override int Count
        {
            get
            {
                return _lstActivityType.Count;
            }
        }
        /// <summary>
        /// Returns the position itself as a Java object, not the model; callers that want the model
        /// use the typed indexer.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            ActivityTypesModel item = _lstActivityType[position]; ActivityDialogAdapterViewHolder holder = null;
            try
            {
                // Reuses the holder stored in a recycled row's Tag. A new row is inflated only
                // when there is none, so the lookups, font, tint and click wiring run once per row
                // view.
                if (view != null)
                    holder = view.Tag as ActivityDialogAdapterViewHolder;
                if (holder == null)
                {
                    holder = new ActivityDialogAdapterViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.RawActivityDialogLayout, null);
                    holder.txtActivityName = view.FindViewById<TextView>(Resource.Id.txtActivityName);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);
                    holder.txtActivityName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    // Removing before adding keeps a single subscription on this text view.
                    holder.txtActivityName.Click -= TxtActivityName_Click;
                    holder.txtActivityName.Click += TxtActivityName_Click;
                    view.Tag = holder;
                }
                // The position is rewritten on every bind because a recycled row can show a
                // different item; the click handler reads it back from this Tag.
                holder.txtActivityName.Tag = position;
                holder.txtActivityName.Text = item.Name;
                holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex) { ex.LogException(); }
            return view;
        }
        private void TxtActivityName_Click(object sender, EventArgs e)
        {
            try
            {
                int position = (int)(sender as TextView).Tag;
                // The lambda sets IsSelected to false on each item as a side effect, and the list
                // FindAll returns is not used. Clearing first means that after the next line only
                // the tapped type is selected. For example, tapping position 2 after position 0
                // moves the check mark from row 0 to row 2.
                _lstActivityType.FindAll((x => x.IsSelected = false));
                _lstActivityType[position].IsSelected = true;
                _activityDialogFrg.AddActivity(_lstActivityType[position]);
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }
        public void UpdateItem(List<ActivityTypesModel> lstActivityType, ActivityDialogFragment activityDialogFrg)
        {
            try
            {
                _lstActivityType = lstActivityType;
                _activityDialogFrg = activityDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }

        }
    }
    class ActivityDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtActivityName { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
