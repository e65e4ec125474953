/*
 * Shows the lead list in a RecyclerView inside a pull-to-refresh layout and switches to an
 * empty-state panel when there are no leads. The host LeadsActivity supplies the first list
 * through the constructor and later lists through UpdateData. Both paths create a
 * LeadRecyclerAdapter once and afterwards pass new lists to its UpdateItem. A pull to refresh
 * calls back into the activity. With a network it picks a filtered or a plain API load, and
 * without one it calls the activity's BindData or BindDataSearch. The refreshInProgress flag lets
 * only one refresh run at a time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Models;
using GarteVel.Droid.Adapter;
using Android.Content;
using GarteVel.Droid.Activity;
using GarteVel.Helpers;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments
{
    public class LeadFragment : BaseFragment
    {
        /// <summary>
        /// Host activity whose filter, group-by and search state the refresh handler reads.
        /// OnCreateView replaces it with the current host when the host is a LeadsActivity.
        /// </summary>
        private LeadsActivity _leadActivity;
        /// <summary>
        /// The list given to the constructor. After the system re-creates the fragment it is null,
        /// and OnCreateView then shows the empty panel.
        /// </summary>
        private List<LeadModel> _lstLeadModels;
        private RecyclerView recyclerLead;
        private LinearLayout lnrEmptyView, lnrLeadRecycleView;
        /// <summary>
        /// Kept across view re-creation, so OnCreateView can find an adapter that is already built.
        /// </summary>
        private LeadRecyclerAdapter leadRecyclerAdapter;
        private SwipeRefreshLayout swipeRefreshLayoutLead;
        /// <summary>
        /// True while a refresh runs; further Refresh events do nothing until it is reset.
        /// </summary>
        private bool refreshInProgress = false;

        /// <summary>
        /// Android uses this parameterless constructor when it re-creates the fragment, so all
        /// fields start unset.
        /// </summary>
        public LeadFragment()
        {
        }

        /// <summary>
        /// Dependencies arrive through a non-default constructor. A fragment the system re-creates
        /// by reflection does not get them; it takes its LeadsActivity from the host in
        /// OnCreateView.
        /// </summary>
        public LeadFragment(LeadsActivity leadActivity, List<LeadModel> lstLeadModels)
        {
            _leadActivity = leadActivity;
            _lstLeadModels = lstLeadModels;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with a null root, so the layout parameters of the root element in the XML
            // are not applied; the container argument is not used.
            View rootView = LayoutInflater.From(Activity).Inflate(Resource.Layout.Leads, null);

            try
            {
                // Prefers the live host over the constructor value, so after re-creation the field
                // points at the new activity. If the host is not a LeadsActivity, the earlier
                // value stays.
                _leadActivity = Activity as LeadsActivity ?? _leadActivity;
                lnrEmptyView = rootView.FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                TextView textEmptyTitle = rootView.FindViewById<TextView>(Resource.Id.txtEmptyTitle);
                TextView textEmptyDescription = rootView.FindViewById<TextView>(Resource.Id.txtEmptyDescription);
                ImageView imgEmpty = rootView.FindViewById<ImageView>(Resource.Id.imgEmpty);
                imgEmpty.SetColorFilter(Utils.TopNavBackgroundColor);
                swipeRefreshLayoutLead = rootView.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayoutLead);
                swipeRefreshLayoutLead.SetColorSchemeColors(Utils.colorSchemes);
                textEmptyTitle.SetTypeface(FontFactory.GetRobotoMedium(this.Activity), TypefaceStyle.Normal);
                textEmptyDescription.SetTypeface(FontFactory.GetRobotoRegular(this.Activity), TypefaceStyle.Normal);
                textEmptyTitle.Text = Resources.GetString(Resource.String.LeadEmptytitle);
                textEmptyDescription.Text = Resources.GetString(Resource.String.LeadEmptyDescription);
                RelativeLayout rltLoader = rootView.FindViewById<RelativeLayout>(Resource.Id.RLTLoader);

                LinearLayout lnrLoaderProgress = rootView.FindViewById<LinearLayout>(Resource.Id.LNRLoaderProgress);
                ProgressBar progressBar = rootView.FindViewById<ProgressBar>(Resource.Id.prgService);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                lnrLeadRecycleView = rootView.FindViewById<LinearLayout>(Resource.Id.lnrLeadRecycleView);
                recyclerLead = rootView.FindViewById<RecyclerView>(Resource.Id.recyclerLead);
                recyclerLead.SetLayoutManager(new LinearLayoutManager(Activity));

                // The scroll listener that receives the activity's fabLead is added only when
                // CRMLead.CanCreate is true.
                if (ModulePermission.CRMLead.CanCreate)
                {
                    recyclerLead.AddOnScrollListener(new ScrollFabMenu((((Activity as LeadsActivity)).fabLead)));
                }

                // For a null list Count gives null, and null > 0 is false, so a missing list shows
                // the empty panel just as an empty list does.
                if (_lstLeadModels?.Count > 0)
                {
                    lnrLeadRecycleView.Visibility = ViewStates.Visible;
                    lnrEmptyView.Visibility = ViewStates.Gone;

                    if (leadRecyclerAdapter == null)
                    {
                        leadRecyclerAdapter = new LeadRecyclerAdapter(Activity, _lstLeadModels);
                        recyclerLead.SetAdapter(leadRecyclerAdapter);
                    }
                    else
                    {
                        // Each OnCreateView inflates a new RecyclerView, so a reused adapter still
                        // has to be set on it.
                        leadRecyclerAdapter.UpdateItem(_lstLeadModels);
                        recyclerLead.SetAdapter(leadRecyclerAdapter);
                    }
                   
                }
                else
                {
                    lnrLeadRecycleView.Visibility = ViewStates.Gone;
                    lnrEmptyView.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return rootView;
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Refresh is attached here and detached in OnPause, so a resume after a pause
                // keeps a single handler.
                swipeRefreshLayoutLead.Refresh += SwipeRefreshLayoutLead_Refresh;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnPause()
        {
            try
            {
                base.OnPause();
                swipeRefreshLayoutLead.Refresh -= SwipeRefreshLayoutLead_Refresh;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The outer catch logs anything thrown outside the inner block, because no caller awaits
        /// this async void handler.
        /// </summary>
        private async void SwipeRefreshLayoutLead_Refresh(object sender, EventArgs e)
        {
            try
            {
                // A Refresh event that arrives while a load is running is ignored rather than
                // starting a second load.
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayoutLead.Refreshing = true;
                    try
                    {
                        if (Utils.IsNetworkAvailable)
                        {
                            // When filter items are selected the reload goes through
                            // LoadFilterApi(false); otherwise it uses the plain LoadApi.
                            if (_leadActivity._lstSelectedFilterItems.Count > 0)
                            {
                                await _leadActivity.LoadFilterApi(false);
                            }
                            else
                            {
                                await _leadActivity.LoadApi();
                            }
                        }
                        else
                        {
                            // Offline, the close-search icon is shown only when the activity's
                            // search box holds text. The list is then rebound by the activity:
                            // BindData(true) with no group-by items selected, BindDataSearch
                            // otherwise.
                            _leadActivity.imgCloseSearch.Visibility = string.IsNullOrEmpty(_leadActivity.searchText.Text) ? ViewStates.Gone : ViewStates.Visible;
                            if (_leadActivity._lstSelectedGroupByItems.Count <= 0)
                            {
                                _leadActivity.BindData(true);
                            }
                            else
                            {
                                _leadActivity.BindDataSearch();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                    finally
                    {
                        // The flag and spinner are reset whether or not the load succeeded.
                        refreshInProgress = false;
                        if (swipeRefreshLayoutLead != null)
                        {
                            swipeRefreshLayoutLead.Refreshing = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Uses the views found in OnCreateView. If it is called before that, the resulting
        /// exception is logged and nothing is shown.
        /// </summary>
        public void UpdateData(List<LeadModel> updateLeadModels)
        {
            try
            {
                // Same rule as OnCreateView: a null list or one with zero items shows the empty
                // panel.
                if (updateLeadModels?.Count > 0)
                {
                    lnrLeadRecycleView.Visibility = ViewStates.Visible;
                    lnrEmptyView.Visibility = ViewStates.Gone;

                    if (leadRecyclerAdapter == null)
                    {
                        leadRecyclerAdapter = new LeadRecyclerAdapter(Activity, updateLeadModels);
                        recyclerLead.SetAdapter(leadRecyclerAdapter);
                    }
                    else
                    {
                        leadRecyclerAdapter.UpdateItem(updateLeadModels);
                        // SetAdapter is skipped when the RecyclerView already holds this adapter,
                        // so a plain data update does not attach it again.
                        if (recyclerLead.GetAdapter() != leadRecyclerAdapter)
                            recyclerLead.SetAdapter(leadRecyclerAdapter);
                    }
                    
                }
                else
                {
                    lnrLeadRecycleView.Visibility = ViewStates.Gone;
                    lnrEmptyView.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
