/*
 * Shows the dashboard as a RecyclerView of tiles and opens the screen for a tile's module when the
 * tile is tapped. Each tile shows a tinted icon, a name and an optional count line. The adapter
 * fills each holder's views from its list by position and stores that position on the tile's root
 * layout. The holder's click handler reads the position back and finds the adapter's current list
 * through the RecyclerView it is attached to. It then starts an activity chosen by the item's
 * ModuleName. UpdateItem swaps in a new list and redraws every tile.
 */
namespace GarteVel.Droid
{
    using System;
    using System.Collections.Generic;
    using Android.App;
    using Android.Content;
    using Android.Content.Res;
    using Android.Graphics;
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Widget;
    using Android.Util;
    using GarteVel.Models;

    /// <summary>
    /// Binds dashboard tiles and routes a tile tap to the activity for its module. Click routing
    /// uses the adapter's current list when the holder is attached to its RecyclerView.
    /// </summary>
    public class DashboardAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Activity used to look up drawables by name. Each holder also gets it, to start the
        /// target screens and run the enter animation.
        /// </summary>
        Android.App.Activity _context;
        /// <summary>
        /// Source of ItemCount and of every bind. UpdateItem replaces it as a whole.
        /// </summary>
        List<DashboardModel> _lstDashboard;
        private int[] dashboardImages = new int[] { 
            Resource.Mipmap.project_1x, 
            Resource.Mipmap.phone_1x, 
            Resource.Mipmap.invoice_1x,
        };

        public DashboardAdapter(Android.App.Activity context, List<DashboardModel> lstDashboard)
        {
            _context = context;
            _lstDashboard = lstDashboard;
        }

