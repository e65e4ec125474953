/*
 * Shows a meeting's followers in a dialog that switches between three modes inside one layout: the
 * follower list, a user search, and a name-and-email form for adding someone new. The follower
 * list arrives serialized in the fragment's arguments and is held in _lstMeetingAddFollower, which
 * the search, add and delete paths change and BindData redraws. Handlers are attached in OnResume
 * and detached in OnPause. Server calls go through the view model of the hosting
 * MeetingDetailsActivity, and tearing down the view invokes ReloadData so the host can refresh.
 */
using Android.OS;
using V4App = Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using GarteVel.Models;
using System.Collections.Generic;
using GarteVel.Droid.Activity.Meeting;
using GarteVel.Droid.Adapter.Meeting;
using Android.Graphics;
using Android.Text;
using Android.Graphics.Drawables;
using System;
using System.Threading.Tasks;

namespace GarteVel.Droid.Fragments.Meeting
{
    public class MeetingFollowerDialogFragment : V4App.DialogFragment
    {
        TextView txtSave;
        TextView txtCancel;
        TextView txtAddFollowers;
        TextView txtDone;
        EditText edtSearch;
        ListView lstMeetingFollowers;
        RelativeLayout rltAdd;
        RelativeLayout rltList;
        RelativeLayout rltLoader;
        RelativeLayout rltSearch;
        /// <summary>
        /// Deserialized from the "MeetingFollower" argument; after OnCreateView it is the same list
        /// object as _lstMeetingAddFollower, so a change made through either field is seen through
        /// both.
        /// </summary>
        List<InvoiceFollowerModel> _lstMeetingFollower;
        TextInputEditText edtEmail;
        TextInputEditText edtName;
        List<UserSearchModel> _lstMeetingSearchFollower;
        LinearLayout lnrMain;
        ImageView imgSearchCancel;
        /// <summary>
        /// Read from the "TaskId" argument and passed to the adapter on every bind; it stays 0 when
        /// no arguments were supplied.
        /// </summary>
        int _meetingId;
        /// <summary>
        /// Invoked from OnDestroyView, so the host hears when the dialog closes by any path, Save
        /// or otherwise; it may be left null.
        /// </summary>
        public Action ReloadData;
        /// <summary>
        /// The working follower list shown in list mode. OnCreateView replaces this initial empty
        /// list with the argument list; AddFollower and TxtDone_Click append to it and
        /// DeleteFollower removes from it.
        /// </summary>
        List<InvoiceFollowerModel> _lstMeetingAddFollower = new List<InvoiceFollowerModel>();
        /// <summary>
        /// One adapter serves both list mode and search mode: the first bind creates it, and later
        /// binds only swap its data and mode flag.
        /// </summary>
        MeetingFollowerDialogAdapter meetingFollowerDialogAdapter;
        TextInputLayout textInputEmail;
        TextInputLayout textInputName;

        /// <summary>
        /// Builds the dialog around its arguments bundle, which OnCreateView reads for
        /// "MeetingFollower" and "TaskId".
        /// </summary>
        public static MeetingFollowerDialogFragment NewInstace(Bundle bundle)
        {
            return new MeetingFollowerDialogFragment() { Arguments = bundle };
        }

