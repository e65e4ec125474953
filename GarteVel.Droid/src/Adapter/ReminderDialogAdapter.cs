/*
 * Feeds ReminderDialogFragment a checkbox-style list of ReminderModel rows. GetView binds each
 * Title to a recycled row and picks a checked or unchecked image from IsSelected. Taps on the
 * whole row go to LnrMain_Click, which flips the tapped model's IsSelected, tells the fragment to
 * add or remove it, and redraws. UpdateItem swaps in a new list and fragment.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarteVel.Droid;
using GarteVel.Droid.Fragments;
using GarteVel.Models;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter
{
    /// <summary>
    /// Multi-choice reminder list. Each tap toggles one row: selecting calls AddReminder,
    /// deselecting calls RemoveReminder on the fragment. Other rows are untouched.
    /// </summary>
    public class ReminderDialogAdapter : BaseAdapter<ReminderModel>
    {
        Android.App.Activity _context;
        /// <summary>
        /// The caller's list; taps flip IsSelected on its ReminderModel objects directly.
        /// </summary>
        List<ReminderModel> _lstReminderModels;
        ReminderDialogFragment _reminderDialogFrg;

        public ReminderDialogAdapter(Android.App.Activity context, List<ReminderModel> lstReminderModels, ReminderDialogFragment reminderDialogFrg)
        {
            _context = context;
            _lstReminderModels = lstReminderModels;
            _reminderDialogFrg = reminderDialogFrg;
        }

        public override ReminderModel this[int position]
        {
            get
            {
                if (_lstReminderModels != null)
                    return _lstReminderModels[position];
                else
                    return null;
            }
        }

        /// <summary>
        /// Dereferences the list with no null check, so a null list throws here even though the
        /// indexer tolerates it.
        /// </summary>
        public override int Count
        {
            get
            {
                return _lstReminderModels.Count;
            }
        }

        /// <summary>
        /// Returns the position, not the model; the typed indexer gives the ReminderModel.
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
            var view = convertView; // re-use an existing view, if one is available               
            // Looked up before the try, so an invalid position is not logged by the catch below.
            ReminderModel item = _lstReminderModels[position];
            ReminderDialogAdapterViewHolder holder = null;
            try
            {
                // Check to see if view is null. If so, we have to inflate it.
                // ListView asks us to recycle the view for us.
                if (view != null)
                    holder = view.Tag as ReminderDialogAdapterViewHolder;

                // New rows only: this layout has its own checkbox image and a root LinearLayout,
                // which are cached here with the font applied once.
                if (holder == null)
                {
                    holder = new ReminderDialogAdapterViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.adapter_reminder_dialog, null);
                    holder.txtReminderName = view.FindViewById<TextView>(Resource.Id.txtTitle);
                    holder.imgCheckUnCheck = view.FindViewById<ImageView>(Resource.Id.imgCheckUnCheck);
                    holder.lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                    holder.txtReminderName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    // The click goes on the whole row layout rather than the text, and is
                    // subscribed once per inflated row; the removal keeps it from doubling.
                    holder.lnrMain.Click -= LnrMain_Click;
                    holder.lnrMain.Click += LnrMain_Click;

                    view.Tag = holder;
                }

                // The row's current position is saved on the layout each bind, because
                // LnrMain_Click reads it from there and recycled rows change position.
                holder.lnrMain.Tag = position;
                holder.txtReminderName.Text = item.Title;

                // Both branches set the image and the tint every time, since a recycled row can
                // move from checked to unchecked; without ClearColorFilter an unchecked image
                // would keep the previous tint.
                if (item.IsSelected)
                {
                    holder.imgCheckUnCheck.SetImageResource(Resource.Drawable.check_checkbox_material);
                    holder.imgCheckUnCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                }
                else
                {
                    holder.imgCheckUnCheck.ClearColorFilter();
                    holder.imgCheckUnCheck.SetImageResource(Resource.Drawable.uncheck_checkbox_material);
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return view;
        }

        void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                // The sender is the row's LinearLayout, whose Tag holds the position from the
                // latest bind.
                int position = (int)((sender as LinearLayout).Tag);
                // Example: rows A (selected) and B (not); tapping B selects B and calls
                // AddReminder(B), leaving A selected; tapping A then deselects it and calls
                // RemoveReminder(A).
                if (_lstReminderModels[position].IsSelected)
                {
                    _lstReminderModels[position].IsSelected = false;
                    _reminderDialogFrg.RemoveReminder(_lstReminderModels[position]);
                }
                else
                {
                    _lstReminderModels[position].IsSelected = true;
                    _reminderDialogFrg.AddReminder(_lstReminderModels[position]);
                }
                // Redraws so each row's checkbox image matches the new IsSelected values.
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Points later taps at the new list and fragment, then redraws; failures are logged only.
        /// </summary>
        public void UpdateItem(List<ReminderModel> lstReminderModels, ReminderDialogFragment reminderDialogFrg)
        {
            try
            {
                _lstReminderModels = lstReminderModels;
                _reminderDialogFrg = reminderDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Stored in each row's Tag, hence a Java.Lang.Object subclass; it also keeps the row layout
    /// because that view carries the click handler.
    /// </summary>
    class ReminderDialogAdapterViewHolder : Java.Lang.Object
    {
        //Your adapter views to re-use
        public TextView txtReminderName { get; set; }
        public ImageView imgCheckUnCheck { get; set; }
        public LinearLayout lnrMain { get; set; }
    }
}
