/*
 * Feeds a dashboard RecyclerView with at most two rows: an optional header row that hosts a
 * horizontal list of user activity items, and a row that hosts a grid of dashboard tiles. Position
 * 0 becomes the header only when the user activity list is nonempty; otherwise the tile grid takes
 * position 0 and is the only row. Each row's holder wraps its own nested RecyclerView, creates its
 * inner adapter on the first bind and passes later data to that adapter's UpdateItem. UpdateItem
 * on this adapter swaps both lists and calls NotifyDataSetChanged so both rows are rebound.
 */
using System;
using System.Collections.Generic;

using Android.Support.V7.Widget;
using Android.Views;
using GarteVel.Models;
using Newtonsoft.Json;
using Android.App;
using Android.Graphics;
using Android.Content;
using GarteVel.Helpers;

namespace GarteVel.Droid.Adapter
{
    public class DashboardListInvoiceAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// These are the view-type codes returned by GetItemViewType and matched in
        /// OnCreateViewHolder, and ItemCount also reuses View_Dashboard as a row count.
        /// </summary>
        public static int View_Header = 0;
        public static int View_Dashboard = 1;
        Android.App.Activity _context;
        List<DashboardModel> _lstInvoiceDashboard;
        List<UserActivityModel> _lstUserDashboard;
        public DashboardListInvoiceAdapter(Android.App.Activity context, List<DashboardModel> lstInvoiceDashboard, List<UserActivityModel> lstUserDashboard)
        {
            _context = context;
            _lstInvoiceDashboard = lstInvoiceDashboard;
            _lstUserDashboard = lstUserDashboard;
        }
        /// <summary>
        /// With user activities present this returns View_Dashboard + View_Dashboard, that is 1 + 1
        /// = 2 (header and grid); with none it returns 1 (grid only).
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (_lstUserDashboard.Count > 0)
                {
                    return View_Dashboard + View_Dashboard;
                }
                else
                {
                    return View_Dashboard;
                }
            }
        }

        /// <summary>
        /// Stores the caller's list references as given, without copying them, and
        /// NotifyDataSetChanged makes the RecyclerView recount its rows and rebind them.
        /// </summary>
        public void UpdateItem(List<DashboardModel> lstInvoiceDashboard, List<UserActivityModel> lstUserDashboard)
        {
            try
            {
                _lstInvoiceDashboard = lstInvoiceDashboard;
                _lstUserDashboard = lstUserDashboard;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The type is recomputed from the position, so it matches the holder type that
                // OnCreateViewHolder built for this position.
                int viewType = GetItemViewType(position);
                if (viewType == View_Dashboard)
                {
                    if (_lstUserDashboard.Count > 0)
                    {
                        ((DashViewHolder)holder).BindData(_lstInvoiceDashboard);
                    }
                    else
                    {
                        ((DashViewHolder)holder).BindData(_lstInvoiceDashboard);
                    }
                }
                else if (viewType == View_Header)
                {
                    ((DashboardInvoiceRecyclerViewHolder)holder).BindData(_lstUserDashboard);
                }
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }

        /// <summary>
        /// With three user activities, position 0 is View_Header and position 1 is View_Dashboard;
        /// with none, position 0 is View_Dashboard, and ItemCount keeps position 1 from being asked
        /// for.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                if (_lstUserDashboard.Count > 0)
                {
                    return View_Header;
                }
                else
                {
                    return View_Dashboard;
                }
            }
            else
            {
                return View_Dashboard;
            }
        }

        /// <summary>
        /// Returns null for any other type code; only the two codes from GetItemViewType are
        /// expected here.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == View_Dashboard)
            {
                View itemView = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.dashboard_grid_layout, parent, false);
                return new DashViewHolder(itemView, _context);
            }
            if (viewType == View_Header)
            {
                View headerView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.dashboard_invoice_layout, parent, false);
                return new DashboardInvoiceRecyclerViewHolder(headerView, _context);
            }
            return null;
        }

        /// <summary>
        /// The grid row: a nested RecyclerView laid out in DashboardConfig.NumberOfColumn columns
        /// and filled by a DashboardAdapter.
        /// </summary>
        public class DashViewHolder : RecyclerView.ViewHolder
        {

            Android.App.Activity _context;
            List<DashboardModel> _lstInvoiceDashboard;
            DashboardAdapter _dashboardAdapter;
            public RecyclerView recyclerViewDashboard { get; set; }
            public DashViewHolder(View itemview, Android.App.Activity context) : base(itemview)
            {
                try
                {
                    _context = context;
                    recyclerViewDashboard = itemview.FindViewById<RecyclerView>(Resource.Id.recyclerViewDashboard);
                    // The column count is cast because GridLayoutManager takes an int span count.
                    var gridLayoutManager = new GridLayoutManager(context, (int)DashboardConfig.NumberOfColumn);
                    gridLayoutManager.Orientation = GridLayoutManager.Vertical;
                    recyclerViewDashboard.SetLayoutManager(gridLayoutManager);
                    recyclerViewDashboard.SetItemAnimator(new DefaultItemAnimator());
                }
                catch (Exception ex)
                {
                    ExceptionExtension.LogException(ex);
                }
            }
            public void BindData(List<DashboardModel> lstInvoiceDashboard)
            {
                try
                {
                    _lstInvoiceDashboard = lstInvoiceDashboard;
                    // The inner adapter is created once per holder; later binds pass the new list
                    // to UpdateItem instead of replacing the adapter.
                    if (_dashboardAdapter == null)
                    {
                        _dashboardAdapter = new DashboardAdapter(_context, _lstInvoiceDashboard);
                        recyclerViewDashboard.SetAdapter(_dashboardAdapter);
                    }
                    else
                    {
                        _dashboardAdapter.UpdateItem(_lstInvoiceDashboard);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionExtension.LogException(ex);
                }
            }
        }
        /// <summary>
        /// Inside this adapter, this nested class shadows the namespace-level card holder with the
        /// same name, so it is the type that OnCreateViewHolder creates and OnBindViewHolder casts
        /// to.
        /// </summary>
        public class DashboardInvoiceRecyclerViewHolder : RecyclerView.ViewHolder
        {
            Android.App.Activity _context;
            DashboardInvoiceAdapter _dashboardInvoiceAdapter;
            List<UserActivityModel> _lstUserDashboard;

            public RecyclerView recycleViewInvoice { get; set; }
            public DashboardInvoiceRecyclerViewHolder(View view, Android.App.Activity context) : base(view)
            {
                try
                {
                    _context = context;
                    recycleViewInvoice = view.FindViewById<RecyclerView>(Resource.Id.recycleViewInvoice);
                    // A horizontal LinearLayoutManager lays the user activity items out in a
                    // single sideways-scrolling row.
                    recycleViewInvoice.SetLayoutManager(new LinearLayoutManager(_context, LinearLayoutManager.Horizontal, false));
                }
                catch (Exception ex)
                {
                    ExceptionExtension.LogException(ex);
                }

            }

            public void BindData(List<UserActivityModel> lstUserDashboard)
            {
                try
                {
                    _lstUserDashboard = lstUserDashboard;
                    // Same lifecycle as the grid row: the DashboardInvoiceAdapter is created on
                    // the first bind and reused through UpdateItem after that.
                    if (_dashboardInvoiceAdapter == null)
                    {
                        _dashboardInvoiceAdapter = new DashboardInvoiceAdapter(_context, _lstUserDashboard);
                        recycleViewInvoice.SetAdapter(_dashboardInvoiceAdapter);
                    }
                    else
                    {
                        _dashboardInvoiceAdapter.UpdateItem(_lstUserDashboard);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionExtension.LogException(ex);
                }
            }
        }
    }
}
