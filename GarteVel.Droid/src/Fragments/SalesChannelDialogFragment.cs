/*
 * Shows a searchable dialog of sales channels, reusing the activity_dialog layout, and returns the
 * pick through AddChannelData. OnCreateView looks up the views, shows the loader with the empty
 * panel hidden, creates a CreateLeadViewModel and starts Init. Init awaits
 * LoadSalesChannelApiAsync, hides the loader and calls BindData. BindData sets SelectSaleChannelId
 * from the id given to NewInstace, filters by the search text, and then fills or refreshes an
 * adapter given this fragment, or shows the empty panel; each text change runs it again. Handlers
 * are attached in OnResume and removed in OnPause, and AddChannel closes the dialog before
 * invoking the callback.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Text.Method;
using Android.Text.Style;
using GarteVel.Droid.Adapter;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;
using static GarteVel.ViewModels.CreateLeadViewModel;
using Fragment = Android.Support.V4.App.Fragment;
using DialogFragment = Android.Support.V4.App.DialogFragment;

namespace GarteVel.Droid.Fragments
{
    public class SalesChannelDialogFragment : DialogFragment
    {
        private TextView txtProjectDialogCancel;
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstSaleChannels;
        private ImageView imgSearchCancel;
        /// <summary>
        /// Set by the caller; OnCreateView dismisses the dialog when it is still null, and
        /// AddChannel invokes it with the picked channel.
        /// </summary>
        public Action<UserSearchModel> AddChannelData;
        private SalesChannelDialogAdapter salesChannelDialogAdapter;
        /// <summary>
        /// Public, but replaced with a new instance in every OnCreateView; it holds the loaded
        /// channels and the filtered Filtertems list.
        /// </summary>
        public CreateLeadViewModel _createLeadViewModel;
        /// <summary>
        /// Copied into SelectSaleChannelId before each filter; stays 0 unless NewInstace sets it.
        /// </summary>
        private int _salesChannelId = 0;
        /// <summary>
        /// The id goes straight into a field, so a fragment the system recreates starts with 0.
        /// </summary>
        public static SalesChannelDialogFragment NewInstace(int salesChannelId)
        {
            return new SalesChannelDialogFragment
            {
                _salesChannelId = salesChannelId,
            };
        }

        public override void OnStart()
        {
            base.OnStart();
            //the following provides the dialog with more space
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // A transparent fill with a 20-pixel inset on all sides, leaving a margin around the
            // full-width window.
            ColorDrawable back = new ColorDrawable(Color.Transparent);
            InsetDrawable inset = new InsetDrawable(back, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Same layout as the activity picker, so the list is found under lstProject.
            var view = inflater.Inflate(Resource.Layout.activity_dialog, container, false);
            try
            {
                // A recreated dialog has lost its AddChannelData callback, so it closes itself.
                if (AddChannelData == null) Dismiss();
                var txtDialogTitle = view.FindViewById<TextView>(Resource.Id.txtProjectDialogTitle);
                txtProjectDialogCancel = view.FindViewById<TextView>(Resource.Id.txtProjectDialogCancel);
                var lnrMain = view.FindViewById<RelativeLayout>(Resource.Id.lnrProjectDialogMain);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                var rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                lstSaleChannels = view.FindViewById<ListView>(Resource.Id.lstProject);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                // The loader is on and the empty panel off while loading; BindData later decides
                // between the list and the empty panel.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                var txtEmpty = view.FindViewById<TextView>(Resource.Id.txtEmpty);
                txtEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmpty.Text = Resources.GetString(Resource.String.no_channels);
                var progressBarLoader = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progressBarLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                _createLeadViewModel = new CreateLeadViewModel();
                txtDialogTitle.Text = LocalizationResources.SalesChannel;
                edtSearch.Hint = Resources.GetString(Resource.String.edt_hint_Search);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                // Init is async void and not awaited, so the view is returned before the channels
                // arrive.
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
                // One subscription per resume, undone in OnPause, so handlers do not stack up
                // across pause and resume.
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

        private async void Init()
        {
            try
            {
                // The loader is hidden and data bound only after the load completes.
                await _createLeadViewModel.LoadSalesChannelApiAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                // On failure the loader is hidden but BindData is skipped, so the empty panel
                // stays hidden as set in OnCreateView.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // A first tap with text clears the box, which raises TextChanged and refilters
                // with an empty string; a tap on the already empty box hides the keyboard and the
                // icon.
                if (string.IsNullOrEmpty(edtSearch.Text))
                {
                    Utils.HideKeyboard(edtSearch);
                    imgSearchCancel.Visibility = ViewStates.Gone;
                }
                else
                    edtSearch.Text = string.Empty;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // Shown on every change, clearing included, so after a clear the icon stays until
                // it is tapped again.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void BindData()
        {
            try
            {
                // Set before each filter, so FilterData always sees the preselected channel id.
                _createLeadViewModel.SelectSaleChannelId = _salesChannelId;
                _createLeadViewModel.FilterData(edtSearch.Text);
                if (_createLeadViewModel.Filtertems.Count>0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstSaleChannels.Visibility = ViewStates.Visible;
                    // Built once, on the first non-empty result; later binds pass the new
                    // Filtertems list to UpdateItem.
                    if (salesChannelDialogAdapter == null)
                    {
                        salesChannelDialogAdapter = new SalesChannelDialogAdapter(Activity, _createLeadViewModel.Filtertems, this);
                        lstSaleChannels.Adapter = salesChannelDialogAdapter;
                    }
                    else
                        salesChannelDialogAdapter.UpdateItem(_createLeadViewModel.Filtertems, this);
                }
                else
                {
                    // No matches: the empty panel with the no-channels text replaces the list, and
                    // the adapter is kept for later results.
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstSaleChannels.Visibility = ViewStates.Gone;
                }
            }

            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public void AddChannel(UserSearchModel addSalesChannel)
        {
            try
            {
                // Closes before invoking; with no handler set, a pick just closes the dialog.
                Dialog.Dismiss();
                AddChannelData?.Invoke(addSalesChannel);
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
                // Closes without calling AddChannelData.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
