/*
 * Lists state models by Title as a single-choice list for a state dialog fragment. Each
 * spinner-item row holds a text view and a tinted select image, which shows only for a model whose
 * IsSelected is true. A holder stored in the row's Tag lets recycled rows skip lookups. The text
 * view's Tag carries the row position, which the click handler reads to clear every selection,
 * mark the tapped state, send it to AddState and redraw.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Models;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter
{
    using Activity = Android.App.Activity;
    public class StateDialogAdapter : BaseAdapter<StateModel>
    {
        private Activity _context;
        private List<StateModel> _lstStateModels;
        private StateDialogFragment _stateDialogFrg;

        public StateDialogAdapter(Activity context, List<StateModel> lstStateModels, StateDialogFragment stateDialogFrg)
        {
            _context = context;
            _lstStateModels = lstStateModels;
            _stateDialogFrg = stateDialogFrg;
        }

        /// <summary>
        /// Returns null if the list field is null, rather than indexing.
        /// </summary>
        public override StateModel this[int position] { get { if (_lstStateModels != null) { return _lstStateModels[position]; } return null; } }

        public override int Count { get { return _lstStateModels.Count; } }

        /// <summary>
        /// Returns the position as a Java object, not the state model.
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
            View row = convertView;
            // Read before the try, so an invalid position reaches the caller.
            StateModel item = _lstStateModels[position];
            StateDialogAdapterViewHolder holder = null;
            try
            {
                if (row != null)
                {
                    // A Tag without this holder type means the row is rebuilt from the layout.
                    holder = row.Tag as StateDialogAdapterViewHolder;
                }

                if (holder == null)
                {
                    holder = new StateDialogAdapterViewHolder();

                    row = LayoutInflater.From(_context).Inflate(Resource.Layout.layoutspinneritem, null);

                    holder.txtStateName = row.FindViewById<TextView>(Resource.Id.txtitem);
                    holder.imgSelect = row.FindViewById<ImageView>(Resource.Id.imgSelect);
                    holder.txtStateName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    // Subscribed once when the row is inflated, with a prior -= so it is never
                    // attached twice.
                    holder.txtStateName.Click -= TxtStateName_Click;
                    holder.txtStateName.Click += TxtStateName_Click;

                    row.Tag = holder;
                }

                // Updated on every bind, because a recycled view may carry an older position.
                holder.txtStateName.Tag = position;
                holder.txtStateName.Text = item.Title;
                // Gone keeps unselected rows free of the image's space.
                holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex) { ex.LogException(); }
            return row;
        }

        private void TxtStateName_Click(object sender, EventArgs e)
        {
            try
            {
                int position = (int)((sender as TextView).Tag);
                // The assignment inside the predicate sets every item's IsSelected to false, and
                // the returned list is dropped.
                _lstStateModels.FindAll(x => x.IsSelected = false);
                // Only the tapped state stays selected. For example, tapping row 2 when row 5 was
                // marked leaves only row 2 marked.
                _lstStateModels[position].IsSelected = true;
                _stateDialogFrg.AddState(_lstStateModels[position]);
                // A redraw moves the checkmark to the new selection.
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }

        public void UpdateItem(List<StateModel> lstStateModels, StateDialogFragment stateDialogFrg)
        {
            try
            {
                // The incoming list's IsSelected flags decide which rows show the image.
                _lstStateModels = lstStateModels;
                _stateDialogFrg = stateDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }

    class StateDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtStateName { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
