/*
 * Backs the single-choice country list shown by CountryDialogFragment. GetView binds each
 * CountryModel's Title to a recycled row and shows the tick image only for the item whose
 * IsSelected is true. Tapping a title runs TxtCountryName_Click, which leaves exactly one item
 * selected, hands that item to the fragment's AddCountry and redraws the list. UpdateItem swaps in
 * a new list and fragment, and every later lookup and tap uses them.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarteVel.Droid;
using GarteVel.Droid.Fragments;
using GarteVel.Models;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter
{
    public class CountryDialogAdapter : BaseAdapter<CountryModel>
    {
        Android.App.Activity _context;
        /// <summary>
        /// Held by reference, so taps set IsSelected on the caller's own CountryModel objects.
        /// </summary>
        List<CountryModel> _lstCountryModels;
        CountryDialogFragment _countryDialogFrg;

        public CountryDialogAdapter(Android.App.Activity context, List<CountryModel> lstCountryModels, CountryDialogFragment countryDialogFrg)
        {
            _context = context;
            _lstCountryModels = lstCountryModels;
            _countryDialogFrg = countryDialogFrg;
        }

        public override CountryModel this[int position]
        {
            get
            {
                if (_lstCountryModels != null)
                    return _lstCountryModels[position];
                else
                    return null;
            }
        }

        /// <summary>
        /// Reads the list without the null check the indexer makes, so the list must be non-null
        /// while the adapter is attached to a view.
        /// </summary>
        public override int Count
        {
            get
            {
                return _lstCountryModels.Count;
            }
        }

        /// <summary>
        /// Returns the position itself, not the model; code that needs the CountryModel uses the
        /// typed indexer.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView; // re-use an existing view, if one is available               
            // The lookup sits outside the try block, so an out-of-range position throws to the
            // ListView instead of being logged.
            CountryModel item = _lstCountryModels[position];
            CountryDialogAdapterViewHolder holder = null;
            try
            {
                // Check to see if view is null. If so, we have to inflate it.
                // ListView asks us to recycle the view for us.
                if (view != null)
                    holder = view.Tag as CountryDialogAdapterViewHolder;

                // A null view or a Tag that is not this holder type means a fresh row: inflate it,
                // cache its child views and style it once. The tick's tint is set only here
                // because later binds just toggle its visibility.
                if (holder == null)
                {
                    holder = new CountryDialogAdapterViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.adapter_title_dialog, null);
                    holder.txtCountryName = view.FindViewById<TextView>(Resource.Id.txtTitle);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);
                    holder.txtCountryName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    // Subscribing only when a row is inflated gives each row view a single
                    // handler; the removal first keeps it at one even if this runs twice on the
                    // same TextView.
                    holder.txtCountryName.Click -= TxtCountryName_Click;
                    holder.txtCountryName.Click += TxtCountryName_Click;

                    view.Tag = holder;
                }

                // Rewritten on every bind because a recycled row can now show a different
                // position; the click handler reads this Tag to find the tapped item.
                holder.txtCountryName.Tag = position;
                holder.txtCountryName.Text = item.Title;

                if (item.IsSelected)
                    holder.imgSelect.Visibility = ViewStates.Visible;
                else
                    holder.imgSelect.Visibility = ViewStates.Gone;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return view;
        }

        void TxtCountryName_Click(object sender, EventArgs e)
        {
            try
            {
                // The Tag holds the position set by the latest GetView for this row.
                int position = (int)((sender as TextView).Tag);
                // The lambda assigns false to each item's IsSelected as it is tested, so this call
                // deselects every country; the list it returns is discarded.
                _lstCountryModels.FindAll(x => x.IsSelected = false);
                // Example: three countries with row 0 selected; tapping row 2 clears all three,
                // marks row 2, passes it to AddCountry, and the redraw shows the tick on row 2
                // only. Tapping the row that is already selected marks it again and calls
                // AddCountry again.
                _lstCountryModels[position].IsSelected = true;
                _countryDialogFrg.AddCountry(_lstCountryModels[position]);
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Both references are replaced before the redraw, so later taps index into the new list
        /// and report to the new fragment; any exception is logged, not thrown.
        /// </summary>
        public void UpdateItem(List<CountryModel> lstCountryModels, CountryDialogFragment countryDialogFrg)
        {
            try
            {
                _lstCountryModels = lstCountryModels;
                _countryDialogFrg = countryDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Kept in each row's Tag; it derives from Java.Lang.Object because View.Tag holds Java
    /// objects.
    /// </summary>
    class CountryDialogAdapterViewHolder : Java.Lang.Object
    {
        //Your adapter views to re-use
        public TextView txtCountryName { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
