/*
 * Lets the user pick group-by options for the lead and opportunity list, and sends the picked ones
 * back to the caller as JSON under "LeadOpportunityGroupBy". OnCreate loads the options into
 * GroupByViewModel when the "isLeadOpportunity" extra is true, marks those found in the caller's
 * earlier selection, and binds them to the recycler. The Clear, Close and Apply handlers are
 * attached in OnResume and removed in OnPause. Apply collects the selected options into the result
 * and closes. UpdateSelectedItem lets a single pick notify the AddGroupByData callback, refresh
 * the list and apply at once.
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
    public class LeadOpportunityGroupByActivity : BaseActivity
    {
        Button btnGroupByApply;
        TextView txtGroupByClear;
        ImageView imgGroupByClose;
        RecyclerView recyclerGroupBy;
        LeadOpportunityGroupByAdapter _leadOpportunityGroupByAdapter;
        /// <summary>
        /// Optional callback invoked with the option passed to UpdateSelectedItem. It stays null
        /// unless something assigns it, and the null-conditional call then skips it.
        /// </summary>
        public Action<GroupByModel> AddGroupByData;
        /// <summary>
        /// The caller's earlier selection, deserialized from the intent. It stays null when no
        /// extra was passed, and it is handed to the adapter together with the full option list.
        /// </summary>
        List<GroupByModel> lstLeadOpportunityGroupBy;
        GroupByViewModel _groupByViewModel;
        /// <summary>
        /// True only when the caller passed "isLeadOpportunity" as true. It decides both whether
        /// options are loaded and whether Apply sets a result.
        /// </summary>
        bool isLeadOpportunity;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(GarteVel.Droid.Resource.Layout.activity_leadOpportunityGroupBy);
                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView toolbarTitle = FindViewById<TextView>(Resource.Id.toolbar_title);
                SetUpActionBar(toolbar, toolbarTitle, GarteVel.LocalizeStrings.LocalizationResources.GroupBy_GroupbyTitle);
                toolbarTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                // The title is shown in the custom toolbar TextView, so the action bar's own title
                // is blanked and its up button hidden. The close image takes the up button's
                // place.
                this.SupportActionBar.Title = string.Empty;
                this.SupportActionBar.SetHomeButtonEnabled(false);
                this.SupportActionBar.SetDisplayHomeAsUpEnabled(false);

                imgGroupByClose = FindViewById<ImageView>(Resource.Id.imgGroupByClose);
                txtGroupByClear = FindViewById<TextView>(Resource.Id.txtGroupByClear);
                btnGroupByApply = FindViewById<Button>(Resource.Id.btnGroupByApply);
                recyclerGroupBy = FindViewById<RecyclerView>(Resource.Id.recyclerGroupBy);
                recyclerGroupBy.SetLayoutManager(new LinearLayoutManager(this));
                txtGroupByClear.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                StateListDrawable stateListDrawable = btnGroupByApply.Background as StateListDrawable;
                stateListDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                btnGroupByApply.Background = stateListDrawable;
                btnGroupByApply.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                _groupByViewModel = new GroupByViewModel();

                isLeadOpportunity = Intent.GetBooleanExtra("isLeadOpportunity", false);

                //For Filter
                if (isLeadOpportunity)
                {
                    // Options are only loaded when the flag is set. Otherwise lstGroupBy keeps
                    // whatever GroupByViewModel starts with.
                    _groupByViewModel.GetGroupByFilters();
                }

                //Tag From View Filter
                string leadOpportunityGroupBy = Intent.GetStringExtra("LeadOpportunityGroupBy");
                // Each loaded option is marked selected exactly when the earlier selection
                // contains it, using the list's Contains comparison. An empty earlier list leaves
                // the loaded flags untouched. Example: options A, B and C with an earlier
                // selection of [B] end with only B selected.
                if (leadOpportunityGroupBy != null)
                {
                    lstLeadOpportunityGroupBy = leadOpportunityGroupBy?.Deserialize<List<GroupByModel>>();
                    foreach (var item in _groupByViewModel.lstGroupBy)
                    {
                        if (lstLeadOpportunityGroupBy?.Count > 0)
                        {
                            item.IsSelected = lstLeadOpportunityGroupBy.Contains(item);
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
                txtGroupByClear.Click += TxtGroupByClear_Click;
                imgGroupByClose.Click += ImgGroupByClose_Click;
                btnGroupByApply.Click += BtnGroupByApply_Click;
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
                txtGroupByClear.Click -= TxtGroupByClear_Click;
                imgGroupByClose.Click -= ImgGroupByClose_Click;
                btnGroupByApply.Click -= BtnGroupByApply_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs the default back handling, then Finish with the slide-down exit animation. Close,
        /// Apply and the home button all end here.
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

        private void TxtGroupByClear_Click(object sender, EventArgs e)
        {
            try
            {
                // FindAll is used for its side effect: the predicate assigns false to each
                // option's IsSelected, and the returned list is discarded. The rebind then shows
                // every option unchecked.
                _groupByViewModel.lstGroupBy.FindAll(x => x.IsSelected = false);
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgGroupByClose_Click(object sender, EventArgs e)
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

        private void BtnGroupByApply_Click(object sender, EventArgs e)
        {
            try
            {
                // When the flag is false, no result is set, so Apply just closes like back.
                if (isLeadOpportunity)
                {
                    var leadOpportunityGroupBy = _groupByViewModel.lstGroupBy
                        .Where(x => x.IsSelected).ToList();

                    Intent intent = new Intent();
                    // ClearTop is added to the result intent. The data itself reaches the caller
                    // through SetResult.
                    intent.AddFlags(ActivityFlags.ClearTop);
                    // Written under the same key OnCreate reads, so the caller can feed this list
                    // back in on the next visit. An empty selection is sent as an empty JSON
                    // array.
                    intent.PutExtra("LeadOpportunityGroupBy", JsonConvert.SerializeObject(leadOpportunityGroupBy));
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
        /// Builds the adapter on the first call and afterwards only updates it with the current
        /// options and the earlier selection. When there are no options, nothing is bound and the
        /// recycler stays as it was.
        /// </summary>
        private void BindData()
        {
            try
            {
                if (_groupByViewModel.lstGroupBy.Any())
                {
                    if (_leadOpportunityGroupByAdapter == null)
                    {
                        _leadOpportunityGroupByAdapter = new LeadOpportunityGroupByAdapter(this, _groupByViewModel.lstGroupBy, lstLeadOpportunityGroupBy);
                        recyclerGroupBy.SetAdapter(_leadOpportunityGroupByAdapter);
                    }
                    else
                    {
                        _leadOpportunityGroupByAdapter.UpdateItem(_groupByViewModel.lstGroupBy, lstLeadOpportunityGroupBy);
                    }

                }
            }
            catch (Exception ex)
            {

                ex.LogException();
            }
        }


        /// <summary>
        /// The order here matters. The callback sees the picked option first, then the list is
        /// rebound, and then the Apply logic runs with null sender and args, which sets the result
        /// and closes the screen.
        /// </summary>
        public void UpdateSelectedItem(GroupByModel groupByModel)
        {
            try
            {
                AddGroupByData?.Invoke(groupByModel);
                BindData();
                BtnGroupByApply_Click(null, null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

    }
}
