/*
 * Lets the user pick group-by options for the quotation list, and returns the picked ones to the
 * caller as JSON under "QuotationGroupBy". OnCreate fills GroupByViewModel with the sales group-by
 * options when "isQuotation" is true, marks the ones present in the caller's earlier selection,
 * and binds them. The Clear, Close and Apply handlers are attached in OnResume and removed in
 * OnPause. Apply serializes the selected options into the result intent and closes through
 * OnBackPressed. UpdateSelectedItem rebinds and applies immediately, so a single pick both returns
 * and closes.
 */
using GarteVel.ViewModels;
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Widget;
using Android.Content.PM;
using System.Linq;
using GarteVel.Models;
using Android.Graphics.Drawables;
using Android.Graphics;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GarteVel.Droid.Adapter.CRM;
using GarteVel.Droid.Adapter.CRM.Quotation;
using Android.Content;
using Android.Views;
using GarteVel.Droid;

namespace GarteVel.Droid.Activity.CRM
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class QuotationGroupByActivity : BaseActivity
    {
        Button btnQuotationGroupByApply;
        TextView txtQuotationGroupByClear;
        ImageView imgQuotationGroupByClose;
        RecyclerView recyclerQuotationGroupBy;
        QuotationGroupByAdapter _quotationGroupByAdapter;
        /// <summary>
        /// The earlier selection sent by the caller. It stays null when the extra is absent, and it
        /// is passed to the adapter with the full option list.
        /// </summary>
        List<GroupByModel> lstQuotationGroupBy;
        GroupByViewModel _groupByViewModel;
        /// <summary>
        /// Set from the "isQuotation" extra. It gates both the loading of options and the setting
        /// of a result on Apply.
        /// </summary>
        bool isQuotation;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(GarteVel.Droid.Resource.Layout.activity_quotationgroupby);
                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView toolbarTitle = FindViewById<TextView>(Resource.Id.toolbar_title);
                SetUpActionBar(toolbar, toolbarTitle, GarteVel.LocalizeStrings.LocalizationResources.GroupBy_GroupbyTitle);
                toolbarTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                // The custom toolbar TextView carries the title, so the action bar's own title is
                // cleared and its up button hidden in favour of the close image.
                this.SupportActionBar.Title = string.Empty;
                this.SupportActionBar.SetHomeButtonEnabled(false);
                this.SupportActionBar.SetDisplayHomeAsUpEnabled(false);

                imgQuotationGroupByClose = FindViewById<ImageView>(Resource.Id.imgQuotationGroupByClose);
                txtQuotationGroupByClear = FindViewById<TextView>(Resource.Id.txtQuotationGroupByClear);
                btnQuotationGroupByApply = FindViewById<Button>(Resource.Id.btnQuotationGroupByApply);
                recyclerQuotationGroupBy = FindViewById<RecyclerView>(Resource.Id.recyclerQuotationGroupBy);
                recyclerQuotationGroupBy.SetLayoutManager(new LinearLayoutManager(this));
                txtQuotationGroupByClear.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                StateListDrawable stateListDrawable = btnQuotationGroupByApply.Background as StateListDrawable;
                stateListDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                btnQuotationGroupByApply.Background = stateListDrawable;
                btnQuotationGroupByApply.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                _groupByViewModel = new GroupByViewModel();

                isQuotation = Intent.GetBooleanExtra("isQuotation", false);


                if (isQuotation)
                {
                    // Only this call fills lstGroupBy here. Without the flag the list is whatever
                    // GroupByViewModel starts with.
                    _groupByViewModel.GetSalesGroupByFilters();
                }

                //Tag From View Filter
                string quotationGroupBy = Intent.GetStringExtra("QuotationGroupBy");
                // Each option's IsSelected becomes whether the earlier selection contains it. An
                // empty earlier list leaves the flags as loaded. Example: options X and Y with an
                // earlier selection of [Y] end with only Y selected.
                if (quotationGroupBy != null)
                {
                    lstQuotationGroupBy = quotationGroupBy?.Deserialize<List<GroupByModel>>();
                    foreach (var item in _groupByViewModel.lstGroupBy)
                    {
                        if (lstQuotationGroupBy?.Count > 0)
                        {
                            item.IsSelected = lstQuotationGroupBy.Contains(item);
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
                txtQuotationGroupByClear.Click += TxtQuotationGroupByClear_Click;
                imgQuotationGroupByClose.Click += ImgQuotationGroupByClose_Click;
                btnQuotationGroupByApply.Click += BtnQuotationGroupByApply_Click;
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
                txtQuotationGroupByClear.Click -= TxtQuotationGroupByClear_Click;
                imgQuotationGroupByClose.Click -= ImgQuotationGroupByClose_Click;
                btnQuotationGroupByApply.Click -= BtnQuotationGroupByApply_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Default back handling, then Finish with the slide-down exit animation. Close, Apply and
        /// the home button all close through here.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                Finish();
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

        private void TxtQuotationGroupByClear_Click(object sender, EventArgs e)
        {
            try
            {
                // The predicate assigns false rather than comparing, so FindAll unchecks every
                // option and its returned list is ignored. BindData then redraws the cleared
                // state.
                _groupByViewModel.lstGroupBy.FindAll(x => x.IsSelected = false);
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgQuotationGroupByClose_Click(object sender, EventArgs e)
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

        private void BtnQuotationGroupByApply_Click(object sender, EventArgs e)
        {
            try
            {
                // Without the flag no result is set, and Apply behaves like back.
                if (isQuotation)
                {
                    var quotationGroupBy = _groupByViewModel.lstGroupBy.Where(x => x.IsSelected).ToList();
                    Intent intent = new Intent();
                    intent.AddFlags(ActivityFlags.ClearTop);
                    // Uses the same key OnCreate reads, so the caller can hand this list back on
                    // the next visit. No selection produces an empty JSON array.
                    intent.PutExtra("QuotationGroupBy", JsonConvert.SerializeObject(quotationGroupBy));
                    SetResult(Result.Ok, intent);
                }
                OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Creates the adapter once, then only pushes the current options and earlier selection
        /// into it. With no options, nothing is bound.
        /// </summary>
        private void BindData()
        {
            try
            {
                if (_groupByViewModel.lstGroupBy.Any())
                {
                    if (_quotationGroupByAdapter == null)
                    {
                        _quotationGroupByAdapter = new QuotationGroupByAdapter(this, _groupByViewModel.lstGroupBy, lstQuotationGroupBy);
                        recyclerQuotationGroupBy.SetAdapter(_quotationGroupByAdapter);
                    }
                    else
                    {
                        _quotationGroupByAdapter.UpdateItem(_groupByViewModel.lstGroupBy, lstQuotationGroupBy);
                    }
                }
            }
            catch (Exception ex)
            {

                ex.LogException();
            }
        }

        /// <summary>
        /// The option argument is not read. The method rebinds the list and then runs the Apply
        /// logic with null sender and args, which returns the current selection and closes the
        /// screen.
        /// </summary>
        public void UpdateSelectedItem(GroupByModel groupByModel)
        {
            try
            {
                BindData();
                BtnQuotationGroupByApply_Click(null, null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

    }
}
