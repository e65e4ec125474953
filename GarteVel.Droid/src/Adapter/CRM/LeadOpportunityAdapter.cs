/*
 * Shows leads and opportunities in a list with sticky headers, where each item carries a HeaderKey
 * and an OpportunityModel. GetHeaderId groups adjacent items that share a HeaderKey, and
 * GetHeaderView prints that key once for each group. GetView draws each opportunity row: the name,
 * the partner or contact, the created date, a red tint when the deadline has passed, the priority
 * stars, the salesperson image and the tag chips. Both views keep their child views in a holder
 * stored in the Tag of a recycled view. UpdateItem swaps in a new list and asks the list to
 * redraw.
 */
using Android.App;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.CRM;
using GarteVel.Models;
using Com.Google.Android.Flexbox;
using Square.Picasso;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter.CRM
{
    using Activity = Android.App.Activity;

    /// <summary>
    /// Keeps the header TextView so a recycled header view can be filled again without calling
    /// FindViewById.
    /// </summary>
    public class LeadsOpportunityHeaderViewHolder : Java.Lang.Object
    {
        public TextView txtHeader { get; set; }
    }

    /// <summary>
    /// Keeps the child views of one opportunity row. It is stored in the row's Tag, and GetView
    /// reuses it only when that Tag really is one of these.
    /// </summary>
    public class LeadsOppurtunityViewHolder : Java.Lang.Object
    {
        public TextView LeadName { get; set; }
        public TextView UserName { get; set; }
        public TextView Date { get; set; }
        public FlexboxLayout FlexLayout { get; set; }
        public ImageView ImgStar3 { get; set; }
        public ImageView ImgStar2 { get; set; }
        public ImageView ImgStar1 { get; set; }
        public ImageView UserIcon { get; set; }

    }

    /// <summary>
    /// Pairs the grouping key with the opportunity it labels. Clone uses MemberwiseClone, which
    /// copies shallowly, so a clone shares the same OpportunityModel instance.
    /// </summary>
    public class LeadsOpportunityItems : Java.Lang.Object, ICloneable
    {
        object ICloneable.Clone()
        {
            return MemberwiseClone();
        }

        public string HeaderKey { get; set; }
        public OpportunityModel Opportunity { get; set; }
    }

    public class LeadOpportunityAdapter : BaseAdapter<LeadsOpportunityItems>, com.refractored.components.stickylistheaders.IStickyListHeadersAdapter
    {

        Activity _context;

        /// <summary>
        /// Holds the caller's list by reference and does not copy it. UpdateItem replaces it as a
        /// whole.
        /// </summary>
        List<LeadsOpportunityItems> _lstLeadsOpportunity;

        public LeadOpportunityAdapter(Activity context, List<LeadsOpportunityItems> lstLeadsOpportunity)
        {
            _context = context;
            _lstLeadsOpportunity = lstLeadsOpportunity;
        }


        public override LeadsOpportunityItems this[int position]
        {
            // The null-conditional returns null only when the list itself is null. A bad position
            // still throws.
            get { return _lstLeadsOpportunity?[position]; }
        }


        /// <summary>
        /// The id is just the position, so ids do not follow an item when the list changes.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// The header id is the position where the run of items sharing this HeaderKey starts.
        /// Items with equal keys fall under one header.
        /// </summary>
        public long GetHeaderId(int position)
        {
            // Walks back while the item before has the same key. For keys A,A,B,B,B, position 4
            // stops at 2 and position 1 stops at 0. Only adjacent items merge, so A,B,A gives
            // position 2 its own id of 2. The cost grows with the length of the run.
            int start = position;
            while (start > 0 && _lstLeadsOpportunity[start - 1].HeaderKey == _lstLeadsOpportunity[position].HeaderKey)
            {
                start--;
            }
            return start;
        }

        public override int Count
        {
            get
            {
                return _lstLeadsOpportunity.Count;
            }
        }

        public View GetHeaderView(int position, View convertView, ViewGroup parent)
        {

            try
            {
                LeadsOpportunityItems currentCell = _lstLeadsOpportunity[position];


                LeadsOpportunityHeaderViewHolder holder = null;

                // A new header is inflated with no parent, and its holder goes into Tag so a
                // recycled header skips the lookups.
                if (convertView == null)
                {
                    holder = new LeadsOpportunityHeaderViewHolder();

                    convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.LeadOpportunityHeaderViewLayout, null);

                    holder.txtHeader = convertView.FindViewById<TextView>(Resource.Id.txtHeader);
                    holder.txtHeader.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    convertView.Tag = holder;
                }
                else
                {
                    // If Tag holds something other than a header holder, holder is null. The next
                    // line then throws, the error is logged, and convertView is returned
                    // unchanged.
                    holder = convertView.Tag as LeadsOpportunityHeaderViewHolder;
                }

                holder.txtHeader.Text = currentCell.HeaderKey;


            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            // After an exception this may be the view as passed in, which can be null when
            // inflating failed.
            return convertView;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // This is read outside the try, so a bad position or a missing item throws to the
            // caller instead of being logged.
            OpportunityModel item = _lstLeadsOpportunity[position].Opportunity;

            View row = convertView;

            LeadsOppurtunityViewHolder holder = null;

            try
            {

                if (row != null)
                {
                    holder = row.Tag as LeadsOppurtunityViewHolder;
                }
                // A convertView whose Tag is not a row holder, such as a header view, gets a fresh
                // inflation rather than being reused.
                if (holder == null)
                {
                    holder = new LeadsOppurtunityViewHolder();

                    row = LayoutInflater.From(_context).Inflate(Resource.Layout.LeadOpportunityItemViewLayout, null);

                    holder.LeadName = row.FindViewById<TextView>(Resource.Id.txtLeadName);
                    holder.UserName = row.FindViewById<TextView>(Resource.Id.txtUserName);
                    holder.ImgStar3 = row.FindViewById<ImageView>(Resource.Id.imgStar3);
                    holder.ImgStar2 = row.FindViewById<ImageView>(Resource.Id.imgStar2);
                    holder.ImgStar1 = row.FindViewById<ImageView>(Resource.Id.imgStar1);
                    holder.UserIcon = row.FindViewById<ImageView>(Resource.Id.imgUser);
                    holder.FlexLayout = row.FindViewById<FlexboxLayout>(Resource.Id.flexLayout);

                    holder.Date = row.FindViewById<TextView>(Resource.Id.txtDate);

                    holder.LeadName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.UserName.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.Date.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

                    // Chips wrap onto new lines, sit at the start of each line and get a divider
                    // between them.
                    holder.FlexLayout.FlexWrap = FlexWrap.Wrap;
                    holder.FlexLayout.AlignItems = AlignItems.FlexStart;
                    holder.FlexLayout.AlignContent = AlignContent.SpaceAround;
                    holder.FlexLayout.SetShowDivider(FlexboxLayout.ShowDividerMiddle);

                    row.Tag = holder;
                }

                holder.LeadName.Text = item.Name;

                // The partner name wins when it is present. Otherwise the contact name is shown.
                holder.UserName.Text = !string.IsNullOrEmpty(item.PartnerName) ? item.PartnerName : item.ContactName;

                // The format "dd MMM" turns a created date of the 5th of March into "05 Mar", with
                // the month name in the current culture.
                holder.Date.Text = Convert.ToDateTime(item.CreatedDate).ToString("dd MMM");

                // Both branches set all three colors because a recycled row may still be red from
                // an earlier overdue item.
                if (!item.ActivityDeadline.IsEmpty())
                {
                    // Only the date parts are compared. A deadline of today stays in the normal
                    // colors, and one from yesterday turns the row red.
                    if (Convert.ToDateTime(item.ActivityDeadline).Date < DateTime.Now.Date)
                    {
                        holder.LeadName.SetTextColor(Android.Graphics.Color.Red);
                        holder.UserName.SetTextColor(Android.Graphics.Color.Red);
                        holder.Date.SetTextColor(Android.Graphics.Color.Red);
                    }

                    else
                    {
                        holder.LeadName.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.txt_color_light_black)));
                        holder.UserName.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.txt_color_dark_main)));
                        holder.Date.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.txt_color_dark_main)));

                    }
                }
                else
                {
                    holder.LeadName.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.txt_color_light_black)));
                    holder.UserName.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.txt_color_dark_main)));
                    holder.Date.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.txt_color_dark_main)));
                }



                // Priority "2" fills stars 1 and 2 and clears star 3. A value outside "0" to "3"
                // matches no case, so the stars keep whatever the recycled row last showed.
                switch (item.Priority)
                {
                    case "0":
                        holder.ImgStar1.SetImageResource(Resource.Drawable.ic_star_colorless);
                        holder.ImgStar2.SetImageResource(Resource.Drawable.ic_star_colorless);
                        holder.ImgStar3.SetImageResource(Resource.Drawable.ic_star_colorless);
                        break;
                    case "1":
                        holder.ImgStar1.SetImageResource(Resource.Drawable.ic_star_color);
                        holder.ImgStar2.SetImageResource(Resource.Drawable.ic_star_colorless);
                        holder.ImgStar3.SetImageResource(Resource.Drawable.ic_star_colorless);
                        break;
                    case "2":
                        holder.ImgStar1.SetImageResource(Resource.Drawable.ic_star_color);
                        holder.ImgStar2.SetImageResource(Resource.Drawable.ic_star_color);
                        holder.ImgStar3.SetImageResource(Resource.Drawable.ic_star_colorless);
                        break;
                    case "3":
                        holder.ImgStar1.SetImageResource(Resource.Drawable.ic_star_color);
                        holder.ImgStar2.SetImageResource(Resource.Drawable.ic_star_color);
                        holder.ImgStar3.SetImageResource(Resource.Drawable.ic_star_color);
                        break;
                }

                // A remote image is loaded with the default user drawable passed as its fallback.
                // With no URL the default is set directly.
                if (!string.IsNullOrEmpty(item.SalePersonUrl))
                {
                    Utils.SetRemoteImage(holder.UserIcon, item.SalePersonUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_defaultuser));
                }
                else
                {
                    holder.UserIcon.SetImageResource(Resource.Drawable.ic_defaultuser);

                }

                // This inner try keeps a tag failure, such as a color that cannot be parsed, from
                // skipping the rest of the outer block. Chips added before the failure stay on
                // screen.
                try
                {
                    // Cleared on every bind because a recycled row still holds the chips of the
                    // item it showed before.
                    holder.FlexLayout.RemoveAllViews();
                    if (item.Tags.Count > 0)
                    {
                        holder.FlexLayout.Visibility = ViewStates.Visible;
                        foreach (LeadTagModel tag in item.Tags)
                        {

                            // Each chip is wrapped in a RelativeLayout with 5 dp padding on every
                            // side, which gives the spacing between chips.
                            RelativeLayout rl = new RelativeLayout(_context);
                            RelativeLayout.LayoutParams relativeParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            rl.LayoutParameters = relativeParams;
                            rl.SetPadding(Utils.DpToPixels(5),
                                    Utils.DpToPixels(5),
                                    Utils.DpToPixels(5),
                                    Utils.DpToPixels(5));



                            MaterialChipView.Chip _txtView = new MaterialChipView.Chip(_context);
                            RelativeLayout.LayoutParams relative_Params = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                            _txtView.LayoutParameters = relative_Params;
                            _txtView.ChipText = tag.Name;
                            _txtView.TextColor = (int)Android.Graphics.Color.White;

                            // ParseColor throws on a malformed or null color string. A white tag
                            // gets the top-nav color instead, so its white text stays readable.
                            if (Android.Graphics.Color.ParseColor(tag.Color) == Android.Graphics.Color.White)
                            {
                                _txtView.BackgroundColor = Utils.TopNavBackgroundColor.ToArgb();
                            }
                            else
                            {
                                _txtView.BackgroundColor = (int)Android.Graphics.Color.ParseColor(tag.Color);
                            }

                            _txtView.StrokeSize = 1;
                            // The chip's Tag carries the tag's Id.
                            _txtView.Tag = tag.Id;
                            rl.AddView(_txtView);
                            holder.FlexLayout.AddView(rl);
                        }

                    }

                    else
                    {
                        holder.FlexLayout.Visibility = ViewStates.Gone;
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

            return row;
        }

        /// <summary>
        /// Swaps the list reference and then notifies, so the list is drawn again from the new
        /// data.
        /// </summary>
        public void UpdateItem(List<LeadsOpportunityItems> lstLeadsOpportunity)
        {
            try
            {
                _lstLeadsOpportunity = lstLeadsOpportunity;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

    }
}