        public override void OnStart()
        {
            base.OnStart();
            // A transparent background inset by 20 pixels on each side leaves a margin around the
            // content, while the window spans the full width and only the height of its content.
            ColorDrawable mDrawable = new ColorDrawable(Color.Transparent);
            var inset = new InsetDrawable(mDrawable, 20);
            this.Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            this.Dialog.Window.SetBackgroundDrawable(inset);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.row_meeting_follower_dialog, container, false);
            try
            {
                rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                txtAddFollowers = view.FindViewById<TextView>(Resource.Id.txtAddFollowers);
                txtSave = view.FindViewById<TextView>(Resource.Id.txtSave);
                lstMeetingFollowers = view.FindViewById<ListView>(Resource.Id.lstMeetingFollowers);
                rltAdd = view.FindViewById<RelativeLayout>(Resource.Id.rltAdd);
                textInputEmail = view.FindViewById<TextInputLayout>(Resource.Id.textInputEmail);
                edtEmail = view.FindViewById<TextInputEditText>(Resource.Id.edtEmail);
                textInputName = view.FindViewById<TextInputLayout>(Resource.Id.textInputName);
                edtName = view.FindViewById<TextInputEditText>(Resource.Id.edtName);
                edtName = view.FindViewById<TextInputEditText>(Resource.Id.edtName);
                txtCancel = view.FindViewById<TextView>(Resource.Id.txtCancel);
                rltList = view.FindViewById<RelativeLayout>(Resource.Id.rltList);
                ImageView imgSearch = view.FindViewById<ImageView>(Resource.Id.imgSearch);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                txtDone = view.FindViewById<TextView>(Resource.Id.txtDone);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);

                TextView txtResult = view.FindViewById<TextView>(Resource.Id.txtResult);
                TextView txtEmployee = view.FindViewById<TextView>(Resource.Id.txtEmployee);

                // A window feature has to be requested before the dialog gets its content view,
                // which DialogFragment sets after this method returns.
                Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

                ProgressBar loadingIndicator = view.FindViewById<ProgressBar>(Resource.Id.loadingIndicator);
                loadingIndicator.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                ImageView imgAdd = view.FindViewById<ImageView>(Resource.Id.imgAdd);
                imgAdd.SetColorFilter(Utils.TopNavBackgroundColor);

