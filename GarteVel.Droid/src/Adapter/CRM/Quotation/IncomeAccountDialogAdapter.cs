/*
 * Lists BaseTitleModel entries in a dialog of tappable text rows and hands the tapped entry to
 * IncomeAccountDialogFragment.AddIncomeAccount. GetView either reuses the
 * IncomeAccountDialogAdapterViewHolder stored in a recycled view's Tag, or inflates
 * layout_income_account_row and creates a new holder. It then stores the item position in the
 * TextView's Tag. TxtIncomeAccount_Click reads that position to look up the entry in the current
 * list. UpdateItem replaces both the list and the fragment, which changes what later taps deliver
 * and to whom.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Helpers;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.CRM.Quotation
{
    public class IncomeAccountDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        private Android.App.Activity _context;
        private List<BaseTitleModel> _lstIncomeAccount;
        /// <summary>
        /// Receives the tapped entry; replaced whenever UpdateItem runs.
        /// </summary>
        private IncomeAccountDialogFragment _incomeAccountDialogFrag;

        public IncomeAccountDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstIncomeAccount, IncomeAccountDialogFragment incomeAccountDialogFrag)
        {
            _context = context;
            _lstIncomeAccount = lstIncomeAccount;
            _incomeAccountDialogFrag = incomeAccountDialogFrag;
        }

        /// <summary>
        /// Returns null when no list is set; otherwise it indexes the list directly.
        /// </summary>
        public override BaseTitleModel this[int position]
        {
            get
            {
                if (_lstIncomeAccount != null)
                {
                    return _lstIncomeAccount[position];
                }
                return null;
            }
        }

        public override int Count
        {
            get
            {
                return _lstIncomeAccount.Count;
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            View view = convertView;
            BaseTitleModel item = _lstIncomeAccount[position];

            IncomeAccountDialogAdapterViewHolder incomeAccountDialogAdapterViewHolder = null;
            try
            {
                // Views whose Tag is not this holder type are ignored, and a new row is inflated.
                if (view != null)
                    incomeAccountDialogAdapterViewHolder = view.Tag as IncomeAccountDialogAdapterViewHolder;
                if (incomeAccountDialogAdapterViewHolder == null)
                {
                    incomeAccountDialogAdapterViewHolder = new IncomeAccountDialogAdapterViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.layout_income_account_row, null);
                    // The text view is looked up by the txtTaxesName id inside
                    // layout_income_account_row.
                    incomeAccountDialogAdapterViewHolder.txtIncomeAccount = view.FindViewById<TextView>(Resource.Id.txtTaxesName);
                    incomeAccountDialogAdapterViewHolder.txtIncomeAccount.SetTypeface(FontFactory.GetRobotoMedium(_context), Android.Graphics.TypefaceStyle.Normal);

                    // Unsubscribing before subscribing leaves exactly one handler on the TextView;
                    // this runs only for newly created holders.
                    incomeAccountDialogAdapterViewHolder.txtIncomeAccount.Click -= TxtIncomeAccount_Click;
                    incomeAccountDialogAdapterViewHolder.txtIncomeAccount.Click += TxtIncomeAccount_Click;
                    view.Tag = incomeAccountDialogAdapterViewHolder;
                }
                // Rewritten on each bind because a recycled row may carry an older position, and
                // the click handler depends on it.
                incomeAccountDialogAdapterViewHolder.txtIncomeAccount.Tag = position;
                incomeAccountDialogAdapterViewHolder.txtIncomeAccount.Text = item.Title;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        /// <summary>
        /// Casts the sender to TextView and converts its Tag to an int, then forwards that list
        /// entry. For example, tapping the third row passes _lstIncomeAccount[2] to the fragment.
        /// Any exception, such as a missing Tag, is logged and the tap is ignored.
        /// </summary>
        void TxtIncomeAccount_Click(object sender, EventArgs e)
        {
            try
            {
                var position = (int)(sender as TextView).Tag;
                _incomeAccountDialogFrag.AddIncomeAccount(_lstIncomeAccount[position]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Swaps in a new list and fragment, then asks the list view to redraw so rows and their
        /// stored positions match the new data.
        /// </summary>
        public void UpdateItem(List<BaseTitleModel> lstIncomeAccount, IncomeAccountDialogFragment incomeAccountDialogFrag)
        {
            try
            {
                _lstIncomeAccount = lstIncomeAccount;
                _incomeAccountDialogFrag = incomeAccountDialogFrag;
                this.NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
    /// <summary>
    /// Holds the single TextView of a row; derives from Java.Lang.Object so it can live in
    /// View.Tag.
    /// </summary>
    class IncomeAccountDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtIncomeAccount { get; set; }
    }
}
