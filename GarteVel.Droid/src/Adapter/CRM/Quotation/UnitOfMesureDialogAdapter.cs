/*
 * Shows a list of unit-of-measure titles in a dialog, with a check mark beside selected items.
 * GetView reuses rows through a holder kept in each row's Tag, and a single shared click handler
 * reads the tapped position from the text view's Tag. A tap clears every IsSelected flag, marks
 * the tapped item, reports it to the owning UnitOfMesureDialogFragment and redraws, so exactly one
 * item is marked after a tap. UpdateItem swaps in a new list and fragment.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.CRM.Quotation
{
    using Activity = Android.App.Activity;

    public class UnitOfMesureDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        #region ::: VARIABLE CONTROLS DECLARATION:::
        private List<BaseTitleModel> _lstUnitOfMeasure;
        private Activity _context;
        private UnitOfMesureDialogFragment _unitOfMesureDialogFragment;

        /// <summary>
        /// Returns null when no list is set; otherwise indexes the list directly, so an
        /// out-of-range position throws.
        /// </summary>
        public override BaseTitleModel this[int position] { get { return _lstUnitOfMeasure?[position]; } }

        public override int Count { get { return _lstUnitOfMeasure.Count; } }

        /// <summary>
        /// The row position doubles as its id.
        /// </summary>
        public override long GetItemId(int position) { return position; }

        #endregion ::: VARIABLE CONTROLS DECLARATION:::

        #region ::: CONSTRUCTOR:::
        public UnitOfMesureDialogAdapter(Activity context, List<BaseTitleModel> lstUnitOfMeasure, UnitOfMesureDialogFragment unitOfMesureDialogFragment)
        {
            _context = context;
            _lstUnitOfMeasure = lstUnitOfMeasure;
            _unitOfMesureDialogFragment = unitOfMesureDialogFragment;
        }
        #endregion ::: CONSTRUCTOR:::

        #region ::: OVERRIDEN METHODS:::
        /// <summary>
        /// This method initializes all the views.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var row = convertView;
            BaseTitleModel _item = _lstUnitOfMeasure[position];
            UnitOfMeasureDialogViewHolder holder = null;
            try
            {
                // A recycled row carries its holder in Tag; a new row, or one whose Tag isn't this
                // holder type, is inflated from scratch.
                if (row != null)
                    holder = row.Tag as UnitOfMeasureDialogViewHolder;

                if (holder == null)
                {
                    holder = new UnitOfMeasureDialogViewHolder();

                    row = LayoutInflater.From(_context).Inflate(Resource.Layout.unit_of_mesure_dialog_items, null);
                    row.Tag = holder;
                    holder.txtUnitOfMeasure = row.FindViewById<TextView>(Resource.Id.txtUnitOfMeasureDialogItem);
                    holder.imgSelect = row.FindViewById<ImageView>(Resource.Id.imgSelectDialog);
                    holder.txtUnitOfMeasure.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    // Removing before adding keeps exactly one subscription on this text view.
                    holder.txtUnitOfMeasure.Click -= TxtUnitOfMeasure_Click;
                    holder.txtUnitOfMeasure.Click += TxtUnitOfMeasure_Click;
                }
                // Rewritten on every call because a recycled row may now show a different item,
                // e.g. a row first built for position 0 and reused for position 5 must report 5
                // when tapped.
                holder.txtUnitOfMeasure.Tag = position;
                holder.txtUnitOfMeasure.Text = _item.Title;
                // Gone hides the check mark without keeping its space.
                holder.imgSelect.Visibility = _item.IsSelected ? ViewStates.Visible : ViewStates.Gone;

            }
            catch (System.Exception e)
            {
                e.LogException();
            }
            return row;
        }

        private void TxtUnitOfMeasure_Click(object sender, System.EventArgs e)
        {
            try
            {
                int position = (int)((TextView)sender).Tag;
                // The predicate assigns false to each item's IsSelected as FindAll walks the list;
                // the returned list is discarded and only that side effect matters.
                _lstUnitOfMeasure.FindAll(x => x.IsSelected = false);
                _lstUnitOfMeasure[position].IsSelected = true;
                // The fragment is told before the redraw; NotifyDataSetChanged then calls GetView
                // again so only the tapped row shows its check mark.
                _unitOfMesureDialogFragment.AddUnitOfMeasure(_lstUnitOfMeasure[position]);
                NotifyDataSetChanged();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This method updates the item and adds to the adapter
        /// </summary>
        /// <param name="lstUnitOfMeasure">Indicates the list that is to be added to unit of mesure dialog</param>
        public void UpdateItem(List<BaseTitleModel> lstUnitOfMeasure, UnitOfMesureDialogFragment unitOfMesureDialogFragment)
        {
            try
            {
                // The given list replaces the old one by reference, so later taps change flags on
                // this list's items.
                _lstUnitOfMeasure = lstUnitOfMeasure;
                _unitOfMesureDialogFragment = unitOfMesureDialogFragment;
                NotifyDataSetChanged();
            }
            catch (System.Exception error)
            {
                error.LogException();
            }
        }
        #endregion

        #region "--Class--"

        /// <summary>
        /// View Holder to set view input items
        /// </summary>
        public class UnitOfMeasureDialogViewHolder : Java.Lang.Object
        {
            public TextView txtUnitOfMeasure { get; set; }
            public ImageView imgSelect { get; set; }
        }
        #endregion
    }
}
