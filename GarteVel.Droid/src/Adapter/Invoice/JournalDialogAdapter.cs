/*
 * Supplies the rows of a journal-picking list in a dialog: one text row per journal title, with a
 * check image visible only on the selected entry. Row views are reused through a
 * JournalDialogviewHolder stored in the row's Tag. The text view's own Tag carries the position it
 * currently shows. A tap clears every IsSelected flag, marks the tapped entry and hands it to
 * JournalDialogFragment.AddJournal. UpdateItem swaps in a new list and fragment and redraws.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments.Invoice;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Invoice
{
    public class JournalDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        Android.App.Activity _context;
        List<BaseTitleModel> _lstJournal;
        JournalDialogFragment _journalDialogFragment;

        public JournalDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstJournal, JournalDialogFragment journalDialogFragment)
        {
            _context = context;
            _lstJournal = lstJournal;
            _journalDialogFragment = journalDialogFragment;
        }

        /// <summary>
        /// The indexer returns null when the list is null because of ?., while Count reads the list
        /// directly. GetItem and GetItemId both return the position itself.
        /// </summary>
        public override BaseTitleModel this[int position] { get { return _lstJournal?[position]; } }
        public override int Count { get { return _lstJournal.Count; } }
        public override Java.Lang.Object GetItem(int position) { return position; }
        public override long GetItemId(int position) { return position; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            var lstJournalModel = _lstJournal[position];
            JournalDialogviewHolder holder = null;

            try
            {

                // A recycled view carries its holder in Tag, so the lookups, fonts and click
                // wiring below run only for newly inflated rows.
                if (view != null)
                    holder = view.Tag as JournalDialogviewHolder;

                if (holder == null)
                {
                    holder = new JournalDialogviewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.row_payment_journal, null);
                    holder.txtJournal = view.FindViewById<TextView>(Resource.Id.txtPaymentJounral);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);
                    holder.txtJournal.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    // Removing the handler before adding it keeps exactly one subscription on the
                    // text view.
                    holder.txtJournal.Click -= TxtJournal_Click;
                    holder.txtJournal.Click += TxtJournal_Click;
                    view.Tag = holder;
                }

                // The position is rewritten on every call because a recycled row may now show a
                // different entry. The click handler reads it back from this Tag.
                holder.txtJournal.Tag = position;
                holder.txtJournal.Text = lstJournalModel.Title;
                holder.imgSelect.Visibility = lstJournalModel.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        private void TxtJournal_Click(object sender, EventArgs e)
        {
            try
            {
                int position = (int)((TextView)sender).Tag;

                // The predicate assigns false to each item and returns false. FindAll therefore
                // visits the whole list, clearing every flag, and its empty result is discarded.
                _lstJournal.FindAll(x => x.IsSelected = false);

                // Marking the tapped entry after the clear leaves exactly one selected item.
                _lstJournal[position].IsSelected = true;

                _journalDialogFragment.AddJournal(_lstJournal[position]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces both the list and the fragment that receives taps, then redraws so the titles
        /// and check marks match the new list.
        /// </summary>
        public void UpdateItem(List<BaseTitleModel> lstJournal, JournalDialogFragment journalDialogFragment)
        {
            try
            {
                _lstJournal = lstJournal;
                _journalDialogFragment = journalDialogFragment;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// The holder derives from Java.Lang.Object so that it can be stored in View.Tag.
    /// </summary>
    class JournalDialogviewHolder : Java.Lang.Object
    {
        public TextView txtJournal { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
