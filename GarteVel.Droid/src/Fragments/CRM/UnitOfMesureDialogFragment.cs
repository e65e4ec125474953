/*
 * Shows a dialog that lists units of measure, filters them by the search text, and reports the one
 * the user picks through AddUnityOfMeasure. All the data lives in the host's
 * _createOrderLineViewModel, so the dialog only works when it is shown from a
 * CreateOrderLineActivity. With any other host, the cast yields null and each access throws, and
 * the exception is caught and logged. OnCreateView styles the views, shows the loader and starts
 * Init. Init loads the units through the host's view model and calls BindData. BindData sets the
 * preselected Id, filters, and feeds UOMFiltertems to one adapter.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Adapter.CRM.Quotation;
using GarteVel.Droid.Helper;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments.CRM
{
    public class UnitOfMesureDialogFragment : Android.Support.V4.App.DialogFragment
    {
        public UnitOfMesureDialogFragment()
        {
        }
        TextView txtProjectDialogCancel;
        LinearLayout lnrPopupEmpty;
        ImageView imgSearchCancel;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ListView lstUnitOfMeasure;
        UnitOfMesureDialogAdapter unitOfMeasureDialogAdapter;

        public Action<BaseTitleModel> AddUnityOfMeasure;
        /// <summary>
        /// The unit Id that BindData hands to the view model as SelectUOMId before every filter
        /// pass.
        /// </summary>
        int _unitOfMeasureId;

        public static UnitOfMesureDialogFragment NewInstance(int unitOfMeasureId)
        {
            return new UnitOfMesureDialogFragment { _unitOfMeasureId = unitOfMeasureId };
        }

        public override void OnStart()
        {
            base.OnStart();
            // Each start makes the window full width with content height, on a transparent
            // background inset by 20 pixels on every side.
            Dialog.Window.SetLayout(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
            ColorDrawable dialogColor = new ColorDrawable(Android.Graphics.Color.Transparent);
            InsetDrawable inset = new InsetDrawable(dialogColor, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_unit_of_mesaure, container, false);
            try
            {
                TextView txtUnitOfMeasureName = view.FindViewById<TextView>(Resource.Id.txtDialogName);
                txtProjectDialogCancel = view.FindViewById<TextView>(Resource.Id.txtProjectDialogCancel);
                RelativeLayout rltMainBackgroud = view.FindViewById<RelativeLayout>(Resource.Id.rltMainBackgroud);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                RelativeLayout rltList = view.FindViewById<RelativeLayout>(Resource.Id.rltList);
                lstUnitOfMeasure = view.FindViewById<ListView>(Resource.Id.lstUnitOfMeasure);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                TextView txtNotFound = view.FindViewById<TextView>(Resource.Id.txtNotFound);
                txtNotFound.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtNotFound.Text = Resources.GetString(Resource.String.str_st_no_items);

                ProgressBar progressbar = view.FindViewById<ProgressBar>(Resource.Id.progressbar);
                progressbar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;

                txtUnitOfMeasureName.Text = LocalizationResources.MeasureOfUnit;
                edtSearch.Hint = Resources.GetString(Resource.String.str_st_state_country);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);

                // Fire-and-forget: the view is returned with the loader showing, and Init hides
                // the loader later.
                Init();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return view;
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Attached on resume and detached in OnPause, so each handler runs exactly once
                // per event however many times the dialog is resumed.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                txtProjectDialogCancel.Click += TxtProjectDialogCancel_Click;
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
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
                txtProjectDialogCancel.Click -= TxtProjectDialogCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();

            }
        }

        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // The first tap on a non-empty field clears it, which raises TextChanged and
                // rebinds the full list. A tap on an already empty field hides the keyboard and
                // the icon.
                if (string.IsNullOrEmpty(edtSearch.Text))
                {
                    Utils.HideKeyboard(edtSearch);
                    imgSearchCancel.Visibility = ViewStates.Gone;
                }
                else
                {
                    edtSearch.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();

            }
        }

        private void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Every change, including clearing to empty, shows the clear icon and re-filters
                // against the host's view model.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();

            }
        }

        private async void Init()
        {
            try
            {
                // When offline, no load happens: the loader gives way to the empty panel and the
                // list stays unbound.
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    return;
                }
                // Loads the units into the host activity's view model, so the data outlives this
                // dialog and stays available to the activity afterwards.
                await (Activity as CreateOrderLineActivity)._createOrderLineViewModel.LoadUOMApiAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                // Hidden here too, so a failed load, or a host that is not a
                // CreateOrderLineActivity, does not leave the spinner running. The list stays
                // unbound.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();

            }
        }

      

        private void BindData()
        {
            // SelectUOMId is set before UOMFilterData on every pass, so the preselected Id is in
            // place each time the list is filtered.
            try
            {
                (Activity as CreateOrderLineActivity)._createOrderLineViewModel.SelectUOMId = _unitOfMeasureId;
                (Activity as CreateOrderLineActivity)._createOrderLineViewModel.UOMFilterData(edtSearch.Text);
                if ((Activity as CreateOrderLineActivity)._createOrderLineViewModel.UOMFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstUnitOfMeasure.Visibility = ViewStates.Visible;
                    // The first non-empty result creates the adapter around the view model's
                    // filtered list. Later results are handed to UpdateItem, so the list view
                    // keeps one adapter.
                    if (unitOfMeasureDialogAdapter == null)
                    {
                        unitOfMeasureDialogAdapter = new UnitOfMesureDialogAdapter(Activity, (Activity as CreateOrderLineActivity)._createOrderLineViewModel.UOMFiltertems, this);
                        lstUnitOfMeasure.Adapter = unitOfMeasureDialogAdapter;
                    }
                    else
                    {
                        unitOfMeasureDialogAdapter.UpdateItem((Activity as CreateOrderLineActivity)._createOrderLineViewModel.UOMFiltertems, this);
                    }
                }
                else
                {
                    // An empty result, for example a search text that matches no unit, swaps the
                    // list for the "no items" panel. The adapter keeps its previous items until
                    // the next non-empty result.
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstUnitOfMeasure.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();

            }
        }

        /// <summary>
        /// Public, so other code holding this fragment can report a pick. It closes the dialog
        /// first, then passes the chosen unit to AddUnityOfMeasure if a listener is set; with no
        /// listener the pick is dropped.
        /// </summary>
        public void AddUnitOfMeasure(BaseTitleModel addUnitOfMeasure)
        {
            try
            {
                Dialog.Dismiss();
                AddUnityOfMeasure?.Invoke(addUnitOfMeasure);
            }
            catch (Exception ex)
            {
                ex.LogException();

            }
        }

        private void TxtProjectDialogCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes without invoking AddUnityOfMeasure, so the caller receives no selection.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();

            }
        }
    }
}
