/*
 * Shows a searchable list of users in a popup-styled fragment and returns the chosen one to the
 * calling activity. OnCreateView styles the views, shows a loader and starts Init, which loads
 * users through SearchDataViewModel and then binds them. Each text change filters the list again
 * through BindData, which marks the salesperson id given to NewInstace as the selected user.
 * AddAssignTo ends the flow by sending the user back as JSON and finishing the host activity.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Helper;
using GarteVel.Models;
using GarteVel.ViewModels;
using Newtonsoft.Json;
using Android.App;

namespace GarteVel.Droid.Fragments
{
    public class UserDialogFragment : BaseFragment
    {
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ListView lstUser;
        ImageView imgSearchCancel;
        public Action<UserSearchModel> AddAssignData;
        UserDialogAdapter userDialogAdapter;
        SearchDataViewModel _searchDataViewModel;
        /// <summary>
        /// Supplied through NewInstace and kept only in this field, not in Arguments.
        /// </summary>
        int _salesId;
        /// <summary>
        /// Factory used instead of a constructor parameter; the id is copied into the field through
        /// an object initializer.
        /// </summary>
        public static UserDialogFragment NewInstace(int salesId)
        {
            UserDialogFragment dialogFragment = new UserDialogFragment{ _salesId = salesId };
            return dialogFragment;
        }
        #region Create,Resume,Destroy
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated against container without attaching it.
            View rootView = inflater.Inflate(Resource.Layout.popup_user, container, false);
            try
            {
                TextView title = rootView.FindViewById<TextView>(Resource.Id.title);
                LinearLayout lnrTittle = rootView.FindViewById<LinearLayout>(Resource.Id.lnrTittle);
                lnrPopupEmpty = rootView.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = rootView.FindViewById<EditText>(Resource.Id.edSearch);
                RelativeLayout rltSearch = rootView.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                RelativeLayout rltlstUser = rootView.FindViewById<RelativeLayout>(Resource.Id.rltusers);
                lstUser = rootView.FindViewById<ListView>(Resource.Id.lstUser);
                rltLoader = rootView.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                imgSearchCancel = rootView.FindViewById<ImageView>(Resource.Id.imgSearchCancel);

                TextView txtEmptyTittle = rootView.FindViewById<TextView>(Resource.Id.txtEmptyTittle);
                txtEmptyTittle.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmptyTittle.Text = Resources.GetString(Resource.String.No_record_found);

                ProgressBar progress_bar = rootView.FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                lnrTittle.SetBackgroundColor(Utils.TopNavBackgroundColor);
                rltlstUser.Background = DrawableUtils.CustomDrawable(Android.Graphics.Color.Transparent, 5, 0, Android.Graphics.Color.White, false);
                // The loader is shown and the empty panel hidden until Init finishes its first
                // load.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                _searchDataViewModel = new SearchDataViewModel();
                title.Text = LocalizeStrings.LocalizationResources.Salesperson;
                edtSearch.Hint = Resources.GetString(Resource.String.Welcome_salesPerson);
                edtSearch.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);
                txtEmptyTittle.Text = Resources.GetString(Resource.String.No_salesperson_found);
                // Init is async void, so OnCreateView returns the view while users are still
                // loading.
                Init();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
            return rootView;
        }

        /// <summary>
        /// Listeners are added on resume and removed on pause, so each handler fires once per
        /// change while the fragment is shown.
        /// </summary>
        public override void OnResume()
        {
            try
            {
                base.OnResume();
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
            }
            catch (System.Exception ex)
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
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion
        #region Load,Bind and Refresh
        /// <summary>
        /// If the load fails, the loader is hidden but no bind runs, so this call sets neither the
        /// list nor the empty panel.
        /// </summary>
        async void Init()
        {
            try
            {
                await _searchDataViewModel.LoadUserApiAsync(false);
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (System.Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// The cancel icon is shown on any change, even one that empties the box, so a following
        /// tap on it hides the icon and the keyboard.
        /// </summary>
        private void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// A tap while text is present clears it, and the rebind happens through TextChanged; a tap
        /// on an empty box hides the icon and the keyboard.
        /// </summary>
        void ImgSearchCancel_Click(object sender, EventArgs e)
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
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Sets the sales id as SelectUserId before filtering by the current search text, then
        /// fills or updates the adapter, or shows the empty panel when nothing matches.
        /// </summary>
        void BindData()
        {
            try
            {
                _searchDataViewModel.SelectUserId = _salesId;
                _searchDataViewModel.FilterData(edtSearch.Text);
                if (_searchDataViewModel.FilterItems.Count > 0)
                {
                    if (userDialogAdapter == null)
                    {
                        // The adapter receives this fragment along with the items; it is created
                        // once and afterwards given new items through UpdateItem.
                        userDialogAdapter = new UserDialogAdapter(Activity, _searchDataViewModel.FilterItems, this);
                        lstUser.Adapter = userDialogAdapter;
                    }
                    else
                    {
                        userDialogAdapter.UpdateItem(_searchDataViewModel.FilterItems, this);
                    }
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstUser.Visibility = ViewStates.Visible;
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstUser.Visibility = ViewStates.Gone;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// Returns the chosen user to the caller: the user is serialized with Json.NET under
        /// "Model" in a result intent marked Ok, and the host activity is finished, closing the
        /// whole screen rather than only this fragment.
        /// </summary>
        public void AddAssignTo(UserSearchModel addUser)
        {
            try
            {
                Intent data = new Intent();
                data.AddFlags(ActivityFlags.ClearTop); // Using when you need popup back stackpage.
                data.PutExtra("Model", JsonConvert.SerializeObject(addUser));
                Activity.SetResult(Result.Ok, data);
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
