/*
 * Shows a dialog for viewing and adding followers of a leave request, with a search box that
 * queries users and a name-and-email form for adding someone by hand. OnCreateView reads a
 * serialized follower list and the leave id from the arguments, keeps that list as the working
 * list _lstLeaveAddFollower, and binds it to the single shared adapter. OnResume and OnPause
 * attach and detach the click and text handlers in matching pairs. A non-empty search text loads
 * results through GetUserSearchAsync and shows them in search mode. Empty text rebinds the working
 * list, which the public AddFollower, DeleteFollower and RefreshData also act on. Destroying the
 * fragment runs ReloadData.
 */
using System;
using System.Collections.Generic;

using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Text;

using GarteVel.Models;
using GarteVel.Droid.Adapter.Leave;

namespace GarteVel.Droid.Fragments.Leave
{
    public class LeaveDetailsFollowerDialogFragment : DialogFragment
    {
        private TextView txtSave, txtCancel, txtAddFollowers, txtDone;
        private EditText edtSearch;
        private ListView lstLeaveFollowers;
        private RelativeLayout rltSearch, rltAdd, rltList, rltLoader;
        /// <summary>
        /// Working list shown whenever the search box is empty. OnCreateView replaces this initial
        /// empty list with the very instance held in lstLeaveFollower, so both fields then see
        /// every addition and removal. TxtDone_Click and AddFollower append to it, and
        /// DeleteFollower removes from it by UserId.
        /// </summary>
        private List<LeaveFollowerModel> _lstLeaveAddFollower = new List<LeaveFollowerModel>();
        /// <summary>
        /// Deserialized from the "LeaveFollower" argument; stays null when the fragment has no
        /// arguments.
        /// </summary>
        private List<LeaveFollowerModel> lstLeaveFollower;
        /// <summary>
        /// Created on the first bind and then reused. BindData puts it in follower mode with a
        /// false flag through UpdateItem, and BindSearchData puts it in search mode with a true
        /// flag through UpdateItemSearch.
        /// </summary>
        private LeaveDetailsFollowerDialogAdapter leaveDetailsFollowerDialogAdapter;
        private TextInputEditText edtEmail, edtName;
        /// <summary>
        /// Holds the last non-null search result that matched the current search text.
        /// </summary>
        private List<UserSearchModel> lstLeaveSearchFollower;
        private LinearLayout lnrMain;
        private ImageView imgSearchCancel;
        /// <summary>
        /// Read from the "LeaveId" argument and left at 0 without arguments. It is given to the
        /// view model as RefId and to the adapter on every bind.
        /// </summary>
        private int _leaveId;

        /// <summary>
        /// Invoked from OnDestroy, so it runs whenever the fragment is destroyed, including after
        /// Save dismisses the dialog.
        /// </summary>
        public Action ReloadData;
        /// <summary>
        /// Although public, it is replaced with a new instance in OnCreateView, so a value assigned
        /// before the view is created is overwritten.
        /// </summary>
        public ViewModels.LeaveDetailViewModel _leaveDetailViewModel;
        private TextInputLayout textInputEmail, textInputName;

        /// <summary>
        /// The bundle becomes Arguments. OnCreateView expects "LeaveFollower" as a serialized
        /// follower list string and "LeaveId" as an int.
        /// </summary>
        public static LeaveDetailsFollowerDialogFragment NewInstace(Bundle bundle)
        {
            return new LeaveDetailsFollowerDialogFragment { Arguments = bundle };
        }

