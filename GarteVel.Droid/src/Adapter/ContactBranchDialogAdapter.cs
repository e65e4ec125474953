/*
 * Presents contact branch titles as a single-choice list inside a dialog, ticking the model whose
 * IsSelected flag is true. The models carry the selection. On a tap, the handler clears the flag
 * on every model, marks the tapped one, sends it to the owning ContactBranchDialogFragment and
 * redraws all rows. Views are recycled through a holder kept in the row's Tag, and each text
 * view's Tag holds the row position that the click handler reads back.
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
    public class ContactBranchDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        Android.App.Activity _context;
        List<BaseTitleModel> _lstBranch;
        ContactBranchDialogFragment _contactBranchDialogFrg;

        public ContactBranchDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstBranch, ContactBranchDialogFragment contactBranchDialogFrg)
        {
            try
            {
                _context = context;
                _lstBranch = lstBranch;
                _contactBranchDialogFrg = contactBranchDialogFrg;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Gives null when the list is null, whereas Count reads the list directly and needs it to
        /// be present.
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
        /// Hands back the position as a Java object, not the model at that position.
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
            // Fetched before the try block, so an out-of-range position throws to the caller
            // rather than being logged.
            BaseTitleModel branch = _lstBranch[position];
            ContactBranchDialogAdapterViewHolder holder = null;
            try
            {
                if (view != null)
                    holder = view.Tag as ContactBranchDialogAdapterViewHolder;

                if (holder == null)
                {
                    holder = new ContactBranchDialogAdapterViewHolder();
                    // Uses the shared round-off row layout; the txtApplyRoundOff id serves as the
                    // branch title view.
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.RowAppyRoundOff, null);
                    holder.txtBranch = view.FindViewById<TextView>(Resource.Id.txtApplyRoundOff);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);

                    holder.txtBranch.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // Detaching first ensures the text view holds only one subscription to the
                    // handler.
                    holder.txtBranch.Click -= TxtBranch_Click;
                    holder.txtBranch.Click += TxtBranch_Click;
                    view.Tag = holder;
                }

                // Stored on each bind, because recycled views move between positions.
                holder.txtBranch.Tag = position;
                holder.txtBranch.Text = branch.Title;
                // Both outcomes are assigned so a reused row drops a tick left over from an
                // earlier branch.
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

                // Each test in the predicate assigns false to IsSelected, so every model is
                // cleared; the list FindAll returns is always empty and is not used.
                _lstBranch.FindAll(x => x.IsSelected = false);
                // Marking after the clear leaves one selected model; for example, tapping position
                // 0 in a list of four sets only index 0 to true.
                _lstBranch[pos].IsSelected = true;
                _contactBranchDialogFrg.AddBranch(_lstBranch[pos]);

                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the list and fragment and redraws; ticks then follow the IsSelected values in
        /// the new list.
        /// </summary>
        public void UpdateItem(List<BaseTitleModel> lstBranch, ContactBranchDialogFragment contactBranchDialogFrg)
        {
            try
            {
                _lstBranch = lstBranch;
                _contactBranchDialogFrg = contactBranchDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    class ContactBranchDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtBranch { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
