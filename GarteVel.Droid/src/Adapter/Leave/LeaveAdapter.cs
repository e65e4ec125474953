/*
 * Displays a list of leave requests in a RecyclerView and lets the user open a request or approve
 * or refuse it. LeaveAdapter inflates one lv_leave_item row per request and hands each LeaveModel
 * to a LeaveViewHolder. The holder finds its views, sets fonts and attaches click handlers once in
 * its constructor, then refills the views in BindData on every bind. Because the holder keeps the
 * last bound item, its click handlers act on the request currently shown. Approve and refuse go
 * through the hosting fragment's view model only when that fragment is a LeaveAllFragment, whose
 * BindData is then called.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Helper;
using GarteVel.Helpers;
using GarteVel.Models;
using Fragment = Android.Support.V4.App.Fragment;
using System;
using System.Collections.Generic;
using GarteVel.LocalizeStrings;
using GarteVel.Droid.Fragments.Leave;


namespace GarteVel.Droid.Adapter.Leave
{
    using Activity = Android.App.Activity;

    public class LeaveAdapter : RecyclerView.Adapter
    {
        Activity _context;
        List<LeaveModel> _lstLeave;
        /// <summary>
        /// Passed to every holder created here. A holder keeps the fragment it was created with, so
        /// a fragment swapped in by UpdateItem reaches only holders created after the swap.
        /// </summary>
        Fragment _leaveFrag;

        public LeaveAdapter(Activity context, List<LeaveModel> lstLeave, Fragment leaveFrag)
        {
            _context = context;
            _lstLeave = lstLeave;
            _leaveFrag = leaveFrag;
        }

        /// <summary>
        /// Counts the caller's list itself, which the constructor and UpdateItem store by reference
        /// rather than copying.
        /// </summary>
        public override int ItemCount => _lstLeave.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The as cast yields null for any other holder type. The NullReferenceException
                // that follows is caught and logged, and the row stays unbound.
                LeaveViewHolder vh = holder as LeaveViewHolder;
                LeaveModel item = _lstLeave[position];
                vh.lnrLeave.Tag = position;
                vh.BindData(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the list and fragment and redraws every row through NotifyDataSetChanged. Rows
        /// already created rebind against the new list but keep their original fragment.
        /// </summary>
        public void UpdateItem(List<LeaveModel> lstLeave, Fragment leaveFrag)
        {
            try
            {
                _lstLeave = lstLeave;
                _leaveFrag = leaveFrag;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView adds the row to the parent itself.
            View itemView = LayoutInflater.FromContext(parent.Context).
                        Inflate(Resource.Layout.lv_leave_item, parent, false);

            return new LeaveViewHolder(itemView, _context, _leaveFrag);
        }
    }

    /// <summary>
    /// Caches the views of one lv_leave_item row. RecyclerView reuses one holder for many items, so
    /// all per-item state lives in _item and is replaced by BindData.
    /// </summary>
    public class LeaveViewHolder : RecyclerView.ViewHolder
    {
        Activity _context;
        LeaveModel _item;
        public Fragment _leaveFrag;

        public TextView txtLeaveTypeValue { get; set; }

        public TextView txtStartDateValue { get; set; }

        public TextView txtEndDateValue { get; set; }

        public TextView txtNumberOfDayValue { get; set; }

        public TextView txtStatusValue { get; set; }

        public TextView txtName { get; set; }

        public LinearLayout lnrApproveRefuse { get; set; }

        public Button btnApprove { get; set; }

        public Button btnRefuse { get; set; }

        public LinearLayout lnrLeave { get; set; }

        public View viewProgress { get; set; }

        public LeaveViewHolder(View view, Activity context, Fragment leaveFrag) : base(view)
        {
            try
            {
                _context = context;
                _leaveFrag = leaveFrag;

                TextView txtLeaveType = view.FindViewById<TextView>(Resource.Id.txtLeaveType);
                txtLeaveTypeValue = view.FindViewById<TextView>(Resource.Id.txtLeaveTypeValue);

                TextView txtStartDate = view.FindViewById<TextView>(Resource.Id.txtStartDate);
                txtStartDateValue = view.FindViewById<TextView>(Resource.Id.txtStartDateValue);

                TextView txtEndDate = view.FindViewById<TextView>(Resource.Id.txtEndDate);
                txtEndDateValue = view.FindViewById<TextView>(Resource.Id.txtEndDateValue);

                TextView txtNumberOfDay = view.FindViewById<TextView>(Resource.Id.txtNumberOfDay);
                txtNumberOfDayValue = view.FindViewById<TextView>(Resource.Id.txtNumberOfDayValue);

                txtStatusValue = view.FindViewById<TextView>(Resource.Id.txtStatusValue);
                lnrApproveRefuse = view.FindViewById<LinearLayout>(Resource.Id.lnrApproveRefuse);
                btnApprove = view.FindViewById<Button>(Resource.Id.btnApprove);
                btnRefuse = view.FindViewById<Button>(Resource.Id.btnRefuse);
                viewProgress = view.FindViewById<View>(Resource.Id.viewProgress);
                txtName = view.FindViewById<TextView>(Resource.Id.txtName);
                lnrLeave = view.FindViewById<LinearLayout>(Resource.Id.lnrLeave);

                // Value fields use the medium face, labels the regular face and the employee name
                // the bold face.
                txtLeaveTypeValue.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtLeaveType.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

                txtStartDate.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtStartDateValue.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);

                txtEndDate.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtEndDateValue.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);

                txtNumberOfDay.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtNumberOfDayValue.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);

                txtStatusValue.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                btnApprove.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                btnRefuse.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtName.SetTypeface(FontFactory.GetRobotoBold(_context), TypefaceStyle.Normal);

                // Removing before adding keeps exactly one subscription of each handler on these
                // views.
                lnrLeave.Click -= LnrLeave_Click;
                lnrLeave.Click += LnrLeave_Click;

                btnApprove.Click -= BtnApprove_Click;
                btnApprove.Click += BtnApprove_Click;

                btnRefuse.Click -= BtnRefuse_Click;
                btnRefuse.Click += BtnRefuse_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void LnrLeave_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the details screen for the last bound item and passes only its Id under
                // the LeaveDetail extra. If nothing has been bound yet, _item is null and the
                // resulting exception is logged.
                Intent intent = new Intent(_context, typeof(GarteVel.Droid.Activity.Leave.LeaveDetailsActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("LeaveDetail", _item.Id);
                _context.StartActivity(intent);
                Utils.EnterAnim(_context);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// async void lets the click event await the status update. The await sits inside the try,
        /// so a failed update is caught and logged and the fragment is not asked to rebind.
        /// </summary>
        async void BtnApprove_Click(object sender, EventArgs e)
        {
            try
            {
                // If there is no fragment or it is any other type, the button does nothing.
                if (_leaveFrag != null && _leaveFrag is LeaveAllFragment)
                {
                    // true selects approval here, while BtnRefuse_Click passes false for the same
                    // item Id.
                    await (_leaveFrag as LeaveAllFragment)._leaveViewModel.UpdateLeaveStatus(true, _item.Id);
                    (_leaveFrag as LeaveAllFragment)?.BindData();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        async void BtnRefuse_Click(object sender, EventArgs e)
        {
            try
            {
                if (_leaveFrag != null && _leaveFrag is LeaveAllFragment)
                {
                    await (_leaveFrag as LeaveAllFragment)._leaveViewModel.UpdateLeaveStatus(false, _item.Id);
                    (_leaveFrag as LeaveAllFragment)?.BindData();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(LeaveModel item)
        {
            try
            {
                _item = item;
                txtName.Text = _item.EmployeeName;
                txtLeaveTypeValue.Text = _item.HolidayStatusName;
                txtStartDateValue.Text = _item.DateFrom;
                txtEndDateValue.Text = _item.DateTo;
                txtNumberOfDayValue.Text = _item.NumberOfDaysTemp.ToString();
                // The buttons replace the status text only when the status equals the localized
                // confirm string and the leave belongs to someone other than the signed-in
                // Settings.UserId. For example, a confirm-status leave owned by user A shows the
                // buttons to user B, but A sees the plain status text.
                if (_item.LeaveStatus == LocalizeStrings.LocalizationResources.confirm && _item.UserId != Settings.UserId)
                {
                    // Each branch sets both visibilities because holders are recycled. Without
                    // this, a row last bound to a pending leave would keep showing its buttons.
                    txtStatusValue.Visibility = ViewStates.Gone;
                    lnrApproveRefuse.Visibility = ViewStates.Visible;
                    btnApprove.Background = DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(_context, Resource.Color.colorGreenLight)), 5);
                    btnRefuse.Background = DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(_context, Resource.Color.colorRed)), 5);
                }
                else
                {
                    lnrApproveRefuse.Visibility = ViewStates.Gone;
                    txtStatusValue.Visibility = ViewStates.Visible;
                    txtStatusValue.Text = _item.LeaveStatus;
                    // Color.ParseColor throws on a string it cannot parse. The catch logs it, and
                    // viewProgress keeps the color from the row's previous bind.
                    txtStatusValue.SetTextColor(Color.ParseColor(_item.LeaveStatusTextcolor));
                }
                // viewProgress takes the status color in both branches, including when the buttons
                // hide the status text.
                viewProgress.SetBackgroundColor(Color.ParseColor(_item.LeaveStatusTextcolor));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
