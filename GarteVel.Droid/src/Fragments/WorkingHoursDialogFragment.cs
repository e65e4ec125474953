/*
 * Shows a searchable list of working-hour options in a dialog and passes the chosen one to the
 * AddWorkingHoursData callback. NewInstace keeps the preselected id. OnCreateView finds the views,
 * creates a CreateEmployeeViewModel and starts Init, which loads the options from the API and then
 * calls BindData. BindData filters by the search text and the preselected id, and fills the list
 * through one adapter reused across searches. Handlers are attached in OnResume and detached in
 * OnPause, and AddWorkingHours closes the dialog before invoking the callback.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments
{
    public class WorkingHoursDialogFragment : DialogFragment
    {
        #region --Properties--
        TextView txtProjectDialogCancel;
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ImageView imgSearchCancel;
        ListView lstWorkingHours;
        public Action<UserSearchModel> AddWorkingHoursData;
        private WorkingHoursDialogAdapter workingHoursDialogAdapter;
        private CreateEmployeeViewModel _createEmployeeViewModel;
        private int _workingHoursId;
        #endregion

        #region --AddListView--
        public static WorkingHoursDialogFragment NewInstace(int workingHoursId)
        {
            // The id sits in a plain field, not in fragment arguments, so a system-recreated
            // fragment starts with it at zero.
            return new WorkingHoursDialogFragment { _workingHoursId = workingHoursId };
        }
        #endregion

        #region --Set dialog--
        public override void OnStart()
        {
            base.OnStart();

            // Full screen width, with height following the content.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable colorDrawableRoot = new ColorDrawable(Color.Transparent);

            // A transparent background inset by 20 pixels per side replaces the usual dialog frame
            // and leaves a clear margin around the layout.
            Dialog.Window.SetBackgroundDrawable(new InsetDrawable(colorDrawableRoot, 20));
        }
        #endregion

        #region --OnCreateView--
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated before the try, so a view is returned even if a later setup step throws and
            // is only logged.
            View view = inflater.Inflate(Resource.Layout.PopupProjectDialog, container, false);
            try
            {
                // A recreated dialog has lost its AddWorkingHoursData callback, so it closes itself.
                if (AddWorkingHoursData == null) Dismiss();
                TextView txtProjectDialogTitle = view.FindViewById<TextView>(Resource.Id.txtProjectDialogTitle);
                txtProjectDialogCancel = view.FindViewById<TextView>(Resource.Id.txtClose);
                RelativeLayout rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                RelativeLayout rltRoot = view.FindViewById<RelativeLayout>(Resource.Id.rltRoot);
                lstWorkingHours = view.FindViewById<ListView>(Resource.Id.lstProject);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                TextView txtEmptyList = view.FindViewById<TextView>(Resource.Id.txtEmptyList);

                txtEmptyList.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmptyList.Text = Resources.GetString(Resource.String.no_working_hours_found);

                ProgressBar prgLoader = view.FindViewById<ProgressBar>(Resource.Id.prgLoader);
                prgLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                // Shown until Init's API load completes.
                rltLoader.Visibility = ViewStates.Visible;
                _createEmployeeViewModel = new CreateEmployeeViewModel();
                txtProjectDialogTitle.Text = LocalizationResources.WorkingHours;
                edtSearch.Hint = Resources.GetString(Resource.String.search);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                // Init is async void and not awaited, so the options appear after OnCreateView has
                // already returned.
                Init();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }
        #endregion

        #region --OnResume--
        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Added on each resume and removed in OnPause. Without the removal, a second
                // resume would double every handler and rebind twice per keystroke.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                txtProjectDialogCancel.Click += TxtProjectDialogCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region --OnPause--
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
        #endregion

        #region --Init--
        /// <summary>
        /// Loads only when the view model has no items, which holds for the fresh view model from
        /// OnCreateView, then binds. The loader is hidden after a load and also on failure.
        /// Exceptions stop here because an async void method has no caller to receive them.
        /// </summary>
        private async void Init()
        {
            try
            {
                if (_createEmployeeViewModel.Items == null || _createEmployeeViewModel.Items.Count == 0)
                {
                    await _createEmployeeViewModel.LoadWorkingHoursApiAsync();
                    rltLoader.Visibility = ViewStates.Gone;
                }
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }
        #endregion

        #region --ImgSearchCancel_Click--
        /// <summary>
        /// A tap with text clears the field, which raises TextChanged, rebinds the full list and
        /// keeps the icon visible. A tap on an empty field hides the keyboard and the icon. So "8h"
        /// needs two taps to close the keyboard.
        /// </summary>
        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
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
        #endregion

        #region --EdtSearch_TextChanged--
        /// <summary>
        /// Raised on every edit, including the programmatic clear, so each change refilters the
        /// list and shows the clear icon.
        /// </summary>
        private void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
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
        #endregion

        #region --BindDataList--
        private void BindData()
        {
            try
            {
                // Must be set before FilterData, which fills Filtertems from the search text. With
                // no matches, the empty panel replaces the list.
                _createEmployeeViewModel.SelectFilterId = _workingHoursId;
                _createEmployeeViewModel.FilterData(edtSearch.Text);
                if (_createEmployeeViewModel.Filtertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstWorkingHours.Visibility = ViewStates.Visible;
                    // Created once with a reference back to this fragment, then refreshed through
                    // UpdateItem, so the ListView keeps a single adapter.
                    if (workingHoursDialogAdapter == null)
                    {
                        workingHoursDialogAdapter = new WorkingHoursDialogAdapter(Activity, _createEmployeeViewModel.Filtertems, this);
                        lstWorkingHours.Adapter = workingHoursDialogAdapter;
                    }
                    else
                    {
                        workingHoursDialogAdapter.UpdateItem(_createEmployeeViewModel.Filtertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstWorkingHours.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region --AddWorkingHours--
        /// <summary>
        /// Dismisses before invoking the callback. When AddWorkingHoursData is null, the dialog
        /// still closes and the item is dropped.
        /// </summary>
        public void AddWorkingHours(UserSearchModel addWorkingHours)
        {
            try
            {
                Dialog.Dismiss();
                AddWorkingHoursData?.Invoke(addWorkingHours);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region --TxtProjectDialogCancel_Click--
        /// <summary>
        /// Closes the dialog without calling AddWorkingHoursData, so the caller gets nothing on
        /// cancel.
        /// </summary>
        private void TxtProjectDialogCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
