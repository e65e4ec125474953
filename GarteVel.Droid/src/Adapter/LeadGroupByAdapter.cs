/*
 * Lists group-by options in a RecyclerView and ticks each option whose Name appears in a separate
 * selected list. When binding, the adapter decides selection by name and passes the option list,
 * position and flag to LeadGroupByViewHolder. The holder keeps those values for its click handler.
 * A tap flips the tapped model's IsSelected based on the bound flag and hands the model to the
 * hosting LeadGroupByActivity. The adapter redraws through UpdateItem, which takes new option and
 * selected lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Balysv.Materialripple;
using GarteVel.Droid.Activity;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter
{
    public class LeadGroupByAdapter : RecyclerView.Adapter
    {
        Android.App.Activity _context;
        List<GroupByModel> _lstGroupBy;
        /// <summary>
        /// Options to tick; they are matched to _lstGroupBy by Name, not by object reference.
        /// </summary>
        List<GroupByModel> _lstSelected;

        public LeadGroupByAdapter(Android.App.Activity context, List<GroupByModel> lstGroupBy, List<GroupByModel> lstSelected)
        {
            _context = context;
            _lstGroupBy = lstGroupBy;
            _lstSelected = lstSelected;
        }

        public override int ItemCount
        {
            get
            {
                return _lstGroupBy.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                LeadGroupByViewHolder vh = holder as LeadGroupByViewHolder;
                // True when any selected entry shares the row's Name; for example, a selected list
                // holding "Status" ticks the "Status" row even when it is a different object.
                bool isSelected = _lstSelected.Where(x => x.Name == _lstGroupBy[position].Name).ToList().Count > 0 ? true : false;
                vh.BindData(_lstGroupBy, position, isSelected);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflated against the parent without attaching it, because RecyclerView attaches item
            // views itself.
            View itemView = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.LeadGroupByRow, parent, false);
            LeadGroupByViewHolder vh = new LeadGroupByViewHolder(itemView, _context);
            return vh;
        }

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

    /// <summary>
    /// Keeps the last bound position, list and flag so the click handler acts on the row currently
    /// displayed.
    /// </summary>
    public class LeadGroupByViewHolder : RecyclerView.ViewHolder
    {
        Android.App.Activity _context;
        int _position;
        ImageView imgLeadGroupByCheck;
        TextView txtLeadGroupByName;
        List<GroupByModel> _lstGroupBy;
        bool _isSelected;

        public LeadGroupByViewHolder(View view, Android.App.Activity context) : base(view)
        {
            try
            {
                _context = context;
                imgLeadGroupByCheck = view.FindViewById<ImageView>(Resource.Id.imgLeadGroupByCheck);
                txtLeadGroupByName = view.FindViewById<TextView>(Resource.Id.txtLeadGroupByName);
                MaterialRippleLayout materialGroupLead = view.FindViewById<MaterialRippleLayout>(Resource.Id.materialGroupLead);

                // The checked icon and its tint are set once per holder; binding only toggles
                // visibility.
                imgLeadGroupByCheck.SetImageResource(Resource.Drawable.icon_checked_outline);
                imgLeadGroupByCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                txtLeadGroupByName.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

                // Taps are taken on the ripple layout, not the text, and the handler is subscribed
                // once, since the constructor runs once per holder.
                materialGroupLead.Click -= RippleLeadGroupBy_Click;
                materialGroupLead.Click += RippleLeadGroupBy_Click;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs on every bind and overwrites the state that the click handler later reads.
        /// </summary>
        public void BindData(List<GroupByModel> lstGroupBy, int position, bool isSelected)
        {
            try
            {
                _position = position;
                _lstGroupBy = lstGroupBy;
                _isSelected = isSelected;

                txtLeadGroupByName.Text = _lstGroupBy[_position].Name;

                if (_isSelected)
                {
                    imgLeadGroupByCheck.Visibility = ViewStates.Visible;
                }
                else
                {
                    imgLeadGroupByCheck.Visibility = ViewStates.Gone;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private void RippleLeadGroupBy_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Flips from the bound flag rather than from the model's own IsSelected, so a row
                // shown ticked becomes false and an unticked row becomes true. The model is then
                // passed to the hosting context, which must be a LeadGroupByActivity.
                _lstGroupBy[_position].IsSelected = _isSelected ? false : true;
                (_context as LeadGroupByActivity).UpdateSelectedItem(_lstGroupBy[_position]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
