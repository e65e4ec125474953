/*
 * Binds one terms-and-conditions entry into a RecyclerView row, showing its name, its HTML
 * description rendered as formatted text, and a dark or light icon for its IsSelected state. The
 * constructor finds the row views and wires a click on the row container. BindData records the
 * item and its position. A tap passes that stored position to SelectedItem on the hosting
 * CreateTermsandConditionActivity, so BindData must have run before the row is tapped.
 */
using System;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Helpers;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.CRM
{
    public class TermsandConditionsListViewHolder : Android.Support.V7.Widget.RecyclerView.ViewHolder
    {
        private Android.App.Activity _context;
        private TermsAndConductionModel Item;
        /// <summary>
        /// Position from the latest BindData, used by the click handler; it is not looked up from
        /// the adapter at click time.
        /// </summary>
        private int position;

        public Android.Widget.RelativeLayout rltTermsConditionsList { get; set; }
        public Android.Widget.TextView txtTermsConditionsName { get; set; }
        public Android.Widget.TextView txtTermsConditionsDescription { get; set; }
        public Android.Widget.ImageView imgCheck { get; set; }

        public TermsandConditionsListViewHolder(Android.Views.View view, Android.App.Activity context) : base(view)
        {
            try
            {
                _context = context;
                rltTermsConditionsList = view.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.rltTermsConditionsList);
                txtTermsConditionsName = view.FindViewById<Android.Widget.TextView>(Resource.Id.txtTermsConditionsName);
                txtTermsConditionsDescription = view.FindViewById<Android.Widget.TextView>(Resource.Id.txtTermsConditionsDescription);
                imgCheck = view.FindViewById<Android.Widget.ImageView>(Resource.Id.imgCheck);
                txtTermsConditionsName.SetTypeface(FontFactory.GetRobotoMedium(context), Android.Graphics.TypefaceStyle.Normal);
                txtTermsConditionsDescription.SetTypeface(FontFactory.GetRobotoMedium(context), Android.Graphics.TypefaceStyle.Normal);

                // Detaching before attaching keeps one handler on the row container.
                rltTermsConditionsList.Click -= RltTermsConditionsList_Click;
                rltTermsConditionsList.Click += RltTermsConditionsList_Click;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void RltTermsConditionsList_Click(object sender, EventArgs e)
        {
            try
            {
                // When the context is not a CreateTermsandConditionActivity, the as-cast gives
                // null and the call throws; the catch logs it and the tap does nothing.
                CreateTermsandConditionActivity obj = _context as CreateTermsandConditionActivity;
                obj.SelectedItem(position);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(TermsAndConductionModel _item, int _position)
        {
            try
            {
                Item = _item;
                position = _position;
                txtTermsConditionsName.Text = Item.name;
              
                // API level 24 and above use the FromHtml overload that takes a mode; ModeLegacy
                // separates block elements the same way as the single-argument call used below 24.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
                {
                    txtTermsConditionsDescription.TextFormatted = Android.Text.Html.FromHtml(Item.description, (Android.Text.FromHtmlOptions.ModeLegacy));
                }
                else
                {
                    txtTermsConditionsDescription.TextFormatted = Android.Text.Html.FromHtml(Item.description);
                }

                // The icon is set in both branches, so a recycled row always shows the current
                // item's selection.
                if (Item.IsSelected)
                {
                    imgCheck.SetImageResource(Resource.Drawable.view_dark);
                }
                else
                {
                    imgCheck.SetImageResource(Resource.Drawable.view_light);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
