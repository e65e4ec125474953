/*
 * Shows a list of group-by options in a RecyclerView, lets the user tick or clear them, and
 * returns the ticked ones to the caller as JSON. OnCreate loads the options from GroupByViewModel
 * when the "isInvoice" extra is true, marks those found in the "InvoiceGroupBy" extra as selected,
 * and binds them through BindData. Click handlers are attached in OnResume and removed in OnPause.
 * Apply, and UpdateSelectedItem which calls it, put the selected list in the "InvoiceGroupBy"
 * result extra only in invoice mode, then close through OnBackPressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.Invoice;
using GarteVel.Models;
using GarteVel.ViewModels;
using Newtonsoft.Json;
using static Android.Views.View;

namespace GarteVel.Droid.Activity.Invoice
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class InvoiceGroupByActivity : BaseActivity
    {
        private Button btnInvoiceGroupByApply;
        private TextView txtInvoiceGroupByClear;
        private ImageView imgInvoiceGroupByClose;
        private RecyclerView recyclerInvoiceGroupBy;
        private InvoiceGroupByAdapter _invoiceGroupByAdapter;
        /// <summary>
        /// Selection passed in by the caller, deserialized from the "InvoiceGroupBy" extra; it
        /// stays null when that extra is absent, and it is handed to the adapter on every bind.
        /// </summary>
        private List<GroupByModel> lstInvoiceGroupBy;
        private GroupByViewModel _groupByViewModel;
        /// <summary>
        /// Set from the "isInvoice" extra. It gates both loading the options and returning a
        /// result, so with false the screen closes without setting any result.
        /// </summary>
        private bool isInvoice;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.InvoiceGroupByLayout);
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbarFilter);
                TextView toolbarTitle = FindViewById<TextView>(Resource.Id.txtToolbarTitleFilter);
                SetUpActionBar(toolbar, toolbarTitle, LocalizeStrings.LocalizationResources.GroupBy_GroupbyTitle);
                toolbarTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                SupportActionBar.Title = string.Empty;
                SupportActionBar.SetHomeButtonEnabled(false);
                SupportActionBar.SetDisplayHomeAsUpEnabled(false);

                imgInvoiceGroupByClose = FindViewById<ImageView>(Resource.Id.imgFilterClose);
                txtInvoiceGroupByClear = FindViewById<TextView>(Resource.Id.txtFilterClear);
                btnInvoiceGroupByApply = FindViewById<Button>(Resource.Id.btnFilterApply);
                recyclerInvoiceGroupBy = FindViewById<RecyclerView>(Resource.Id.recyFilter);
                recyclerInvoiceGroupBy.SetLayoutManager(new LinearLayoutManager(this));

                txtInvoiceGroupByClear.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                // The button background is cast to StateListDrawable and tinted with the toolbar
                // colour in SrcAtop mode, so the tint follows the drawable's own shape; if the
                // cast gives null, the exception is logged and the rest of OnCreate is skipped.
                Android.Graphics.Drawables.StateListDrawable d = btnInvoiceGroupByApply.Background as StateListDrawable;
                d.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.SrcAtop);
                btnInvoiceGroupByApply.Background = d;
                btnInvoiceGroupByApply.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                _groupByViewModel = new GroupByViewModel();

                // Options are loaded here only in invoice mode.
                isInvoice = Intent.GetBooleanExtra("isInvoice", false);
                if (isInvoice)
                {
                    _groupByViewModel.GetInvoiceGroupByFilters();
                }

                var invoiceGroupBy = Intent.GetStringExtra("InvoiceGroupBy");
                if (invoiceGroupBy != null)
                {
                    lstInvoiceGroupBy = invoiceGroupBy != null ? invoiceGroupBy.Deserialize<List<GroupByModel>>() : null;
                    // Each option is marked selected when the passed list contains it. An empty
                    // passed list leaves every flag as the view model set it instead of clearing
                    // them.
                    foreach (var item in _groupByViewModel.lstGroupBy)
                    {
                        if (lstInvoiceGroupBy?.Count > 0)
                        {
                            item.IsSelected = lstInvoiceGroupBy.Contains(item);
                        }
                    }
                }
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // Handlers are attached here and detached in OnPause, so each resume leaves one
                // subscription per view.
                txtInvoiceGroupByClear.Click += TxtInvoiceGroupByClear_Click;
                imgInvoiceGroupByClose.Click += ImgInvoiceGroupByClose_Click;
                btnInvoiceGroupByApply.Click += BtnInvoiceGroupByApply_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                txtInvoiceGroupByClear.Click -= TxtInvoiceGroupByClear_Click;
                imgInvoiceGroupByClose.Click -= ImgInvoiceGroupByClose_Click;
                btnInvoiceGroupByApply.Click -= BtnInvoiceGroupByApply_Click;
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
                // Finish follows base.OnBackPressed, then the bottom exit animation plays. Apply
                // sets its result before calling this, so the result is in place when the activity
                // closes.
                base.OnBackPressed();
                this.Finish();
                Utils.ExitBottomAnim(this);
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
                    default:
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }

        private void TxtInvoiceGroupByClear_Click(object sender, EventArgs e)
        {
            try
            {
                // The predicate assigns false to IsSelected on each item FindAll visits, so every
                // option ends deselected; BindData then pushes the cleared list to the adapter.
                _groupByViewModel.lstGroupBy.FindAll(x => x.IsSelected = false);
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgInvoiceGroupByClose_Click(object sender, EventArgs e)
        {
            try
            {
                OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void BtnInvoiceGroupByApply_Click(object sender, EventArgs e)
        {
            try
            {
                if (isInvoice)
                {
                    // Only ticked options are sent; with none ticked, the extra holds an empty
                    // JSON array.
                    var lstFilterModel = _groupByViewModel.lstGroupBy.Where(x => x.IsSelected == true).ToList();
                    Intent returnIntent = new Intent();
                    returnIntent.AddFlags(ActivityFlags.ClearTop);
                    returnIntent.PutExtra("InvoiceGroupBy", JsonConvert.SerializeObject(lstFilterModel));
                    SetResult(Result.Ok, returnIntent);
                }
                OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #region Contact Info
        /// <summary>
        /// Creates the adapter on the first call that has options and reuses it afterwards through
        /// UpdateItem. When the view model's list has no items, nothing is bound or changed.
        /// </summary>
        public void BindData()
        {
            try
            {
                if (_groupByViewModel.lstGroupBy.Any())
                {
                    if (_invoiceGroupByAdapter == null)
                    {
                        _invoiceGroupByAdapter = new InvoiceGroupByAdapter(this, _groupByViewModel.lstGroupBy, lstInvoiceGroupBy);
                        recyclerInvoiceGroupBy.SetAdapter(_invoiceGroupByAdapter);
                    }
                    else
                    {
                        _invoiceGroupByAdapter.UpdateItem(_groupByViewModel.lstGroupBy, lstInvoiceGroupBy);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        /// <summary>
        /// Rebinds to show the change, then applies at once, so a call here returns the current
        /// selection and closes the screen just as the Apply button does.
        /// </summary>
        public void UpdateSelectedItem(GroupByModel groupByModel)
        {
            try
            {
                BindData();
                BtnInvoiceGroupByApply_Click(null, null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
