/*
 * Binds one row of the contact filter list: its name and a checkbox image that reflects whether
 * the filter is selected. The constructor looks up the views, styles them and attaches a single
 * click handler to the ripple layout. BindData, called for each bind, records the current model
 * and position. A tap reports that position to the hosting ContactFilterActivity through
 * UpdateSelectedItem.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Balysv.Materialripple;
using GarteVel.Models;
using static Android.Views.View;

namespace GarteVel.Droid.Adapter.Contacts
{
    public class ContactFilterViewHolder : RecyclerView.ViewHolder
    {
        Android.App.Activity _context;
        private ImageView imgCheck;
        private TextView txtFilterName;
        private FilterModel _item;
        /// <summary>
        /// This is overwritten by each BindData, so after recycling it always refers to the row's
        /// current position.
        /// </summary>
        private int _position;

        public ContactFilterViewHolder(View itemView, Android.App.Activity context)
            : base(itemView)
        {
            try
            {
                _context = context;
                imgCheck = itemView.FindViewById<ImageView>(Resource.Id.img_check);
                txtFilterName = itemView.FindViewById<TextView>(Resource.Id.txt_filter_name);
                var rippleLayout = itemView.FindViewById<MaterialRippleLayout>(Resource.Id.ripple_distChannel);

                txtFilterName.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                imgCheck.SetColorFilter(Utils.TopNavBackgroundColor);

                // The constructor runs once per holder, and removing the handler first keeps it
                // attached once.
                rippleLayout.Click -= RippleLayout_Click;
                rippleLayout.Click += RippleLayout_Click;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Stores the model and position for later clicks, then shows the name and the checkbox
        /// state.
        /// </summary>
        public void BindData(FilterModel item, int position)
        {
            try
            {
                _item = item;
                _position = position;
                txtFilterName.Text = _item.Name;
                // The selected state uses the ticked box drawable and the unselected state uses
                // the empty box drawable.
                if (_item.IsSelected)
                {
                    imgCheck.SetImageResource(Resource.Drawable.sh_tick_two_box);
                }
                else
                {
                    imgCheck.SetImageResource(Resource.Drawable.box_two);
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// The context is cast to ContactFilterActivity. If the holder was built with another
        /// activity, the cast yields null and the resulting exception is logged.
        /// </summary>
        private void RippleLayout_Click(object sender, EventArgs e)
        {
            try
            {
                var context = _context as GarteVel.Droid.Activity.Contacts.ContactFilterActivity;
                // Sends the last bound position, not the model, to the activity.
                context.UpdateSelectedItem(_position);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
