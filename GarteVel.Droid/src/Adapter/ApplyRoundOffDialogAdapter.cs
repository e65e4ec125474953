/*
 * Lists round-off mode names in a dialog as text rows with a tick image, and ticks the row whose
 * text equals the current mode string. GetView reuses recycled rows through a view holder kept in
 * the row's Tag. It also stores each row's position in the text view's Tag, so the shared click
 * handler can find the tapped entry. A tap passes that entry's string to the owning
 * ApplyRoundOffDialogFragment and redraws the list. UpdateItem replaces the list, the current mode
 * and the fragment together, then redraws.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Helpers;

namespace GarteVel.Droid.Adapter
{
    public class ApplyRoundOffDialogAdapter : BaseAdapter<string>
    {
        Android.App.Activity _context;
        List<string> _lstApplyRoundOff;
        ApplyRoundOffDialogFragment _applyRoundOffDialogFrg;
        string _applyRoundOff;
        /// <summary>
        /// Holder of the row that GetView built or reused most recently; the click handler writes
        /// to this holder rather than to the tapped row's own holder.
        /// </summary>
        ApplyRoundOffDialogAdapterViewHolder holder;

        public ApplyRoundOffDialogAdapter(Android.App.Activity context, List<string> lstApplyRoundOff, string applyRoundOff, ApplyRoundOffDialogFragment applyRoundOffDialogFrg)
        {
            _context = context;
            _lstApplyRoundOff = lstApplyRoundOff;
            _applyRoundOff = applyRoundOff;
            _applyRoundOffDialogFrg = applyRoundOffDialogFrg;
        }

        /// <summary>
        /// Returns null when no list was given, but Count reads the list directly, so a list must
        /// be set before the adapter is attached to a view.
        /// </summary>
        public override string this[int position]
        {
            get
            {
                if (_lstApplyRoundOff != null)
                {
                    return _lstApplyRoundOff[position];
                }

                return null;
            }
        }

        public override int Count
        {
            get
            {
                return _lstApplyRoundOff.Count;
            }
        }

        /// <summary>
        /// Returns the position itself, converted to a Java object, rather than the string at that
        /// position; use the indexer to get the value.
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
            // Read before the try block, so an out-of-range position throws to the caller instead
            // of being logged.
            string applyRoundOffPosition = _lstApplyRoundOff[position];
            holder = null;
            try
            {
                if (view != null)
                    holder = view.Tag as ApplyRoundOffDialogAdapterViewHolder;

                // When there is no view, or a recycled view's Tag is not this holder type, a fresh
                // row is inflated and its holder is built.
                if (holder == null)
                {
                    holder = new ApplyRoundOffDialogAdapterViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.RowAppyRoundOff, null);
                    holder.txtApplyRoundOff = view.FindViewById<TextView>(Resource.Id.txtApplyRoundOff);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);

                    holder.txtApplyRoundOff.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // Removing the handler before adding it keeps a single subscription on each
                    // text view.
                    holder.txtApplyRoundOff.Click -= TxtApplyRoundOff_Click;
                    holder.txtApplyRoundOff.Click += TxtApplyRoundOff_Click;

                    view.Tag = holder;
                }

                // Reset first because a recycled row still carries the visibility from the row it
                // showed before.
                holder.imgSelect.Visibility = ViewStates.Gone;
                // Rewritten on every bind, so a recycled text view reports its current row when
                // clicked.
                holder.txtApplyRoundOff.Tag = position;

                holder.txtApplyRoundOff.Text = applyRoundOffPosition;

                // The match is exact and case-sensitive: with current mode "Manual", only a row
                // whose text is exactly "Manual" shows the tick.
                if (_applyRoundOff == holder.txtApplyRoundOff.Text)
                {
                    holder.imgSelect.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        private void TxtApplyRoundOff_Click(object sender, EventArgs e)
        {
            try
            {
                // Reads back the position stored on the text view during binding.
                int pos = (int)(sender as TextView).Tag;

                // Text equal to the Automatic, Manual or NoRoundoff enum names shows the tick on
                // the holder field, and any other text hides it. The redraw that follows sets the
                // ticks again from _applyRoundOff, which this handler does not change.
                if (_lstApplyRoundOff[pos] == ApplyRoundOff.Automatic.ToString())
                {
                    holder.imgSelect.Visibility = ViewStates.Visible;
                }
                else if (_lstApplyRoundOff[pos] == ApplyRoundOff.Manual.ToString())
                {
                    holder.imgSelect.Visibility = ViewStates.Visible;
                }
                else if (_lstApplyRoundOff[pos] == ApplyRoundOff.NoRoundoff.ToString())
                {
                    holder.imgSelect.Visibility = ViewStates.Visible;
                }
                else
                {
                    holder.imgSelect.Visibility = ViewStates.Gone;
                }

                // The fragment receives the entry's text, not its position.
                _applyRoundOffDialogFrg.AddApplyRoundOffPosition(_lstApplyRoundOff[pos]);
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces all three values at once; after the redraw, the tick follows the new
        /// applyRoundOff string.
        /// </summary>
        public void UpdateItem(List<string> lstApplyRoundOff, string applyRoundOff, ApplyRoundOffDialogFragment applyRoundOffDialogFrg)
        {
            try
            {
                _lstApplyRoundOff = lstApplyRoundOff;
                _applyRoundOff = applyRoundOff;
                _applyRoundOffDialogFrg = applyRoundOffDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    class ApplyRoundOffDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtApplyRoundOff { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
