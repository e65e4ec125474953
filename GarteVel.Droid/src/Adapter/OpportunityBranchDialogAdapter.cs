/*
 * Backs a single-choice branch list in an opportunity dialog, with Android types written under
 * their full namespaces. Each row shows a branch title and a check icon that appears only for the
 * selected branch. Rows are recycled through a holder kept in the row's Tag, and the title's Tag
 * carries the row position to a shared click handler. A tap clears IsSelected on every branch,
 * marks the tapped one, hands it to the dialog fragment through AddBranch and redraws. UpdateItem
 * swaps in a new list and fragment.
 */
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Models;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter
{
    public class OpportunityBranchDialogAdapter : Android.Widget.BaseAdapter<BaseTitleModel>
    {
        #region Private Variables
        /// <summary>
        /// Used to inflate row layouts and to look up the typeface.
        /// </summary>
        private Android.App.Activity _context;
        private List<BaseTitleModel> _lstBranch;
        private OpportunityBranchDialogFragment _opportunityBranchDialogFrg;
        #endregion

        #region Constructor
        public OpportunityBranchDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstBranch, OpportunityBranchDialogFragment opportunityBranchDialogFrg)
        {
            try
            {
                _context = context;
                _lstBranch = lstBranch;
                _opportunityBranchDialogFrg = opportunityBranchDialogFrg;
            }
            catch (Exception ex) { ex.LogException(); }
        }
        #endregion

        #region Override Properties

        /// <summary>
        /// Returns null only when no list is set; an index outside the list still throws.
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
        /// Gives back the position wrapped as a Java object rather than the model, which is
        /// available through the typed indexer.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        /// <summary>
        /// Ids are positions, so they identify slots, not branches.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            Android.Views.View view = convertView;
            BaseTitleModel item = _lstBranch[position];
            OpportunityBranchDialogAdapterViewHolder holder = null;

            try
            {
                // A recycled row carries its holder in Tag; any other view is replaced by a fresh
                // inflate.
                if (view != null)
                    holder = view.Tag as OpportunityBranchDialogAdapterViewHolder;

                // If there is no ViewHolder to recycle, inflate a new view and create the ViewHolder.
                if (holder == null)
                {
                    holder = new OpportunityBranchDialogAdapterViewHolder();

                    view = Android.Views.LayoutInflater.From(_context).Inflate(Resource.Layout.textview_content, null);
                    holder.txtBranch = view.FindViewById<Android.Widget.TextView>(Resource.Id.txtTitle);
                    holder.imgSelect = view.FindViewById<Android.Widget.ImageView>(Resource.Id.imgSelect);

                    holder.txtBranch.SetTypeface(FontFactory.GetRobotoMedium(_context), Android.Graphics.TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // Wired only on first inflate, with a prior removal to keep one subscription;
                    // the current row is found through the title's Tag, not by rewiring.
                    holder.txtBranch.Click -= TxtBranch_Click;
                    holder.txtBranch.Click += TxtBranch_Click;

                    view.Tag = holder;
                }

                //fill in your items
                holder.txtBranch.Tag = position;
                // The position stored in the title's Tag just above is rewritten on every bind,
                // because a recycled row may show a different branch.
                holder.txtBranch.Text = item.Title;
                holder.imgSelect.Visibility = item.IsSelected ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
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
                // The Tag holds the row index written in GetView.
                int pos = (int)(sender as Android.Widget.TextView).Tag;

                // The lambda sets IsSelected to false on each branch as FindAll visits it, so all
                // earlier selections are cleared first.
                _lstBranch.FindAll(x => x.IsSelected = false);

                // With three branches and row 0 tapped, only item 0 stays selected, so after the
                // redraw only that row shows the icon.
                _lstBranch[pos].IsSelected = true;
                _opportunityBranchDialogFrg.AddBranch(_lstBranch[pos]);

                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Swaps the data and the fragment that receives later selections, then makes the list call
        /// GetView again.
        /// </summary>
        public void UpdateItem(List<BaseTitleModel> lstBranch, OpportunityBranchDialogFragment opportunityBranchDialogFrg)
        {
            try
            {
                _lstBranch = lstBranch;
                _opportunityBranchDialogFrg = opportunityBranchDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }

        #endregion

    }

    #region Private Class

    /// <summary>
    /// Extends Java.Lang.Object so that it can be stored in a View's Tag; declared at namespace
    /// level and visible only inside the assembly.
    /// </summary>
    class OpportunityBranchDialogAdapterViewHolder : Java.Lang.Object
    {
        //Your adapter views to re-use
        public Android.Widget.TextView txtBranch { get; set; }
        public Android.Widget.ImageView imgSelect { get; set; }
    }

    #endregion

}
