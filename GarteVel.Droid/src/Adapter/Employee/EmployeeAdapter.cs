/*
 * Fills an employee list in a RecyclerView. OnCreateViewHolder inflates a row and builds an
 * EmployeeRecyclerViewHolder, which looks up its views and sets fonts once. OnBindViewHolder hands
 * the row's EmployeeModel to BindData, which writes the photo, name, follow button, contact lines,
 * counters and tag chips. The holder keeps the bound model, so a tap on the row opens
 * EmployeeDetailsActivity for that employee's Id. The follow button's Tag carries the row
 * position. Its handler asks the hosting EmployeeActivity's view model to follow or unfollow, and
 * on success it flips IsFollower in the list and redraws so the button restyles.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.Employee;
using GarteVel.Droid.Helper;
using GarteVel.Models;
using Com.Google.Android.Flexbox;
using System;
using System.Collections.Generic;
using System.Text;

namespace GarteVel.Droid.Adapter.Employee
{
    public class EmployeeRecyclerAdapter : RecyclerView.Adapter
    {
        #region Private Variables
        /// <summary>
        /// The follow handler casts this to EmployeeActivity to reach its view model, so the
        /// adapter works fully only inside that activity.
        /// </summary>
        private Android.App.Activity _context;
        private List<EmployeeModel> _lstEmployee;
        #endregion

        #region Public Variables

        public override int ItemCount
        {
            get { return _lstEmployee.Count; }
        }

        #endregion

        #region Constructors

        public EmployeeRecyclerAdapter(Android.App.Activity context, List<EmployeeModel> lstEmployee)
        {
            _context = context;
            _lstEmployee = lstEmployee;
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Runs each time a holder is reused for a position, not just once per holder.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The as cast yields null for any other holder type, which then fails in the lines
                // below and ends in the catch.
                EmployeeRecyclerViewHolder recyclerViewHolder = holder as EmployeeRecyclerViewHolder;
                EmployeeModel item = _lstEmployee[position];

                // The current position goes into the button's Tag so that one shared handler can
                // tell which employee was tapped.
                recyclerViewHolder.txtFollowStatus.Tag = position;
                // Holders are bound many times, so the handler is removed before it is added;
                // without the removal, one tap would fire once for every earlier bind of that
                // holder.
                recyclerViewHolder.txtFollowStatus.Click -= TxtFollowStatus_Click;
                recyclerViewHolder.txtFollowStatus.Click += TxtFollowStatus_Click;

                recyclerViewHolder.BindData(item);
            }
            catch (Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// The parent is passed so that its layout params apply, with attachToRoot false because
        /// the RecyclerView adds the view itself.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.employee_listing_content, parent, false);
            return new EmployeeRecyclerViewHolder(itemView, _context);
        }

        #endregion

        #region Private Events

        /// <summary>
        /// An async void event handler; exceptions raised after the await still land in the
        /// surrounding try.
        /// </summary>
        private async void TxtFollowStatus_Click(object sender, EventArgs e)
        {
            try
            {
                int pos = (int)(sender as TextView).Tag;

                // With no network the tap is silently ignored and the follow state is left as it
                // was.
                if (!Utils.IsNetworkAvailable)
                    return;

                // Sends the employee Id together with its current IsFollower value. If the context
                // is not an EmployeeActivity, the cast gives null and the call ends in the catch.
                bool IsSucess = await (_context as EmployeeActivity)._employeeViewModel.FollowEmployeeAsync(_lstEmployee[pos].Id, _lstEmployee[pos].IsFollower);

                // Only a true result changes the local flag; on false the button keeps its old
                // look.
                if (IsSucess)
                {
                    if (_lstEmployee[pos].IsFollower)
                        _lstEmployee[pos].IsFollower = false;
                    else
                        _lstEmployee[pos].IsFollower = true;
                    // A redraw makes BindData restyle the button. For example, IsFollower true
                    // becomes false, and the button switches to the follow text in white on a
                    // nav-colour background.
                    NotifyDataSetChanged();
                }
            }
            catch (Exception ex) { ex.LogException(); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The parameter shares the field's name, which is why the assignment uses this.
        /// </summary>
        public void UpdateItem(List<EmployeeModel> _lstEmployee)
        {
            try
            {
                this._lstEmployee = _lstEmployee;
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }

        #endregion
    }

    /// <summary>
    /// Holds one employee row's views and opens the details screen when the row is tapped.
    /// </summary>
    public class EmployeeRecyclerViewHolder : RecyclerView.ViewHolder
    {
        #region Private Variables

        private Android.App.Activity _context;
        /// <summary>
        /// Set by BindData and read at click time, so a recycled holder always opens the employee
        /// it currently shows without any rewiring.
        /// </summary>
        private EmployeeModel _item;

        #endregion

        #region View Initialization

        public ImageView imgEmployee { get; set; }
        public TextView txtEmployeeName { get; set; }
        public TextView txtFollowStatus { get; set; }
        public TextView txtEmployeePosition { get; set; }
        public TextView txtEmployeeEmailPhone { get; set; }
        public TextView txtEmployeeAddress { get; set; }
        public TextView txtMsgCount { get; set; }
        public TextView txtFollowCount { get; set; }
        public FlexboxLayout flexLayout { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Runs once per inflated row, so view lookups, flex settings, fonts and the row click are
        /// set up here rather than on every bind.
        /// </summary>
        public EmployeeRecyclerViewHolder(View view, Android.App.Activity context) : base(view)
        {
            try
            {
                _context = context;
                imgEmployee = view.FindViewById<ImageView>(Resource.Id.imgUser);
                txtEmployeeName = view.FindViewById<TextView>(Resource.Id.txtEmployeeName);
                txtFollowStatus = view.FindViewById<TextView>(Resource.Id.txtFollowStatus);
                txtEmployeePosition = view.FindViewById<TextView>(Resource.Id.txtEmpPosition);
                txtEmployeeEmailPhone = view.FindViewById<TextView>(Resource.Id.txtEmailPhnNumber);
                txtEmployeeAddress = view.FindViewById<TextView>(Resource.Id.txtEmployeeDescription);
                txtMsgCount = view.FindViewById<TextView>(Resource.Id.txtMsgCount);
                txtFollowCount = view.FindViewById<TextView>(Resource.Id.txtUnfollowCount);
                flexLayout = view.FindViewById<FlexboxLayout>(Resource.Id.flexLayout);

                LinearLayout lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);

                // Chips wrap onto new lines, align to the start of each line, and spread the lines
                // apart, with a divider between items.
                flexLayout.FlexWrap = FlexWrap.Wrap;
                flexLayout.AlignItems = AlignItems.FlexStart;
                flexLayout.AlignContent = AlignContent.SpaceAround;
                flexLayout.SetShowDivider(FlexboxLayout.ShowDividerMiddle);

                txtEmployeeName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtFollowStatus.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtEmployeePosition.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtEmployeeEmailPhone.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtEmployeeAddress.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtMsgCount.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtFollowCount.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);

                // Subscribed once per holder; the handler reads _item when tapped rather than
                // capturing a model here.
                lnrMain.Click -= LnrMain_Click;
                lnrMain.Click += LnrMain_Click;
            }
            catch (Exception ex) { ex.LogException(); }
        }
        #endregion

        #region Private Events
        private void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(_context, typeof(EmployeeDetailsActivity));
                // SingleTop is added to the intent's flags, and the Id travels under the extra key
                // EmployeeId, which the receiving activity must read by the same name.
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("EmployeeId", _item.Id);
                _context.StartActivity(intent);
                Utils.EnterAnim(_context);
            }
            catch (Exception ex) { ex.LogException(); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Every view is written on each call, including its visibility, because a recycled holder
        /// still shows the previous employee until overwritten.
        /// </summary>
        public void BindData(EmployeeModel item)
        {
            try
            {
                _item = item;

                // A non-empty URL loads the remote photo with the user drawable as the fallback;
                // an empty one sets the local drawable directly so that an earlier employee's
                // photo does not remain.
                if (!string.IsNullOrEmpty(item.ImageUrl))
                    Utils.SetRemoteImage(imgEmployee, item.ImageUrl, true, true,
                        ContextCompat.GetDrawable(_context, Resource.Drawable.user), 0, 0, 3, 0, Utils.TopNavBackgroundColor);
                else
                    imgEmployee.SetImageResource(Resource.Drawable.user);

                txtEmployeeName.Text = item.Name;

                // Following shows nav-colour text on a white fill, while not following shows white
                // text on a nav-colour fill.
                if (item.IsFollower)
                {
                    txtFollowStatus.Text = _context.Resources.GetString(Resource.String.following).ToUpper();
                    txtFollowStatus.SetTextColor(Utils.TopNavBackgroundColor);
                    txtFollowStatus.Background = DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 30, 1, Color.White.ToArgb());
                }
                else
                {
                    txtFollowStatus.Text = _context.Resources.GetString(Resource.String.follow).ToUpper();
                    txtFollowStatus.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.white));
                    txtFollowStatus.Background = DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 30, 1, Utils.TopNavBackgroundColor.ToArgb());
                }

                // Visibility and text are set together so that an empty position hides the line
                // instead of leaving a blank gap.
                txtEmployeePosition.Visibility = string.IsNullOrEmpty(item.JobPosition) ? ViewStates.Gone : ViewStates.Visible;
                txtEmployeePosition.Text = item.JobPosition;

                // With both values present the line reads email, a bullet, then phone; with one
                // present it shows only that one; with neither it is hidden.
                if (!string.IsNullOrEmpty(item.WorkPhone) && !string.IsNullOrEmpty(item.WorkEmail))
                {
                    txtEmployeeEmailPhone.Visibility = ViewStates.Visible;
                    txtEmployeeEmailPhone.Text = String.Format("{0} • {1}", item.WorkEmail, item.WorkPhone);
                }
                else if (!string.IsNullOrEmpty(item.WorkEmail))
                {
                    txtEmployeeEmailPhone.Visibility = ViewStates.Visible;
                    txtEmployeeEmailPhone.Text = item.WorkEmail;
                }
                else if (!string.IsNullOrEmpty(item.WorkPhone))
                {
                    txtEmployeeEmailPhone.Visibility = ViewStates.Visible;
                    txtEmployeeEmailPhone.Text = item.WorkPhone;
                }
                else
                {
                    txtEmployeeEmailPhone.Visibility = ViewStates.Gone;
                }

                txtEmployeeAddress.Visibility = string.IsNullOrEmpty(item.WorkLocation) ? ViewStates.Gone : ViewStates.Visible;
                txtEmployeeAddress.Text = item.WorkLocation;

                // The counters are shown as plain numbers.
                txtMsgCount.Text = Convert.ToString(item.MessageCount);
                txtFollowCount.Text = Convert.ToString(item.FollowerCount);

                // A separate try lets a failure while building chips be logged after all earlier
                // fields are already bound.
                try
                {
                    // Clears chips left from the previous employee; without this, chips would pile
                    // up across recycles.
                    flexLayout.RemoveAllViews();
                    // A null Tags list throws here and lands in the inner catch with the chip area
                    // already emptied.
                    if (item.Tags.Count > 0)
                    {
                        flexLayout.Visibility = ViewStates.Visible;
                        foreach (EmployeeTagModel tag in item.Tags)
                        {
                            // Define a Relative layout that will hold the TextView for the chip  
                            RelativeLayout layout = new RelativeLayout(_context);
                            // Each chip sits in its own wrap-content RelativeLayout padded 5dp on
                            // every side, which spaces the chips inside the flex layout.
                            RelativeLayout.LayoutParams layoutParam = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                            layout.LayoutParameters = layoutParam;
                            layout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                            MaterialChipView.Chip chipView = new MaterialChipView.Chip(_context);
                            RelativeLayout.LayoutParams chipViewParam = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                            chipView.LayoutParameters = chipViewParam;

                            chipView.ChipText = tag.Name;
                            // The text is always white, so the background must contrast with it.
                            chipView.TextColor = (int)Color.White;
                            // A tag colour of exactly white is replaced by the nav colour so that
                            // the white text stays visible. ParseColor throws on a string it
                            // cannot parse, and that stops the remaining chips via the inner
                            // catch.
                            if (Color.ParseColor(tag.Color) == Color.White)
                            {
                                chipView.BackgroundColor = Utils.TopNavBackgroundColor.ToArgb();
                            }
                            else
                            {
                                chipView.BackgroundColor = (int)(Color.ParseColor(tag.Color));
                            }
                            chipView.StrokeSize = 1;
                            // The tag's Id is kept on the chip view.
                            chipView.Tag = tag.Id;

                            //Finall putting the chip to the layout 
                            layout.AddView(chipView);

                            flexLayout.AddView(layout);
                        }
                    }
                    else
                    {
                        // Hidden when the employee has no tags, so the empty flex area takes no
                        // space.
                        flexLayout.Visibility = ViewStates.Gone;
                    }
                }
                catch (Exception ex) { ex.LogException(); }
            }
            catch (Exception ex) { ex.LogException(); }
        }
        #endregion
    }
}