        public override void OnStart()
        {
            base.OnStart();

            // Set after base.OnStart, which shows the dialog, so the window's width matches the
            // parent and its height wraps the content.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            var Margindrawable = new ColorDrawable(Color.Transparent);
            // The window background becomes a transparent drawable inset by 20 pixels on each
            // side, which leaves a transparent 20 px margin around the content.
            var insetDrawable = new InsetDrawable(Margindrawable, 20);

            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without attaching to container, because the DialogFragment places the view
            // in its dialog itself.
            View view = inflater.Inflate(Resource.Layout.dialog_leave_follower, container, false);

            // If anything in this block throws, the exception is logged and the view is still
            // returned, with only the fields set before the failure.
            try
            {
                txtAddFollowers = view.FindViewById<TextView>(Resource.Id.txtAddFollowers);
                txtSave = view.FindViewById<TextView>(Resource.Id.txtSave);
                lstLeaveFollowers = view.FindViewById<ListView>(Resource.Id.lstLeaveFollowers);
                rltAdd = view.FindViewById<RelativeLayout>(Resource.Id.rltAdd);
                rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);

                var imgView = view.FindViewById<ImageView>(Resource.Id.imgView);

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
                var progressIndicatorLeaveFollower = view.FindViewById<ProgressBar>(Resource.Id.progressIndicatorLeaveFollower);
                // Multiply mode tints the indeterminate spinner with the navigation color.
                progressIndicatorLeaveFollower.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                var txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
                var txtError = view.FindViewById<TextView>(Resource.Id.txtError);

                // The feature has to be requested before the dialog gets its content view, and
                // that happens after OnCreateView returns, so the title bar is removed here.
                Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

                var imgDns = view.FindViewById<ImageView>(Resource.Id.imgDns);
                imgDns.SetColorFilter(Utils.TopNavBackgroundColor);

                txtAddFollowers.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);
                txtSave.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtEmail.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtName.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtCancel.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtDone.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtTitle.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);