        public override int ItemCount
        {
            get { return _lstDashboard.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // OnCreateViewHolder only creates DashViewHolder, so this cast holds for every
                // holder this adapter produces.
                var viewHolder = holder as DashViewHolder;
                var dashboardData = _lstDashboard[position];

                // The click handler reads this tag back as the list index, so it is rewritten on
                // every bind. Without it, a recycled holder would route to the item it showed
                // before.
                viewHolder.rltMain.Tag = position;
                if(!string.IsNullOrEmpty(dashboardData.ImageData))
                {
					// ImageData holds a drawable resource name. GetIdentifier looks that name up
					// in this app's package at run time and returns 0 when no drawable has it.
					var imgDashResource = _context.Resources.GetIdentifier(dashboardData.ImageData, "drawable", _context.PackageName);
                    viewHolder.imgDashboard.SetImageResource(imgDashResource);
                    // The icon is tinted with the app's top bar colour, so every tile's icon takes
                    // that one colour.
                    viewHolder.imgDashboard.SetColorFilter(Utils.TopNavBackgroundColor);
                }

                if(!string.IsNullOrEmpty(dashboardData.Name))
                {
                    viewHolder.txtDashboard.Text = dashboardData.Name;
                }

                // For Dashboard Count
                if (dashboardData.Count > 0)
                {
                    // Visibility is set in both branches because holders are reused. A count shown
                    // for one item must be hidden again when the holder is bound to an item with
                    // no count.
                    viewHolder.txtDashboardCount.Visibility = ViewStates.Visible;
                    // Count and name are joined with a space: Count 4 and Name "Leads" show as "4
                    // Leads". A zero or negative count hides the line with Gone, so it takes no
                    // space in the tile.
                    viewHolder.txtDashboardCount.Text = $"{dashboardData.Count.ToString()} {dashboardData.Name}";
                }
                else
                {
                    // For hiding dashboard count
                    viewHolder.txtDashboardCount.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Keeps the passed list by reference and redraws. Later changes made to that list are seen
        /// by the adapter on its next bind.
        /// </summary>
        public void UpdateItem(List<DashboardModel> listDashboard)
        {
            try
            {
                // Only the adapter's own list is replaced here. Holders already created read the
                // adapter's current list when clicked.
                _lstDashboard = listDashboard;
                // Rebinds every visible tile, which also rewrites each position tag against the
                // new list.
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflated with attachToRoot false, because RecyclerView adds the item view to itself.
            View itemview = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.raw_dashboard, parent, false);
            // The holder gets the list that is current at creation. Its click handler prefers the
            // adapter's list and falls back to this reference only when the adapter can't be
            // reached.
            DashViewHolder vh = new DashViewHolder(itemview, _context, _lstDashboard);
            return vh;
        }

        /// <summary>
        /// Holds a tile's views and handles its tap. There is one instance per inflated tile, and
        /// RecyclerView reuses it for different positions.
        /// </summary>
        public class DashViewHolder : RecyclerView.ViewHolder
        {
            Android.App.Activity _context;
            /// <summary>
            /// Fallback list for click lookups. It is overwritten with the adapter's list on each
            /// tap when the adapter is reachable.
            /// </summary>
            List<DashboardModel> _lstDashboard;
            public ImageView imgDashboard { get; set; }
            public TextView txtDashboard { get; set; }
            public TextView txtDashboardCount { get; set; }
            public RelativeLayout rltMain { get; set; }

            // ctor
            public DashViewHolder(View itemview, Android.App.Activity context, List<DashboardModel> lstDashboard)
                : base(itemview)
            {
                try
                {
                    _context = context;
                    _lstDashboard = lstDashboard;
                    imgDashboard = itemview.FindViewById<ImageView>(Resource.Id.imgDashboard);
                    txtDashboard = itemview.FindViewById<TextView>(Resource.Id.txtDashboard);
                    txtDashboardCount = itemview.FindViewById<TextView>(Resource.Id.txtDashboardCount);
                    var crdView = itemview.FindViewById<CardView>(Resource.Id.crdView);
                    rltMain = itemview.FindViewById<RelativeLayout>(Resource.Id.rltMain);

                    // The name is drawn bold and the count in medium weight. This is set once per
                    // holder rather than per bind, since fonts don't vary by item.
                    txtDashboard.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Bold);
                    txtDashboardCount.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);

                    // Removing the handler before adding it keeps at most one subscription on the
                    // tile, so one tap routes once.
                    rltMain.Click -= RltMain_Click;
                    rltMain.Click += RltMain_Click;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            /// <summary>
            /// Maps a tapped tile to a screen: the position comes from the tile's tag, the item
            /// from the adapter's current list, and the destination from ModuleName compared
            /// without regard to case. A ModuleName that matches no branch does nothing. A position
            /// outside the list throws, and the catch logs it.
            /// </summary>
            private void RltMain_Click(object sender, EventArgs e)
            {
                try
                {
                    var position = (int)(sender as RelativeLayout).Tag;
                    // ItemView.Parent is the RecyclerView only while the holder is attached.
                    // Otherwise the cast gives null and the list captured at creation is used.
                    var adapter = (ItemView.Parent as RecyclerView)?.GetAdapter() as DashboardAdapter;
                    if (adapter != null)
                    {
                        _lstDashboard = adapter._lstDashboard;
                    }

                    // Each branch passes the tile's Name under its own extra key for the target
                    // screen's title, then runs the shared enter animation after starting it.
                    if (_lstDashboard[position].ModuleName.EqualsIgnoreCase("project.project"))
                    {
                        var replaceIntent = new Intent(_context, typeof(ProjectsActivity));
                        replaceIntent.PutExtra("ProjectTitle", _lstDashboard[position].Name);
                        // ClearTop reuses an instance of the target already in the task, finishing
                        // every activity above it instead of stacking a second copy.
                        replaceIntent.AddFlags(ActivityFlags.ClearTop);
                        _context.StartActivity(replaceIntent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_lstDashboard[position].ModuleName.EqualsIgnoreCase("res.partner"))
                    {
                        var replaceIntent = new Intent(_context, typeof(ContactActivity));
                        replaceIntent.PutExtra("ContactTitle", _lstDashboard[position].Name);
                        replaceIntent.AddFlags(ActivityFlags.ClearTop);
                        _context.StartActivity(replaceIntent);
                        Utils.EnterAnim(_context);
                    }
                    else  if (_lstDashboard[position].ModuleName.EqualsIgnoreCase("crm.lead"))
                    {
                        var replaceIntent = new Intent(_context, typeof(Activity.CRM.CRMActivity));
                        replaceIntent.PutExtra("CRMTitle", _lstDashboard[position].Name);
                        // This branch alone uses SingleTop. A CRM screen already on top is reused,
                        // and activities below it are left as they are.
                        replaceIntent.AddFlags(ActivityFlags.SingleTop);
                        _context.StartActivity(replaceIntent);
                        Utils.EnterAnim(_context);
                    }
                    else  if (_lstDashboard[position].ModuleName.EqualsIgnoreCase("account.analytic.line"))
                    {
                        var replaceIntent = new Intent(_context, typeof(TimesheetActivity));
                        replaceIntent.PutExtra("TimesheetTitle", _lstDashboard[position].Name);
                        replaceIntent.AddFlags(ActivityFlags.ClearTop);
                        _context.StartActivity(replaceIntent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_lstDashboard[position].ModuleName.EqualsIgnoreCase("hr.employee"))
                    {
                        var replaceIntent = new Intent(_context, typeof(EmployeeActivity));
                        replaceIntent.PutExtra("EmployeeTitle", _lstDashboard[position].Name);
                        replaceIntent.AddFlags(ActivityFlags.ClearTop);
                        _context.StartActivity(replaceIntent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_lstDashboard[position].ModuleName.EqualsIgnoreCase("account.invoice"))
                    {
                        // Utils.IsInvoiceType picks between an invoice options screen and the
                        // invoice list. The list is opened with IsInvoice set to true.
                        if (Utils.IsInvoiceType)
                        {
                            var replaceIntent = new Intent(_context, typeof(Activity.Invoice.InvoicesOptionsActivity));
                            replaceIntent.PutExtra("InvoiceOptionsTitle", _lstDashboard[position].Name);
                            replaceIntent.AddFlags(ActivityFlags.ClearTop);
                            _context.StartActivity(replaceIntent);
                            Utils.EnterAnim(_context);
                        }
                        else
                        {
                            var replaceIntent = new Intent(_context, typeof(Activity.Invoice.InvoicesActivity));
                            replaceIntent.PutExtra("InvoiceTitle", _lstDashboard[position].Name);
                            replaceIntent.PutExtra("IsInvoice", true);
                            replaceIntent.AddFlags(ActivityFlags.ClearTop);
                            _context.StartActivity(replaceIntent);
                            Utils.EnterAnim(_context);
                        }
                    }
                    else if (_lstDashboard[position].ModuleName.EqualsIgnoreCase("hr.holidays"))
                    {
                        var replaceIntent = new Intent(_context, typeof(Activity.Leave.LeaveActivity));
                        replaceIntent.PutExtra("LeaveTitle", _lstDashboard[position].Name);
                        replaceIntent.AddFlags(ActivityFlags.ClearTop);
                        _context.StartActivity(replaceIntent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_lstDashboard[position].ModuleName.EqualsIgnoreCase("sale.order"))
                    {
                        var replaceIntent = new Intent(_context, typeof(Activity.SalesOrderActivity));
                        replaceIntent.PutExtra("QuotationTitle", _lstDashboard[position].Name);
                        replaceIntent.AddFlags(ActivityFlags.ClearTop);
                        _context.StartActivity(replaceIntent);
                        Utils.EnterAnim(_context);
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }
    }
}
