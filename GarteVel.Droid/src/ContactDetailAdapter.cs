/*
 * Shows a contact's summary entries as cards in a RecyclerView, one card per ContactInformation in
 * a list handed in at construction. OnCreateViewHolder inflates a row and builds a
 * ContactDetailHolder, which looks up its views once, sets fonts and attaches one click handler.
 * OnBindViewHolder passes each entry to the holder's BindData, which chooses between a rupee
 * symbol and an icon and hides the invoices card when its count is zero. A tap compares the
 * entry's Information with string resources and opens the matching screen. It reads the contact
 * id, name and item from the hosting activity, cast to ContactDetailActivity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

using System.Collections.Generic;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Helpers;
using GarteVel.Models;
using Newtonsoft.Json;


namespace GarteVel.Droid
{
    public class ContactDetailAdapter : RecyclerView.Adapter
    {
        private Android.App.Activity _context;
        /// <summary>
        /// The caller's list reference is stored, not copied, so ItemCount and binding read its
        /// current contents.
        /// </summary>
        private List<ContactInformation> _lstContactInfo;
        public ContactDetailAdapter(Android.App.Activity context, List<ContactInformation> lstContactInfo)
        {
            _context = context;
            _lstContactInfo = lstContactInfo;
        }

        public override int ItemCount
        {
            get
            {
                return _lstContactInfo.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The as-cast yields null for any other holder type; BindData then throws, and the
                // exception is logged, leaving the row unbound.
                var viewHolder = (holder as ContactDetailHolder);
                viewHolder.BindData(_lstContactInfo[position]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView attaches the row itself; parent is passed
            // only so the row's layout params are resolved.
            View itemView = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.employee_detail_info_row, parent, false);
            // The activity is passed rather than parent.Context because the click handler casts it
            // to ContactDetailActivity and starts activities from it.
            ContactDetailHolder contactHolder = new ContactDetailHolder(itemView, _context);
            return contactHolder;
        }

        /// <summary>
        /// Holders are reused across positions, so _item is replaced on each bind and a click
        /// always acts on the entry currently shown.
        /// </summary>
        public class ContactDetailHolder : RecyclerView.ViewHolder
        {
            private Android.App.Activity _context;
            ContactInformation _item;
            public ImageView imgInformation { get; set; }
            public TextView txtInfoCount { get; set; }
            public TextView txtInfo { get; set; }
            public Android.Support.V7.Widget.CardView cardContactDetail { get; set; }
            public TextView txtInformation { get; set; }
            public ContactDetailHolder(View itemview, Android.App.Activity context) : base(itemview)
            {
                try
                {
                    _context = context;

                    cardContactDetail = itemview.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.cardContactDetailOuter);
                    // The ripple layout is not kept in a field; it is only needed to attach the
                    // click handler.
                    var rippleLayout = itemview.FindViewById<Com.Balysv.Materialripple.MaterialRippleLayout>(Resource.Id.rltContactInfoOuter);
                    imgInformation = itemview.FindViewById<ImageView>(Resource.Id.imgInformation);
                    txtInfoCount = itemview.FindViewById<TextView>(Resource.Id.txtInfoCount);
                    txtInfo = itemview.FindViewById<TextView>(Resource.Id.txtInfo);
                    txtInformation = itemview.FindViewById<TextView>(Resource.Id.txtInformation);

                    txtInfoCount.SetTypeface(FontFactory.GetRobotoBold(_context), TypefaceStyle.Normal);
                    txtInfo.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    txtInformation.SetTypeface(FontFactory.GetRobotoBold(_context), TypefaceStyle.Normal);
                    // Removing before adding keeps exactly one subscription on this ripple layout.
                    rippleLayout.Click -= RippleLayout_Click;
                    rippleLayout.Click += RippleLayout_Click;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }

            }

            public void BindData(ContactInformation item)
            {
                try
                {
                    _item = item;



                    // The match is case-insensitive against the localized string. The rupee entry
                    // shows a coloured "₹" text in place of an icon. ImageUrl is a drawable
                    // resource id, used only in the else branch.
                    if (!String.IsNullOrEmpty(_item.Information) && _item.Information.EqualsIgnoreCase(_context.Resources.GetString(Resource.String.strTotalRupee)))
                    {
                        imgInformation.Visibility = ViewStates.Gone;
                        txtInformation.Visibility = ViewStates.Visible;
                        txtInformation.Text = "₹";
                        txtInformation.SetTextColor(_item.InformationColor);
                    }
                    else
                    {
                        // Both visibilities are set in every branch because a recycled holder
                        // still carries the previous entry's state.
                        imgInformation.Visibility = ViewStates.Visible;
                        txtInformation.Visibility = ViewStates.Gone;
                        imgInformation.SetImageResource(_item.ImageUrl);
                    }

                    // The invoices card is hidden when the count is zero or less. For example, 0
                    // gives Gone and 1250 gives "1250 ₹". Because the count is a double, a value
                    // such as 12.5 prints with its decimals in the current culture.
                    if (!String.IsNullOrEmpty(_item.Information) && _item.Information.EqualsIgnoreCase(_context.Resources.GetString(Resource.String.strInvoices)))
                    {
                        if (_item.InformationCount > 0)
                        {
                            cardContactDetail.Visibility = ViewStates.Visible;
                            txtInfo.Text = _item.Information;
                            txtInfoCount.Text = String.Format("{0} {1}", _item.InformationCount.ToString(), "₹");
                            txtInfoCount.SetTextColor(_item.InformationColor);
                        }
                        else
                        {
                            cardContactDetail.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        // Every entry other than invoices is always visible and shows its count
                        // without a symbol.
                        cardContactDetail.Visibility = ViewStates.Visible;
                        txtInfo.Text = _item.Information;
                        txtInfoCount.Text = _item.InformationCount.ToString();
                        txtInfoCount.SetTextColor(_item.InformationColor);
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            /// <summary>
            /// These comparisons use ==, which is ordinal and case-sensitive. An Information value
            /// that matches none of the four resources does nothing. If the host is not a
            /// ContactDetailActivity, the cast gives null and the resulting exception is logged.
            /// </summary>
            void RippleLayout_Click(object sender, EventArgs e)
            {
                try
                {
                    if (_item.Information == _context.Resources.GetString(Resource.String.strLeads))
                    {
                        var intent = new Intent(_context, typeof(LeadOpportunityActivity));
                        // ClearTop reuses an existing instance of the target activity in the task
                        // and drops any activities above it.
                        intent.AddFlags(ActivityFlags.ClearTop);
                        intent.PutExtra("IsContact", true);
                        intent.PutExtra("IsBack", true);
                        intent.PutExtra("ContactId", (_context as ContactDetailActivity).ContactId);
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);

                    }
                    else if (_item.Information == _context.Resources.GetString(Resource.String.strTotalRupee))
                    {
                        var intent = new Intent(_context, typeof(Activity.SalesOrderActivity));
                        intent.AddFlags(ActivityFlags.ClearTop);
                        intent.PutExtra("IsContact", true);
                        intent.PutExtra("ContactId", (_context as ContactDetailActivity).ContactId);
                        intent.PutExtra("QuotationContactTitle", _item.Information);
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Information == _context.Resources.GetString(Resource.String.strInvoices))
                    {
                        var intent = new Intent(_context, typeof(Activity.Invoice.InvoicesActivity));
                        intent.AddFlags(ActivityFlags.ClearTop);
                        intent.PutExtra("IsContact", true);
                        intent.PutExtra("ContactId", (_context as ContactDetailActivity).ContactId);
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_item.Information == _context.Resources.GetString(Resource.String.strMeetings))
                    {
                        var intent = new Intent(_context, typeof(Activity.Meeting.MeetingActivity));
                        intent.AddFlags(ActivityFlags.ClearTop);
                        intent.PutExtra("ContactName", (_context as ContactDetailActivity).ContactName);
                        // Preselection data is added only when the contact is not the signed-in
                        // user's own partner. The contact's id and name travel as a
                        // JSON-serialized BaseTitleModel in the "IsMeetingName" extra.
                        if ((_context as ContactDetailActivity).Item.Id != Settings.User.PartnerId)
                        {
                            intent.PutExtra("IsAddContact", true);
                            var _IsMeetingName = new BaseTitleModel { Id = (_context as ContactDetailActivity).Item.Id, Title = (_context as ContactDetailActivity).Item.Name };
                            intent.PutExtra("IsMeetingName", JsonConvert.SerializeObject(_IsMeetingName));
                        }
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }


        }
    }
    /// <summary>
    /// Plain data for one card. InformationCount is a double and can hold fractional amounts.
    /// InformationColor tints the count and the rupee symbol.
    /// </summary>
    public class ContactInformation
    {
        public string Information { get; set; }
        public double InformationCount { get; set; }
        public Color InformationColor { get; set; }
        public int ImageUrl { get; set; }
    }
}
