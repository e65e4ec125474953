/*
 * Shows the CRM menu as a grid of items on a portrait-only screen. OnCreate sets up the toolbar,
 * builds a vertical grid RecyclerView and calls BindData, which fills the grid from
 * Utility.CRMList through a CRMAdapter. The toolbar Home button and the back key both close the
 * activity with the exit animation. Each lifecycle method logs exceptions instead of letting them
 * escape.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.CRM;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.ViewModels;
using Android.Support.V7.Widget;
using Android.Content.Res;

namespace GarteVel.Droid.Activity.CRM
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait,WindowSoftInputMode =SoftInput.AdjustPan)]
    public class CRMActivity : BaseActivity
    {
        RecyclerView recyclerViewCRM;
        CRMAdapter crmAdapter;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.CRMLayout);

                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                // The caller may pass a title in the "CRMTitle" extra. When it is null or empty,
                // the Crm string resource is used instead.
                string headerTitle = Intent.GetStringExtra("CRMTitle");
                SetUpActionBar(toolbar, txtTitle,(!string.IsNullOrEmpty(headerTitle) ? headerTitle: Resources.GetString(Resource.String.Crm)));
                txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                recyclerViewCRM = FindViewById<RecyclerView>(Resource.Id.recyclerView);
                // The column count comes from DashboardConfig.NumberOfColumn, cast to int.
                GridLayoutManager mLayoutManager = new GridLayoutManager(this, (int)DashboardConfig.NumberOfColumn);
				mLayoutManager.Orientation = GridLayoutManager.Vertical;
                recyclerViewCRM.SetLayoutManager(mLayoutManager);
                recyclerViewCRM.SetItemAnimator(new DefaultItemAnimator());
                BindData();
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
				base.OnBackPressed();
				// Finish is called after base.OnBackPressed, then Utils.ExitAnim applies the
				// closing transition.
				Finish();
				Utils.ExitAnim(this);
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
        }

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			try
			{
				switch (item.ItemId)
				{
					case Android.Resource.Id.Home:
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

		/// <summary>
		/// The first call creates the adapter and attaches it to the RecyclerView. Later calls
		/// reuse the adapter and pass a fresh list to UpdateItem. Here it runs only from OnCreate,
		/// after recyclerViewCRM has been assigned.
		/// </summary>
		private void BindData()
		{
			try
			{
                if (crmAdapter == null)
                {
                    crmAdapter = new CRMAdapter(this, Utility.CRMList());
                    recyclerViewCRM.SetAdapter(crmAdapter);
                }
                else
                {
                    crmAdapter.UpdateItem(Utility.CRMList());
                }
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
    }
}