                txtSave.SetTextColor(Utils.TopNavBackgroundColor);
                txtTitle.SetTextColor(Utils.TopNavBackgroundColor);
                txtError.SetTextColor(Utils.TopNavBackgroundColor);
                txtCancel.SetTextColor(Utils.TopNavBackgroundColor);
                edtName.SetTextColor(Utils.TopNavBackgroundColor);
                edtEmail.SetTextColor(Utils.TopNavBackgroundColor);
                // Done starts in the faded color with alpha 80. The name and email handlers give
                // it full color only while both fields hold text.
                txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));

                _leaveDetailViewModel = new ViewModels.LeaveDetailViewModel();

                txtTitle.Text = Resources.GetString(Resource.String.title_completed_request);
                txtSave.Text = Resources.GetString(Resource.String.message_save_button);

                // Without arguments, lstLeaveFollower stays null and _leaveId stays 0.
                if (Arguments != null)
                {
                    lstLeaveFollower = Arguments?.GetString("LeaveFollower").Deserialize<List<LeaveFollowerModel>>();
                    _leaveId = Arguments.GetInt("LeaveId");
                }
                _leaveDetailViewModel.RefId = _leaveId;
                // From here both fields refer to the same list object, so appending through
                // _lstLeaveAddFollower also changes lstLeaveFollower.
                _lstLeaveAddFollower = lstLeaveFollower;
                BindData(lstLeaveFollower);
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
                // These subscriptions use the same method groups that OnPause removes. A pause and
                // resume cycle therefore leaves each handler attached once.
                rltAdd.Click += RltAdd_Click;
                txtCancel.Click += TxtCancel_Click;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                edtSearch.TextChanged += EdtSearch_TextChanged;
                edtName.TextChanged += EdtName_TextChanged;
                edtEmail.TextChanged += EdtEmail_TextChanged;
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
                edtEmail.TextChanged -= EdtEmail_TextChanged;
                txtDone.Click -= TxtDone_Click;
                txtSave.Click -= TxtSave_Click;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                // Called after base.OnDestroy. It does nothing when no owner has assigned it.
                ReloadData?.Invoke();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Colors Done from both fields. The new email text from the event is tested untrimmed and
        /// the name is tested trimmed. For example, email "a@b" with name "  " trims the name to
        /// empty and leaves Done faded, while an email made only of spaces counts as filled.
        /// </summary>
        private void EdtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    if (!string.IsNullOrEmpty(edtName.Text.Trim()))
                    {
                        txtDone.SetTextColor(Utils.TopNavBackgroundColor);
                    }
                    else
                    {
                        txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                    }
                }
                else
                {
                    txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Mirrors the email handler: the event's name text is untrimmed and the email is trimmed.
        /// Because both handlers apply the same rule, the order in which the fields are filled does
        /// not change the final color.
        /// </summary>
        private void EdtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    if (!string.IsNullOrEmpty(edtEmail.Text.Trim()))
                    {
                        txtDone.SetTextColor(Utils.TopNavBackgroundColor);
                    }
                    else
                    {
                        txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                    }
                }
                else
                {
                    txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Switches to the add form: search, list and Save are hidden, while Cancel, Done and both
        /// input fields are shown. ShowFollowerView reverses each of these changes.
        /// </summary>
        private void RltAdd_Click(object sender, EventArgs e)
        {
            try
            {
                txtAddFollowers.Text = Resources.GetString(Resource.String.title_add_fl);
                txtSave.Visibility = ViewStates.Gone;
                txtCancel.Visibility = ViewStates.Visible;
                rltSearch.Visibility = ViewStates.Gone;
                rltList.Visibility = ViewStates.Gone;
                textInputName.Visibility = ViewStates.Visible;
                edtEmail.Visibility = ViewStates.Visible;
                // Text already typed in the search box becomes the starting name. For example,
                // searching "Ann" and then tapping add puts "Ann" in Name, and this raises
                // EdtName_TextChanged, which recolors Done.
                edtName.Text = edtSearch.Text;
                textInputEmail.Visibility = ViewStates.Visible;
                edtName.Visibility = ViewStates.Visible;
                txtDone.Visibility = ViewStates.Visible;

                // The cast needs lnrMain's parent to supply FrameLayout.LayoutParams. Here the
                // height is set to wrap content, and ShowFollowerView sets it back to a fixed 300
                // dp.
                var layoutParam = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                layoutParam.Height = ViewGroup.LayoutParams.WrapContent;
                lnrMain.LayoutParameters = layoutParam;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Works in two taps. When text is present, clearing it runs EdtSearch_TextChanged at once,
        /// because the empty branch has no await. That handler hides this icon and rebinds the
        /// followers, and then the icon is made visible again. A second tap finds the box empty,
        /// hides the keyboard and hides the icon.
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
                    imgSearchCancel.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns to the follower view, then shows Save only when the search box is empty. This
        /// overrides the Visible that ShowFollowerView just set.
        /// </summary>
        private void TxtCancel_Click(object sender, EventArgs e)
        {
            try
            {
                ShowFollowerView();
                txtSave.Visibility = string.IsNullOrEmpty(edtSearch.Text) ? ViewStates.Visible : ViewStates.Gone;
                rltSearch.Visibility = ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Each text change starts its own search. A reply whose text no longer matches the search
        /// field is ignored when it arrives.
        /// </summary>
        private async void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // e.Text holds the field's whole new content, not just the inserted characters.
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.title_add_follower);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Visible;
                    // The title and icons change before the await, so they update at once while
                    // the results arrive later.
                    await SearchLoadApi(e.Text.ToString());
                }
                else
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.title_follower);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    BindData(_lstLeaveAddFollower);

                }
                if (string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.title_follower);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    BindData(_lstLeaveAddFollower);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Acts only when the email is non-empty; the name may be empty even though Done then looks
        /// faded. The user is first created through CreateFollowerBySearchAsync and then made a
        /// follower with FollowLeaveAsync using the returned Id. The entry is appended only when
        /// the result is non-null and the follow call returns true. In every other case the form
        /// stays open with its input unchanged.
        /// </summary>
        private async void TxtDone_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(edtEmail.Text))
                {
                    var resultmodel = await _leaveDetailViewModel.CreateFollowerBySearchAsync(edtName.Text,
                                                                                              edtEmail.Text);
                    if (resultmodel != null)
                    {
                        if (await _leaveDetailViewModel.FollowLeaveAsync(resultmodel.Id))
                        {
                            _lstLeaveAddFollower.Add(new LeaveFollowerModel
                            {
                                UserId = resultmodel.Id,
                                Name = resultmodel.Name,
                                Email = resultmodel.Email,
                                IsSelected = true
                            });
                            // Clearing the search runs EdtSearch_TextChanged, which already
                            // rebinds _lstLeaveAddFollower before the explicit BindData below.
                            edtSearch.Text = string.Empty;
                            imgSearchCancel.Visibility = ViewStates.Gone;
                            BindData(_lstLeaveAddFollower);
                            ShowFollowerView();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Save only closes the dialog; it sends nothing itself. The dismissal removes the
        /// fragment, which reaches OnDestroy and runs ReloadData.
        /// </summary>
        private void TxtSave_Click(object sender, EventArgs e)
        {
            try
            {
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Restores the follower layout and empties the name and email fields. Emptying them raises
        /// their handlers, which fade Done. It does not rebind the list, so callers that changed
        /// the list bind it first.
        /// </summary>
        private void ShowFollowerView()
        {
            try
            {
                txtAddFollowers.Text = Resources.GetString(Resource.String.title_follower);
                txtSave.Visibility = ViewStates.Visible;
                txtCancel.Visibility = ViewStates.Gone;
                rltSearch.Visibility = ViewStates.Visible;
                rltList.Visibility = ViewStates.Visible;
                textInputEmail.Visibility = ViewStates.Gone;
                edtEmail.Visibility = ViewStates.Gone;
                textInputName.Visibility = ViewStates.Gone;
                edtName.Visibility = ViewStates.Gone;
                txtDone.Visibility = ViewStates.Gone;
                edtName.Text = string.Empty;
                edtEmail.Text = string.Empty;
                var layoutParam = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                layoutParam.Height = Utils.DpToPixels(300);
                lnrMain.LayoutParameters = layoutParam;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Shows the loader, awaits the search, and applies the result only if the search text is
        /// still the text that was searched.
        /// </summary>
        private async System.Threading.Tasks.Task SearchLoadApi(string searchtext)
        {
            try
            {
                rltLoader.Visibility = ViewStates.Visible;
                List<UserSearchModel> GetUserSearch;
                GetUserSearch = await _leaveDetailViewModel.GetUserSearchAsync(searchtext);
                if (edtSearch.Text != searchtext)
                {
                    // If the field was emptied while waiting, no later search will hide the
                    // loader, so it is hidden here. If other text is present, the newer search
                    // still in flight will hide it.
                    if (string.IsNullOrEmpty(edtSearch.Text))
                        rltLoader.Visibility = ViewStates.Gone;
                    return;
                }
                // The loader is hidden once the reply for the current text returns. A null result
                // leaves the current list untouched, while an empty one hides the list.
                rltLoader.Visibility = ViewStates.Gone;
                if (GetUserSearch != null)
                {
                    lstLeaveSearchFollower = GetUserSearch;
                    if (lstLeaveSearchFollower.Count > 0)
                    {
                        // More than two results fix the list at 170 dp, so it scrolls, while one
                        // or two wrap content. For example, three users give a 170 dp list and two
                        // users give a wrap-content list.
                        if (lstLeaveSearchFollower.Count > 2)
                        {
                            var layoutParam = (RelativeLayout.LayoutParams)lstLeaveFollowers.LayoutParameters;
                            layoutParam.Height = Utils.DpToPixels(170);
                            lstLeaveFollowers.LayoutParameters = layoutParam;
                        }
                        else
                        {
                            var layoutParam = (RelativeLayout.LayoutParams)lstLeaveFollowers.LayoutParameters;
                            layoutParam.Height = ViewGroup.LayoutParams.WrapContent;
                            lstLeaveFollowers.LayoutParameters = layoutParam;
                        }
                        lstLeaveFollowers.Visibility = ViewStates.Visible;
                        BindSearchData(lstLeaveSearchFollower);
                    }
                    else
                    {
                        lstLeaveFollowers.Visibility = ViewStates.Gone;
                    }
                }
            }
            catch (Exception ex)
            {
                // Hiding the loader here keeps it from staying on screen after a failed search.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Passes the results in search mode with a true flag, together with the current follower
        /// list. If a search binds before any follower list has, this creates the adapter in search
        /// mode.
        /// </summary>
        private void BindSearchData(List<UserSearchModel> lstLeaveSearchFollower)
        {
            try
            {
                if (leaveDetailsFollowerDialogAdapter == null)
                {
                    leaveDetailsFollowerDialogAdapter = new LeaveDetailsFollowerDialogAdapter(Activity,
                                                                                              lstLeaveSearchFollower,
                                                                                              true,
                                                                                              this, _leaveId,
                                                                                              _lstLeaveAddFollower);
                    lstLeaveFollowers.Adapter = leaveDetailsFollowerDialogAdapter;
                }
                else
                {
                    leaveDetailsFollowerDialogAdapter.UpdateItemSearch(lstLeaveSearchFollower,
                                                                       true,
                                                                       this, _leaveId,
                                                                       _lstLeaveAddFollower);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Always makes the list visible and uses the same height rule as the search results: more
        /// than two entries get 170 dp, otherwise the list wraps. A null list throws on Count, and
        /// the exception is logged by the catch.
        /// </summary>
        private void BindData(List<LeaveFollowerModel> _lstLeaveUpdatedFollower)
        {
            try
            {
                lstLeaveFollowers.Visibility = ViewStates.Visible;
                if (_lstLeaveUpdatedFollower.Count > 2)
                {
                    var layoutParam = (RelativeLayout.LayoutParams)lstLeaveFollowers.LayoutParameters;
                    layoutParam.Height = Utils.DpToPixels(170);
                    lstLeaveFollowers.LayoutParameters = layoutParam;
                }
                else
                {
                    var layoutParam = (RelativeLayout.LayoutParams)lstLeaveFollowers.LayoutParameters;
                    layoutParam.Height = ViewGroup.LayoutParams.WrapContent;
                    lstLeaveFollowers.LayoutParameters = layoutParam;
                }
                if (leaveDetailsFollowerDialogAdapter == null)
                {
                    leaveDetailsFollowerDialogAdapter = new LeaveDetailsFollowerDialogAdapter(Activity,
                                                                                              _lstLeaveUpdatedFollower,
                                                                                              false,
                                                                                              this, _leaveId);
                    lstLeaveFollowers.Adapter = leaveDetailsFollowerDialogAdapter;
                }
                else
                {
                    leaveDetailsFollowerDialogAdapter.UpdateItem(_lstLeaveUpdatedFollower, false,
                                                                 this, _leaveId);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Appends a selected entry built from the search model's Name and Id, with no Email and no
        /// server call, unlike TxtDone_Click. There is no duplicate check, so adding the same user
        /// twice creates two entries, and DeleteFollower removes both.
        /// </summary>
        public void AddFollower(UserSearchModel addLeaveFollower)
        {
            try
            {
                _lstLeaveAddFollower.Add(new LeaveFollowerModel
                {
                    Name = addLeaveFollower.Name,
                    UserId = addLeaveFollower.Id,
                    IsSelected = true
                });
                txtAddFollowers.Text = Resources.GetString(Resource.String.title_follower);
                txtSave.Visibility = ViewStates.Visible;
                imgSearchCancel.Visibility = ViewStates.Gone;
                // Clearing the search raises EdtSearch_TextChanged, which rebinds the list before
                // the BindData call below binds it again.
                edtSearch.Text = string.Empty;
                BindData(_lstLeaveAddFollower);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Clears the search, hides the keyboard and rebinds the unchanged working list, which
        /// returns the adapter to follower mode.
        /// </summary>
        public void RefreshData()
        {
            try
            {
                edtSearch.Text = string.Empty;
                Utils.HideKeyboard(edtSearch);
                BindData(_lstLeaveAddFollower);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// RemoveAll deletes every entry with a matching UserId. An Id that is not in the list
        /// removes nothing and raises no error.
        /// </summary>
        public void DeleteFollower(UserSearchModel removeLeaveFollower)
        {
            try
            {
                // Entries carry the user's Id in UserId, so they are matched on it. The list is
                // not rebound afterwards.
                _lstLeaveAddFollower.RemoveAll(f => f.UserId == removeLeaveFollower.Id);
            }
            catch(Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
