/*
 * Lists quotations in a RecyclerView and opens a details screen for the tapped one. The adapter
 * inflates quotation_row for each holder and, on bind, gives the holder the QuotationModel at that
 * position. The holder keeps that model so its click handler can pass the quotation's Id to
 * QuotationDetailsActivity. Each row shows name, total amount with a rupee sign, partner name and
 * state, with a colored state badge for four known states. UpdateItem replaces the list and
 * rebinds every row.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Models;
using static Android.Support.V7.Widget.RecyclerView;

namespace GarteVel.Droid.Adapter.CRM
{
    using Activity = Android.App.Activity;

    /// <summary>
    /// Both ItemCount and binding read the list set by the constructor or by UpdateItem.
    /// </summary>
    public class QuotationRecyclerAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        #region "--Variables--"
        private Activity _context;
        private List<QuotationModel> _lstQuotations;
        #endregion

        #region "--Class Constructor--"
        /// <summary>
        /// Cunstructor to intialize Quotation recycler adapter
        /// </summary>
        /// <param name="context">Indicates base context</param>
        /// <param name="lstQuotation">Indicates list of quotations</param>
        public QuotationRecyclerAdapter(Activity context, List<QuotationModel> lstQuotations)
        {
            _context = context;
            _lstQuotations = lstQuotations;
        }
        #endregion

        #region "--Overriden Method--"
        /// <summary>
        /// Overridden count method
        /// </summary>
        public override int ItemCount
        {
            get
            {
                // Throws if the list is null, so callers must pass a list, even an empty one.
                return _lstQuotations.Count;
            }
        }

        /// <summary>
        /// Method to bind data to the Quotation RecyclerView Item View Holder.
        /// </summary>
        /// <param name="holder">Indicates the holder.</param>
        /// <param name="position">Indicates the Position of item in list.</param>
        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            try
            {
                QuotationRecyclerViewHolder _quotationHolder = holder as QuotationRecyclerViewHolder;
                var _itemQuotation = _lstQuotations[position];
                // The row's position is stored on its Tag at each bind, since recycled holders
                // move between positions.
                _quotationHolder.rltQuotation.Tag = position;
                // Binding stores the model in the holder, which is what the click handler later
                // reads.
                _quotationHolder.BindData(_itemQuotation);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        ///  Updates the Quotations.
        /// </summary>
        /// <param name="lstQuotations">Indicates List of Quotations</param>
        public void UpdateItem(List<QuotationModel> lstQuotations)
        {
            try
            {
                _lstQuotations = lstQuotations;
                // A full data-set change: every visible row is rebound against the new list, e.g.
                // a list shrinking from 10 to 4 items leaves 4 rows.
                NotifyDataSetChanged();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Method to create the create View Holder of Quotations.
        /// </summary>
        /// <param name="parent">Indicates the parent.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <returns></returns>
        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.quotation_row, parent, false);
            // The holder gets the Activity, not the parent's context, because its click handler
            // starts activities from it and reads QuotationActivity state.
            return new QuotationRecyclerViewHolder(view, _context);
        }
        #endregion
    }


    public class QuotationRecyclerViewHolder : ViewHolder
    {
        #region "--Variables--"
        private Activity _context;
        private QuotationModel _item;
        #endregion

        #region "--Objects--"   
        public TextView txtName { get; set; }
        public TextView txtPrice { get; set; }
        public TextView txtDate { get; set; }
        public TextView txtState { get; set; }
        public RelativeLayout rltQuotation { get; set; }
        #endregion

        /// <summary>
        /// Constructor to initialize holder for Quotation Adapter.
        /// </summary>
        /// <param name="view">Indicates holder view</param>
        /// <param name="context">Indicates context</param>
        public QuotationRecyclerViewHolder(View view, Activity context) : base(view)
        {
            try
            {
                _context = context;

                txtName = view.FindViewById<TextView>(Resource.Id.txtQuotationName);
                txtPrice = view.FindViewById<TextView>(Resource.Id.txtQuotationPrice);
                txtDate = view.FindViewById<TextView>(Resource.Id.txtQuotationDate);
                txtState = view.FindViewById<TextView>(Resource.Id.txtQuotationState);
                rltQuotation = view.FindViewById<RelativeLayout>(Resource.Id.rltQuotation);

                txtName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtPrice.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtDate.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtState.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);

                // Removing before adding keeps exactly one subscription on this row.
                rltQuotation.Click -= RltQuotation_Click;
                rltQuotation.Click += RltQuotation_Click;

            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        ///  Method to Navigae from Quotation to Quotation Details.
        /// </summary>
        /// <param name="sender">Indicates the object of sender</param>
        /// <param name="e">Indicates the object of event args</param>
        private void RltQuotation_Click(object sender, System.EventArgs e)
        {
            try
            {
                // ClearTop brings an already running QuotationDetailsActivity to the top of the
                // task and closes activities above it, instead of stacking another copy.
                Intent intentQuotationDetails = new Intent(_context, typeof(QuotationDetailsActivity));
                intentQuotationDetails.AddFlags(ActivityFlags.ClearTop);
                // _item comes from the most recent BindData, so the tapped row opens the quotation
                // it currently shows.
                intentQuotationDetails.PutExtra("QuotationId", _item.Id);
                // If the context isn't a QuotationActivity the cast yields null, the access
                // throws, and the catch only logs, so nothing opens.
                intentQuotationDetails.PutExtra("IsSalesOrder", (_context as QuotationActivity).IsSalesOrder);
                _context.StartActivity(intentQuotationDetails);
                // Runs after StartActivity so the transition applies to the activity just
                // launched.
                Utils.EnterAnim(_context);
            }
            catch (Exception error)
            {
                error.LogException();
            }
        }

        /// <summary>
        /// Method to bind Data to Quotation Activity.
        /// </summary>
        /// <param name="item"></param>
        public void BindData(QuotationModel item)
        {
            try
            {
                _item = item;

                txtName.Text = _item.Name;
                // The amount is prefixed with the rupee sign and a space, e.g. AmountTotal 1250.5
                // becomes "₹ 1250.5"; digits follow ToString under the current culture.
                txtPrice.Text = string.Format("{0} {1}", "₹", _item.AmountTotal.ToString());
                // The view named for a date is filled with the partner name.
                txtDate.Text = _item.PartnerName;
                txtState.Text = _item.State;

                // Matching is case-insensitive through ToLower, so "Draft" and "draft" both take
                // the draft color; a null State throws into the catch, and a state outside these
                // four cases leaves the background as it already was.
                switch (_item.State.ToLower())
                {
                    case "draft":
                        // Each case builds the badge with DrawableUtils.CustomDrawable from that
                        // state's color resource and the same second argument, 2.
                        txtState.Background = Helper.DrawableUtils.CustomDrawable(new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(_context, Resource.Color.draft)), 2);
                        break;

                    case "sale":
                        txtState.Background = Helper.DrawableUtils.CustomDrawable(new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(_context, Resource.Color.order)), 2);
                        break;

                    case "sent":
                        txtState.Background = Helper.DrawableUtils.CustomDrawable(new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(_context, Resource.Color.quotation_sent)), 2);
                        break;

                    case "cancel":
                        txtState.Background = Helper.DrawableUtils.CustomDrawable(new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(_context, Resource.Color.cancelled)), 2);
                        break;
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
