/*
 * Lists fiscal positions in a dialog as a single-choice list, where each row shows a title and a
 * tick that is visible only for the selected item. Rows reuse views through a holder stored in the
 * view's Tag, and the title's Tag carries the row's current position. Tapping a title clears every
 * item's IsSelected, marks the tapped one, passes it to the owning
 * CompanyFiscalPositionDialogFragment and redraws the list. UpdateItem swaps in a new list and
 * fragment.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Contacts
{
    public class CompanyFiscalPositionDialogAdapter : BaseAdapter<FiscalPositionModel>
    {
        #region Declarations

        private Android.App.Activity _context;
        private List<FiscalPositionModel> _lstFiscalPosition;
        /// <summary>
        /// Receives the chosen item through AddFiscalPosition on every tap.
        /// </summary>
        private CompanyFiscalPositionDialogFragment _fiscalPositionDialogFrg;
        #endregion
        #region Constructor
        public CompanyFiscalPositionDialogAdapter(Android.App.Activity context, List<FiscalPositionModel> lstFiscalPosition, CompanyFiscalPositionDialogFragment fiscalPositionDialogFrg)
        {
            _context = context;
            _lstFiscalPosition = lstFiscalPosition;
            _fiscalPositionDialogFrg = fiscalPositionDialogFrg;
        }
        #endregion
        #region Overrides

        /// <summary>
        /// Returns null while the list is null instead of indexing into it.
        /// </summary>
        public override FiscalPositionModel this[int position]
        {
            get
            {
                if (_lstFiscalPosition != null)
                {
                    return _lstFiscalPosition[position];
                }
                return null;
            }
        }

        public override int Count
        {
            get { return _lstFiscalPosition.Count; }
        }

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
            FiscalPositionModel item = _lstFiscalPosition[position];
            CompanyFiscalPositionDialogAdapterViewHolder holder = null;
            try
            {
                if (view != null)
                    holder = view.Tag as CompanyFiscalPositionDialogAdapterViewHolder;

                // No holder means either no recycled view or a view without one of these holders,
                // so a fresh row is inflated and its click handler attached once.
                if (holder == null)
                {
                    holder = new CompanyFiscalPositionDialogAdapterViewHolder();

                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.CompanyFiscalPositionDialogAdapter, null);
                    holder.txtFiscalPostion = view.FindViewById<TextView>(Resource.Id.txtFiscalPostion);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);

                    holder.txtFiscalPostion.SetTypeface(FontFactory.GetRobotoMedium(_context), Android.Graphics.TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    holder.txtFiscalPostion.Click -= TxtFiscalPostion_Click;
                    holder.txtFiscalPostion.Click += TxtFiscalPostion_Click;

                    view.Tag = holder;
                }

                // Rewritten on every bind because a recycled view can move to another position;
                // the click handler reads it to find the item.
                holder.txtFiscalPostion.Tag = position;
                holder.txtFiscalPostion.Text = item.Title;
                holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }
        #endregion

        #region Events
        private void TxtFiscalPostion_Click(object sender, EventArgs e)
        {
            try
            {
                // GetView stores the Tag from an int, so casting it back gives the row position.
                int position = (int)(sender as TextView).Tag;
                // The predicate assigns false to each item as it is tested, which clears every
                // selection; the list that FindAll returns is not used.
                _lstFiscalPosition.FindAll(x => x.IsSelected = false);
                _lstFiscalPosition[position].IsSelected = true;
                _fiscalPositionDialogFrg.AddFiscalPosition(_lstFiscalPosition[position]);
                // Redraws the rows so the tick moves to the new selection.
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Takes a new list and fragment and redraws; later taps update the new list and notify the
        /// new fragment.
        /// </summary>
        public void UpdateItem(List<FiscalPositionModel> lstFiscalPosition, CompanyFiscalPositionDialogFragment fiscalPositionDialogFrg)
        {
            try
            {
                _lstFiscalPosition = lstFiscalPosition;
                _fiscalPositionDialogFrg = fiscalPositionDialogFrg;
                NotifyDataSetChanged();

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }

    /// <summary>
    /// Cached row views, stored in the row's Tag so FindViewById runs only when a row is first
    /// inflated.
    /// </summary>
    class CompanyFiscalPositionDialogAdapterViewHolder : Java.Lang.Object
    {
        #region Declarations 

        public TextView txtFiscalPostion { get; set; }
        public ImageView imgSelect { get; set; }
        #endregion
    }
}
