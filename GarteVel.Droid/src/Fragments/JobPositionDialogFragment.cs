/*
 * Shows a searchable list of job positions in a dialog and hands the chosen one back through the
 * AddJobPositionData callback. NewInstace stores the preselected id. OnCreateView finds the views,
 * creates a CreateEmployeeViewModel and starts Init, which loads positions from the API and then
 * calls BindData. BindData filters the view model by the search text and the preselected id, and
 * fills the list through one adapter that is reused on later searches. Search and close handlers
 * are attached in OnResume and detached in OnPause, and AddRole closes the dialog before passing
 * the picked item to the callback.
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
    public class JobPositionDialogFragment : DialogFragment
    {
        #region --Properties--
        TextView txtProjectDialogCancel;
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        ImageView imgSearchCancel;
        RelativeLayout rltLoader;
        ListView lstJobPosition;
        /// <summary>
        /// Invoked with the picked item after the dialog is dismissed. A dialog without it (one the
        /// system recreated) closes itself as its view is created.
        /// </summary>
        public Action<UserSearchModel> AddJobPositionData;
        private JobPositionDialogAdapter jobPositionDialogAdapter;
        private CreateEmployeeViewModel _createEmployeeViewModel;
        private int _jobPositionId;
        #endregion

        #region --AddListView--
        /// <summary>
        /// The id is kept in a plain field rather than in fragment arguments, so a fragment
        /// recreated by the system starts with it at zero.
        /// </summary>
        public static JobPositionDialogFragment NewInstace(int jobPositionId)
        {
            return new JobPositionDialogFragment { _jobPositionId = jobPositionId };
        }
        #endregion

        #region --Set dialog--
        public override void OnStart()
        {
            base.OnStart();

            // The dialog spans the full screen width and is only as tall as its content.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable colorDrawableRoot = new ColorDrawable(Color.Transparent);

            // The transparent background is inset by 20 pixels on every side, leaving a
            // see-through margin around the layout in place of the usual dialog frame.
            Dialog.Window.SetBackgroundDrawable(new InsetDrawable(colorDrawableRoot, 20));
        }
        #endregion

        #region --OnCreateView--
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated outside the try block, so a view is still returned when a setup step below
            // throws and is only logged.
            View view = inflater.Inflate(Resource.Layout.PopupProjectDialog, container, false);
            try
            {
                // A recreated dialog has lost its AddJobPositionData callback, so it closes itself.
                if (AddJobPositionData == null) Dismiss();
                TextView txtProjectDialogTitle = view.FindViewById<TextView>(Resource.Id.txtProjectDialogTitle);
                txtProjectDialogCancel = view.FindViewById<TextView>(Resource.Id.txtClose);
                RelativeLayout rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                RelativeLayout rltRoot = view.FindViewById<RelativeLayout>(Resource.Id.rltRoot);
                lstJobPosition = view.FindViewById<ListView>(Resource.Id.lstProject);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                TextView txtEmptyList = view.FindViewById<TextView>(Resource.Id.txtEmptyList);

                txtEmptyList.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmptyList.Text = Resources.GetString(Resource.String.no_classfication_found);

                ProgressBar prgLoader = view.FindViewById<ProgressBar>(Resource.Id.prgLoader);
                prgLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                // The loader stays visible until Init's API load completes.
                rltLoader.Visibility = ViewStates.Visible;
                _createEmployeeViewModel = new CreateEmployeeViewModel();
                txtProjectDialogTitle.Text = LocalizationResources.JobPosition;
                edtSearch.Hint = Resources.GetString(Resource.String.search);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                // Init is async void and not awaited, so OnCreateView returns while positions are
                // still loading, and the list fills in later.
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
                // Each resume adds the handlers and OnPause removes them. Without that removal, a
                // second resume would attach each handler twice and every keystroke would rebind
                // the list twice.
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
        /// Awaits the API load, hides the loader, then binds. Errors are caught here because an
        /// async void method has no caller to receive them, and the loader is hidden on failure so
        /// the spinner does not stay up.
        /// </summary>
        private async void Init()
        {
            try
            {
                if (_createEmployeeViewModel.Item == null || _createEmployeeViewModel.Items.Count == 0)
                {
                    await _createEmployeeViewModel.LoadJobPositionAPIAsync();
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
        /// Works in two steps. With text present, a tap only clears it, which raises TextChanged,
        /// rebinds the unfiltered list and shows the icon again. A tap on the already empty field
        /// then hides the keyboard and the icon. For example, with "abc" typed, the first tap
        /// empties the field and the second closes the keyboard.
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
        /// Fires on every edit, including the clear done by ImgSearchCancel_Click, so the list is
        /// refiltered on each keystroke and the clear icon shows even when the text becomes empty.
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
                // SelectFilterId has to be set before FilterData, which fills Filtertems from the
                // search text. When nothing matches, the empty panel replaces the list.
                _createEmployeeViewModel.SelectFilterId = _jobPositionId;
                _createEmployeeViewModel.FilterData(edtSearch.Text);
                if (_createEmployeeViewModel.Filtertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstJobPosition.Visibility = ViewStates.Visible;
                    // The adapter is created once and only given new items afterwards, so the
                    // ListView keeps one adapter across searches. The fragment passes itself so
                    // the adapter holds a reference back to it.
                    if (jobPositionDialogAdapter == null)
                    {
                        jobPositionDialogAdapter = new JobPositionDialogAdapter(Activity, _createEmployeeViewModel.Filtertems, this);
                        lstJobPosition.Adapter = jobPositionDialogAdapter;
                    }
                    else
                    {
                        jobPositionDialogAdapter.UpdateItem(_createEmployeeViewModel.Filtertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstJobPosition.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region --AddRole--
        /// <summary>
        /// Dismisses first, then passes the item on. With no callback set, the dialog still closes
        /// and the item is dropped.
        /// </summary>
        public void AddRole(UserSearchModel addJobPosition)
        {
            try
            {
                Dialog.Dismiss();
                AddJobPositionData?.Invoke(addJobPosition);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region --TxtProjectDialogCancel_Click--
        /// <summary>
        /// Closes the dialog without invoking AddJobPositionData, so a cancel delivers nothing to
        /// the caller.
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
