/*
 * Backs a single-choice company list in a login dialog, where each row shows a company title and a
 * check icon that appears only for the selected entry. GetView recycles rows through a holder kept
 * in the row view's Tag. It also writes the row position into the title view's Tag, and the shared
 * click handler reads that back to learn which company was tapped. A tap clears the selection flag
 * on every company, marks the tapped one, passes it to the owning dialog fragment through
 * AddCompany and redraws the list.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Models;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter
{
    public class CompanyLoginDialogAdapter : BaseAdapter<CompanyModel>
    {
        #region Private Variables

        /// <summary>
        /// Used to inflate row layouts and to look up the Roboto typeface.
        /// </summary>
        private Android.App.Activity _context;
        private List<CompanyModel> _lstCompany;
        private CompanyLoginDialogFragment _companyLoginDialogFrg;

        #endregion

        #region Constructor

        public CompanyLoginDialogAdapter(Android.App.Activity context, List<CompanyModel> lstCompany, CompanyLoginDialogFragment companyLoginDialogFrg)
        {
            try
            {
                _context = context;
                _lstCompany = lstCompany;
                _companyLoginDialogFrg = companyLoginDialogFrg;
            }
            catch (Exception ex) { ex.LogException(); }
        }

        #endregion

        #region Override Properties

        /// <summary>
        /// Returns null only when no list is set at all; an index outside the list still throws
        /// from List.
        /// </summary>
        public override CompanyModel this[int position]
        {
            get
            {
                if (_lstCompany != null)
                {
                    return _lstCompany[position];
                }
                return null;
            }
        }

        public override int Count
        {
            get { return _lstCompany.Count; }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Row ids are simply positions, so an id names a slot rather than a particular company.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Swaps both the data and the fragment that later taps report to; NotifyDataSetChanged
        /// makes the ListView call GetView again for the visible rows.
        /// </summary>
        public void UpdateItem(List<CompanyModel> lstCompany, CompanyLoginDialogFragment companyLoginDialogFrg)
        {
            try
            {
                _lstCompany = lstCompany;
                _companyLoginDialogFrg = companyLoginDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            CompanyModel item = _lstCompany[position];
            CompanyLoginListViewHolder holder = null;

            try
            {
                // A recycled row carries its holder in Tag; a view without one falls through to a
                // fresh inflate.
                if (view != null)
                    holder = view.Tag as CompanyLoginListViewHolder;

                // If there is no ViewHolder to recycle, inflate a new view and create the ViewHolder.
                if (holder == null)
                {
                    holder = new CompanyLoginListViewHolder();

                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.textview_content, null);
                    holder.txtCompany = view.FindViewById<TextView>(Resource.Id.txtTitle);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);

                    holder.txtCompany.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // The handler is attached only when a row is first inflated, and removing it
                    // first keeps a single subscription; later position changes reach it through
                    // the title's Tag instead of by rewiring.
                    holder.txtCompany.Click -= TxtCompany_Click;
                    holder.txtCompany.Click += TxtCompany_Click;

                    view.Tag = holder;
                }

                //fill in your items
                holder.txtCompany.Tag = position;
                // The position stored in the title's Tag just above is rewritten on every bind,
                // because a recycled row may now show a different company.
                holder.txtCompany.Text = item.Title;
                // The check icon is Gone rather than Invisible for unselected rows.
                holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex) { ex.LogException(); }

            return view;
        }

        #endregion

        #region Private Events

        private void TxtCompany_Click(object sender, EventArgs e)
        {
            try
            {
                // The Tag holds the row index written in GetView.
                int pos = (int)(sender as TextView).Tag;

                // The lambda is an assignment, so as FindAll visits each company it sets
                // IsSelected to false, and every selection is cleared before the tapped row is
                // marked.
                _lstCompany.FindAll(x => x.IsSelected = false);

                // With three companies and row 1 tapped, only item 1 ends with IsSelected true, so
                // after the redraw only row 1 shows the icon.
                _lstCompany[pos].IsSelected = true;
                _companyLoginDialogFrg.AddCompany(_lstCompany[pos]);

                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }

        #endregion

        /// <summary>
        /// Extends Java.Lang.Object so that it can be stored in a View's Tag.
        /// </summary>
        class CompanyLoginListViewHolder : Java.Lang.Object
        {
            //Your adapter views to re-use
            public TextView txtCompany { get; set; }
            public ImageView imgSelect { get; set; }
        }
    }
}
