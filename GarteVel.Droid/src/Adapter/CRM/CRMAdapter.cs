/*
 * Shows CRM options as tappable tiles in a RecyclerView and opens the matching screen when a tile
 * is tapped. OnCreateViewHolder inflates a dashboard tile and gives each holder the activity and
 * the adapter's list as it is at that moment. OnBindViewHolder stores the row position in the
 * tile's Tag and fills in the tinted icon and the title. On a tap, the holder reads that Tag and
 * fetches the adapter's current list through its parent RecyclerView. It then compares the item's
 * title with the localized lead and pipeline titles to choose the activity to start. UpdateItem
 * swaps the list and redraws, so taps always resolve against the newest list.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Fragments;
using GarteVel.LocalizeStrings;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.CRM
{
    public class CRMAdapter : RecyclerView.Adapter
    {
        #region Variables
        Android.App.Activity _context;
        List<CRMOptionsModel> _listCRM;
        #endregion

        #region Life Cycle
        public CRMAdapter(Android.App.Activity context, List<CRMOptionsModel> listCRM)
        {
            _context = context;
            _listCRM = listCRM;
        }

        public override int ItemCount
        {
            // The list given to the constructor or to UpdateItem must not be null, because the
            // count is read from it directly.
            get { return _listCRM.Count; }
        }
        #endregion

        #region Override Function
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                CRMViewHolder vh = holder as CRMViewHolder;

                CRMOptionsModel lstItem = _listCRM[position];

                // Holders are recycled, so the Tag is rewritten on every bind and always matches
                // the row the tile is currently showing; the click handler relies on it to find
                // the item.
                vh.rltMain.Tag = position;

                if (!string.IsNullOrEmpty(lstItem.Icon))
                {
                    // Icon holds a drawable resource name, not an id; GetIdentifier looks it up in
                    // this app's package and returns 0 when no drawable has that name.
                    int resID = _context.Resources.GetIdentifier(lstItem.Icon, "drawable", _context.PackageName);
                    vh.DashboardImage.SetImageResource(resID);

                    // Every icon is tinted with the same top-bar color, whatever colors the
                    // drawable itself uses.
                    vh.DashboardImage.SetColorFilter(Utils.TopNavBackgroundColor);
                }

                if (!string.IsNullOrEmpty(lstItem.Title))
                {
                    vh.DashboardText.Text = lstItem.Title;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Only the adapter's list is replaced; holders made earlier read it from the adapter when a
        /// tile is tapped.
        /// </summary>
        public void UpdateItem(List<CRMOptionsModel> listCRM)
        {
            try
            {
                _listCRM = listCRM;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.li_dashboard_list, parent, false);
            // The holder gets the list as it is now; on a tap it takes the adapter's current list.
            CRMViewHolder vh = new CRMViewHolder(itemView, _context, _listCRM);
            return vh;
        }
        #endregion

        public class CRMViewHolder : RecyclerView.ViewHolder
        {
            #region Properties
            public ImageView DashboardImage { get; set; }
            public TextView DashboardText { get; set; }
            public TextView DashboardTextCount { get; set; }
            public RelativeLayout rltMain { get; set; }
            #endregion

            #region Variables
            Android.App.Activity _context;
            List<CRMOptionsModel> _listCRM;
            #endregion

            #region Life Cycle
            public CRMViewHolder(View itemview, Android.App.Activity context, List<CRMOptionsModel> listCRM) : base(itemview)
            {
                try
                {
                    _context = context;
                    _listCRM = listCRM;

                    DashboardImage = itemview.FindViewById<ImageView>(Resource.Id.DashboardImage);
                    DashboardText = itemview.FindViewById<TextView>(Resource.Id.DashboardText);
                    DashboardTextCount = itemview.FindViewById<TextView>(Resource.Id.DashboardTextCount);
                    CardView cardView = itemview.FindViewById<CardView>(Resource.Id.cardView);
                    this.rltMain = itemview.FindViewById<RelativeLayout>(Resource.Id.rltMain);

                    DashboardText.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Bold);
                    DashboardTextCount.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);

                    // The count text is hidden on every CRM tile; only the icon and the title are
                    // shown.
                    DashboardTextCount.Visibility = ViewStates.Gone;

                    // Removing the handler before adding it keeps exactly one subscription on the
                    // row, even if this code runs again for the same view.
                    rltMain.Click -= RltMain_Click;
                    rltMain.Click += RltMain_Click;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            private void RltMain_Click(object sender, EventArgs e)
            {
                try
                {
                    // The position comes from the Tag that OnBindViewHolder wrote, not from the
                    // holder, so it reflects the last bind of this tile.
                    int pos = (int)(sender as RelativeLayout).Tag;

                    // While the tile is attached, its parent is the RecyclerView, and the nested
                    // class can read the adapter's private list. This picks up any list installed
                    // later by UpdateItem. If the parent or adapter cannot be found, the list
                    // captured at creation is used instead.
                    CRMAdapter adapter = (ItemView.Parent as RecyclerView)?.GetAdapter() as CRMAdapter;
                    if (adapter != null)
                        _listCRM = adapter._listCRM;

                    // Routing depends on the title text exactly matching a localized string. Any
                    // other title does nothing. A null title throws here, and the catch below logs
                    // it.
                    if (_listCRM[pos].Title.Equals(LocalizationResources.leadTitle))
                    {
                        Intent intent = new Intent(_context, typeof(LeadsActivity));
                        // SingleTop reuses the target activity if it is already on top instead of
                        // stacking a second copy.
                        intent.AddFlags(ActivityFlags.SingleTop);
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_listCRM[pos].Title.Equals(LocalizationResources.pipelineTitle))
                    {
                        Intent intent = new Intent(_context, typeof(LeadOpportunityActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
            #endregion
        }
    }
}
