/*
 * Shows a searchable list of one country's states in a dialog and returns the chosen StateModel
 * through AddStateData. The country id arrives in the Arguments bundle under "CountryId", and the
 * current state id is kept in a field. OnCreateView reads the country id, shows the loader and
 * starts Init, which checks the network, loads that country's states and calls BindData. BindData
 * filters by the search text and either fills the list through one reused adapter or shows the
 * empty panel. Search and cancel handlers are added in OnResume and removed in OnPause, and
 * AddState closes the dialog before handing the pick to the caller.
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
    public class StateDialogFragment : DialogFragment
    {
        TextView txtProjectDialogCancel;
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ImageView imgSearchCancel;
        ListView lstStates;

        /// <summary>
        /// The caller sets this after NewInstace and before showing the dialog; AddState passes the
        /// chosen state to it.
        /// </summary>
        public Action<StateModel> AddStateData;
        /// <summary>
        /// Stays null until the first bind with at least one match, and is then reused through
        /// UpdateItem.
        /// </summary>
        StateDialogAdapter stateDialogAdapter;
        /// <summary>
        /// Recreated in each OnCreateView, so states are loaded again for every new view.
        /// </summary>
        public AddressViewModel _addressViewModel;
        /// <summary>
        /// _countryId comes from Arguments and selects which states to load. _stateId comes from
        /// NewInstace and is set as SelectStateId before each filter.
        /// </summary>
        int _countryId; int _stateId;

        /// <summary>
        /// The state id is set as a field, not put in the bundle, so it is lost if Android
        /// recreates the fragment from its arguments alone; a recreated picker closes itself.
        /// </summary>
        public static StateDialogFragment NewInstace(Bundle bundle, int stateId)
        {
            // The caller's bundle becomes Arguments, which OnCreateView reads for the country id.
            var dialogFragment = new StateDialogFragment() { Arguments = bundle, _stateId = stateId };
            return dialogFragment;
        }

        public override void OnStart()
        {

            base.OnStart();
            // -1 and -2 are MATCH_PARENT and WRAP_CONTENT, so the dialog is full window width and
            // as tall as its content.
            Dialog.Window.SetLayout(-1, -2);

            var colorDrawable = new ColorDrawable(Android.Graphics.Color.Transparent);
            // The transparent inset replaces the dialog's default background and leaves a 20 pixel
            // margin on each side.
            InsetDrawable inset = new InsetDrawable(colorDrawable, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View v = inflater.Inflate(Resource.Layout.layout_states_dialog, container, false);
            try
            {
                // A recreated dialog has lost its AddStateData callback, so it closes itself.
                if (AddStateData == null) Dismiss();
                TextView txtTitle = v.FindViewById<TextView>(Resource.Id.txtTitle);
                txtProjectDialogCancel = v.FindViewById<TextView>(Resource.Id.txtShipphingCancel);
                RelativeLayout rltSearch = v.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                lnrPopupEmpty = v.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = v.FindViewById<EditText>(Resource.Id.edtSearch);
                imgSearchCancel = v.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                RelativeLayout rltPopupEmpty = v.FindViewById<RelativeLayout>(Resource.Id.rltPopupEmpty);
                lstStates = v.FindViewById<ListView>(Resource.Id.lstShippingPolicy);
                rltLoader = v.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                TextView txtEmpty = v.FindViewById<TextView>(Resource.Id.txtEmpty);
                txtEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtEmpty.Text = Resources.GetString(Resource.String.no_data_available_aa);
                ProgressBar progressBar = v.FindViewById<ProgressBar>(Resource.Id.PB1);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                // The loader shows and the empty panel hides until Init decides what to reveal.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                _addressViewModel = new AddressViewModel();
                edtSearch.Hint = Resources.GetString(Resource.String.search_aa);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtTitle.Text = LocalizeStrings.LocalizationResources.StateTitle;

                // Bundle.GetInt returns 0 for a missing key, and null Arguments leave _countryId
                // at 0, so either case requests states for id 0. For example, a bundle with
                // CountryId 5 and a stateId of 12 loads the states of 5 and selects 12.
                if (Arguments != null)
                {
                    _countryId = Arguments.GetInt("CountryId");
                }
            
              
                // Init must follow the id read because it passes _countryId to the load. It
                // returns at its first await, so the view is returned while the states are still
                // loading.
                Init();
            }
            catch (Exception ex)
            {
                // A setup failure is only logged, and the view is still returned.
                ex.LogException();
            }
            return v;
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Each subscription here is undone in OnPause, so pause and resume cycles never
                // attach a handler twice.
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
                // Without a network, nothing is loaded and nothing retries. The loader is replaced
                // by the empty panel.
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    return;
                }

                // BindData runs only after the states for _countryId have loaded. If the load
                // throws, the catch still hides the loader.
                await _addressViewModel.LoadStateAPIAsync(_countryId);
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
                // The first tap with text present clears the box, and the resulting TextChanged
                // rebinds every state. A tap on the empty box hides the keyboard and the icon.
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
                // Every edit, clearing included, shows the clear icon and refilters. Typing "ny"
                // binds once for "n" and again for "ny".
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
                // The state id is set before each filtering call, so every rebind uses the same
                // current selection.
                _addressViewModel.SelectStateId = _stateId;
                _addressViewModel.FilterStateData(edtSearch.Text);

                // If no state matches the search text, the list is hidden and the empty panel is
                // shown.
                if (_addressViewModel.StateFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstStates.Visibility = ViewStates.Visible;
                    if (stateDialogAdapter == null)
                    {
                        // The adapter receives this fragment along with the filtered states.
                        stateDialogAdapter = new StateDialogAdapter(Activity, _addressViewModel.StateFiltertems, this);
                        lstStates.Adapter = stateDialogAdapter;
                    }
                    else
                    {
                        stateDialogAdapter.UpdateItem(_addressViewModel.StateFiltertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstStates.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void AddState(StateModel addState)
        {
            try
            {
                // The dialog is dismissed before the callback runs, so it closes even if the
                // callback throws; that exception is logged here.
                Dialog.Dismiss();
                AddStateData?.Invoke(addState);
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
                // Cancelling closes the dialog without invoking AddStateData, so the caller gets
                // no state.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
