/*
 * Binds a list of UserActivityModel items to a RecyclerView: OnCreateViewHolder inflates the
 * cvt_dashboard_invoice card and wraps it in a DashboardInvoiceRecyclerViewHolder, which
 * OnBindViewHolder fills with the item's data. Before binding, each card's width is set from the
 * list size: a fixed width when there are two or more items, the full parent width when there is
 * one. UpdateItem swaps in a new list and redraws every row.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Android.Support.V7.App;
using Android.Support.V7.Widget;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter
{
    using Activity = Android.App.Activity;
    public class DashboardInvoiceAdapter : RecyclerView.Adapter
    {
        //Declare Variable...
        Activity _context;
        List<UserActivityModel> _lstDashboardInvoice;
        /// <summary>
        /// Holds only the holder bound most recently, because each OnBindViewHolder call overwrites
        /// it.
        /// </summary>
        DashboardInvoiceRecyclerViewHolder viewHolder;

        public DashboardInvoiceAdapter(Activity context, List<UserActivityModel> lstDashboardInvoice)
        {
            _context = context;
            _lstDashboardInvoice = lstDashboardInvoice;
        }

        public override int ItemCount
        {
            get { return _lstDashboardInvoice.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The `as` cast gives null for any other holder type; the NullReferenceException
                // that follows is caught and logged, and that row stays unbound.
                viewHolder = holder as DashboardInvoiceRecyclerViewHolder;
                var item = _lstDashboardInvoice[position];

                // For example, with 3 items every card is 330 dp wide (converted by
                // Utils.DpToPixels), and with 1 item the card stretches to MatchParent.
                // Reassigning LayoutParameters makes the card pick up the changed width.
                if (_lstDashboardInvoice.Count > 1)
                {
                    ViewGroup.LayoutParams lp = viewHolder.card_view.LayoutParameters;
                    lp.Width = Utils.DpToPixels(330);
                    viewHolder.card_view.LayoutParameters = lp;
                }
                else
                {
                    ViewGroup.LayoutParams lp = viewHolder.card_view.LayoutParameters;
                    lp.Width = ViewGroup.LayoutParams.MatchParent;
                    viewHolder.card_view.LayoutParameters = lp;
                }

                viewHolder.BindData(item);
            }
            catch (Exception exc)
            {
                exc.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Passing false for attachToRoot lets the RecyclerView attach the row itself, while
            // the parent still supplies the layout params.
            View itemView = LayoutInflater.FromContext(parent.Context).
                        Inflate(Resource.Layout.cvt_dashboard_invoice, parent, false);

            return new DashboardInvoiceRecyclerViewHolder(itemView, _context);
        }

        public void UpdateItem(List<UserActivityModel> lstDashboardInvoice)
        {
            try
            {
                _lstDashboardInvoice = lstDashboardInvoice;
                // A full rebind also reapplies the width rule, so going from 1 item to 2 narrows
                // the first card.
                NotifyDataSetChanged();
            }
            catch (Exception exc)
            {
                exc.LogException();
            }
        }
    }
}
