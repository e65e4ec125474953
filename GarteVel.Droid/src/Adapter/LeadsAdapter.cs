/*
 * Shows the list of leads as rows and opens the details screen for a tapped lead.
 * LeadRecyclerAdapter inflates row_lead_view for each holder and passes the lead at the bound
 * position to LeadRecyclerViewHolder.BindData. BindData fills in the name, the contact, the date,
 * zero to three priority stars, the sales person avatar and one colored chip per tag. The holder
 * keeps the last lead bound to it, and its click handler starts LeadDetailsActivity with that
 * lead's Id, so a tap opens the lead currently shown in that recycled row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Balysv.Materialripple;
using Com.Google.Android.Flexbox;
using GarteVel.Droid.Activity;
using GarteVel.Models;
using MaterialChipView;
using Square.Picasso;

namespace GarteVel.Droid.Adapter
{
    public class LeadRecyclerAdapter : RecyclerView.Adapter
    {
        Android.App.Activity _context;
        /// <summary>
        /// UpdateItem replaces this list as a whole; ItemCount and OnBindViewHolder both read it,
        /// so they see the same list.
        /// </summary>
        List<LeadModel> _lstLeads;

        public LeadRecyclerAdapter(Android.App.Activity context, List<LeadModel> lstLeads)
        {
            _context = context;
            _lstLeads = lstLeads;
        }

        public override int ItemCount
        {
            get
            {
                return _lstLeads.Count;
            }
        }

        /// <summary>
        /// Swaps in the new list reference and redraws every row; no per-item change events are
        /// sent.
        /// </summary>
        public void UpdateItem(List<LeadModel> lstLeads)
        {
            try
            {
                _lstLeads = lstLeads;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // OnCreateViewHolder creates only LeadRecyclerViewHolder, so the cast yields that
                // type.
                var leadRecyclerViewHolder = holder as LeadRecyclerViewHolder;
                var lead = _lstLeads[position];
                leadRecyclerViewHolder.rippleLayout.Tag = position;
                leadRecyclerViewHolder.BindData(lead);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// viewType is not used, so every row uses row_lead_view. The holder gets the activity
        /// rather than the parent's context, because its click handler starts an activity from it.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.row_lead_view, parent, false);
            return new LeadRecyclerViewHolder(view, _context);
        }
    }

    public class LeadRecyclerViewHolder : RecyclerView.ViewHolder
    {
        private Android.App.Activity _context;
        private LeadModel _item;

        public TextView txtLeadName { get; set; }
        public TextView txtUserName { get; set; }
        public TextView txtDate { get; set; }
        public ImageView imgStar3 { get; set; }
        public ImageView imgStar2 { get; set; }
        public ImageView imgStar1 { get; set; }
        public ImageView imgUserIcon { get; set; }
        public FlexboxLayout flexLayout { get; set; }
        public MaterialRippleLayout rippleLayout { get; set; }

        public LeadRecyclerViewHolder(View view, Android.App.Activity context) : base(view)
        {
            try
            {
                _context = context;
                txtLeadName = view.FindViewById<TextView>(Resource.Id.txtLeadName);
                txtUserName = view.FindViewById<TextView>(Resource.Id.txtUserName);
                imgStar3 = view.FindViewById<ImageView>(Resource.Id.imgStar3);
                imgStar2 = view.FindViewById<ImageView>(Resource.Id.imgStar2);
                imgStar1 = view.FindViewById<ImageView>(Resource.Id.imgStar1);
                imgUserIcon = view.FindViewById<ImageView>(Resource.Id.imgUserIcon);
                flexLayout = view.FindViewById<FlexboxLayout>(Resource.Id.flexLayout);
                txtDate = view.FindViewById<TextView>(Resource.Id.txtDate);
                rippleLayout = view.FindViewById<MaterialRippleLayout>(Resource.Id.rippleLayout);
                txtLeadName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtUserName.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtDate.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

                // to assign click event to the layout
                rippleLayout.Click -= RippleLayout_Click;
                // Removing the handler before adding it keeps a single subscription to the click
                // event.
                rippleLayout.Click += RippleLayout_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Reads _item at tap time, so it uses the lead from the latest bind, not the one bound
        /// when the handler was attached.
        /// </summary>
        private void RippleLayout_Click(object sender, EventArgs e)
        {
            try
            {
                Android.Content.Intent intent = new Android.Content.Intent(_context, typeof(LeadDetailsActivity));
                // SingleTop reuses the details activity if it is already at the top of the task,
                // instead of stacking a second copy.
                intent.AddFlags(Android.Content.ActivityFlags.SingleTop);
                intent.PutExtra("LeadDetail", _item.Id);
                _context.StartActivity(intent);
                Utils.EnterAnim(_context);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(LeadModel item)
        {
            try
            {
                _item = item;
                txtLeadName.Text = _item.Name;
                // Falls back to the contact name when the partner name is null or empty.
                txtUserName.Text = !string.IsNullOrEmpty(_item.PartnerName) ? _item.PartnerName : _item.ContactName;
                // Shows the day as two digits followed by the short month name of the current
                // culture.
                txtDate.Text = _item.CreateDate.ToString("dd MMM");

                // Priority is a string from "0" to "3" giving the number of filled stars from left
                // to right; for example, "2" fills imgStar1 and imgStar2 and blanks imgStar3. Any
                // other value changes no star, so the icons keep what they showed before.
                if (_item.Priority == "0")
                {
                    imgStar1.SetImageResource(Resource.Drawable.star_blank);
                    imgStar2.SetImageResource(Resource.Drawable.star_blank);
                    imgStar3.SetImageResource(Resource.Drawable.star_blank);
                }
                else if (_item.Priority == "1")
                {
                    imgStar1.SetImageResource(Resource.Drawable.star_filled);
                    imgStar2.SetImageResource(Resource.Drawable.star_blank);
                    imgStar3.SetImageResource(Resource.Drawable.star_blank);
                }
                else if (_item.Priority == "2")
                {
                    imgStar1.SetImageResource(Resource.Drawable.star_filled);
                    imgStar2.SetImageResource(Resource.Drawable.star_filled);
                    imgStar3.SetImageResource(Resource.Drawable.star_blank);
                }
                else if (_item.Priority == "3")
                {
                    imgStar1.SetImageResource(Resource.Drawable.star_filled);
                    imgStar2.SetImageResource(Resource.Drawable.star_filled);
                    imgStar3.SetImageResource(Resource.Drawable.star_filled);
                }

                // Load Image from ImageURL
                if (!string.IsNullOrEmpty(_item.SalePersonUrl))
                {
                    Utils.SetRemoteImage(imgUserIcon, _item.SalePersonUrl, true, false, Android.Support.V4.Content.ContextCompat.GetDrawable(_context, Resource.Drawable.ic_user));
                }
                else
                {
                    imgUserIcon.SetImageResource(Resource.Drawable.ic_user);
                }

                // If something fails here, such as a tag color that ParseColor cannot read, the
                // chip loop ends and the error is logged; chips added before the failure stay in
                // the layout.
                try
                {
                    // Cleared on every bind, because the holder is reused and would otherwise keep
                    // chips from earlier leads.
                    flexLayout.RemoveAllViews();

                    if (_item.Tags.Count > 0)
                    {
                        flexLayout.Visibility = ViewStates.Visible;

                        foreach (var tagItem in _item.Tags)
                        {
                            // Each chip is wrapped in a RelativeLayout with 5 dp of padding on
                            // every side, which spaces the chips apart inside the flexbox.
                            var rootLayout = new RelativeLayout(_context);
                            var chipLP = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                            rootLayout.LayoutParameters = chipLP;

                            rootLayout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                            var chip = new MaterialChipView.Chip(_context);
                            var lp = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                            chip.LayoutParameters = lp;
                            chip.ChipText = tagItem.Name;
                            chip.TextColor = (int)Color.White;
                            // The chip text is always white, so a tag whose color parses to white
                            // gets the top navigation background color instead, which keeps the
                            // text readable.
                            if (Color.ParseColor(tagItem.Color) == Color.White)
                            {
                                chip.BackgroundColor = Utils.TopNavBackgroundColor.ToArgb();
                            }
                            else
                            {
                                chip.BackgroundColor = (int)Color.ParseColor(tagItem.Color);
                            }
                            chip.StrokeSize = 1;
                            chip.Tag = tagItem.Id;
                            rootLayout.AddView(chip);
                            flexLayout.AddView(rootLayout);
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
