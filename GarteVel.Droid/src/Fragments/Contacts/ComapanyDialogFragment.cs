/*
 * Lets the user pick a company from a searchable list and returns the choice to whatever started
 * the host activity. OnCreateView styles the shared search layout, shows the loader and starts
 * Init, which loads companies through SearchDataViewModel when the network is available. BindData
 * then filters by the search box text, passes the preselected company id and either fills the list
 * or shows the empty panel, and each keystroke reruns it. The search handlers are attached in
 * OnResume and detached in OnPause. AddComapny ends the flow by returning the serialized choice as
 * the activity result and finishing the activity.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.Contacts;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.ViewModels;
using Android.Content;
using Newtonsoft.Json;

namespace GarteVel.Droid.Fragments.Contacts
{
    public class ComapanyDialogFragment : BaseFragment
    {
        #region Private Variables
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstCompany;
        private ImageView imgSearchCancel;
        #endregion

        #region Public Variables
        public Action<UserSearchModel> AddCompanyData;
        ComapnyDialogAdapter companydialogadapter;
        SearchDataViewModel _searchDataViewModel;
        /// <summary>
        /// Id of the company already chosen; BindData hands it to the view model on every call
        /// before filtering.
        /// </summary>
        private int _companyNameId;
        /// <summary>
        /// Factory that stores the preselected company id in a field of a new fragment; Arguments
        /// are not used.
        /// </summary>
        public static ComapanyDialogFragment NewInstace(int companyNameId)
        {
            return new ComapanyDialogFragment()
            {
                _companyNameId = companyNameId
            };
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Builds the view and starts loading. Init is async void and is not awaited, so this
        /// returns the view while the loader is still showing, and the list is filled once the load
        /// completes.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_fragment_search_data, container, false);

            try
            {
                TextView txtProjectDialog = view.FindViewById<TextView>(Resource.Id.txtProjectDialog);
                txtProjectDialog.Text = Resources.GetString(Resource.String.strCompnay);
                LinearLayout lnrDialogHeader = view.FindViewById<LinearLayout>(Resource.Id.lnrDialogHeader);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                RelativeLayout rltDialogSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltDialogSearch);
                RelativeLayout rltResCustomerDetails = view.FindViewById<RelativeLayout>(Resource.Id.rltResCustomerDetails);
                lstCompany = view.FindViewById<ListView>(Resource.Id.lstData);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                TextView txtCreateContact = view.FindViewById<TextView>(Resource.Id.txtCreateContact);
                txtCreateContact.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtCreateContact.Text = Resources.GetString(Resource.String.strSaveNext);
                ProgressBar progress_bar = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                lnrDialogHeader.SetBackgroundColor(Utils.TopNavBackgroundColor);
                rltResCustomerDetails.Background = Helper.DrawableUtils.CustomDrawable(Android.Graphics.Color.Transparent, 5, 0, (int)Android.Graphics.Color.White, false);
                edtSearch.Hint = Resources.GetString(Resource.String.strSearchAllCompny);
                edtSearch.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);
                // The loader stays visible until Init finishes or fails.
                rltLoader.Visibility = ViewStates.Visible;
                // Created before Init because both Init and BindData read it.
                _searchDataViewModel = new SearchDataViewModel();
                Init();
            }
            catch (Exception ex)
            {
                // On a setup failure the loader is hidden so it does not spin with nothing behind
                // it; the view is still returned.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
            return view;
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Each += here has a matching -= in OnPause, so a resumed fragment holds one
                // subscription per handler.
                this.edtSearch.TextChanged += EdtSearch_TextChanged;
                this.imgSearchCancel.Click += ImgSearchCancel_Click;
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
                this.edtSearch.TextChanged -= EdtSearch_TextChanged;
                this.imgSearchCancel.Click -= ImgSearchCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Any change, including the clear done by the cancel icon, shows the icon and refilters
        /// from scratch with the whole current text.
        /// </summary>
        private void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Two-step cancel: with text present it only clears the box, which raises TextChanged,
        /// shows the icon again and rebinds the unfiltered list. A tap on the now empty box hides
        /// the icon and the keyboard. Example: after typing "ab", the first tap restores all
        /// companies and the second closes the keyboard.
        /// </summary>
        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(edtSearch.Text))
                {
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    Utils.HideKeyboard(edtSearch);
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
        #endregion

        #region Methods
        /// <summary>
        /// Without a network the request is skipped, the loader is hidden and the empty panel is
        /// shown at once. Otherwise the loader is hidden only after LoadCompanyAPIAsync finishes,
        /// and then BindData shows the data.
        /// </summary>
        private async void Init()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    return;
                }
                await _searchDataViewModel.LoadCompanyAPIAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }
        /// <summary>
        /// The adapter is built once, on the first non-empty result, and later results go through
        /// UpdateItem so the ListView keeps the same adapter. An empty result hides the list and
        /// shows the empty panel without touching the adapter.
        /// </summary>
        private void BindData()
        {
            try
            {
                _searchDataViewModel.SelectCompanyId = _companyNameId;
                _searchDataViewModel.FilterCompanyData(edtSearch.Text);
                if (_searchDataViewModel.FilterCompanyNameItems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstCompany.Visibility = ViewStates.Visible;
                    if (companydialogadapter == null)
                    {
                        // The fragment itself is handed to the adapter along with the filtered
                        // items.
                        companydialogadapter = new ComapnyDialogAdapter(Activity, _searchDataViewModel.FilterCompanyNameItems, this);
                        lstCompany.Adapter = companydialogadapter;
                    }
                    else
                    {
                        companydialogadapter.UpdateItem(_searchDataViewModel.FilterCompanyNameItems,this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstCompany.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// The chosen model is serialized to JSON under the "Model" extra and set as an Ok result,
        /// then the host activity is finished so the caller receives it.
        /// </summary>
        public void AddComapny(UserSearchModel addcompany)
        {
            try
            {
                var resultIntent = new Intent();
                resultIntent.AddFlags(ActivityFlags.ClearTop);
                resultIntent.PutExtra("Model", JsonConvert.SerializeObject(addcompany));
                Activity.SetResult(Result.Ok, resultIntent);
                Activity.Finish();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

    }
}
