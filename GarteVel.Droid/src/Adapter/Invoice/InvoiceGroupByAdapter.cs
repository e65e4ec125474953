/*
 * Shows a list of GroupByModel rows in a RecyclerView and puts a check image on each row whose
 * Name also appears in a second list of selected items. The adapter holds both lists. On bind it
 * works out the selected flag and hands the list, position and flag to the view holder. A tap on a
 * row flips IsSelected on that model object and passes the object to the hosting
 * InvoiceGroupByActivity through UpdateSelectedItem. UpdateItem swaps both lists and redraws every
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Invoice
{
    public class InvoiceGroupByAdapter : RecyclerView.Adapter
    {
        Android.App.Activity _context;
        List<GroupByModel> _lstGroupBy;
        /// <summary>
        /// Selection is matched against this list by Name, not by object identity, so its entries
        /// can be separate GroupByModel instances from those in _lstGroupBy.
        /// </summary>
        List<GroupByModel> _lstSelected;


        public InvoiceGroupByAdapter(Android.App.Activity context, List<GroupByModel> lstGroupBy, List<GroupByModel> lstSelected)
        {
            _context = context;
            _lstGroupBy = lstGroupBy;
            _lstSelected = lstSelected;
        }

        /// <summary>
        /// Reads whichever list UpdateItem stored last, so the count follows the newest data.
        /// </summary>
        public override int ItemCount => _lstGroupBy.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                var viewHolder = holder as InvoiceGroupByViewHolder;
                // A row counts as selected when any item in _lstSelected has the same Name. For
                // example, with selected names {"Customer"}, the row named "Customer" gets true
                // and every other row gets false. Rows that share a name are all shown as
                // selected.
                bool isSelected = _lstSelected.Where(x => x.Name == _lstGroupBy[position].Name).ToList().Count > 0 ? true : false;

                viewHolder.BindData(_lstGroupBy, position, isSelected);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.rowInvoiceGroupBy, parent, false);
            return new InvoiceGroupByViewHolder(itemView, _context);
        }

        /// <summary>
        /// Both references are replaced, not merged, and the lists are held as passed, without
        /// copying. NotifyDataSetChanged rebinds the visible rows, so the check marks are worked
        /// out again from the new selection list.
        /// </summary>
        public void UpdateItem(List<GroupByModel> lstGroupBy, List<GroupByModel> lstSelected)
        {
            try
            {
                _lstGroupBy = lstGroupBy;
                _lstSelected = lstSelected;

                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    public class InvoiceGroupByViewHolder : RecyclerView.ViewHolder
    {
        Android.App.Activity _context;
        /// <summary>
        /// Position, list and flag come from the most recent BindData. The click handler reads
        /// them, so they must describe the row this holder shows at that moment.
        /// </summary>
        int _position;

        ImageView imgInvoiceGroupByCheck;
        TextView txtInvoiceGroupByName;

        List<GroupByModel> _lstGroupBy;
        bool _isSelected;

        public InvoiceGroupByViewHolder(View view, Android.App.Activity context) : base(view)
        {
            try
            {
                _context = context;

                imgInvoiceGroupByCheck = view.FindViewById<ImageView>(Resource.Id.imgInvoiceGroupByCheck);
                txtInvoiceGroupByName = view.FindViewById<TextView>(Resource.Id.txtInvoiceGroupByName);
                Com.Balysv.Materialripple.MaterialRippleLayout rippleInvoiceGroupBy = view.FindViewById<Com.Balysv.Materialripple.MaterialRippleLayout>(Resource.Id.rippleInvoiceGroupBy);

                // The check image is the rightarrow drawable tinted with the top navigation color.
                // BindData only toggles whether it is shown.
                imgInvoiceGroupByCheck.SetImageResource(Resource.Drawable.rightarrow);
                imgInvoiceGroupByCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                txtInvoiceGroupByName.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

                // Removing before adding leaves exactly one Click handler on the ripple layout.
                rippleInvoiceGroupBy.Click -= RippleInvoiceGroupBy_Click;
                rippleInvoiceGroupBy.Click += RippleInvoiceGroupBy_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(List<GroupByModel> lstGroupBy, int position, bool isSelected)
        {
            try
            {
                _position = position;
                _lstGroupBy = lstGroupBy;
                _isSelected = isSelected;

                txtInvoiceGroupByName.Text = _lstGroupBy[_position].Name;

                // Gone, unlike Invisible, also removes the space the check image takes in the row.
                if (_isSelected)
                {
                    imgInvoiceGroupByCheck.Visibility = ViewStates.Visible;
                }
                else
                {
                    imgInvoiceGroupByCheck.Visibility = ViewStates.Gone;
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        void RippleInvoiceGroupBy_Click(object sender, EventArgs e)
        {
            try
            {
                // The new value is the opposite of the flag worked out at bind time from
                // _lstSelected, not of the model's own IsSelected. It is written into the model
                // object shared with the adapter's list before the activity receives it. If the
                // context is not an InvoiceGroupByActivity, the cast gives null and the call
                // throws, which is logged below.
                _lstGroupBy[_position].IsSelected = _isSelected ? false : true;
                ((_context as InvoiceGroupByActivity)).UpdateSelectedItem(_lstGroupBy[_position]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
