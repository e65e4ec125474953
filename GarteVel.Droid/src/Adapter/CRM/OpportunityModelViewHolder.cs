/*
 * Binds one opportunity to a list row: name, partner, creation day, a three-star priority, the
 * sales person's picture and a wrapping set of colored tag chips. The constructor looks up the
 * views once and wires a click on the row's main layout. BindData stores the opportunity and
 * position each time the row is reused. A tap opens LeadsOpportunityDetailActivity with the bound
 * opportunity's id, so BindData must have run before a click has an item to send. Failures in
 * binding or opening are logged rather than thrown.
 */
namespace GarteVel.Droid.Adapter.CRM
{
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Support.V4.Content;
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Widget;
    using Com.Google.Android.Flexbox;
    using GarteVel.Models;
    using System;

    public class OpportunityModelViewHolder : RecyclerView.ViewHolder
    {
        private Activity _activity;
        /// <summary>
        /// Set by BindData; the row click reads its Id.
        /// </summary>
        private OpportunityModel _item;
        private int _position;

        public TextView txtLeadName { get; set; }
        public TextView txtUserName { get; set; }
        public TextView txtDate { get; set; }
        public FlexboxLayout flexLayout { get; set; }
        public ImageView imgStar3 { get; set; }
        public ImageView imgStar2 { get; set; }
        public ImageView imgStar1 { get; set; }
        public ImageView imgUserIcon { get; set; }
        public RelativeLayout rltMainLayout { get; set; }

