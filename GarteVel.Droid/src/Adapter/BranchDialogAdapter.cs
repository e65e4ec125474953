/*
 * Shows branch titles in a single-choice dialog list, drawing each row from the round-off row
 * layout and ticking the model whose IsSelected is true. Selection is stored on the BaseTitleModel
 * objects themselves. A tap clears IsSelected on every model, sets it on the tapped one, reports
 * that model to the owning BranchDialogFragment and redraws. Rows are recycled through a holder
 * kept in the view's Tag, and each text view's Tag carries its position for the click handler.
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
    public class BranchDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        Android.App.Activity _context;
        List<BaseTitleModel> _lstBranch;
        BranchDialogFragment _branchDialogFrg;

        public BranchDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstBranch, BranchDialogFragment branchDialogFrg)
        {
            try
            {
                _context = context;
                _lstBranch = lstBranch;
                _branchDialogFrg = branchDialogFrg;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns null when no list was set, while Count has no such check, so the list must exist
        /// before the adapter is used.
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
            get
            {
                return _lstBranch.Count;
            }
        }

        /// <summary>
        /// Returns the position wrapped as a Java object, not the branch model.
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
            // Read outside the try block, so a bad position throws instead of being logged.
            BaseTitleModel branch = _lstBranch[position];
            BranchDialogAdapterViewHolder holder = null;
            try
            {
                if (view != null)
                    holder = view.Tag as BranchDialogAdapterViewHolder;

                if (holder == null)
                {
                    holder = new BranchDialogAdapterViewHolder();
                    // Reuses the round-off row layout, which is why the txtApplyRoundOff and
                    // imgSelect ids appear here.
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.RowAppyRoundOff, null);
                    holder.txtBranch = view.FindViewById<TextView>(Resource.Id.txtApplyRoundOff);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);

                    holder.txtBranch.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // Removing the handler first keeps a single subscription on each text view.
                    holder.txtBranch.Click -= TxtBranch_Click;
                    holder.txtBranch.Click += TxtBranch_Click;
                    view.Tag = holder;
                }

                // Rewritten on every bind, so the click handler reads the row the recycled view
                // currently shows.
                holder.txtBranch.Tag = position;
                holder.txtBranch.Text = branch.Title;
                // Set in both cases, so a recycled row never keeps the tick of the branch it
                // showed before.
                holder.imgSelect.Visibility = branch.IsSelected == true ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        private void TxtBranch_Click(object sender, EventArgs e)
        {
            try
            {
                int pos = (int)(sender as TextView).Tag;

                // The predicate assigns false to IsSelected on each model as it is tested. The
                // returned list is always empty and is discarded, so the only effect of this call
                // is to clear every selection.
                _lstBranch.FindAll(x => x.IsSelected = false);
                // Runs after the clear, so exactly one model ends up selected; for example,
                // tapping row 2 of three leaves only index 2 true.
                _lstBranch[pos].IsSelected = true;
                _branchDialogFrg.AddBranch(_lstBranch[pos]);

                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Swaps in a new list and fragment; ticks then come from the new models' IsSelected flags.
        /// </summary>
        public void UpdateItem(List<BaseTitleModel> lstBranch, BranchDialogFragment branchDialogFrg)
        {
            try
            {
                _lstBranch = lstBranch;
                _branchDialogFrg = branchDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    class BranchDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtBranch { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
