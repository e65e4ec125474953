/*
 * Lists users fetched from the API with a search field, and returns the chosen one to whatever
 * started the hosting activity. NewInstace stores whether a manager or a coach is being picked,
 * along with both current ids. OnCreateView styles the views, creates a SearchEmployeeViewModel
 * and starts Init, which loads users and then calls BindData. BindData uses the flag to pick which
 * id the view model treats as selected, then fills the list through a reused adapter. AddManager
 * hands the pick back by setting the activity's result and finishing the activity, not through a
 * callback.
 */
using System;
using Android.App;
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
    public class ManagerDialogFragment : BaseFragment
    {
        #region --Properties--
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ListView lstManager;
        ImageView imgSearchCancel;
        public Action<UserSearchModel> AddManagerData;
        private ManagerDialogAdapter managerDialogAdapter;
        private SearchEmployeeViewModel _searchEmployeeViewModel;
        /// <summary>
        /// Decides in BindData whether _managerId or _coachId becomes the view model's
        /// SelectFilterId.
        /// </summary>
        private bool _isManager;
        private int _managerId;
        private int _coachId;
        #endregion

        #region --AddListView--
        public static ManagerDialogFragment NewInstace(bool isManager, int managerId, int coachId)
        {
            // All three values are kept in fields set by this factory rather than in fragment
            // arguments, so a recreated fragment starts with false and zero ids.
            return new ManagerDialogFragment() { _isManager = isManager, _managerId = managerId, _coachId = coachId };
        }
        #endregion

        #region --OnCreateView--
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.PopupManagerDialog, container, false);
            try
            {
                TextView txtManagerDialogTitle = view.FindViewById<TextView>(Resource.Id.txtProjectDialogTitle);
                LinearLayout lnrRoot = view.FindViewById<LinearLayout>(Resource.Id.lnrRoot);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                RelativeLayout rltRoot = view.FindViewById<RelativeLayout>(Resource.Id.rltRoot);
                RelativeLayout rltManagerRoot = view.FindViewById<RelativeLayout>(Resource.Id.rltManagerRoot);
                lstManager = view.FindViewById<ListView>(Resource.Id.lstProject);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                TextView txtEmptyList = view.FindViewById<TextView>(Resource.Id.txtEmptyList);
                txtEmptyList.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmptyList.Text = Resources.GetString(Resource.String.no_user_found);

                ProgressBar prgLoader = view.FindViewById<ProgressBar>(Resource.Id.prgLoader);
                prgLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                // The loader stays up until Init's user load completes.
                rltLoader.Visibility = ViewStates.Visible;
                // The root takes the navigation bar colour, and the inner container gets a custom
                // drawable over it.
                lnrRoot.SetBackgroundColor(Utils.TopNavBackgroundColor);
                rltManagerRoot.Background = Droid.Helper.DrawableUtils.CustomDrawable(Color.Transparent, 5, 0, (int)Color.White, false);

                txtManagerDialogTitle.Text = Resources.GetString(Resource.String.select_project_manager);
                if (_isManager)
                {
                    edtSearch.Hint = Resources.GetString(Resource.String.search);
                }
                else
                {
                    edtSearch.Hint = Resources.GetString(Resource.String.search);
                }
                edtSearch.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);
                _searchEmployeeViewModel = new SearchEmployeeViewModel();
                // Init is not awaited, so the view is returned before the user list arrives.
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
                // Attached here and detached in OnPause, so each resume adds exactly one
                // subscription per event and keystrokes do not rebind twice.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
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
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region --Init--
        /// <summary>
        /// Fetches users only when the view model holds none, which is the case for the fresh view
        /// model made in OnCreateView. The loader is hidden only after a load, and errors are
        /// logged here because an async void method has no caller to catch them.
        /// </summary>
        private async void Init()
        {
            try
            {
                if (_searchEmployeeViewModel.Items == null || _searchEmployeeViewModel.Items.Count == 0)
                {
                    await _searchEmployeeViewModel.LoadUserApiAsync();
                    rltLoader.Visibility = ViewStates.Gone;
                }
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region --EdtSearch_TextChanged--
        /// <summary>
        /// Runs on every edit, including the clear from ImgSearchCancel_Click, so the list is
        /// refiltered per keystroke and the clear icon is shown again.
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

        #region --ImgSearchCancel_Click--
        /// <summary>
        /// With text present, a tap clears it and TextChanged rebinds the full list. A further tap
        /// on the empty field hides the icon and the keyboard.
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

        #region --BindDataList--
        private void BindData()
        {
            try
            {
                // Picking a manager makes the current manager id the selected filter id, otherwise
                // the coach id. For example, NewInstace(false, 7, 12) filters with 12. It must be
                // set before FilterData runs.
                if (_isManager)
                {
                    _searchEmployeeViewModel.SelectFilterId = _managerId;
                }
                else
                {
                    _searchEmployeeViewModel.SelectFilterId = _coachId;
                }
                _searchEmployeeViewModel.FilterData(edtSearch.Text);
                // When no user matches, the empty panel is shown and the list is hidden.
                if (_searchEmployeeViewModel.Filtertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstManager.Visibility = ViewStates.Visible;
                    // The adapter is built once with a reference to this fragment, then only
                    // refreshed with new items on later searches.
                    if (managerDialogAdapter == null)
                    {
                        managerDialogAdapter = new ManagerDialogAdapter(Activity, _searchEmployeeViewModel.Filtertems, this);
                        lstManager.Adapter = managerDialogAdapter;
                    }
                    else
                    {
                        managerDialogAdapter.UpdateItem(_searchEmployeeViewModel.Filtertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstManager.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region --AddManager--
        public void AddManager(UserSearchModel addManager)
        {
            try
            {
                Intent intent = new Intent();
                intent.AddFlags(ActivityFlags.ClearTop);
                // The user travels as a JSON string under the "Model" extra, so the receiver has
                // to deserialise it back into a UserSearchModel.
                intent.PutExtra("Model", Newtonsoft.Json.JsonConvert.SerializeObject(addManager));
                Activity.SetResult(Result.Ok, intent);
                // Finishing the hosting activity also removes this fragment, and the Ok result
                // reaches the activity that started it.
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
