/*
 * Shows a dialog for viewing and changing the followers of one task. The fragment's arguments
 * carry a serialized follower list and the task id; OnCreateView reads them, points the view model
 * at the task and binds the list. Typing in the search box queries users through the view model
 * and shows the results through the same adapter in search mode. The add panel creates a user from
 * a name and email and follows the task with it. The adapter is handed the fragment itself, and
 * public AddFollower, DeleteFollower and RefreshData change the shared follower list from outside.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Models;
using System.Collections.Generic;
using Android.Graphics;
using GarteVel.ViewModels;
using Android.Graphics.Drawables;
using Android.Support.Design.Widget;

namespace GarteVel.Droid.Fragments
{
    /// <summary>
    /// Holds two modes in one layout, a follower list with a search bar and an add panel with name
    /// and email fields, and switches between them only by toggling view visibility and the main
    /// layout's height.
    /// </summary>
    public class FollowerDialogFragment : DialogFragment
    {
        private TextView txtSave;
        private TextView txtCancel;
        private TextView txtAddFollowers;
        private TextView txtDone;
        private EditText edtSearch;
        private ListView lstTaskFollowers;
        private RelativeLayout rltSearch;
        private RelativeLayout rltAdd;
        private RelativeLayout rltList;
        private RelativeLayout rltLoader;
        private LinearLayout lnrMain;
        private List<TasksFollowerModel> _lstTaskFollower;
        /// <summary>
        /// The empty list created here is replaced in OnCreateView by the deserialized list itself,
        /// so from then on both fields name one list and every add or remove changes what
        /// _lstTaskFollower sees too.
        /// </summary>
        private List<TasksFollowerModel> _lstTaskAddFollower =new List<TasksFollowerModel>();
        private FollowerDialogAdapter followerDialogAdapter;
        private TextInputEditText edtEmail;
        private TextInputEditText edtName;
        private ImageView imgSearchCancel;
        /// <summary>
        /// Holds the latest search results, and is set only when the search text still matches the
        /// field after the call returns.
        /// </summary>
        private List<UserSearchModel> _lstTaskSearchFollower;
        /// <summary>
        /// Read from the "TaskId" argument and copied into the view model's RefId; Bundle.GetInt
        /// gives 0 when the key is absent.
        /// </summary>
        private int _followerId;
        /// <summary>
        /// Invoked from OnDestroyView, so the caller must assign it before the dialog closes to get
        /// notified.
        /// </summary>
        public Action ReloadData;
        /// <summary>
        /// Replaced with a new instance in OnCreateView, so any view model assigned before the view
        /// is created is overwritten.
        /// </summary>
        public TaskDetailViewModel _taskDetailViewModel;
        private TextInputLayout textInputEmail;
        private TextInputLayout textInputName;

        /// <summary>
        /// Attaching the bundle as Arguments lets Android re-create the fragment with the same
        /// data; OnCreateView expects a "TaskFollower" string for Deserialize and an int "TaskId".
        /// </summary>
        public static FollowerDialogFragment NewInstace(Bundle bundle)
        {
            FollowerDialogFragment followerDialogFragment = new FollowerDialogFragment();
            followerDialogFragment.Arguments = bundle;
            return followerDialogFragment;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Runs after base.OnStart, when the dialog window exists: full screen width, height
            // fitted to the content.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable back = new ColorDrawable(Color.Transparent);
            // Wraps a transparent background in an inset of 20 pixels on every side, leaving a
            // transparent margin around the dialog.
            InsetDrawable inset = new InsetDrawable(back, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated outside the try so that a view is returned even if any setup step below
            // throws.
            View view = inflater.Inflate(Resource.Layout.dialog_follower, container, false);
            try
            {
                txtAddFollowers = view.FindViewById<TextView>(Resource.Id.txtAddFollowers);
                txtSave = view.FindViewById<TextView>(Resource.Id.txtSave);
                lstTaskFollowers = view.FindViewById<ListView>(Resource.Id.lstTaskFollowers);
                rltAdd = view.FindViewById<RelativeLayout>(Resource.Id.rltAdd);
                rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                ImageView imgClose = view.FindViewById<ImageView>(Resource.Id.imgClose);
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
                ProgressBar loader = view.FindViewById<ProgressBar>(Resource.Id.loader);
                // Tints the loading spinner with the navigation color using Multiply blending.
                loader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                TextView txtAssignTo = view.FindViewById<TextView>(Resource.Id.txtAssignTo);
                TextView txtRequired = view.FindViewById<TextView>(Resource.Id.txtRequired);
                // Requesting a window feature only works before the dialog's content view is set,
                // which DialogFragment does after OnCreateView returns.
                Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                ImageView imgSearch = view.FindViewById<ImageView>(Resource.Id.imgSearch);
                imgSearch.SetColorFilter(Utils.TopNavBackgroundColor);
                txtAddFollowers.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);
                txtSave.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtEmail.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtName.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtCancel.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtDone.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtAssignTo.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtSave.SetTextColor(Utils.TopNavBackgroundColor);
                txtAssignTo.SetTextColor(Utils.TopNavBackgroundColor);
                txtRequired.SetTextColor(Utils.TopNavBackgroundColor);
                txtCancel.SetTextColor(Utils.TopNavBackgroundColor);
                edtName.SetTextColor(Utils.TopNavBackgroundColor);
                edtEmail.SetTextColor(Utils.TopNavBackgroundColor);
                // Done starts dimmed; the name and email text handlers show it at full color only
                // when both fields hold text.
                txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                // Every creation of the view makes a fresh view model, and RefId set below ties
                // searches and follow calls to this task.
                _taskDetailViewModel = new TaskDetailViewModel();
                txtAssignTo.Text = Resources.GetString(Resource.String.text_assign_to);
                txtSave.Text = Resources.GetString(Resource.String.text_save);
                // Without arguments the follower list stays null and the task id stays 0.
                if (Arguments != null)
                {
                    _lstTaskFollower = Arguments.GetString("TaskFollower").Deserialize<List<TasksFollowerModel>>();
                    _followerId = Arguments.GetInt("TaskId");
                }
                _taskDetailViewModel.RefId = _followerId;
                // Reference assignment, not a copy: later Add and RemoveAll calls change the
                // deserialized list.
                _lstTaskAddFollower = _lstTaskFollower;
                // The first bind builds the adapter in list mode with the task's current
                // followers.
                BindData(_lstTaskFollower);
                return view;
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
                // Handlers are added here and removed in OnPause in the same pairs, so each resume
                // leaves one subscription per event; without the removals a pause and resume would
                // make every handler run twice.
                rltAdd.Click += RltAdd_Click;
                txtCancel.Click += TxtCancel_Click;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                edtSearch.TextChanged += EdtSearch_TextChanged;
                edtName.TextChanged += EdtName_TextChanged;
                edtEmail.TextChanged += EdtEmail_TextChanged;
                txtDone.Click += TxtDone_Click;
                txtSave.Click += TxtSave_Click;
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
                rltAdd.Click -= RltAdd_Click;
                txtCancel.Click -= TxtCancel_Click;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                edtName.TextChanged -= EdtName_TextChanged;
                edtEmail.TextChanged -= EdtEmail_TextChanged;
                txtDone.Click -= TxtDone_Click;
                txtSave.Click -= TxtSave_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Done is shown at full color only when both fields have text. The field being edited is
        /// tested untrimmed and the other one trimmed, so with email "a@b" and a name of two spaces
        /// Done stays dimmed. The color is visual only; TxtDone_Click tests its own condition.
        /// </summary>
        private void EdtEmail_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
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
        /// Mirrors the email handler with the roles swapped: full color needs non-empty name text
        /// and a non-blank trimmed email.
        /// </summary>
        private void EdtName_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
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

        public override void OnDestroyView()
        {
            try
            {
                base.OnDestroyView();
                // Runs after the base teardown whenever the view is destroyed, whether through
                // Save or any other way of closing, so the caller can reload the task.
                ReloadData?.Invoke();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Switches to the add panel: hides Save, search and list, shows the name and email fields
        /// and Done, and carries the current search text into the name field so a search with no
        /// match can become a new user.
        /// </summary>
        private void RltAdd_Click(object sender, EventArgs e)
        {
            try
            {
                txtAddFollowers.Text = Resources.GetString(Resource.String.add_follower);
                txtSave.Visibility = ViewStates.Gone;
                txtCancel.Visibility = ViewStates.Visible;
                rltSearch.Visibility = ViewStates.Gone;
                rltList.Visibility = ViewStates.Gone;
                textInputEmail.Visibility = ViewStates.Visible;
                edtEmail.Visibility = ViewStates.Visible;
                textInputName.Visibility = ViewStates.Visible;
                edtName.Text = edtSearch.Text;
                edtName.Visibility = ViewStates.Visible;
                txtDone.Visibility = ViewStates.Visible;
                // The cast requires lnrMain's parent to be a FrameLayout; otherwise the
                // InvalidCastException is caught and logged and the height stays as it was. Wrap
                // content here replaces the fixed height set by ShowFollowerView.
                FrameLayout.LayoutParams layoutParams = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                layoutParams.Height = ViewGroup.LayoutParams.WrapContent;
                lnrMain.LayoutParameters = layoutParams;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Works in two steps: with text in the box the first tap clears it, which fires
        /// EdtSearch_TextChanged and rebinds the follower list; with the box already empty a tap
        /// hides the keyboard and the icon.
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
        /// Leaves the add panel without creating anyone. ShowFollowerView also clears the name and
        /// email fields; Save is then shown only if the search box is empty.
        /// </summary>
        private void TxtCancel_Click(object sender, EventArgs e)
        {
            try
            {
                ShowFollowerView();
                txtSave.Visibility = (string.IsNullOrEmpty(edtSearch.Text) ? ViewStates.Visible : ViewStates.Gone);
                rltSearch.Visibility = ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// An async void handler, so each keystroke runs on its own and its exceptions land in the
        /// catch below. Non-empty text switches the title to the add label and searches; empty text
        /// restores the followers title and rebinds the saved list.
        /// </summary>
        private async void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.add);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Visible;
                    // Each keystroke starts a new search without cancelling the previous one;
                    // results whose text no longer matches the field are discarded.
                    await SearchLoadApi(e.Text.ToString());
                }
                else
                {
                    // Clearing the search returns to the list mode with _lstTaskAddFollower, which
                    // includes followers added during this dialog.
                    txtAddFollowers.Text = Resources.GetString(Resource.String.text_followers);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    BindData(_lstTaskAddFollower);
                }
                if (string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.text_followers);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    BindData(_lstTaskAddFollower);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Needs only a non-empty email; the name may be empty. Two calls in order: create or find
        /// the user by name and email, then follow the task with the returned Id. Only when both
        /// succeed is a selected entry appended, the search cleared, the list rebound and the list
        /// mode restored; a null user or a false follow result leaves the add panel open with its
        /// input.
        /// </summary>
        private async void TxtDone_Click(object sender, EventArgs e)
        {
            try
            {
                if(!string.IsNullOrEmpty(edtEmail.Text))
                {
                    UserSearchModel result = await _taskDetailViewModel.CreateFollowerBySearchAsync(edtName.Text, edtEmail.Text);

                    if (result != null)
                    {
                        UserSearchModel resultmodel = result;
                        bool isResult = await _taskDetailViewModel.FollowTaskAsync(resultmodel.Id);
                        if (isResult)
                        {
                            // This entry has Email filled in, unlike the entries AddFollower
                            // appends.
                            _lstTaskAddFollower.Add(new TasksFollowerModel()
                            {
                                UserId = resultmodel.Id,
                                Name = resultmodel.Name,
                                Email = resultmodel.Email,
                                IsSelected = true
                            });
                            edtSearch.Text = string.Empty;
                            imgSearchCancel.Visibility = ViewStates.Gone;
                            BindData(_lstTaskAddFollower);
                            ShowFollowerView();
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Dismisses the shared loading indicator so a failed call does not leave it on
                // screen.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Save makes no call of its own; changes are sent as they happen, and closing the dialog
        /// triggers ReloadData through OnDestroyView.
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
        /// Restores list mode and empties the name and email fields so the next add panel starts
        /// blank, apart from the search text RltAdd_Click copies in. The main layout gets a fixed
        /// 300dp height again.
        /// </summary>
        private void ShowFollowerView()
        {
            try
            {
                txtAddFollowers.Text = Resources.GetString(Resource.String.text_followers);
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
                FrameLayout.LayoutParams layoutParams = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                layoutParams.Height = Utils.DpToPixels(300);
                lnrMain.LayoutParameters = layoutParams;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Shows the loader around the call, then drops any answer whose text no longer matches the
        /// field: if "jo" returns after the field reads "joh", its results are ignored. A null
        /// result leaves the list untouched, an empty one hides the list, and more than two results
        /// cap the list at 170dp, otherwise it wraps its rows.
        /// </summary>
        private async System.Threading.Tasks.Task SearchLoadApi(string searchtext)
        {
            try
            {
                rltLoader.Visibility = ViewStates.Visible;
                List<UserSearchModel> lstTaskSearchFollower = await _taskDetailViewModel.GetUserSearchAsync(searchtext);
                // The loader is hidden before the stale check, so a discarded response also hides
                // it.
                rltLoader.Visibility = ViewStates.Gone;
                if (searchtext != edtSearch.Text)
                {
                    return;
                }
                if (lstTaskSearchFollower != null)
                {
                    _lstTaskSearchFollower = lstTaskSearchFollower;
                    if (_lstTaskSearchFollower.Count > 0)
                    {
                        if (_lstTaskSearchFollower.Count > 2)
                        {
                            RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)lstTaskFollowers.LayoutParameters;
                            layoutParams.Height = Utils.DpToPixels(170);
                            lstTaskFollowers.LayoutParameters = layoutParams;
                        }
                        else
                        {
                            RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)lstTaskFollowers.LayoutParameters;
                            layoutParams.Height = ViewGroup.LayoutParams.WrapContent;
                            lstTaskFollowers.LayoutParameters = layoutParams;

                        }
                        lstTaskFollowers.Visibility = ViewStates.Visible;
                        BindSearchData( _lstTaskSearchFollower);
                    }
                    else
                    {
                        lstTaskFollowers.Visibility = ViewStates.Gone;
                    }
                }

            }
            catch (Exception ex)
            {
                // Hides the loader on failure as well, so it is not left spinning.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Reuses one adapter for both modes: the first bind creates it, later binds pass the new
        /// rows and the search flag true, with the fragment, task id and current follower list.
        /// </summary>
        private void BindSearchData(List<UserSearchModel> lstTaskSearchFollower)
        {
            try
            {
                if (followerDialogAdapter == null)
                {
                    followerDialogAdapter = new FollowerDialogAdapter(Activity, lstTaskSearchFollower, true, this, _followerId,_lstTaskAddFollower);
                    lstTaskFollowers.Adapter = followerDialogAdapter;
                }
                else
                {
                    followerDialogAdapter.UpdateItemSearch(lstTaskSearchFollower, true, this, _followerId, _lstTaskAddFollower);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// List mode: same height rule as search results, so 2 followers wrap their rows while 5
        /// followers get a 170dp list that scrolls. The list is made visible first because an empty
        /// search may have hidden it.
        /// </summary>
        private void BindData(List<TasksFollowerModel> lstTaskUpdatedFollower)
        {
            try
            {
                lstTaskFollowers.Visibility = ViewStates.Visible;
                if (lstTaskUpdatedFollower.Count > 2)
                {
                    RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)lstTaskFollowers.LayoutParameters;
                    layoutParams.Height = Utils.DpToPixels(170);
                    lstTaskFollowers.LayoutParameters = layoutParams;
                }
                else
                {
                    RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)lstTaskFollowers.LayoutParameters;
                    layoutParams.Height = ViewGroup.LayoutParams.WrapContent;
                    lstTaskFollowers.LayoutParameters = layoutParams;
                }
                if (followerDialogAdapter == null)
                {
                    // In list mode the adapter is built without the follower list argument and the
                    // flag is false.
                    followerDialogAdapter = new FollowerDialogAdapter(Activity, lstTaskUpdatedFollower, false, this, _followerId);
                    lstTaskFollowers.Adapter = followerDialogAdapter;
                }
                else
                {
                    followerDialogAdapter.UpdateItem(lstTaskUpdatedFollower, false, this, _followerId);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Appends a selected entry built from the user's name and id, then returns to list mode.
        /// No check is made for an entry with the same UserId, so adding one user twice lists them
        /// twice.
        /// </summary>
        public void AddFollower(UserSearchModel addTaskFollower)
        {
            try
            {
                _lstTaskAddFollower.Add(new TasksFollowerModel()
                {
                    Name = addTaskFollower.Name,
                    UserId = addTaskFollower.Id,
                    IsSelected = true,
                });
                txtAddFollowers.Text = Resources.GetString(Resource.String.text_followers);
                txtSave.Visibility = ViewStates.Visible;
                imgSearchCancel.Visibility = ViewStates.Gone;
                // Clearing the text fires EdtSearch_TextChanged, which rebinds the list too before
                // the explicit BindData below.
                edtSearch.Text = string.Empty;
                BindData(_lstTaskAddFollower);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns to the list without a search: clearing the text fires the search handler, the
        /// keyboard is hidden, and the current follower list is bound again.
        /// </summary>
        public void RefreshData()
        {
            try
            {
                edtSearch.Text = string.Empty;
                Utils.HideKeyboard(edtSearch);
                BindData(_lstTaskAddFollower);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Removes every entry with a matching id, so duplicates go together; with no match the
        /// list is unchanged.
        /// </summary>
        public void DeleteFollower(UserSearchModel removeTaskFollower)
        {
            try
            {
                // Entries carry the user's Id in UserId, so they are matched on it.
                _lstTaskAddFollower.RemoveAll(f => f.UserId == removeTaskFollower.Id);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
