/*
 * Shows a dialog for managing an opportunity's followers, in two modes: a searchable follower
 * list, and a form that creates a new follower from a name and email. OnCreateView reads the
 * current followers and the opportunity id from the arguments bundle and binds them to a single
 * adapter. That adapter is reused for both the follower list and the search results. OnResume and
 * OnPause attach and detach the UI handlers. Search text drives remote user lookups, and
 * AddFollower, DeleteFollower and RefreshData let other code change the shared follower list. When
 * the view is destroyed, the ReloadData callback runs so the caller can refresh its data.
 */
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using Android.Support.V4.App;
using GarteVel.Models;
using System.Collections.Generic;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Adapter.CRM;
using Android.Text;
using Android.Content;
using GarteVel.ViewModels;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Graphics.Drawables;
using Android.Graphics;

namespace GarteVel.Droid.Fragments.CRM
{
    public class OpportunityFollowerDialogFragment : Android.Support.V4.App.DialogFragment
    {
        TextView txtSave, txtCancel, txtAddFollowers, txtDone;

        EditText edtSearch;

        ListView lstOpportunityFollowers;

        ImageView imgSearchCancel;

        RelativeLayout rltSearch, rltAdd, rltList, rltLoader;

        TextInputEditText edtEmail, edtName;

        LinearLayout lnrMain;

        /// <summary>
        /// Created once by the first BindData or BindSearchData call, then refilled through
        /// UpdateItem or UpdateItemSearch, so the list view never gets a second adapter.
        /// </summary>
        OpportunityFollowerDialogAdapter opportunityFollowerDialogAdapter;

        /// <summary>
        /// Followers deserialized from the "OpportunityFollower" argument; OnCreateView makes
        /// _lstOpportunityAddFollower point at this same list.
        /// </summary>
        List<OpportunityFollowerModel> _lstOpportunityFollower;

        /// <summary>
        /// Working follower list that Done, AddFollower and DeleteFollower change; after
        /// OnCreateView it is the same instance as _lstOpportunityFollower, so the initial empty
        /// list is discarded.
        /// </summary>
        List<OpportunityFollowerModel> _lstOpportunityAddFollower = new List<OpportunityFollowerModel>();

        /// <summary>
        /// Most recent search result that was still current when it arrived.
        /// </summary>
        List<UserSearchModel> _lstOpportunitySearchFollower;

        /// <summary>
        /// Holds the "OpportunityId" argument. It is used as the view model's RefId and passed to
        /// the adapter.
        /// </summary>
        System.Int32 _opportunityFollowerId;

        /// <summary>
        /// Optional callback run from OnDestroyView, so it fires however the dialog closes, not
        /// only through Save.
        /// </summary>
        public System.Action ReloadData;

        public OpportunityDetailViewModel _opportunityDetailViewModel;

        TextInputLayout textInputEmail, textInputName;

        /// <summary>
        /// Builds the fragment with the bundle as Arguments; the bundle should carry
        /// "OpportunityFollower" (a serialized list string) and "OpportunityId" (an int), which
        /// OnCreateView reads.
        /// </summary>
        public static OpportunityFollowerDialogFragment NewInstace(Bundle bundle)
        {
            var fragment = new OpportunityFollowerDialogFragment { Arguments = bundle };

            return fragment;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Stretches the dialog to full width and lets its height follow the content. This runs
            // in OnStart because the dialog window is only laid out by then.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable colorDrawable = new ColorDrawable(Color.Transparent);
            // Wraps a transparent background in a 20-pixel inset, so the default dialog frame is
            // replaced by a margin around the layout's own background.
            InsetDrawable insetDrawable = new InsetDrawable(colorDrawable, 20);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View v = inflater.Inflate(Resource.Layout.OpportunityFollowerDialogLayout, container, false);

            // Every lookup below shares one catch; if any step throws, the exception is logged and
            // the view is still returned, possibly with some fields left unassigned.
            try
            {
                txtAddFollowers = v.FindViewById<TextView>(Resource.Id.txtAddFollowers);

                txtSave = v.FindViewById<TextView>(Resource.Id.txtSave);

                lstOpportunityFollowers = v.FindViewById<ListView>(Resource.Id.lstOpportunityFollowers);

                rltAdd = v.FindViewById<RelativeLayout>(Resource.Id.rltAdd);

                rltSearch = v.FindViewById<RelativeLayout>(Resource.Id.rltSearch);

                textInputEmail = v.FindViewById<TextInputLayout>(Resource.Id.textInputEmail);

                edtEmail = v.FindViewById<TextInputEditText>(Resource.Id.edtEmail);

                textInputName = v.FindViewById<TextInputLayout>(Resource.Id.textInputName);

                edtName = v.FindViewById<TextInputEditText>(Resource.Id.edtName);

                txtCancel = v.FindViewById<TextView>(Resource.Id.txtCancel);

                rltList = v.FindViewById<RelativeLayout>(Resource.Id.rltList);

                edtSearch = v.FindViewById<EditText>(Resource.Id.edtSearch);

                imgSearchCancel = v.FindViewById<ImageView>(Resource.Id.imgSearchCancel);

                txtDone = v.FindViewById<TextView>(Resource.Id.txtDone);

                rltLoader = v.FindViewById<RelativeLayout>(Resource.Id.rltLoader);

                lnrMain = v.FindViewById<LinearLayout>(Resource.Id.lnrMain);

                var txtCrm = v.FindViewById<TextView>(Resource.Id.txtCrm);

                var txtFollower = v.FindViewById<TextView>(Resource.Id.txtFollower);

                // A window feature has to be requested before the dialog gets its content view,
                // which DialogFragment does after OnCreateView returns, so this call works here.
                Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

                ProgressBar progressBar = v.FindViewById<ProgressBar>(Resource.Id.progressBar);
                // Multiply tints the spinner's existing drawable with the top navigation colour
                // instead of replacing its pixels.
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                var imgClose = v.FindViewById<ImageView>(Resource.Id.imgClose);
                imgClose.SetColorFilter(Utils.TopNavBackgroundColor);

                txtAddFollowers.SetTypeface(FontFactory.GetRobotoBold(Activity), Android.Graphics.TypefaceStyle.Normal);

                txtSave.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);

                edtEmail.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);

