/*
 * Builds the leave overview screen. OnCreate inflates the LeaveBoard layout and sets the toolbar
 * title through SetUpActionBar. It then looks up views for a loader, a no-internet/retry panel, a
 * forced-update error panel, a circular progress area with a day count, sick and annual leave
 * counters, and an apply button. Inside this class those views receive fonts, tints and fixed
 * texts only; no data, visibility changes or click handlers are set here. OnResume and OnPause
 * only forward to the base class. The back key and the toolbar Up button both finish the activity
 * with Utils.ExitAnim.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Support.V7.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Models;
using GarteVel.Helpers;
using Android.Content;
using SRecyclerView = Android.Support.V7.Widget.RecyclerView;
using Android.Support.V4.Widget;
using GarteVel.Droid.Helper;
using Square.Picasso;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Support.Design.Widget;
using GarteVel.Droid.Fragments;
using Android.Text.Style;
using Android.Text;

namespace GarteVel.Droid.Activity
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class LeaveBoardActivity : BaseActivity
    {
        /// <summary>
        /// Held as fields so other members can toggle the loading, retry, sick leave and annual
        /// leave sections.
        /// </summary>
        private LinearLayout lnrLoader, lnrTapToRetry, lnrLeaveLoader, lnrSickLeave, lnrAnnualDay;
        private RelativeLayout rltNoInternet, rltsick, rltAnnual;
        private ProgressBar progress_bar, circularProgressbar;
		private TextView txtCountDay, txtCurrent, txtSickLeave, txtSickLeaveCount, txtSickLeaveDay , txtAnnualDay, txtAnnualDayCount, txtAnnualDayValue;
		private Button btnApplyLeave;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.LeaveBoard);

              
               // The title text view is passed to SetUpActionBar along with the localized "Leave"
               // string, then given a bold font.
               var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
				var txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
				SetUpActionBar(toolbar, txtTitle, Resources.GetString(Resource.String.Leave));
				txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                var loaderProgressBar = FindViewById<ProgressBar>(Resource.Id.progresCustomerlLoader);
                // Multiply mode multiplies the spinner drawable by the nav color, so white pixels
                // take that color and transparent pixels stay transparent.
                loaderProgressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor,
                        PorterDuff.Mode.Multiply);
                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rlt_noInternet);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.linrTap);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor,
               PorterDuff.Mode.Multiply);

                // These error-panel views are locals, so only their tint, fonts and texts are set
                // here; they cannot be reached again after OnCreate.
                var lnrForceError = FindViewById<LinearLayout>(Resource.Id.lnrForceUpdateError);
                var txtForceErrorTitle = FindViewById<TextView>(Resource.Id.txtForceErrorTitle);
                var txtForceErrorDescription = FindViewById<TextView>(Resource.Id.txtForceErrorDesc);
                var imgForceError = FindViewById<ImageView>(Resource.Id.imgForceError);

                // The error icon gets the same top-nav color as the spinners.
                imgForceError.SetColorFilter(Utils.TopNavBackgroundColor);

                txtForceErrorTitle.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtForceErrorDescription.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                txtForceErrorTitle.Text = Resources.GetString(Resource.String.MsgForceUpdateErrorTitle);
                txtForceErrorDescription.Text = Resources.GetString(Resource.String.MsgForceUpdateErrorDesc);

                lnrLeaveLoader = FindViewById<LinearLayout>(Resource.Id.lnrLeaveLoader);
                circularProgressbar = FindViewById<ProgressBar>(Resource.Id.circularProgressbar);
                txtCountDay = FindViewById<TextView>(Resource.Id.txtCountDay);
                txtCurrent = FindViewById<TextView>(Resource.Id.txtCurrent);
                btnApplyLeave = FindViewById<Button>(Resource.Id.btnApplyLeave);
                var lnrRemDay = FindViewById<LinearLayout>(Resource.Id.lnrRemDay);
                lnrSickLeave = FindViewById<LinearLayout>(Resource.Id.lnrSickLeave);
                rltsick = FindViewById<RelativeLayout>(Resource.Id.rltsick);
                txtSickLeave = FindViewById<TextView>(Resource.Id.txtSickLeave);
                txtSickLeaveCount = FindViewById<TextView>(Resource.Id.txtSickLeaveCount);
                txtSickLeaveDay = FindViewById<TextView>(Resource.Id.txtSickLeaveDay);
                lnrAnnualDay = FindViewById<LinearLayout>(Resource.Id.lnrAnnualDay);
                rltAnnual = FindViewById<RelativeLayout>(Resource.Id.rltAnnual);
                txtAnnualDay = FindViewById<TextView>(Resource.Id.txtAnnualDay);
                txtAnnualDayCount = FindViewById<TextView>(Resource.Id.txtAnnualDayCount);
                txtAnnualDayValue = FindViewById<TextView>(Resource.Id.txtAnnualDayValue);

                // The bold Roboto faces are also given the Bold style, while the regular labels
                // use Normal.
                txtCountDay.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Bold);
                txtCurrent.SetTypeface(FontFactory.GetRobotoDemi(this), TypefaceStyle.Bold);
                btnApplyLeave.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Bold);

                txtSickLeave.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
				txtSickLeaveCount.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Bold);
				txtSickLeaveDay.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

				txtAnnualDay.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
				txtAnnualDayCount.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Bold);
				txtAnnualDayValue.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
			}
			catch (Exception ex)
            {
                ex.LogException();
            }
        }

		/// <summary>
		/// Only forwards to the base class; the try/catch keeps a base failure from crashing the
		/// screen.
		/// </summary>
		protected override void OnResume()
        {
			try
			{
				base.OnResume();
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		/// <summary>
		/// Like OnResume, this only forwards to the base class inside a logging try/catch.
		/// </summary>
		protected override void OnPause()
        {
            try
            {
				base.OnPause();
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		public override void OnBackPressed()
		{
			try
			{
				// Finish and Utils.ExitAnim run after the base back handling.
				base.OnBackPressed();
				Finish();
				Utils.ExitAnim(this);
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		/// <summary>
		/// The Up button is routed to OnBackPressed so both exits share the same finish and
		/// animation. If that call throws, the base handler still gets the item.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			try
			{
				var id = item.ItemId;
				if (id == Android.Resource.Id.Home)
				{
					OnBackPressed();
					return true;
				}

				return base.OnOptionsItemSelected(item);
			}
			catch (Exception ex)
			{
				ex.LogException();
				return base.OnOptionsItemSelected(item);
			}
		}
	}
}
