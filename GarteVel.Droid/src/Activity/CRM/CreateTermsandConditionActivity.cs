/*
 * Shows a selectable list of terms and conditions and returns the checked ones to the calling
 * screen as JSON. OnCreate wires the views and seeds CreateQuotationViewModel with the terms
 * passed in under the "TermsCondition" extra. OnResume loads the full list through the view model,
 * and BindData shows it or an empty message. Taps reach SelectedItem, which toggles one entry and
 * recomputes the selected subset; Apply serializes that subset into the result intent and closes.
 * The Apply handler is attached in OnResume and detached in OnPause, so it only fires while the
 * screen is in the foreground.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Content.PM;
using GarteVel.ViewModels;
using System.Collections.Generic;
using Newtonsoft.Json;
using GarteVel.Droid.Adapter.CRM;
using GarteVel.Models;
using System.Linq;
using Android.Content;
using Android.Views;

namespace GarteVel.Droid.Activity.CRM
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateTermsandConditionActivity : BaseActivity
    {
        private Button btnApply;
        LinearLayout lnrPopupEmpty;
        RelativeLayout rltLoader;
        RecyclerView recyclerViewTermsConditions;
        /// <summary>
        /// Subset of the loaded terms whose IsSelected is true, rebuilt by SelectedItem on every
        /// tap. It starts empty, so pressing Apply before any tap returns an empty list.
        /// </summary>
        List<TermsAndConductionModel> _lstMutilpleSelectedItem = new List<TermsAndConductionModel>();
        TermsandConditionsAdapter _termsandConditionsAdapter;
        CreateQuotationViewModel _createQuotationViewModel;
        /// <summary>
        /// Terms passed in by the caller, handed to the view model as its earlier selection.
        /// </summary>
        List<TermsAndConductionModel> _lstSelectedTermsAndConduction;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_createtermsandcondition);
                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView toolbarTitle = FindViewById<TextView>(Resource.Id.toolbar_title);
                SetUpActionBar(toolbar, toolbarTitle, Resources.GetString(Resource.String.SalesOrders_Terms_tearmsandcondition));
                toolbarTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                btnApply = FindViewById<Button>(Resource.Id.btnApply);
                lnrPopupEmpty = FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                recyclerViewTermsConditions = FindViewById<RecyclerView>(Resource.Id.lstTermsConditions);
                recyclerViewTermsConditions.SetLayoutManager(new LinearLayoutManager(this));
                rltLoader = FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                lnrPopupEmpty.Visibility = Android.Views.ViewStates.Gone;

                // The cast expects the button background to be a StateListDrawable. Tinting with
                // SrcAtop recolours every state with the navigation colour while keeping the
                // drawable's shape.
                StateListDrawable stateListDrawable = btnApply.Background as StateListDrawable;
                stateListDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                btnApply.Background = stateListDrawable;
                btnApply.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                TextView txtEmptyMessage = FindViewById<TextView>(Resource.Id.txtEmptyMessage);
                txtEmptyMessage.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtEmptyMessage.Text = Resources.GetString(Resource.String.AssignTarget_NoDataText);


                ProgressBar progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                _createQuotationViewModel = new CreateQuotationViewModel();
                // The caller's earlier selection arrives as a JSON string under "TermsCondition",
                // the same key Apply writes, so a returned result can be passed straight back in
                // on the next visit.
                _lstSelectedTermsAndConduction = Intent.GetStringExtra("TermsCondition").Deserialize<List<TermsAndConductionModel>>();
                _createQuotationViewModel.SelectedtearmsandConductionItem = _lstSelectedTermsAndConduction;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This is async void because Android calls it as a lifecycle method. Exceptions raised
        /// before the first await are caught here, and the loader is hidden.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                // Subscribed here and removed in OnPause, so repeated resume and pause cycles
                // never attach the handler twice.
                btnApply.Click += BtnApply_Click;
                // With no list yet, the loader is shown and the load is awaited. When a list
                // already exists, it is shown at once and refreshed by a second load that is not
                // awaited, so the loader does not appear again.
                if (_createQuotationViewModel.tearmsandConductionItem == null)
                {
                    rltLoader.Visibility = Android.Views.ViewStates.Visible;
                    await LoadApi();
                }
                else
                {
                    BindData();
                    LoadApi();
                }
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = Android.Views.ViewStates.Gone;
                ex.LogException();
            }

        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                btnApply.Click -= BtnApply_Click;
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
                // Finishes directly so the custom exit animation runs. No result is set here, so
                // leaving without Apply gives the caller Android's default cancelled result.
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

        private void BtnApply_Click(object sender, EventArgs e)
        {
            try
            {
                // The current selection replaces the view model's list before serializing, so both
                // extras carry only the selected terms.
                _createQuotationViewModel.tearmsandConductionItem = _lstMutilpleSelectedItem;

                Intent intent = new Intent();
                // The same JSON is written under two keys, and the caller can read either one.
                intent.PutExtra("TermsCondition", JsonConvert.SerializeObject(_createQuotationViewModel.tearmsandConductionItem));
                intent.PutExtra("UpdateTermsCondition", JsonConvert.SerializeObject(_createQuotationViewModel.tearmsandConductionItem));
                SetResult(Result.Ok, intent);

                // Closing through OnBackPressed gives the same exit animation as the back button.
                OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Toggles the entry at position and rebuilds the selected subset from the whole list.
        /// Example: with three terms where 0 and 2 are selected, toggling 1 makes all three
        /// selected, and toggling 2 afterwards leaves 0 and 1. An out-of-range position throws and
        /// is only logged.
        /// </summary>
        public void SelectedItem(int position)
        {
            try
            {
                _createQuotationViewModel.tearmsandConductionItem[position].IsSelected = !_createQuotationViewModel.tearmsandConductionItem[position].IsSelected;
                _lstMutilpleSelectedItem = _createQuotationViewModel.tearmsandConductionItem.Where(x => x.IsSelected).ToList();
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Fetches the terms into the view model, then hides the loader and rebinds. On failure the
        /// loader is also hidden, so the screen never stays stuck on it.
        /// </summary>
        private async System.Threading.Tasks.Task LoadApi()
        {
            try
            {
                await _createQuotationViewModel.GetListTermsAndConductionAsync();
                rltLoader.Visibility = Android.Views.ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = Android.Views.ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Creates the adapter once and afterwards only hands it the current list, so the same
        /// adapter instance survives reloads. A null or empty list shows the empty-message panel
        /// instead of the recycler.
        /// </summary>
        public void BindData()
        {
            try
            {
                if (_createQuotationViewModel.tearmsandConductionItem != null && _createQuotationViewModel.tearmsandConductionItem.Count > 0)
                {
                    lnrPopupEmpty.Visibility = Android.Views.ViewStates.Gone;
                    recyclerViewTermsConditions.Visibility = Android.Views.ViewStates.Visible;
                    if (_termsandConditionsAdapter == null)
                    {
                        _termsandConditionsAdapter = new TermsandConditionsAdapter(this, _createQuotationViewModel.tearmsandConductionItem);
                        recyclerViewTermsConditions.SetAdapter(_termsandConditionsAdapter);
                    }
                    else
                    {
                        _termsandConditionsAdapter.UpdateItem(_createQuotationViewModel.tearmsandConductionItem);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = Android.Views.ViewStates.Visible;
                    recyclerViewTermsConditions.Visibility = Android.Views.ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {

                ex.LogException();
            }
        }
    }
}