                edtName.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);

                txtCancel.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);

                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), Android.Graphics.TypefaceStyle.Normal);

                txtDone.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);

                txtCrm.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtCrm.Text = Resources.GetString(Resource.String.lbl_crm);

                // The Save action is labelled with the "next" string; tapping it only dismisses
                // the dialog.
                txtSave.Text = Resources.GetString(Resource.String.lbl_next);
                txtSave.SetTextColor(Utils.TopNavBackgroundColor);
                txtCrm.SetTextColor(Utils.TopNavBackgroundColor);
                txtFollower.SetTextColor(Utils.TopNavBackgroundColor);
                txtCancel.SetTextColor(Utils.TopNavBackgroundColor);
                edtName.SetTextColor(Utils.TopNavBackgroundColor);
                edtEmail.SetTextColor(Utils.TopNavBackgroundColor);
                // Done starts dimmed (alpha 80) because the name field is empty;
                // EdtName_TextChanged restores full colour once a name is typed.
                txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));

                if (Arguments != null)
                {
                    var OpportunityFollower = Arguments.GetString("OpportunityFollower");

                    // Deserialize is an extension on the argument string; its result becomes both
                    // the original and the working follower list.
                    _lstOpportunityFollower = OpportunityFollower.Deserialize<List<OpportunityFollowerModel>>();

                    _opportunityFollowerId = Arguments.GetInt("OpportunityId");

                }

                // The view model is keyed by the opportunity id, so search and create calls act on
                // this opportunity.
                _opportunityDetailViewModel = new OpportunityDetailViewModel { RefId = this._opportunityFollowerId };

                // This assigns a reference, not a copy, so followers added later also appear in
                // _lstOpportunityFollower.
                _lstOpportunityAddFollower = _lstOpportunityFollower;

                BindData(_lstOpportunityFollower);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return v;
        }

        /// <summary>
        /// Handlers are attached here and detached in OnPause, so each resume adds exactly one
        /// subscription and nothing fires while the fragment is paused.
        /// </summary>
        public override void OnResume()
        {
            try
            {
                base.OnResume();
                rltAdd.Click += RltAdd_Click;
                txtCancel.Click += TxtCancel_Click;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                edtSearch.TextChanged += EdtSearch_TextChanged;
                edtName.TextChanged += EdtName_TextChanged;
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
                txtDone.Click -= TxtDone_Click;
                txtSave.Click -= TxtSave_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// ReloadData runs after the base teardown, whenever the view is destroyed, including
        /// through Save, Cancel outside the form, or system dismissal.
        /// </summary>
        public override void OnDestroyView()
        {
            try
            {
                base.OnDestroyView();
                if (this.ReloadData != null)
                    this.ReloadData();

            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// Switches to the create-follower form: hides search and list, shows name and email, and
        /// copies the search text into the name field so a search that found nothing can be turned
        /// into a new follower.
        /// </summary>
        private void RltAdd_Click(object sender, EventArgs e)
        {
            try
            {
                txtAddFollowers.Text = Resources.GetString(Resource.String.lbl_add_follower);

                txtSave.Visibility = ViewStates.Gone;
                txtCancel.Visibility = ViewStates.Visible;
                rltSearch.Visibility = ViewStates.Gone;
                rltList.Visibility = ViewStates.Gone;

                textInputName.Visibility = ViewStates.Visible;

                edtEmail.Visibility = ViewStates.Visible;
                edtName.Text = edtSearch.Text;
                textInputEmail.Visibility = ViewStates.Visible;
                edtName.Visibility = ViewStates.Visible;
                txtDone.Visibility = ViewStates.Visible;
                // The container drops its fixed list height and wraps the shorter form;
                // ShowFollowerView puts back the 300dp height.
                var param = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                param.Height = FrameLayout.LayoutParams.WrapContent;
                lnrMain.LayoutParameters = param;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Setting the text to empty triggers EdtSearch_TextChanged, which hides this icon, but the
        /// next line shows it again. So the first tap clears the text, and a second tap on the
        /// empty box hides the keyboard and the icon.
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
                // Returning from the form keeps Save visible only if the search box is empty.
                txtSave.Visibility = string.IsNullOrEmpty(edtSearch.Text) ? ViewStates.Visible : ViewStates.Gone;
                rltSearch.Visibility = ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs on each keystroke. Non-empty text starts a remote search, and empty text rebinds
        /// the working follower list. Because this is async void, several searches can overlap;
        /// SearchLoadApi discards results for text that is no longer current.
        /// </summary>
        private async void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.lbl_add_search_follower);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Visible;
                    await SearchLoadApi(e.Text.ToString());
                }
                else
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.lbl_followers);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    BindData(_lstOpportunityAddFollower);
                }

                if (string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.lbl_followers);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    BindData(_lstOpportunityAddFollower);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void EdtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Only the name field controls Done's colour; the email field does not, yet
                // TxtDone_Click acts only when an email is present.
                txtDone.SetTextColor(!string.IsNullOrEmpty(e.Text.ToString()) ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Dismissing triggers OnDestroyView, which invokes ReloadData; the follower list itself is
        /// not sent anywhere from here.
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
        /// Creates a follower from the form and then follows the opportunity with the new id.
        /// Without a network connection or with an empty email, it returns quietly and the form
        /// stays open.
        /// </summary>
        private async void TxtDone_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(edtEmail.Text))
                {
                    var data = await _opportunityDetailViewModel.CreateFollowerBySearchAsync(edtName.Text, edtEmail.Text);
                    if (data != null)
                    {
                        // Requires the host activity to be LeadsOpportunityDetailActivity;
                        // otherwise the cast yields null and the call throws into the catch below.
                        bool status = await (Activity as LeadsOpportunityDetailActivity)._opportunityViewModel.FollowOpportunityAsync(data.Id);
                        if (status)
                        {
                            // The new follower is added locally only after both server calls
                            // succeed, and it is marked selected.
                            this._lstOpportunityAddFollower.Add(new OpportunityFollowerModel
                            {
                                UserId = data.Id,
                                Name = data.Name,
                                Email = data.Email,
                                IsSelected = true
                            });

                            // Clearing the search fires EdtSearch_TextChanged with empty text,
                            // which also rebinds the list; the explicit BindData below does the
                            // same when the handler is detached.
                            edtSearch.Text = string.Empty;
                            imgSearchCancel.Visibility = ViewStates.Gone;
                            BindData(_lstOpportunityAddFollower);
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
        /// Restores list mode: shows search, list and Save, hides the form, empties the name and
        /// email fields, and sets the container back to 300dp.
        /// </summary>
        private void ShowFollowerView()
        {
            try
            {
                txtAddFollowers.Text = Resources.GetString(Resource.String.lbl_followers);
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
                var param = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                param.Height = Utils.DpToPixels(300);
                lnrMain.LayoutParameters = param;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Shows the loader, fetches users matching the text, then sizes and binds the list. A null
        /// result leaves the list as it was, and an empty result hides it.
        /// </summary>
        private async System.Threading.Tasks.Task SearchLoadApi(string searchtext)
        {
            try
            {
                rltLoader.Visibility = ViewStates.Visible;
                List<UserSearchModel> Result = null;
                var data = await _opportunityDetailViewModel.GetUserSearchAsync(searchtext);
                Result = data;
                rltLoader.Visibility = ViewStates.Gone;
                // Drops stale responses. For example, if "an" is searched and the box reads "ann"
                // by the time its response arrives, the "an" results are discarded and only the
                // "ann" search can bind.
                if (searchtext != edtSearch.Text)
                {
                    return;
                }
                if (Result != null)
                {
                    _lstOpportunitySearchFollower = Result;
                    if (_lstOpportunitySearchFollower.Count > 0)
                    {
                        var param = (RelativeLayout.LayoutParams)lstOpportunityFollowers.LayoutParameters;
                        // More than two rows caps the list at 170dp and lets it scroll; one or two
                        // rows wrap. For example, 3 results give 170dp and 2 give wrap_content.
                        // BindData uses the same rule.
                        if (_lstOpportunitySearchFollower.Count > 2)
                        {
                            param.Height = Utils.DpToPixels(170);
                        }
                        else
                        {
                            param.Height = RelativeLayout.LayoutParams.WrapContent;
                        }
                        lstOpportunityFollowers.LayoutParameters = param;
                        lstOpportunityFollowers.Visibility = ViewStates.Visible;
                        BindSearchData(_lstOpportunitySearchFollower);
                    }
                    else
                    {
                        lstOpportunityFollowers.Visibility = ViewStates.Gone;
                    }
                }

            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Binds search results with the search flag set to true, and passes the working follower
        /// list to the adapter alongside the results.
        /// </summary>
        private void BindSearchData(List<UserSearchModel> lstOpportunitySearchFollower)
        {
            try
            {
                if (opportunityFollowerDialogAdapter == null)
                {
                    opportunityFollowerDialogAdapter = new OpportunityFollowerDialogAdapter(Activity, lstOpportunitySearchFollower, true, this, _opportunityFollowerId, _lstOpportunityAddFollower);
                    lstOpportunityFollowers.Adapter = opportunityFollowerDialogAdapter;
                }
                else
                {
                    opportunityFollowerDialogAdapter.UpdateItemSearch(lstOpportunitySearchFollower, true, this, _opportunityFollowerId, _lstOpportunityAddFollower);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Shows the list, sizes it by item count, and binds followers with the search flag false.
        /// Passing the same adapter instance keeps list and search modes on one adapter.
        /// </summary>
        private void BindData(List<OpportunityFollowerModel> lstOpportunityUpdatedFollower)
        {
            try
            {
                lstOpportunityFollowers.Visibility = ViewStates.Visible;
                var param = (RelativeLayout.LayoutParams)lstOpportunityFollowers.LayoutParameters;
                if (lstOpportunityUpdatedFollower.Count > 2)
                {
                    param.Height = Utils.DpToPixels(170);
                }
                else
                {
                    param.Height = RelativeLayout.LayoutParams.WrapContent;
                }
                lstOpportunityFollowers.LayoutParameters = param;

                if (opportunityFollowerDialogAdapter == null)
                {
                    opportunityFollowerDialogAdapter = new OpportunityFollowerDialogAdapter(Activity, lstOpportunityUpdatedFollower, false, this, _opportunityFollowerId);
                    lstOpportunityFollowers.Adapter = opportunityFollowerDialogAdapter;
                }
                else
                {
                    opportunityFollowerDialogAdapter.UpdateItem(lstOpportunityUpdatedFollower, false, this, _opportunityFollowerId);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Adds a searched user to the working list as selected, without an email, and returns to
        /// the follower view. No server call is made here.
        /// </summary>
        public void AddFollower(UserSearchModel addOpportunityFollower)
        {
            try
            {
                this._lstOpportunityAddFollower.Add(new OpportunityFollowerModel
                {
                    Name = addOpportunityFollower.Name,
                    UserId = addOpportunityFollower.Id,
                    IsSelected = true
                });

                txtAddFollowers.Text = Resources.GetString(Resource.String.lbl_followers);
                txtSave.Visibility = ViewStates.Visible;
                imgSearchCancel.Visibility = ViewStates.Gone;
                // Clearing the search re-enters EdtSearch_TextChanged while handlers are attached,
                // so the list is bound again there as well as on the next line.
                edtSearch.Text = string.Empty;
                BindData(_lstOpportunityAddFollower);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Clears the search, hides the keyboard, and rebinds the working list, so search results
        /// are replaced by the current followers.
        /// </summary>
        public void RefreshData()
        {
            try
            {
                edtSearch.Text = string.Empty;
                Utils.HideKeyboard(edtSearch);
                BindData(_lstOpportunityAddFollower);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Removes every entry with the matching user id, so duplicates go too. It does not rebind
        /// the list; the name on the built model plays no part in the match.
        /// </summary>
        public void DeleteFollower(UserSearchModel removeOpportunityFollower)
        {
            try
            {
                var data = new OpportunityFollowerModel
                {
                    Name = removeOpportunityFollower.Name,
                    UserId = removeOpportunityFollower.Id
                };

                _lstOpportunityAddFollower.RemoveAll(x => x.UserId == data.UserId);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
