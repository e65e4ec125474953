/*
 * Presents a selectable list of group-by options and returns the chosen ones to the caller as
 * JSON. OnCreate loads the options into GroupByViewModel when the "isLead" extra is true. It then
 * marks those found in the "LeadGroupBy" extra as selected and binds them through
 * LeadGroupByAdapter. Clear deselects everything and rebinds; Apply serializes the selected models
 * back under the same extra key and closes. Click handlers are attached only between OnResume and
 * OnPause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Fragments;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;
using Newtonsoft.Json;


namespace GarteVel.Droid.Activity
{
    [Android.App.ActivityAttribute(ScreenOrientation = ScreenOrientation.Portrait)]
    public class LeadGroupByActivity : BaseActivity
    {
        Button btnLeadGroupByApply;
        TextView txtLeadGroupByClear;
        ImageView imgLeadGroupByClose;
        RecyclerView recyclerLeadGroupBy;
        LeadGroupByAdapter _leadGroupByAdapter;

        public System.Action<GroupByModel> AddGroupByData;

        /// <summary>
        /// Previously applied selection, deserialized from the incoming extra. It is null when no
        /// extra was passed, and it is handed to the adapter together with the full option list.
        /// </summary>
        List<GroupByModel> lstLeadGroupBy;

        GroupByViewModel _groupByViewModel;
        bool isLead;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.LeadGroupBy);

                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var mTextTop = FindViewById<TextView>(Resource.Id.toolbar_title);
                SetUpActionBar(toolbar, mTextTop, LocalizationResources.GroupBy_GroupbyTitle);
                mTextTop.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                SupportActionBar.Title = string.Empty;
                SupportActionBar.SetHomeButtonEnabled(false);
                SupportActionBar.SetDisplayHomeAsUpEnabled(false);

                imgLeadGroupByClose = FindViewById<ImageView>(Resource.Id.imgLeadGroupByclose);
                txtLeadGroupByClear = FindViewById<TextView>(Resource.Id.txtLeadGroupByClear);
                btnLeadGroupByApply = FindViewById<Button>(Resource.Id.btnLeadGroupByApply);
                recyclerLeadGroupBy = FindViewById<RecyclerView>(Resource.Id.recyclerLeadGroupBy);

                recyclerLeadGroupBy.SetLayoutManager(new LinearLayoutManager(this));

                txtLeadGroupByClear.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                // The button background is expected to be a StateListDrawable. Tinting it with
                // SrcAtop colors the opaque parts of every state with the navigation color and
                // keeps the drawable's shape.
                var backgroundList = btnLeadGroupByApply.Background as Android.Graphics.Drawables.StateListDrawable;
                backgroundList.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                btnLeadGroupByApply.Background = backgroundList;
                btnLeadGroupByApply.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                _groupByViewModel = new GroupByViewModel();

                // Options are loaded only when the caller sets isLead to true; otherwise the view
                // model's list is used as it stands.
                isLead = Intent.GetBooleanExtra("isLead", false);
                if (isLead)
                {
                    _groupByViewModel.GetLeadGroupByFilters();
                }

                var json = Intent.GetStringExtra("LeadGroupBy");
                if (json != null)
                {
                    lstLeadGroupBy = json != null ? JsonExtension.Deserialize<List<GroupByModel>>(json) : null;
                    // An option is marked selected when an equal model is in the previous
                    // selection. List.Contains uses the model's Equals, so matching follows
                    // GroupByModel's equality. When the previous list is null or empty, the flags
                    // are left unchanged.
                    foreach (var model in _groupByViewModel.lstGroupBy)
                    {
                        if (lstLeadGroupBy?.Count > 0)
                        {
                            model.IsSelected = lstLeadGroupBy.Contains(model);
                        }
                    }
                }
                BindData();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // Handlers are attached here and removed in OnPause, so each visible period has
                // exactly one subscription. Without the removal, every resume would add another
                // handler and one tap would run it several times.
                txtLeadGroupByClear.Click += (TxtLeadGroupByClear_Click);
                imgLeadGroupByClose.Click += (ImgLeadGroupByClose_Click);
                btnLeadGroupByApply.Click += (BtnLeadGroupByApply_Click);
            }
            catch (Exception baseEx)
            {
                baseEx.LogException();
            }
            
        }
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                txtLeadGroupByClear.Click -= (TxtLeadGroupByClear_Click);
                imgLeadGroupByClose.Click -= (ImgLeadGroupByClose_Click);
                btnLeadGroupByApply.Click -= (BtnLeadGroupByApply_Click);
            }
            catch (Exception baseEx)
            {
                baseEx.LogException();
            }            
        }
        /// <summary>
        /// Closes without calling the base implementation, then plays the slide-out-to-bottom
        /// transition. Any result set before this call is what the caller receives.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                Finish();
                Utils.ExitBottomAnim(this);
            }
            catch (System.Exception baseEx)
            {
                baseEx.LogException();
            }

        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {

                int id = item.ItemId;
                // The toolbar Home item is handled the same way as Back.
                if (id == Android.Resource.Id.Home)
                {
                    OnBackPressed();
                    return true;
                }
                return base.OnOptionsItemSelected(item);
            }
            catch (Exception baseEx)
            {
                baseEx.LogException();
                return base.OnOptionsItemSelected(item);
            }
            
        }
        private void TxtLeadGroupByClear_Click(object sender, EventArgs e)
        {
            try
            {
                // The predicate assigns false to each item as it runs, so every option is
                // deselected; the list FindAll returns is empty and is discarded.
                _groupByViewModel.lstGroupBy.FindAll(x => x.IsSelected = false);
                BindData();
            }
            catch (Exception baseEx)
            {
                baseEx.LogException();
            }            
        }
        private void ImgLeadGroupByClose_Click(object sender, EventArgs e)
        {
            try { OnBackPressed(); }
            catch (Exception baseEx)
            {
                baseEx.LogException();
            }
        }
        private void BtnLeadGroupByApply_Click(object sender, EventArgs e)
        {
            try
            {
                // A result is produced only in the lead case; otherwise the screen closes without
                // setting one.
                if (isLead)
                {
                    var lstLeadGroupBy = _groupByViewModel.lstGroupBy.Where(x => x.IsSelected == true).ToList();
                    Intent intent = new Intent();
                    intent.AddFlags(ActivityFlags.ClearTop);
                    // Written under the same key that OnCreate reads, so the caller can pass this
                    // string back later to preselect the same options. For example, with two of
                    // five options selected, the extra holds a JSON array of those two models.
                    intent.PutExtra("LeadGroupBy", JsonConvert.SerializeObject(lstLeadGroupBy));
                    SetResult(Result.Ok, intent);
                }
                OnBackPressed();
            }
            catch (Exception baseEx)
            {
                baseEx.LogException();
            }           
        }
        private void BindData()
        {
            try
            {
                // With an empty option list nothing is bound, and an existing adapter keeps
                // showing its previous items.
                if (_groupByViewModel.lstGroupBy.Any())
                {
                    // The adapter is created once; later calls push the current list and the
                    // previous selection into it instead of replacing it.
                    if (_leadGroupByAdapter == null)
                    {
                        _leadGroupByAdapter = new LeadGroupByAdapter(this, _groupByViewModel.lstGroupBy, lstLeadGroupBy);
                        recyclerLeadGroupBy.SetAdapter(_leadGroupByAdapter);
                    }
                    else
                    {
                        _leadGroupByAdapter.UpdateItem(_groupByViewModel.lstGroupBy, lstLeadGroupBy);
                    }
                }
            }
            catch (Exception baseEx)
            {
                baseEx.LogException();
            }
        }

        /// <summary>
        /// Rebinds the list and then applies at once, so a call here returns the current selection
        /// to the caller and closes the screen.
        /// </summary>
        public void UpdateSelectedItem(GroupByModel groupByModel)
        {
            try
            {
                BindData();
                BtnLeadGroupByApply_Click(null, null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
