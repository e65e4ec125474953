/*
 * Feeds a single-choice list of UserSearchModel entries, each shown as a name with a check icon,
 * to a list view inside DepartmentDialogFragment. GetView inflates a row only when the recycled
 * view has no holder, keeps its widgets in a holder stored in the view's Tag, and rebinds the name
 * and check mark for the current position. Tapping a name clears every item's IsSelected, marks
 * the tapped one, hands it to the fragment through AddDepartment and redraws the list. UpdateItem
 * swaps in a new list and fragment, so later clicks act on the list last given.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter
{
    public class DepartmentDialogAdapter : BaseAdapter<UserSearchModel>
    {
        #region Declaration

        Android.App.Activity _context;
        List<UserSearchModel> _lstDepartmentModels;
        DepartmentDialogFragment _departmentDialogFrg;
        #endregion

        public DepartmentDialogAdapter(Android.App.Activity context, List<UserSearchModel> lstDepartmentModels, DepartmentDialogFragment departmentDialogFrg)
        {
            _context = context;
            _lstDepartmentModels = lstDepartmentModels;
            _departmentDialogFrg = departmentDialogFrg;
        }

        /// <summary>
        /// The typed indexer returns the model itself, or null when no list is set; GetItem below
        /// hands back only the position.
        /// </summary>
        public override UserSearchModel this[int position] => _lstDepartmentModels == null ? null : _lstDepartmentModels[position];

        public override int Count => _lstDepartmentModels.Count;

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns the position converted to a Java object, not the model; callers wanting the
            // model use the typed indexer.
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            var item = _lstDepartmentModels[position];
            DepartmentDialogAdapterViewHolder holder = null;
            try
            {
                holder = view?.Tag as DepartmentDialogAdapterViewHolder;
                //If holder is null then inflate view and initlaize holder
                if (holder == null)
                {
                    holder = new DepartmentDialogAdapterViewHolder();
                    // Inflated without a parent, so layout attributes on the row's root element
                    // are not applied against the list.
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.dialog_distribution_item, null);
                    holder.txtDepartmentName = view.FindViewById<TextView>(Resource.Id.txtDistributionName);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);

                    //Fonts
                    holder.txtDepartmentName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);

                    //colors
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // Removing the handler before adding it keeps exactly one subscription on this
                    // text view.
                    holder.txtDepartmentName.Click -= TxtDepartment_Click;
                    holder.txtDepartmentName.Click += TxtDepartment_Click;
                    view.Tag = holder;
                }

                // Recycled rows move between positions, so the position is written to the Tag on
                // every bind; the shared click handler reads it back to find the tapped item.
                holder.txtDepartmentName.Tag = position;
                holder.txtDepartmentName.Text = item.Name;
                // Visibility is set both ways because a recycled row may still show the check mark
                // of the item it held before.
                holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        private void TxtDepartment_Click(object sender, EventArgs e)
        {
            try
            {
                var position = (int)(sender as TextView).Tag;
                // The lambda assigns false and returns that false, so FindAll visits every item
                // and clears each IsSelected, and its empty result is discarded.
                _lstDepartmentModels.FindAll(x => x.IsSelected = false);
                _lstDepartmentModels[position].IsSelected = true;
                // The fragment receives the chosen model; NotifyDataSetChanged then rebinds the
                // rows so only this one shows the check mark.
                _departmentDialogFrg.AddDepartment(_lstDepartmentModels[position]);

                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void UpdateItem(List<UserSearchModel> lstDepartmentModels, DepartmentDialogFragment departmentDialogFrg)
        {
            try
            {
                // Later clicks index into this new list with positions taken from row tags, so the
                // rows are redrawn at once to match it.
                _lstDepartmentModels = lstDepartmentModels;
                _departmentDialogFrg = departmentDialogFrg;

                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    class DepartmentDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtDepartmentName { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