        public OpportunityModelViewHolder(View itemView, Activity activity) : base(itemView)
        {
            try
            {
                _activity = activity;
                txtLeadName = itemView.FindViewById<TextView>(Resource.Id.txtLeadName);
                txtUserName = itemView.FindViewById<TextView>(Resource.Id.txtUserName);
                imgStar3 = itemView.FindViewById<ImageView>(Resource.Id.imgStar3);
                imgStar2 = itemView.FindViewById<ImageView>(Resource.Id.imgStar2);
                imgStar1 = itemView.FindViewById<ImageView>(Resource.Id.imgStar1);
                imgUserIcon = itemView.FindViewById<ImageView>(Resource.Id.imgUserIcon);
                flexLayout = itemView.FindViewById<FlexboxLayout>(Resource.Id.flexLayout);
                txtDate = itemView.FindViewById<TextView>(Resource.Id.txtDate);
                rltMainLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.rltMainLayout);                txtLeadName.SetTypeface(FontFactory.GetRobotoMedium(_activity), TypefaceStyle.Normal);                txtUserName.SetTypeface(FontFactory.GetRobotoRegular(_activity), TypefaceStyle.Normal);
                txtDate.SetTypeface(FontFactory.GetRobotoRegular(_activity), TypefaceStyle.Normal);
                // Unsubscribing first keeps a single click handler on the main layout.
                rltMainLayout.Click -= MainLayout_Click;
                rltMainLayout.Click += MainLayout_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void MainLayout_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(_activity, typeof(GarteVel.Droid.Activity.CRM.LeadsOpportunityDetailActivity));
                // SingleTop stops a second copy of the detail activity from being created when one
                // is already at the top of the back stack. The id travels under the
                // OpportunityDetail extra key.
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("OpportunityDetail", _item.Id);
                _activity.StartActivity(intent);
                Utils.EnterAnim(_activity);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(OpportunityModel opportunityModel, int position)
        {
            try
            {
                _item = opportunityModel;
                _position = position;

                txtLeadName.Text = _item.Name;
                txtUserName.Text = _item.PartnerName;
                // CreatedDate is parsed with the current culture and shown as a two-digit day and
                // an abbreviated month name. A value that cannot be parsed throws, and the outer
                // catch logs it; every later field then keeps the previous binding's values.
                txtDate.Text = Convert.ToDateTime(_item.CreatedDate).ToString("dd MMM");

                // The row turns red only when a deadline exists and its date is strictly before
                // today. A deadline of today or later, or an empty one, gets the default colors,
                // which must be set again here because a recycled row may still be red.
                if (!_item.ActivityDeadline.IsEmpty() && Convert.ToDateTime(_item.ActivityDeadline).Date < DateTime.Now.Date)
                {
                    txtLeadName.SetTextColor(Color.Red);
                    txtUserName.SetTextColor(Color.Red);
                    txtDate.SetTextColor(Color.Red);
                }
                else
                {
                    txtLeadName.SetTextColor(new Color(ContextCompat.GetColor(_activity, Resource.Color.primary_material_light)));
                    txtUserName.SetTextColor(new Color(ContextCompat.GetColor(_activity, Resource.Color.secondary_text_default_material_light)));
                    txtDate.SetTextColor(new Color(ContextCompat.GetColor(_activity, Resource.Color.secondary_text_default_material_light)));
                }

                // Priority is a string from 0 to 3 and lights that many stars from the left. For
                // 2, stars 1 and 2 get the blue icon and star 3 the plain one. Any other value
                // leaves all three images unchanged.
                switch (_item.Priority)
                {
                    case "0":
                        imgStar1.SetImageResource(Resource.Drawable.ic_favorite);
                        imgStar2.SetImageResource(Resource.Drawable.ic_favorite);
                        imgStar3.SetImageResource(Resource.Drawable.ic_favorite);
                        break;

                    case "1":
                        imgStar1.SetImageResource(Resource.Drawable.ic_favorite_blue);
                        imgStar2.SetImageResource(Resource.Drawable.ic_favorite);
                        imgStar3.SetImageResource(Resource.Drawable.ic_favorite);
                        break;

                    case "2":
                        imgStar1.SetImageResource(Resource.Drawable.ic_favorite_blue);
                        imgStar2.SetImageResource(Resource.Drawable.ic_favorite_blue);
                        imgStar3.SetImageResource(Resource.Drawable.ic_favorite);
                        break;

                    case "3":
                        imgStar1.SetImageResource(Resource.Drawable.ic_favorite_blue);
                        imgStar2.SetImageResource(Resource.Drawable.ic_favorite_blue);
                        imgStar3.SetImageResource(Resource.Drawable.ic_favorite_blue);
                        break;
                }

                // Without a URL the placeholder image is set directly. With one, the same
                // placeholder is passed to the remote loader.
                if (!string.IsNullOrEmpty(_item.SalePersonUrl))
                {
                    Utils.SetRemoteImage(imgUserIcon, _item.SalePersonUrl, false, false, ContextCompat.GetDrawable(_activity, Resource.Drawable.no_image));
                }
                else
                {
                    imgUserIcon.SetImageResource(Resource.Drawable.no_image);
                }

                // This inner try logs tag failures on their own; every field above has already
                // been applied by then.
                try
                {
                    // Chips from the row's previous binding are removed first. Without this, a
                    // reused holder would append the new tags to the old ones.
                    flexLayout.RemoveAllViews();
                    // An empty tag list hides the flex layout entirely instead of leaving an empty
                    // strip.
                    if (_item.Tags.Count > 0)
                    {
                        flexLayout.Visibility = ViewStates.Visible;

                        foreach (var subItem in _item.Tags)
                        {
                            // Each chip sits in its own wrap-content RelativeLayout, and its 5 dp
                            // padding on every side gives the spacing between chips in the
                            // flexbox.
                            RelativeLayout layout = new RelativeLayout(_activity);
                            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            layout.LayoutParameters = layoutParams;
                            layout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                            MaterialChipView.Chip chip = new MaterialChipView.Chip(_activity);
                            RelativeLayout.LayoutParams subLayout = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            chip.LayoutParameters = subLayout;
                            chip.ChipText = subItem.Name;
                            chip.TextColor = (int)Color.White;
                            // Chip text is always white, so a tag color that parses to pure white
                            // is replaced by the top navigation color to keep the text readable.
                            // An unparsable color string throws and stops the remaining tags.
                            if (Android.Graphics.Color.ParseColor(subItem.Color) == Android.Graphics.Color.White)
                            {
                                chip.BackgroundColor = Utils.TopNavBackgroundColor.ToArgb();
                            }
                            else
                            {
                                chip.BackgroundColor = (int)Color.ParseColor(subItem.Color);
                            }
                            chip.StrokeSize = 1;
                            // The tag id is kept on the chip's Tag.
                            chip.Tag = subItem.Id;
                            layout.AddView(chip);

                            flexLayout.AddView(layout);
                        }
                    }
                    else
                    {
                        flexLayout.Visibility = ViewStates.Gone;
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
