using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Balysv.Materialripple;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Models;
using static Android.Support.V7.Widget.RecyclerView;

namespace GarteVel.Droid.Adapter.CRM
{
    using Activity = Android.App.Activity;

    /// <summary>
    /// Adapter for the group-by options. A row counts as selected when an item with the same Name
    /// is in the selected list, regardless of object identity.
    /// </summary>
    public class QuotationGroupByAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        #region "--Variables--"
        Activity _context;
        private List<GroupByModel> _lstGroupBy;
        private List<GroupByModel> _lstSelected;
        public override int ItemCount { get { return _lstGroupBy.Count; } }
        #endregion

        #region "--Class Constructor--"
        /// <summary>
        /// Parameterized Constructor to initialize adapter of GroupBy
        /// </summary>
        /// <param name="context">Indicates Context of QuotationGroupByActivity</param>
        /// <param name="lstGroupBy">Indicates list of GroupBy</param>
        /// <param name="lstSelected">Indicates list of Selected GroupBy</param>
        public QuotationGroupByAdapter(Activity context, List<GroupByModel> lstGroupBy, List<GroupByModel> lstSelected)
        {
            _context = context;
            _lstGroupBy = lstGroupBy;
            _lstSelected = lstSelected;
        }
        #endregion

        #region "--Overriden Method--"
        /// <summary>
        /// Method to bind data to the Quotation GroupBy Item View Holder.
        /// </summary>
        /// <param name="holder">Indicates the holder.</param>
        /// <param name="position">Indicates the Position of item in list.</param>
        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            try
            {
                QuotationGroupByViewHolder _quotationGroupByViewHolder = holder as QuotationGroupByViewHolder;
                // Matching is by Name, so two options that share a name are both shown as
                // selected. An empty selected list marks nothing.
                bool _isSelected = _lstSelected.Where(x => x.Name == _lstGroupBy[position].Name).ToList().Count > 0;
                // The whole list plus the position is passed so that the holder's click can change
                // the tapped item in place.
                _quotationGroupByViewHolder.BindData(_lstGroupBy, position, _isSelected);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Method to create the create View Holder of Quotation GroupBy.
        /// </summary>
        /// <param name="parent">Indicates the parent.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <returns></returns>        
        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.quotation_filter_groupby_item, parent, false);
            return new QuotationGroupByViewHolder(view, _context);
        }
        #endregion

        #region "--Custom Method--"

        /// <summary>
        /// Updates the Quotation GroupBy item.
        /// </summary>
        /// <param name="lstGroupBy">Indicates list of Quotation GroupBy</param>
        /// <param name="lstSelected">Indicates list of Quotation Selected GroupBy</param>
        public void UpdateItem(List<GroupByModel> lstGroupBy, List<GroupByModel> lstSelected)
        {
            try
            {
                _lstGroupBy = lstGroupBy;
                _lstSelected = lstSelected;
                NotifyDataSetChanged();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        #endregion
    }

    /// <summary>
    /// Row holder for one group-by option. It keeps the list and position from the last bind so
    /// that the click handler knows which item was tapped.
    /// </summary>
    public class QuotationGroupByViewHolder : ViewHolder
    {
        #region "--Variables--"
        Activity _context;
        private int _position;
        #endregion

        #region "--Objects--"
        ImageView imgQuotationGroupByCheck;
        TextView txtQuotationGroupByName;
        private List<GroupByModel> _lstGroupBy;
        private bool _isSelected;
        #endregion

        #region "--Class Constructor--"
        /// <summary>
        /// Constructor to initialize holder for Quotation GroupBy Adapter.
        /// </summary>
        /// <param name="view">Indicates holder view</param>
        /// <param name="context">Indicates context</param>
        public QuotationGroupByViewHolder(View view, Activity context) : base(view)
        {
            try
            {
                _context = context;

                imgQuotationGroupByCheck = view.FindViewById<ImageView>(Resource.Id.imgQuotationGroupByCheck);
                txtQuotationGroupByName = view.FindViewById<TextView>(Resource.Id.txtQuotationGroupByName);
                MaterialRippleLayout rippleQuotationGroupBy = view.FindViewById<MaterialRippleLayout>(Resource.Id.rippleQuotationGroupBy);

                // The check icon is set and tinted once here. BindData only toggles its
                // visibility.
                imgQuotationGroupByCheck.SetImageResource(Resource.Drawable.check);
                imgQuotationGroupByCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                txtQuotationGroupByName.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

                // The ripple layout receives the tap. It is wired once per holder, since holders
                // are reused across positions.
                rippleQuotationGroupBy.Click -= RippleQuotationGroupBy_Click;
                rippleQuotationGroupBy.Click += RippleQuotationGroupBy_Click;
            }
            catch (Exception e)
            {
                e.LogException();
            }

        }
        #endregion

        #region "--Custom Method--"

        /// <summary>
        /// Method to Bind Data to Quotation GroupBy view holder
        /// </summary>
        /// <param name="lstGroupBy">Indicates list of Quotation GroupBy</param>
        /// <param name="position">Indicates position of the item in list</param>
        /// <param name="isSelected">Indicates whether GroupBy is selected or not</param>
        public void BindData(List<GroupByModel> lstGroupBy, int position, bool isSelected)
        {
            try
            {
                _position = position;
                _lstGroupBy = lstGroupBy;
                _isSelected = isSelected;
                txtQuotationGroupByName.Text = _lstGroupBy[_position].Name;

                if (_isSelected)
                {
                    imgQuotationGroupByCheck.Visibility = ViewStates.Visible;
                }
                else
                {
                    imgQuotationGroupByCheck.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Method to update gropBy
        /// </summary>
        /// <param name="sender">Indicates the object of sender</param>
        /// <param name="e">Indicates the object of event args</param>
        private void RippleQuotationGroupBy_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The toggle is based on _isSelected from the last bind, not on the item's current
                // IsSelected, so a second tap before a rebind sets the same value again.
                _lstGroupBy[_position].IsSelected = _isSelected ? false : true;
                ((_context as QuotationGroupByActivity)).UpdateSelectedItem(_lstGroupBy[_position]);
            }
            catch (Exception error)
            {
                error.LogException();
            }
        }
        #endregion

    }
}
