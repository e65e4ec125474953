/*
 * Shows a dialog for managing an employee's followers. It reads a serialized follower list and the
 * employee id from the fragment arguments and lists the followers. Typing in the search box swaps
 * the list for user search results, and a name-and-email form creates a new follower. One working
 * list, `_lstEmployeeAddFollower`, is changed by the form, by `AddFollower` and by
 * `DeleteFollower`. `BindData` and `BindSearchData` point a single shared adapter at either that
 * list or the search results. Handlers run only between `OnResume` and `OnPause`, and tearing down
 * the view invokes `ReloadData` so the host can refresh.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.Employee;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments.Employee
{
    /// <summary>
    /// Two screen states share one layout. The list state shows the search bar and the follower
    /// list, with `lnrMain` fixed at 300dp. The add state shows the name and email inputs, with
    /// `lnrMain` wrapping its content. `RltAdd_Click` enters the add state and `ShowFollowerView`
    /// returns to the list state.
    /// </summary>
    public class EmployeeFollowerDialogFragment : DialogFragment
    {
        TextView txtSave;
        TextView txtCancel, txtAddFollowers, txtDone;
        EditText edtSearch;
        ListView lstEmployeeFollowers;
        RelativeLayout rltSearch, rltAdd, rltList, rltLoader;
        /// <summary>
        /// Deserialized from the arguments; after `OnCreateView` this is the same object as
        /// `_lstEmployeeAddFollower`, so every add or remove on the working list changes this one
        /// too.
        /// </summary>
        List<EmployeeFollowerModel> lstEmployeeFollower;
        /// <summary>
        /// The empty list created here is replaced in `OnCreateView` by the argument list.
        /// </summary>
        List<EmployeeFollowerModel> _lstEmployeeAddFollower= new List<EmployeeFollowerModel>() ;
        EmployeeFollowerDialogAdapter _employeeFollowerDialogAdapter;
        TextInputEditText edtEmail, edtName;
        /// <summary>
        /// The most recent non-null search result, kept until the next search replaces it.
        /// </summary>
        List<UserSearchModel> _lstEmployeeSearchFollower;
        LinearLayout lnrMain;
        ImageView imgSearchCancel;
        /// <summary>
        /// Read from the arguments; passed to the adapter on every bind and given to the view model
        /// as `RefId`.
        /// </summary>
        int _employeeId;
        /// <summary>
        /// Invoked from `OnDestroyView`, so it fires once per view teardown, however the dialog was
        /// closed.
        /// </summary>
        public Action ReloadData;
        /// <summary>
        /// A new view model is created in each `OnCreateView`, so `RefId` must be set again after
        /// it.
        /// </summary>
        public EmployeeDetailViewModel _employeeDetailViewModel;

        TextInputLayout textInputEmail, textInputName;
        /// <summary>
        /// The bundle is expected to carry `EmployeeFollower`, a serialized follower list string,
        /// and `EmployeeId`, an int; both are read in `OnCreateView`.
        /// </summary>
        public static EmployeeFollowerDialogFragment NewInstace(Bundle bundle)
        {
            var dialogFrag = new EmployeeFollowerDialogFragment { Arguments = bundle };
            return dialogFrag;
        }

        public override void OnStart()
        {
            base.OnStart();
            // The window spans the full screen width and is only as tall as its content.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent,WindowManagerLayoutParams.WrapContent);
            ColorDrawable transparent = new ColorDrawable(Color.Transparent);
            // The 20-pixel transparent inset on every side leaves a visible margin around the
            // content even though the window itself is full width.
            InsetDrawable inset = new InsetDrawable(transparent, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.employee_follower_dialogfragment, container, false);
            try
            {
                txtAddFollowers = view.FindViewById<TextView>(Resource.Id.txtAddFollowers);
                txtSave = view.FindViewById<TextView>(Resource.Id.txtSave);
                rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                var imgSearch = view.FindViewById<ImageView>(Resource.Id.imgSearch);
                lstEmployeeFollowers = view.FindViewById<ListView>(Resource.Id.lstEmployeeFollowers);
                rltAdd = view.FindViewById<RelativeLayout>(Resource.Id.rltAdd);
                textInputEmail = view.FindViewById<TextInputLayout>(Resource.Id.textInputEmail);
                edtEmail = view.FindViewById<TextInputEditText>(Resource.Id.edtEmail);
                textInputName = view.FindViewById<TextInputLayout>(Resource.Id.textInputName);
                edtName = view.FindViewById<TextInputEditText>(Resource.Id.edtName);
                txtCancel = view.FindViewById<TextView>(Resource.Id.txtCancel);
                rltList = view.FindViewById<RelativeLayout>(Resource.Id.rltList);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                txtDone = view.FindViewById<TextView>(Resource.Id.txtDone);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                var txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
                var txtDropDown = view.FindViewById<TextView>(Resource.Id.txtDropDown);
                // Window features must be requested before the dialog gets its content view, which
                // for a `DialogFragment` happens after `OnCreateView` returns; this removes the
                // title bar.
                Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

                var progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                var imgFollowerLoader = view.FindViewById<ImageView>(Resource.Id.imgLoader);
                imgFollowerLoader.SetColorFilter(Utils.TopNavBackgroundColor);

                _employeeDetailViewModel = new EmployeeDetailViewModel();
                txtAddFollowers.SetTypeface(FontFactory.GetRobotoBold(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtSave.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);
                edtEmail.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);
                edtName.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtCancel.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtDone.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtTitle.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);

                txtSave.SetTextColor(Utils.TopNavBackgroundColor);
                txtTitle.SetTextColor(Utils.TopNavBackgroundColor);
                txtDropDown.SetTextColor(Utils.TopNavBackgroundColor);
                txtCancel.SetTextColor(Utils.TopNavBackgroundColor);
                edtName.SetTextColor(Utils.TopNavBackgroundColor);
                edtEmail.SetTextColor(Utils.TopNavBackgroundColor);
                // Done starts dimmed at alpha 80; `EdtName_TextChanged` brightens it once the name
                // field has text.
                txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));

                txtTitle.Text = Resources.GetString(Resource.String.Common_txt_ManageFollowers);

                txtSave.Text = Resources.GetString(Resource.String.Common_btn_Save);
                if (Arguments != null)
                {
                    // The string stored under `EmployeeFollower` is deserialized into the follower
                    // list.
                    lstEmployeeFollower = Arguments.GetString("EmployeeFollower").Deserialize<List<EmployeeFollowerModel>>();
                    _employeeId = Arguments.GetInt("EmployeeId");
                    _employeeDetailViewModel.RefId = _employeeId;
                }
                // Both fields now refer to one list, so the argument list itself becomes the
                // working list.
                _lstEmployeeAddFollower = lstEmployeeFollower;

                // The first bind creates the adapter in follower mode, so later binds only update
                // it.
                BindData(lstEmployeeFollower);
                txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));

            }
            catch (Exception e)
            {
                e.LogException();
            }
            return view;
        }


        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Each handler is attached here and detached in `OnPause` in matching pairs, so
                // every resume leaves exactly one subscription per event; attaching one anywhere
                // else would make it run twice.
                rltAdd.Click += RltAdd_Click;
                txtCancel.Click += TxtCancel_Click;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                edtSearch.TextChanged += EdtSearch_TextChanged;
                edtName.TextChanged += EdtName_TextChanged;
                txtDone.Click += TxtDone_Click;
                txtSave.Click += TxtSave_Click;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        public override void OnPause()
        {
            try
            {
                base.OnPause();
                rltAdd.Click -= RltAdd_Click;
                txtCancel.Click -= TxtCancel_Click;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                edtName.TextChanged -= EdtName_TextChanged;
                txtDone.Click -= TxtDone_Click;
                txtSave.Click -= TxtSave_Click;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        public override void OnDestroyView()
        {
            try
            {
                base.OnDestroyView();
                ReloadData?.Invoke();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        void RltAdd_Click(object sender, EventArgs e) {
            try
            {
                txtAddFollowers.Text = Resources.GetString(Resource.String.Common_txt_NewFollower);
                txtSave.Visibility = ViewStates.Gone;
                txtCancel.Visibility = ViewStates.Visible;
                rltSearch.Visibility = ViewStates.Gone;
                rltList.Visibility = ViewStates.Gone;
                textInputName.Visibility = ViewStates.Visible;
                edtEmail.Visibility = ViewStates.Visible;
                // Copying the search text lets a user who was not found be created from what was
                // typed. It also fires `EdtName_TextChanged`, which brightens Done when the copied
                // text is non-empty.
                edtName.Text = edtSearch.Text;
                textInputEmail.Visibility = ViewStates.Visible;
                edtName.Visibility = ViewStates.Visible;
                txtDone.Visibility = ViewStates.Visible;
                // The cast requires `lnrMain`'s parent to be a `FrameLayout`; wrapping content
                // lets the form take only the height it needs.
                FrameLayout.LayoutParams linearParams = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                linearParams.Height = ViewGroup.LayoutParams.WrapContent;
                lnrMain.LayoutParameters = linearParams;
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
        /// <summary>
        /// Clearing takes two taps. The first empties the box. The second finds it empty, hides the
        /// keyboard and hides this icon.
        /// </summary>
        void ImgSearchCancel_Click(object sender, EventArgs e)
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
                    // Setting `Text` fires `EdtSearch_TextChanged` at once. That handler hides
                    // this icon and rebinds the followers, so the next line makes the icon visible
                    // again for the second tap.
                    edtSearch.Text = string.Empty;
                    imgSearchCancel.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
        /// <summary>
        /// Leaves the add form without creating anyone and returns to the list state.
        /// </summary>
        void TxtCancel_Click(object sender, EventArgs e)
        {
            try
            {
                ShowFollowerView();
                // Overrides the Save visibility that `ShowFollowerView` just set: Save stays
                // hidden while search text remains.
                txtSave.Visibility = string.IsNullOrEmpty(edtSearch.Text) ? ViewStates.Visible : ViewStates.Gone;
                rltSearch.Visibility = ViewStates.Visible;
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        /// <summary>
        /// `async void` runs without the caller awaiting it, so failures are logged here. Every
        /// keystroke with non-empty text starts its own search, and an empty box shows the working
        /// follower list again.
        /// </summary>
        async void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.Common_txt_SearchFollower);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Visible;
                    // With fast typing several searches overlap; `SearchLoadApi` drops any
                    // response whose text no longer matches the box.
                    await SearchLoadApi(e.Text.ToString());
                }
                else
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.Common_txt_ManageFollowers);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    BindData(_lstEmployeeAddFollower);
                }
                if (string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.Common_txt_ManageFollowers);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    BindData(_lstEmployeeAddFollower);
                }
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        /// <summary>
        /// Only Done's color depends on the name field: full color with text, alpha 80 when empty.
        /// </summary>
        void EdtName_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtDone.SetTextColor(Utils.TopNavBackgroundColor);
                }
                else
                {
                    txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                }
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
        /// <summary>
        /// Save only dismisses the dialog; the dismissal reaches `OnDestroyView`, which invokes
        /// `ReloadData`.
        /// </summary>
        void TxtSave_Click(object sender, EventArgs e)
        {
            try
            {
                Dialog.Dismiss();
            }
            catch (Exception exception)
            {
                LoadingIndicator.Instance.Dismiss();
                exception.LogException();
            }
        }


        //add follower
        async void TxtDone_Click(object sender, EventArgs e)
        {
            // Adds a follower from the form. With no network it returns without any message, and
            // with an empty email nothing happens. Otherwise it first creates the user from the
            // name and email, then follows the returned `Id`. Only when the create call returns a
            // model and the follow call returns true is the entry added, the search cleared, the
            // list rebound and the form closed. Otherwise the form stays open with its input kept.
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(edtEmail.Text))
                {
                    var createEmployeeFollowerApi = await _employeeDetailViewModel.CreateFollowerBySearchAsync(edtName.Text, edtEmail.Text);
                    if (createEmployeeFollowerApi != null)
                    {
                        var resultmodel = createEmployeeFollowerApi;

                        var isfollowsuccess = await _employeeDetailViewModel.FollowEmployeeAsync(resultmodel.Id);
                        if (isfollowsuccess)
                        {
                            // This entry carries the email from the created user, unlike entries
                            // added by `AddFollower`, which hold only `Name` and `UserId`.
                            _lstEmployeeAddFollower.Add(new EmployeeFollowerModel { UserId = resultmodel.Id, Name = resultmodel.Name, Email = resultmodel.Email,IsSelected = true });
                            // Clearing the search fires `EdtSearch_TextChanged`, which also
                            // rebinds the working list.
                            edtSearch.Text = string.Empty;
                            imgSearchCancel.Visibility = ViewStates.Gone;

                            BindData(_lstEmployeeAddFollower);
                            ShowFollowerView();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LoadingIndicator.Instance.Dismiss();
                exception.LogException();
            }

        }

        void ShowFollowerView()
        {
            try
            {
                txtAddFollowers.Text = Resources.GetString(Resource.String.Common_txt_ManageFollowers);
                txtSave.Visibility = ViewStates.Visible;
                txtCancel.Visibility = ViewStates.Gone;
                rltSearch.Visibility = ViewStates.Visible;
                rltList.Visibility = ViewStates.Visible;
                textInputName.Visibility = ViewStates.Gone;
                edtEmail.Visibility = ViewStates.Gone;
                textInputEmail.Visibility = ViewStates.Gone;
                edtName.Visibility = ViewStates.Gone;
                txtDone.Visibility = ViewStates.Gone;
                // Clearing the name fires `EdtName_TextChanged`, which dims Done again for the
                // next time the form opens.
                edtName.Text = string.Empty;
                edtEmail.Text = string.Empty;
                FrameLayout.LayoutParams linearParams = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                // The list state uses a fixed 300dp height, while the add state wraps its content.
                linearParams.Height = Utils.DpToPixels(300);
                lnrMain.LayoutParameters = linearParams;
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        async Task SearchLoadApi(string searchtext)
        {
            try
            {
                // The loader is hidden on both the success path and the exception path, so it
                // never stays on screen after the search for the box's text ends.
                rltLoader.Visibility = ViewStates.Visible;
                var getFollowerSearch = await _employeeDetailViewModel.GetUserSearchAsync(searchtext);

                // A response for text that is no longer in the search box is dropped.
                if (edtSearch.Text != searchtext)
                {
                    // The loader is hidden only when the box is empty. For example, typing "a"
                    // then "ab": the "a" response arrives while the box holds "ab" and is dropped,
                    // and the loader stays up for the pending "ab" search, which hides it.
                    if (string.IsNullOrEmpty(edtSearch.Text))
                    {
                        rltLoader.Visibility = ViewStates.Gone;
                    }
                    return;
                }
                rltLoader.Visibility = ViewStates.Gone;
                // A null result leaves whatever was bound before; an empty result is still bound,
                // giving no rows and no height change.
                if (getFollowerSearch != null)
                {
                    _lstEmployeeSearchFollower = getFollowerSearch;
                    if (_lstEmployeeSearchFollower.Count > 0)
                    {
                        // More than two results cap the list at 170dp so it scrolls; for example,
                        // 5 results get 170dp and 2 results get a wrapped height.
                        if (_lstEmployeeSearchFollower.Count > 2)
                        {
                            var rlLayoutParams = (RelativeLayout.LayoutParams)lstEmployeeFollowers.LayoutParameters;
                            rlLayoutParams.Height = Utils.DpToPixels(170);
                            lstEmployeeFollowers.LayoutParameters = rlLayoutParams;
                        }
                        else
                        {
                            var rlLayoutParams = (RelativeLayout.LayoutParams)lstEmployeeFollowers.LayoutParameters;
                            rlLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
                            lstEmployeeFollowers.LayoutParameters = rlLayoutParams;
                        }
                        lstEmployeeFollowers.Visibility = ViewStates.Visible;
                    }

                    BindSearchData(_lstEmployeeSearchFollower);


                }
            }
            catch (Exception exception)
            {
                rltLoader.Visibility = ViewStates.Gone;
                exception.LogException();
            }
        }


        /// <summary>
        /// Passes true as the mode flag together with the working follower list. `BindData` passes
        /// false and no follower list, so one adapter switches between search results and
        /// followers.
        /// </summary>
        void BindSearchData(List<UserSearchModel> lstEmployeeSearchFollower)
        {
            try
            {
                if (_employeeFollowerDialogAdapter == null)
                {
                    // The adapter is created here only if no follower bind ran before; later calls
                    // update it in place.
                    _employeeFollowerDialogAdapter = new EmployeeFollowerDialogAdapter(Activity, lstEmployeeSearchFollower, true, this, _employeeId, _lstEmployeeAddFollower);
                    lstEmployeeFollowers.Adapter = _employeeFollowerDialogAdapter;
                }
                else
                {
                    _employeeFollowerDialogAdapter.UpdateItemSearch(lstEmployeeSearchFollower, true, this, _employeeId, _lstEmployeeAddFollower);
                }
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        /// <summary>
        /// Shows the given follower list, usually the working list, in the shared adapter with the
        /// mode flag false.
        /// </summary>
        void BindData(List<EmployeeFollowerModel> lstEmployeeUpdatedFollower)
        {
            try
            {
                lstEmployeeFollowers.Visibility = ViewStates.Visible;
                // This uses the same height rule as search results: 3 or more followers get a
                // scrolling 170dp list, and 0 to 2 followers get a wrapped height.
                if (lstEmployeeUpdatedFollower.Count > 2)
                {
                    var rlLayoutParams = (RelativeLayout.LayoutParams)lstEmployeeFollowers.LayoutParameters;
                    rlLayoutParams.Height = Utils.DpToPixels(170);
                    lstEmployeeFollowers.LayoutParameters = rlLayoutParams;
                }
                else
                {
                    var rlLayoutParams = (RelativeLayout.LayoutParams)lstEmployeeFollowers.LayoutParameters;
                    rlLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
                    lstEmployeeFollowers.LayoutParameters = rlLayoutParams;
                }

                // The adapter is created once and reused; later binds replace its items instead of
                // setting a new adapter.
                if (_employeeFollowerDialogAdapter == null)
                {
                    _employeeFollowerDialogAdapter = new EmployeeFollowerDialogAdapter(Activity, lstEmployeeUpdatedFollower, false, this, _employeeId);
                    lstEmployeeFollowers.Adapter = _employeeFollowerDialogAdapter;
                }
                else
                {
                    _employeeFollowerDialogAdapter.UpdateItem(lstEmployeeUpdatedFollower, false, this, _employeeId);
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Adds the chosen search result to the working list as selected, then returns to the
        /// follower view. There is no duplicate check, so picking the same user twice adds two
        /// entries.
        /// </summary>
        public void AddFollower(UserSearchModel addEmployeeFollower)
        {
            try
            {
                _lstEmployeeAddFollower.Add(new EmployeeFollowerModel { Name = addEmployeeFollower.Name, UserId = addEmployeeFollower.Id, IsSelected = true });

                txtAddFollowers.Text = Resources.GetString(Resource.String.Common_txt_ManageFollowers);
                txtSave.Visibility = ViewStates.Visible;
                imgSearchCancel.Visibility = ViewStates.Gone;
                // While resumed, clearing the search fires `EdtSearch_TextChanged`, which rebinds
                // as well. The explicit `BindData` below still refreshes the list when handlers
                // are detached.
                edtSearch.Text = string.Empty;
                BindData(_lstEmployeeAddFollower);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Leaves search mode: empties the box, hides the keyboard and shows the working follower
        /// list.
        /// </summary>
        public void RefreshData()
        {
            try
            {
                edtSearch.Text = string.Empty;
                Utils.HideKeyboard(edtSearch);
                BindData(_lstEmployeeAddFollower);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Called by the adapter. Entries are matched on UserId, which holds the user's Id.
        /// </summary>
        public void DeleteFollower(UserSearchModel removeEmployeeFollower)
        {
            try
            {
                // `RemoveAll` drops every matching entry, including duplicates left by repeated
                // `AddFollower` calls. The list is not rebound here.
                _lstEmployeeAddFollower.RemoveAll(f => f.UserId == removeEmployeeFollower.Id);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
