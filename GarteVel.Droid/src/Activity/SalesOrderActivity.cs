/*
 * Shows sales orders from Utility.SalesList() in a vertical grid whose column count comes from
 * DashboardConfig.NumberOfColumn. The toolbar title is the "QuotationTitle" extra, or
 * "QuotationContactTitle" when that one is null or empty. The "IsContact" and "ContactId" extras
 * are stored in public fields. Back and Up both finish the activity with an exit animation.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Helpers;

namespace GarteVel.Droid.Activity
{
    [global::Android.App.Activity(ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = global::Android.Views.SoftInput.AdjustPan)]
    public class SalesOrderActivity : BaseActivity
    {
        RecyclerView recyclerViewSales;
        SalesOrderAdapter salesOrderAdapter;
        /// <summary>
        /// Stays zero unless IsContact is true, and is also zero when the ContactId extra is
        /// absent.
        /// </summary>
        public int _contactId;
        public bool IsContact;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_sales_order);

                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var txtToolBar = FindViewById<TextView>(Resource.Id.txtToolBar);
                var MainTitle = Intent.GetStringExtra("QuotationTitle");
                var mainContactTitle = Intent.GetStringExtra("QuotationContactTitle");
                // For example, if QuotationTitle is missing or "", the contact title is shown
                // instead.
                SetUpActionBar(toolbar, txtToolBar, !string.IsNullOrEmpty(MainTitle) ? MainTitle : mainContactTitle);
                txtToolBar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                recyclerViewSales = FindViewById<RecyclerView>(Resource.Id.recyclerViewSales);
                // GridLayoutManager needs a span count of at least one, so NumberOfColumn must
                // give a positive integer.
                GridLayoutManager mLayoutManager0 = new GridLayoutManager(this, (int)DashboardConfig.NumberOfColumn);
                mLayoutManager0.Orientation = GridLayoutManager.Vertical;
                recyclerViewSales.SetLayoutManager(mLayoutManager0);
                recyclerViewSales.SetItemAnimator(new DefaultItemAnimator());

                // Defaults to false when the extra is missing, which skips reading ContactId.
                IsContact = Intent.GetBooleanExtra("IsContact", false);
                if (IsContact)
                {
                    _contactId = Intent.GetIntExtra("ContactId", 0);
                }
                // Runs after the RecyclerView has its layout manager, so the adapter has somewhere
                // to attach.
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
                // The exit animation is set after Finish so that it replaces the default
                // transition.
                base.OnBackPressed();
                Finish();
                // finally override the exit animation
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
                int id = item.ItemId;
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


        /// <summary>
        /// The first call creates the adapter and attaches it; later calls hand a fresh list to the
        /// same adapter through UpdateItem instead of attaching a new one.
        /// </summary>
        private void BindData()
        {
            try
            {
                if (salesOrderAdapter == null)
                {
                    salesOrderAdapter = new SalesOrderAdapter(this, Utility.SalesList());
                    recyclerViewSales.SetAdapter(salesOrderAdapter);

                }
                else
                {
                    salesOrderAdapter.UpdateItem(Utility.SalesList());
                }
            }
            catch (Exception ex)
            {
                // If this fails, the error is logged and the list stays as it was.
                ex.LogException();
            }
        }



    }
}