                txtAddFollowers.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);
                txtSave.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtEmail.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtName.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtCancel.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtDone.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtResult.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);

                txtSave.SetTextColor(Utils.TopNavBackgroundColor);
                txtResult.SetTextColor(Utils.TopNavBackgroundColor);
                txtEmployee.SetTextColor(Utils.TopNavBackgroundColor);
                txtCancel.SetTextColor(Utils.TopNavBackgroundColor);
                edtName.SetTextColor(Utils.TopNavBackgroundColor);
                edtEmail.SetTextColor(Utils.TopNavBackgroundColor);
                // Done starts dimmed (alpha 80) because both form fields are empty; the name and
                // email handlers switch it to full color once both hold text.
                txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));

                txtResult.Text = Resources.GetString(Resource.String.txtSearchResult);
                txtSave.Text = Resources.GetString(Resource.String.save_text);

                if (Arguments != null)
                {
                    _lstMeetingFollower = Arguments?.GetString("MeetingFollower").Deserialize<List<InvoiceFollowerModel>>();
                    _meetingId = Arguments.GetInt("TaskId");
                }

                // Both fields now refer to the same list object, so followers added or removed
                // through _lstMeetingAddFollower also change _lstMeetingFollower.
                _lstMeetingAddFollower = _lstMeetingFollower;
                BindData(_lstMeetingFollower);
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
                // The same set of handlers is detached in OnPause, so a pause followed by a resume
                // never leaves a handler subscribed twice.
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

        public override void OnDestroyView()
        {
            try
            {
                base.OnDestroyView();
                // Runs whenever the view is torn down, including after TxtSave_Click dismisses the
                // dialog, so the host reloads from its own data rather than receiving a result
                // from here.
                ReloadData?.Invoke();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Colors Done at full strength only when both fields hold text. The new email text is
        /// tested as typed while the name is trimmed, so a name of only spaces keeps Done dimmed.
        /// The color is only a cue: TxtDone_Click checks just the email.
        /// </summary>
        private void EdtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    if (!string.IsNullOrEmpty(edtName.Text.Trim()))
                        txtDone.SetTextColor(Utils.TopNavBackgroundColor);
                    else
                        txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));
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
        /// Mirror of EdtEmail_TextChanged with the roles swapped: the new name is tested as typed
        /// and the email is trimmed. Example: typing "Ann" while the email already holds text turns
        /// Done to full color; clearing either field dims it again.
        /// </summary>
        private void EdtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    if (!string.IsNullOrEmpty(edtEmail.Text.Trim()))
                        txtDone.SetTextColor(Utils.TopNavBackgroundColor);
                    else
                        txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));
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
        /// Switches to add-form mode: hides the search and the list, shows the name and email
        /// fields and Done, and swaps Save for Cancel.
        /// </summary>
        private void RltAdd_Click(object sender, EventArgs e)
        {
            try
            {
                txtAddFollowers.Text = Resources.GetString(Resource.String.txtAddFollower);
                txtSave.Visibility = ViewStates.Gone;
                txtCancel.Visibility = ViewStates.Visible;
                rltSearch.Visibility = ViewStates.Gone;
                rltList.Visibility = ViewStates.Gone;
                textInputEmail.Visibility = ViewStates.Visible;
                edtEmail.Visibility = ViewStates.Visible;

                textInputName.Visibility = ViewStates.Visible;
                // Carries the search text into the name field, so a person searched for and not
                // found can be added without retyping.
                edtName.Text = edtSearch.Text;
                edtName.Visibility = ViewStates.Visible;
                txtDone.Visibility = ViewStates.Visible;

                // The cast requires lnrMain to sit in a FrameLayout; wrap content lets the shorter
                // form drop the 300 dp height that ShowFollowerView sets for list mode.
                var layoutParams = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                layoutParams.Height = ViewGroup.LayoutParams.WrapContent;
                lnrMain.LayoutParameters = layoutParams;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Works as two taps. Clearing the text raises EdtSearch_TextChanged at once, which hides
        /// this icon and rebinds the follower list, and the next line shows the icon again; a
        /// second tap on the now-empty box hides the keyboard and the icon.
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

        private void TxtCancel_Click(object sender, EventArgs e)
        {
            try
            {
                ShowFollowerView();
                // ShowFollowerView always shows Save; this hides it again while the search box
                // still holds text.
                txtSave.Visibility = string.IsNullOrEmpty(edtSearch.Text) ? ViewStates.Visible : ViewStates.Gone;
                rltSearch.Visibility = ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.txtSearchFollower);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Visible;

                    // This handler is async void, so a slower reply to an earlier keystroke can
                    // finish after a later one; SearchLoadApi drops a reply whose text no longer
                    // matches the search box.
                    await SearchLoadApi(e.Text.ToString());
                }
                else
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.txtAddFollowers);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    // An empty box returns to list mode by rebinding the working list, which also
                    // happens whenever other code clears edtSearch.
                    BindData(_lstMeetingAddFollower);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Save only closes the dialog and sends nothing itself; TxtDone_Click makes its own server
        /// calls, and dismissing leads to OnDestroyView, which invokes ReloadData.
        /// </summary>
        private void TxtSave_Click(object sender, EventArgs e)
        {
            try
            {
                this.Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns to list mode, reversing RltAdd_Click; it runs after Cancel and after a
        /// successful add.
        /// </summary>
        private void ShowFollowerView()
        {
            try
            {
                txtAddFollowers.Text = Resources.GetString(Resource.String.txtAddFollowers);
                txtSave.Visibility = ViewStates.Visible;
                txtCancel.Visibility = ViewStates.Gone;
                rltSearch.Visibility = ViewStates.Visible;
                rltList.Visibility = ViewStates.Visible;
                textInputEmail.Visibility = ViewStates.Gone;
                edtEmail.Visibility = ViewStates.Gone;

                textInputName.Visibility = ViewStates.Gone;
                edtName.Visibility = ViewStates.Gone;
                txtDone.Visibility = ViewStates.Gone;

                // Clearing the fields raises their TextChanged handlers, which dim Done for the
                // next time the form opens.
                edtName.Text = string.Empty;
                edtEmail.Text = string.Empty;

                var layoutParams = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                // List mode gets a fixed 300 dp panel; the add form switches it back to wrap
                // content.
                layoutParams.Height = Utils.DpToPixels(300);
                lnrMain.LayoutParameters = layoutParams;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Adds a new person as follower in two server steps: CreateFollowerBySearchAsync with the
        /// typed name and email returns a user, then FollowMeetingAsync follows the meeting with
        /// that user's Id. Only the email is required; with it empty the tap does nothing. If
        /// either step returns null or false, the form stays open with its text kept.
        /// </summary>
        private async void TxtDone_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(edtEmail.Text))
                {
                    // The host must be a MeetingDetailsActivity; with any other host the as-cast
                    // yields null and the call throws into the catch below.
                    UserSearchModel userSearchModel = await (Activity as MeetingDetailsActivity)._viewModel.CreateFollowerBySearchAsync(edtName.Text, edtEmail.Text);
                    if (userSearchModel != null)
                    {
                        UserSearchModel resultmodel = userSearchModel;
                        var follow = await (Activity as MeetingDetailsActivity)._viewModel.FollowMeetingAsync(resultmodel.Id);
                        if (follow)
                        {
                            // The entry is added locally, marked selected and with the email from
                            // the server result, so the list shows the new follower without a
                            // reload.
                            _lstMeetingAddFollower.Add(new InvoiceFollowerModel { UserId = resultmodel.Id, Name = resultmodel.Name, Email = resultmodel.Email, IsSelected = true });
                            // Clearing the search fires EdtSearch_TextChanged, which rebinds once;
                            // the explicit BindData below rebinds again with the same list.
                            edtSearch.Text = string.Empty;
                            imgSearchCancel.Visibility = ViewStates.Gone;
                            BindData(_lstMeetingAddFollower);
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
        /// Runs one user search for the given text, showing the loader during the request and
        /// showing any results in search mode.
        /// </summary>
        private async Task SearchLoadApi(string searchtext)
        {
            try
            {
                rltLoader.Visibility = ViewStates.Visible;
                var resultModel = await (Activity as MeetingDetailsActivity)._viewModel.GetUserSearchAsync(searchtext);
                rltLoader.Visibility = ViewStates.Gone;
                // Example: with "ann" now in the box, a late reply for "an" fails this check and
                // is discarded, leaving the newer results in place.
                if (searchtext != edtSearch.Text)
                    return;
                // A null result changes nothing, so the list keeps whatever it showed before.
                if (resultModel != null)
                {
                    _lstMeetingSearchFollower = resultModel;
                    if (_lstMeetingSearchFollower.Count > 0)
                    {
                        var layoutParams = (RelativeLayout.LayoutParams)lstMeetingFollowers.LayoutParameters;
                        // More than two results cap the list at 170 dp so it scrolls; two or fewer
                        // wrap their content. Example: three users give a 170 dp list, two give a
                        // list just tall enough for both rows.
                        if (_lstMeetingSearchFollower.Count > 2)
                        {
                            layoutParams.Height = Utils.DpToPixels(170);
                        }
                        else
                        {
                            layoutParams.Height = ViewGroup.LayoutParams.WrapContent;
                        }

                        lstMeetingFollowers.LayoutParameters = layoutParams;
                        lstMeetingFollowers.Visibility = ViewStates.Visible;
                        BindSearchData(_lstMeetingSearchFollower);
                    }
                    else
                    {
                        // An empty result hides the list rather than showing it empty; the next
                        // bind makes it visible again.
                        lstMeetingFollowers.Visibility = ViewStates.Gone;
                    }
                }
            }
            catch (Exception e)
            {
                rltLoader.Visibility = ViewStates.Gone;
                e.LogException();
            }
        }

        /// <summary>
        /// Puts the adapter in search mode (flag true) and hands it the current follower list along
        /// with the results. The first call creates and attaches the adapter; later calls update it
        /// in place.
        /// </summary>
        private void BindSearchData(List<UserSearchModel> lstMeetingSearchFollower)
        {
            try
            {
                if (meetingFollowerDialogAdapter == null)
                {
                    meetingFollowerDialogAdapter = new MeetingFollowerDialogAdapter(Activity, lstMeetingSearchFollower, true, this, _meetingId, _lstMeetingAddFollower);
                    lstMeetingFollowers.Adapter = meetingFollowerDialogAdapter;
                }
                else
                {
                    meetingFollowerDialogAdapter.UpdateItemSearch(lstMeetingSearchFollower, true, this, _meetingId, _lstMeetingAddFollower);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Shows the working list in list mode (flag false), with the same height rule as
        /// SearchLoadApi: more than two entries cap it at 170 dp. It also makes visible a list
        /// hidden by an empty search.
        /// </summary>
        private void BindData(List<InvoiceFollowerModel> lstMeetingUpdatedFollower)
        {
            try
            {
                lstMeetingFollowers.Visibility = ViewStates.Visible;
                var layoutParams = (RelativeLayout.LayoutParams)lstMeetingFollowers.LayoutParameters;
                if(lstMeetingUpdatedFollower.Count > 2)
                {
                    layoutParams.Height = Utils.DpToPixels(170);
                }
                else
                {
                    layoutParams.Height = ViewGroup.LayoutParams.WrapContent;
                }
                lstMeetingFollowers.LayoutParameters = layoutParams;

                if (meetingFollowerDialogAdapter == null)
                {
                    // Created here only if no search has run yet; otherwise the existing
                    // search-mode adapter is switched back to list mode below.
                    meetingFollowerDialogAdapter = new MeetingFollowerDialogAdapter(Activity, lstMeetingUpdatedFollower, false, this, _meetingId);
                    lstMeetingFollowers.Adapter = meetingFollowerDialogAdapter;
                }
                else
                {
                    meetingFollowerDialogAdapter.UpdateItem(lstMeetingUpdatedFollower, false, this, _meetingId);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Adds a user found by search to the working list, marked selected, and returns to list
        /// mode. No server call is made here and entries are appended as given, so adding the same
        /// user twice gives two entries; this entry carries no email.
        /// </summary>
        public void AddFollower(UserSearchModel addMeetingFollower)
        {
            try
            {
                _lstMeetingAddFollower.Add(new InvoiceFollowerModel { Name = addMeetingFollower.Name, UserId = addMeetingFollower.Id , IsSelected = true});
                txtAddFollowers.Text = Resources.GetString(Resource.String.txtAddFollowers);
                txtSave.Visibility = ViewStates.Visible;
                imgSearchCancel.Visibility = ViewStates.Gone;
                // Clearing the search fires EdtSearch_TextChanged, which already rebinds; the
                // BindData call below repeats it.
                edtSearch.Text = string.Empty;
                BindData(_lstMeetingAddFollower);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Leaves search mode and redraws the working list. Like AddFollower and DeleteFollower it
        /// is public, and the adapter is given this fragment on every bind.
        /// </summary>
        public void RefreshData()
        {
            try
            {
                edtSearch.Text = string.Empty;
                Utils.HideKeyboard(edtSearch);
                BindData(_lstMeetingAddFollower);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// RemoveAll drops every entry for the user, so duplicates added by AddFollower go too. The
        /// list is not rebound here; the change shows on the next BindData, for example through
        /// RefreshData.
        /// </summary>
        public void DeleteFollower(UserSearchModel removeMeetingFollower)
        {
            try
            {
                // Entries carry the user's Id in UserId, so they are matched on it.
                _lstMeetingAddFollower.RemoveAll(f => f.UserId == removeMeetingFollower.Id);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
