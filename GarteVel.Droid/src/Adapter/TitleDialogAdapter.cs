/*
 * Backs the single-choice title list inside TitleDialogFragment. GetView writes each
 * BaseTitleModel's Title into a recycled row and shows the tick only for selected items. A tap on
 * a title runs TxtTitle_Click, which deselects everything, selects the tapped item, passes it to
 * the fragment's AddTitle and refreshes the list. UpdateItem installs a new list and fragment.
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
    public class TitleDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        Android.App.Activity _context;
        /// <summary>
        /// Refers to the caller's list, so tapping changes IsSelected on the caller's
        /// BaseTitleModel objects.
        /// </summary>
        List<BaseTitleModel> _lstTitleModels;
        TitleDialogFragment _titleDialogFrg;

        public TitleDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstTitleModels, TitleDialogFragment titleDialogFrg)
        {
            _context = context;
            _lstTitleModels = lstTitleModels;
            _titleDialogFrg = titleDialogFrg;
        }

        public override BaseTitleModel this[int position]
        {
            get
            {
                if (_lstTitleModels != null)
                    return _lstTitleModels[position];
                else
                    return null;
            }
        }

        /// <summary>
        /// Accesses the list without a null guard, so it must be set before the ListView asks for
        /// its count.
        /// </summary>
        public override int Count
        {
            get
            {
                return _lstTitleModels.Count;
            }
        }

        /// <summary>
        /// Gives back the position; the typed indexer is the way to get the BaseTitleModel.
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
            // Resolved before the try, so an out-of-range position is not absorbed by the logging
            // catch.
            BaseTitleModel item = _lstTitleModels[position];
            TitleDialogAdapterViewHolder holder = null;
            try
            {
                // Check to see if view is null. If so, we have to inflate it.
                // ListView asks us to recycle the view for us.
                if (view != null)
                    holder = view.Tag as TitleDialogAdapterViewHolder;

                // Only rows without a holder are inflated; their views, font and tick tint are set
                // up once here and reused when the row is recycled.
                if (holder == null)
                {
                    holder = new TitleDialogAdapterViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.adapter_title_dialog, null);
                    holder.txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);
                    holder.txtTitle.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    // Subscribed once per new row, and the removal first prevents a second
                    // subscription on the same TextView.
                    holder.txtTitle.Click -= TxtTitle_Click;
                    holder.txtTitle.Click += TxtTitle_Click;

                    view.Tag = holder;
                }

                // Updated every bind since a recycled row may now show another item;
                // TxtTitle_Click reads the position from here.
                holder.txtTitle.Tag = position;
                holder.txtTitle.Text = item.Title;

                if (item.IsSelected)
                    holder.imgSelect.Visibility = ViewStates.Visible;
                else
                    holder.imgSelect.Visibility = ViewStates.Gone;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return view;
        }

        void TxtTitle_Click(object sender, EventArgs e)
        {
            try
            {
                // The Tag carries the position assigned by the most recent bind.
                int position = (int)((sender as TextView).Tag);
                // Inside FindAll the lambda assigns false to each item's IsSelected, which
                // deselects the whole list; what FindAll returns is ignored.
                _lstTitleModels.FindAll(x => x.IsSelected = false);
                // Example: four titles with title 2 selected; tapping title 0 clears all, marks
                // title 0, calls AddTitle with it and redraws, so the tick moves from row 2 to row
                // 0.
                _lstTitleModels[position].IsSelected = true;
                _titleDialogFrg.AddTitle(_lstTitleModels[position]);
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the list and fragment, then redraws; errors are only logged.
        /// </summary>
        public void UpdateItem(List<BaseTitleModel> lstTitleModels, TitleDialogFragment titleDialogFrg)
        {
            try
            {
                _lstTitleModels = lstTitleModels;
                _titleDialogFrg = titleDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Lives in each row's Tag, which requires a Java.Lang.Object.
    /// </summary>
    class TitleDialogAdapterViewHolder : Java.Lang.Object
    {
        //Your adapter views to re-use
        public TextView txtTitle { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
