/*
 * Shows a list of group-by options in a RecyclerView, with a check mark on each option whose name
 * matches an entry in a separate selected list. On each bind the adapter gives the row holder the
 * whole option list, the row position and the computed selection flag. Tapping a row clears
 * IsSelected on every option, sets it on the tapped one and passes that option to the hosting
 * LeadOpportunityGroupByActivity, so the activity given to the adapter must be of that type.
 * UpdateItem swaps both lists and redraws every row.
 */
namespace GarteVel.Droid.Adapter.CRM
{
    using Android.App;
    using Android.Graphics;
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Widget;
    using GarteVel.Models;
    using Com.Balysv.Materialripple;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class LeadOpportunityGroupByAdapter : RecyclerView.Adapter
    {
        private Activity _context;
        private List<GroupByModel> _lstGroupBy;
        private List<GroupByModel> _lstSelected;

        public LeadOpportunityGroupByAdapter(Activity context, List<GroupByModel> lstGroupBy, List<GroupByModel> lstSelected)
        {
            _context = context;
            _lstGroupBy = lstGroupBy;
            _lstSelected = lstSelected;
        }

        public override int ItemCount => _lstGroupBy.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                LeadOpportunityGroupByViewHolder GroupByViewHoler = holder as LeadOpportunityGroupByViewHolder;
                // Selection is decided by Name equality against _lstSelected, not by the option's
                // own IsSelected flag. An empty selected list hides every check, and options that
                // share a name are all marked when that name is selected.
                bool isSelected = _lstSelected.Where(x => x.Name == _lstGroupBy[position].Name).ToList().Count > 0;
                GroupByViewHoler.BindData(_lstGroupBy, position, isSelected);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflating with the parent but attachToRoot false gives the row the parent's layout
            // params and leaves attaching it to the RecyclerView.
            View itemView = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.lead_opportunity_groupby_select, parent, false);
            return new LeadOpportunityGroupByViewHolder(itemView, _context);
        }

        /// <summary>
        /// Both lists are replaced by reference, and NotifyDataSetChanged rebinds all rows so the
        /// check marks follow the new selection.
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

    public class LeadOpportunityGroupByViewHolder : RecyclerView.ViewHolder
    {
        private Activity _context;
        /// <summary>
        /// Set on every bind because a recycled holder is reused for other positions; the click
        /// handler reads it to know which option was tapped.
        /// </summary>
        private int _position;

        private ImageView imgGroupByCheck;
        private TextView txtGroupByName;
        private List<GroupByModel> _lstGroupBy;
        private bool _isSelected;

        public LeadOpportunityGroupByViewHolder(View view, Activity context) : base(view)
        {
            try
            {
                _context = context;
                imgGroupByCheck = view.FindViewById<ImageView>(Resource.Id.imgGroupByCheck);
                txtGroupByName = view.FindViewById<TextView>(Resource.Id.txtGroupByName);
                MaterialRippleLayout rippleGroupBy = view.FindViewById<MaterialRippleLayout>(Resource.Id.rippleGroupBy);

                imgGroupByCheck.SetImageResource(Resource.Drawable.check);
                imgGroupByCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                // Removing the handler before adding it keeps a single subscription on the ripple
                // view even if this code runs again for the same view.
                txtGroupByName.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal); rippleGroupBy.Click -= RippleGroupBy_Click;
                rippleGroupBy.Click += RippleGroupBy_Click;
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

                txtGroupByName.Text = _lstGroupBy[_position].Name;
                if (_isSelected)
                {
                    imgGroupByCheck.Visibility = ViewStates.Visible;
                }
                else
                {
                    imgGroupByCheck.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void RippleGroupBy_Click(object sender, EventArgs e)
        {
            try
            {
                // The predicate assigns false to IsSelected on each option as a side effect and
                // returns false, so the returned list is empty and discarded. The net effect is
                // that every flag is cleared before the next line sets exactly one.
                _lstGroupBy.FindAll((x) => x.IsSelected = false);
                _lstGroupBy[_position].IsSelected = true;
                (_context as GarteVel.Droid.Activity.CRM.LeadOpportunityGroupByActivity).UpdateSelectedItem(_lstGroupBy[_position]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
