/*
 * Backs a single-choice branch list in a lead dialog, where each row shows a branch title and a
 * check icon that appears only for the selected branch. GetView recycles rows through a holder
 * kept in the row's Tag and writes the row position into the title's Tag. A tap reads that
 * position, clears IsSelected on every branch, marks the tapped one, gives it to the dialog
 * fragment through AddBranch and redraws. UpdateItem swaps in a new list and fragment.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using GarteVel.Droid.Fragments;
using GarteVel.Models;


namespace GarteVel.Droid.Adapter
{
    public class LeadBranchDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        #region Private Variables

        /// <summary>
        /// Used to inflate row layouts and to look up the typeface.
        /// </summary>
        private Android.App.Activity _context;
        private List<BaseTitleModel> _lstBranch;
        private LeadBranchDialogFragment _leadBranchDialogFrg;

        #endregion

        #region Constructor

        public LeadBranchDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstBranch, LeadBranchDialogFragment leadBranchDialogFrg)
        {
            try
            {
                _context = context;
                _lstBranch = lstBranch;
                _leadBranchDialogFrg = leadBranchDialogFrg;
            }
            catch (Exception ex) { ex.LogException(); }
        }

        #endregion

        #region Override Properties

        /// <summary>
        /// Returns null only when no list is set; an out-of-range index still throws.
        /// </summary>
        public override BaseTitleModel this[int position]
        {
            get
            {
                if (_lstBranch != null)
                {
                    return _lstBranch[position];
                }
                return null;
            }
        }

        public override int Count
        {
            get { return _lstBranch.Count; }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Returns the position itself wrapped as a Java object, not the model; the typed indexer
        /// above gives the model.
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
            BaseTitleModel item = _lstBranch[position];
            LeadBranchDialogAdapterViewHolder holder = null;

            try
            {
                if (view != null)
                    holder = view.Tag as LeadBranchDialogAdapterViewHolder;

                // If there is no ViewHolder to recycle, inflate a new view and create the ViewHolder.
                if (holder == null)
                {
                    holder = new LeadBranchDialogAdapterViewHolder();

                    // The handler is attached only on first inflate, with a prior removal to keep
                    // one subscription, because the position reaches it through Tag.
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.textview_content, null);
                    holder.txtBranch = view.FindViewById<TextView>(Resource.Id.txtTitle);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);

                    holder.txtBranch.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    holder.txtBranch.Click -= TxtBranch_Click;
                    holder.txtBranch.Click += TxtBranch_Click;

                    view.Tag = holder;
                }

                //fill in your items
                holder.txtBranch.Tag = position;
                // The position written into the Tag just above is refreshed on every bind, since
                // recycled rows change position.
                holder.txtBranch.Text = item.Title;
                // Only the selected branch shows the check icon.
                holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex) { ex.LogException(); }

            return view;
        }

        #endregion

        #region Private Events

        private void TxtBranch_Click(object sender, EventArgs e)
        {
            try
            {
                // The Tag holds the row index set in GetView.
                int pos = (int)(sender as TextView).Tag;

                // The lambda assigns false as FindAll visits each branch, which clears every
                // selection before the tapped one is set.
                _lstBranch.FindAll(x => x.IsSelected = false);

                // Tapping row 2 of four leaves only item 2 selected, so after the redraw a single
                // check icon appears on row 2.
                _lstBranch[pos].IsSelected = true;
                _leadBranchDialogFrg.AddBranch(_lstBranch[pos]);

                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Replaces the data and the fragment that receives later taps; NotifyDataSetChanged makes
        /// the list redraw its rows.
        /// </summary>
        public void UpdateItem(List<BaseTitleModel> lstBranch, LeadBranchDialogFragment leadBranchDialogFrg)
        {
            try
            {
                _lstBranch = lstBranch;
                _leadBranchDialogFrg = leadBranchDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }

        #endregion
    }

    #region Private Class

    /// <summary>
    /// A Java.Lang.Object so that it can be stored in a View's Tag; declared at namespace level and
    /// visible only inside the assembly.
    /// </summary>
    class LeadBranchDialogAdapterViewHolder : Java.Lang.Object
    {
        //Your adapter views to re-use
        public TextView txtBranch { get; set; }
        public ImageView imgSelect { get; set; }
    }

    #endregion
}
