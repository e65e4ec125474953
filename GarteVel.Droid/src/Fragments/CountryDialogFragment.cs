/*
 * Shows a searchable list of countries in a dialog and returns the one the user picks through the
 * AddCountryData callback. OnCreateView finds the views, shows the loader and starts Init, which
 * checks the network, loads the countries into an AddressViewModel and then calls BindData.
 * BindData filters the loaded list by the search text and either fills the list through one reused
 * adapter or shows the empty panel, and every text change calls it again. Search and cancel
 * handlers are attached in OnResume and detached in OnPause, and AddCountry closes the dialog
 * before handing the chosen model to the caller.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Models;
using GarteVel.ViewModels;
using System;

namespace GarteVel.Droid.Fragments
{
    public class CountryDialogFragment : DialogFragment
    {
        TextView txtProjectDialogCancel;
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ImageView imgSearchCancel;
        ListView lstCountry;

        /// <summary>
        /// The caller sets this after NewInstace and before showing the dialog; AddCountry passes
        /// the chosen country to it.
        /// </summary>
        public Action<CountryModel> AddCountryData;
        /// <summary>
        /// Stays null until the first bind that finds at least one match; after that the same
        /// adapter is refreshed through UpdateItem rather than replaced.
        /// </summary>
        CountryDialogAdapter countryDialogAdapter;
        /// <summary>
        /// A fresh view model is created in every OnCreateView, so loaded countries do not carry
        /// over to a new view.
        /// </summary>
        public AddressViewModel _addressViewModel;
        /// <summary>
        /// Handed to the view model as SelectCountryId on every bind, before filtering.
        /// </summary>
        int _countryId;

        /// <summary>
        /// The current country id is held in a field, not in Arguments, so it does not survive a
        /// re-creation of the fragment by Android; a recreated picker closes itself.
        /// </summary>
        public static CountryDialogFragment NewInstace(int countryId)
        {
            var dialogFragment = new CountryDialogFragment() { _countryId = countryId };
            return dialogFragment;
        }

        public override void OnStart()
        {

            base.OnStart();
            // -1 and -2 are Android's MATCH_PARENT and WRAP_CONTENT, so the dialog spans the
            // window width and is only as tall as its content.
            Dialog.Window.SetLayout(-1, -2);

            var colorDrawable = new ColorDrawable(Android.Graphics.Color.Transparent);
            // The transparent inset replaces the default dialog background and leaves a 20 pixel
            // margin on every side, so the full-width dialog does not touch the screen edges.
            InsetDrawable inset = new InsetDrawable(colorDrawable, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceCountry)
        {
            View v = inflater.Inflate(Resource.Layout.layout_states_dialog, container, false);
            try
            {
                // A recreated dialog has lost its AddCountryData callback, so it closes itself.
                if (AddCountryData == null) Dismiss();
                TextView txtTitle = v.FindViewById<TextView>(Resource.Id.txtTitle);
                txtProjectDialogCancel = v.FindViewById<TextView>(Resource.Id.txtShipphingCancel);
                RelativeLayout rltSearch = v.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                lnrPopupEmpty = v.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = v.FindViewById<EditText>(Resource.Id.edtSearch);
                imgSearchCancel = v.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                RelativeLayout rltPopupEmpty = v.FindViewById<RelativeLayout>(Resource.Id.rltPopupEmpty);
                lstCountry = v.FindViewById<ListView>(Resource.Id.lstShippingPolicy);
                rltLoader = v.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                TextView txtEmpty = v.FindViewById<TextView>(Resource.Id.txtEmpty);
                txtEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtEmpty.Text = Resources.GetString(Resource.String.no_data_available_aa);
                ProgressBar progressBar = v.FindViewById<ProgressBar>(Resource.Id.PB1);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                // The loader shows and the empty panel hides until Init decides whether the list
                // or the empty panel is revealed.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                _addressViewModel = new AddressViewModel();
                edtSearch.Hint = Resources.GetString(Resource.String.search_aa);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtTitle.Text = LocalizeStrings.LocalizationResources.CountryTitle;

                // Init is async void, so it runs up to its first await and returns. OnCreateView
                // therefore hands back the view while the countries are still loading.
                Init();
            }
            catch (Exception ex)
            {
                // A failure during setup is only logged, and the partly prepared view is still
                // returned.
                ex.LogException();
            }
            return v;
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Handlers are added on resume and removed on pause in matching pairs, so repeated
                // pause and resume cycles never subscribe a handler twice.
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

        async void Init()
        {
            try
            {
                // Without a network there is no load and no retry. The loader is swapped for the
                // empty panel.
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    return;
                }

                // BindData runs only after the load finishes. If the load throws, the catch hides
                // the loader so the spinner does not stay on screen.
                await _addressViewModel.LoadCountryAPIAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }
        void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // The clear icon works in two steps. With text present, a tap empties the box,
                // which fires TextChanged, rebinds the unfiltered list and keeps the icon shown. A
                // second tap on the empty box hides the keyboard and the icon.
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

        void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // Every edit, including clearing to empty, shows the clear icon and refilters.
                // Typing "fr" rebinds twice, once for "f" and once for "fr".
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        void BindData()
        {
            try
            {
                // The current id is set before each filtering call, so every rebind uses the same
                // selection.
                _addressViewModel.SelectCountryId = _countryId;
                _addressViewModel.FilterCountryData(edtSearch.Text);

                // If the search text matches nothing, the list is hidden and the empty panel is
                // shown instead of an empty list.
                if (_addressViewModel.CountryFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstCountry.Visibility = ViewStates.Visible;
                    if (countryDialogAdapter == null)
                    {
                        // The adapter receives this fragment along with the filtered items.
                        countryDialogAdapter = new CountryDialogAdapter(Activity, _addressViewModel.CountryFiltertems, this);
                        lstCountry.Adapter = countryDialogAdapter;
                    }
                    else
                    {
                        countryDialogAdapter.UpdateItem(_addressViewModel.CountryFiltertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstCountry.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void AddCountry(CountryModel addCountry)
        {
            try
            {
                // The dialog closes before the callback runs, so it is gone even if the callback
                // throws; that exception is caught and logged here.
                Dialog.Dismiss();

                AddCountryData?.Invoke(addCountry);
                
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        void TxtProjectDialogCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancelling closes the dialog without calling AddCountryData, so the caller
                // receives no value.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
