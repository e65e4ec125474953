/*
 * Shows and edits the followers of a lead or an opportunity inside a dialog. The starting list,
 * the record id and whether the record is an opportunity come from the fragment arguments, and
 * that flag decides which view model every search, create and follow call goes through. Typing in
 * the search box queries users and switches the list into search mode, while the add form creates
 * a user from a name and email, follows the record and appends the user to the working list. One
 * adapter instance serves both the follower list and the search results, switched by a flag.
 * Handlers are attached in OnResume and removed in OnPause, and ReloadData runs when the view is
 * destroyed so the host can refresh.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.CRM;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments.CRM
{
    public class LeadFollowerDialogFragment : DialogFragment
    {
        #region Members
        TextView txtSave;
        TextView txtCancel;
        TextView txtAddFollowers;
        TextView txtDone;
        TextView txtSearchAddSave;
        EditText edtSearch;
        ListView lstLeadFollowers;
        RelativeLayout rltList;
        RelativeLayout rltAdd;
        RelativeLayout rltLoader;
        TextInputEditText edtEmail;
        TextInputEditText edtName;
        LinearLayout lnrMain;
        LeadFollowerDialogAdapter leadFollowerDialogAdapter;
        List<LeadFollowerModel> _lstLeadFollower;
        /// <summary>
        /// Working follower list that every rebind shows; the empty list created here is replaced
        /// in OnCreateView by the list read from the arguments.
        /// </summary>
        List<LeadFollowerModel> _lstLeadAddFollower = new List<LeadFollowerModel>();
        /// <summary>
        /// Latest search results accepted by SearchLoadApi, kept separate from the follower list so
        /// clearing the search can rebind the followers.
        /// </summary>
        List<UserSearchModel> _lstLeadSearchFollower;
        /// <summary>
        /// Id of the lead or opportunity, read from the TaskId argument and handed to the adapter
        /// and the view model.
        /// </summary>
        int _leadFollowerId;
        /// <summary>
        /// Chooses the opportunity view model over the lead view model; overwritten from the
        /// IsOpportunity argument whenever arguments are present.
        /// </summary>
        public bool isFromOpportunity;
        /// <summary>
        /// Invoked from OnDestroyView, so the host hears about the dialog closing however it was
        /// closed.
        /// </summary>
        public Action ReloadData;
        public LeadDetailViewModel _leadDetailViewModel;
        public OpportunityDetailViewModel _opportunityDetailViewModel;
        TextInputLayout textInputEmail;
        TextInputLayout textInputName;
        #endregion

        #region Constructor
        /// <summary>
        /// Expects a bundle holding the serialized follower list under TaskFollower, the record id
        /// under TaskId and the opportunity flag under IsOpportunity.
        /// </summary>
        public static LeadFollowerDialogFragment NewInstace(Bundle bundle)
        {
            var frag = new LeadFollowerDialogFragment()
            {
                Arguments = bundle
            };
            return frag;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Full width, height sized to content.
            this.Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            var d = new ColorDrawable(Color.Transparent);
            // A transparent background inset by 20 pixels on each side keeps the dialog off the
            // screen edges while the layout draws its own background.
            var inset = new InsetDrawable(d, 20);
            this.Dialog.Window.SetBackgroundDrawable(inset);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.CustomLeadFollowerDialog, container, false);
            try
            {
                txtAddFollowers = view.FindViewById<TextView>(Resource.Id.txtAddFollowers);
                txtSave = view.FindViewById<TextView>(Resource.Id.txtSave);
                lstLeadFollowers = view.FindViewById<ListView>(Resource.Id.lstLeadFollowers);
                rltAdd = view.FindViewById<RelativeLayout>(Resource.Id.rltAdd);
                textInputEmail = view.FindViewById<TextInputLayout>(Resource.Id.textInputEmail);
                edtName = view.FindViewById<TextInputEditText>(Resource.Id.edtName);
                edtEmail = view.FindViewById<TextInputEditText>(Resource.Id.edtEmail);
                textInputName = view.FindViewById<TextInputLayout>(Resource.Id.textInputName);
                txtCancel = view.FindViewById<TextView>(Resource.Id.txtCancel);
                rltList = view.FindViewById<RelativeLayout>(Resource.Id.rltList);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                txtDone = view.FindViewById<TextView>(Resource.Id.txtDone);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                txtSearchAddSave = view.FindViewById<TextView>(Resource.Id.txtSearchAddSave);
                var txtEmail = view.FindViewById<TextView>(Resource.Id.txtEmail);
                // The no-title feature is requested here, before the dialog's content is
                // installed.
                Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                var iconClose = view.FindViewById<ImageView>(Resource.Id.imgclose);
                iconClose.SetColorFilter(Utils.TopNavBackgroundColor);

                txtAddFollowers.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);
                txtSave.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtEmail.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtName.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtCancel.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtDone.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtSearchAddSave.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);

                txtSearchAddSave.Text = Resources.GetString(Resource.String.SearchAdd_Save);
                txtSave.Text = Resources.GetString(Resource.String.Sales_Lead_Save);
                txtSave.SetTextColor(Utils.TopNavBackgroundColor);
                txtSearchAddSave.SetTextColor(Utils.TopNavBackgroundColor);
                txtEmail.SetTextColor(Utils.TopNavBackgroundColor);
                txtCancel.SetTextColor(Utils.TopNavBackgroundColor);
                edtName.SetTextColor(Utils.TopNavBackgroundColor);
                edtEmail.SetTextColor(Utils.TopNavBackgroundColor);
                // Done starts dimmed because the name field starts empty; EdtName_TextChanged
                // switches it between the two tints.
                txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));

                if (Arguments != null)
                {
                    // The follower list arrives as a serialized string and is turned back into
                    // models here.
                    _lstLeadFollower = Arguments?.GetString("TaskFollower").Deserialize<List<LeadFollowerModel>>();
                    _leadFollowerId = Arguments.GetInt("TaskId");
                    // GetBoolean yields false when the key is missing, so a bundle without the
                    // flag is treated as a lead.
                    isFromOpportunity = Arguments.GetBoolean("IsOpportunity");
                }
                if (isFromOpportunity)
                {
                    // The follow calls send Item.Id, so the opportunity is given by its id.
                    _opportunityDetailViewModel = new OpportunityDetailViewModel { RefId = _leadFollowerId, Item = new OpportunityModel { Id = _leadFollowerId } };
                }
                else
                {
                    _leadDetailViewModel = new LeadDetailViewModel { RefId = _leadFollowerId };
                }

                // This copies the reference, not the items: adding to or removing from the working
                // list also changes the list read from the arguments.
                _lstLeadAddFollower = _lstLeadFollower;
                BindData(_lstLeadFollower);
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
                // Subscribed on every resume and unsubscribed in OnPause; without the matching
                // removals a second resume would make each handler run twice per event.
                rltAdd.Click += RltAdd_Click;
                txtCancel.Click += TxtCancel_Click;
                edtSearch.TextChanged += EdtSearch_TextChanged;
                edtName.TextChanged += EdtName_TextChanged;
                txtSearchAddSave.Click += TxtSearchAddSave_Click;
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
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                edtName.TextChanged -= EdtName_TextChanged;
                txtSearchAddSave.Click -= TxtSearchAddSave_Click;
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
                // Runs whether the dialog was closed by Save or by any other dismissal.
                ReloadData?.Invoke();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region ClickEvents
        /// <summary>
        /// Switches the dialog from the list view to the add form: list, search and Save are
        /// hidden, name and email fields and Done are shown.
        /// </summary>
        void RltAdd_Click(object sender, EventArgs e)
        {
            try
            {
                txtAddFollowers.Text = Resources.GetString(Resource.String.AddFollowers);
                txtSave.Visibility = ViewStates.Gone;
                txtSearchAddSave.Visibility = ViewStates.Gone;
                txtCancel.Visibility = ViewStates.Visible;
                edtSearch.Visibility = ViewStates.Gone;
                rltList.Visibility = ViewStates.Gone;
                textInputName.Visibility = ViewStates.Visible;
                edtEmail.Visibility = ViewStates.Visible;
                // Whatever was typed in the search box is carried over as the new follower's name.
                edtName.Text = edtSearch.Text;
                textInputEmail.Visibility = ViewStates.Visible;
                edtName.Visibility = ViewStates.Visible;
                txtDone.Visibility = ViewStates.Visible;
                // The cast assumes the main layout sits inside a FrameLayout; letting it wrap its
                // content lets the form shrink, whereas ShowFollowerView fixes it at 300dp.
                var param = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                param.Height = ViewGroup.LayoutParams.WrapContent;
                lnrMain.LayoutParameters = param;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void TxtCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // ShowFollowerView always shows Save, so the next two lines put back the
                // search-mode buttons.
                ShowFollowerView();
                // Example: cancelling with "ann" still in the search box hides Save and shows the
                // search Save button; with an empty box Save stays visible.
                txtSave.Visibility = (string.IsNullOrEmpty(edtSearch.Text) ? ViewStates.Visible : ViewStates.Gone);
                txtSearchAddSave.Visibility = (string.IsNullOrEmpty(edtSearch.Text) ? ViewStates.Gone : ViewStates.Visible);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        async void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // A non-empty query shows the search header and button and fetches matching users;
                // an empty query restores the follower list.
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.AddingFollowers);
                    txtSave.Visibility = ViewStates.Gone;
                    txtSearchAddSave.Visibility = ViewStates.Visible;
                    await SearchLoadApi(e.Text.ToString());
                }
                else
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.Followers);
                    txtSave.Visibility = ViewStates.Visible;
                    txtSearchAddSave.Visibility = ViewStates.Gone;
                    BindData(_lstLeadAddFollower);
                }

                // e.Text belongs to this event and does not change during the await above, so this
                // block runs only when the else branch above has already run.
                if (string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.Followers);
                    txtSave.Visibility = ViewStates.Visible;
                    txtSearchAddSave.Visibility = ViewStates.Gone;
                    BindData(_lstLeadAddFollower);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void EdtName_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // The Done button is tinted fully only while a name is present; the tint does not
                // block the click.
                txtDone.SetTextColor(!string.IsNullOrEmpty(e.Text.ToString()) ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void TxtSearchAddSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Clearing the text raises EdtSearch_TextChanged with an empty value, which also
                // rebinds the follower list.
                edtSearch.Text = string.Empty;
                BindData(_lstLeadAddFollower);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void TxtSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Follow calls are sent as each follower is added, so Save only closes the dialog;
                // OnDestroyView then calls ReloadData.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                // The shared loading indicator is dismissed so none is left showing after a
                // failure.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        async void TxtDone_Click(object sender, EventArgs e)
        {
            try
            {
                // Without a connection the click is ignored and the form stays open.
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                // Email is required; an empty email leaves the form as it is, even when a name was
                // typed.
                if (!string.IsNullOrEmpty(edtEmail.Text))
                {
                    UserSearchModel userSearchModel;
                    if (isFromOpportunity)
                    {
                        // Creates a user from the form values; a null result ends the flow and
                        // keeps the form open.
                        userSearchModel = await _opportunityDetailViewModel.CreateFollowerBySearchAsync(edtName.Text, edtEmail.Text);
                    }
                    else
                    {
                        userSearchModel = await _leadDetailViewModel.CreateFollowerBySearchAsync(edtName.Text, edtEmail.Text);
                    }

                    if (userSearchModel != null)
                    {
                        // The new user is then made a follower of the lead or opportunity by the
                        // returned id.
                        var success = isFromOpportunity
                            ? await _opportunityDetailViewModel.FollowOpportunityAsync(userSearchModel.Id)
                            : await _leadDetailViewModel.FollowLeadAsync(userSearchModel.Id);
                        // Only when the follow call succeeds is the user added locally and the
                        // list view shown again; on failure the typed values stay in the form.
                        if (success)
                        {
                            // Added as selected with its email, unlike AddFollower, which stores
                            // no email.
                            _lstLeadAddFollower.Add(new LeadFollowerModel
                            {
                                UserId = userSearchModel.Id,
                                Name = userSearchModel.Name,
                                Email = userSearchModel.Email,
                                IsSelected = true
                            });
                            // Clearing the search raises EdtSearch_TextChanged, which rebinds the
                            // follower list as well.
                            edtSearch.Text = string.Empty;
                            txtSearchAddSave.Visibility = ViewStates.Gone;
                            BindData(_lstLeadAddFollower);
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
        #endregion

        #region Public Method
        /// <summary>
        /// Reverses RltAdd_Click: restores the header, list and search box, hides the form and
        /// clears its fields so the next add starts empty.
        /// </summary>
        void ShowFollowerView()
        {
            try
            {
                txtAddFollowers.Text = Resources.GetString(Resource.String.Followers);
                txtSave.Visibility = ViewStates.Visible;
                txtCancel.Visibility = ViewStates.Gone;
                edtSearch.Visibility = ViewStates.Visible;
                rltList.Visibility = ViewStates.Visible;
                textInputName.Visibility = ViewStates.Gone;
                edtEmail.Visibility = ViewStates.Gone;
                textInputEmail.Visibility = ViewStates.Gone;
                edtName.Visibility = ViewStates.Gone;
                txtDone.Visibility = ViewStates.Gone;

                edtName.Text = string.Empty;
                edtEmail.Text = string.Empty;

                var param = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                // The list view uses a fixed 300dp main layout, unlike the add form, which wraps
                // its content.
                param.Height = Utils.DpToPixels(300);
                lnrMain.LayoutParameters = param;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Fetches users matching the query through whichever view model is active and shows them
        /// in search mode, with the loader visible for the duration of the call.
        /// </summary>
        async Task SearchLoadApi(string searchtext)
        {
            try
            {
                rltLoader.Visibility = ViewStates.Visible;
                List<UserSearchModel> lstSearchUser = null;
                if (isFromOpportunity)
                {
                    lstSearchUser = await _opportunityDetailViewModel.GetUserSearchAsync(searchtext);
                }
                else
                {
                    lstSearchUser = await _leadDetailViewModel.GetUserSearchAsync(searchtext);
                }

                rltLoader.Visibility = ViewStates.Gone;
                // Drops stale responses: after typing "an" then "ann", a late reply for "an" finds
                // the box holding "ann" and is discarded.
                if (searchtext != edtSearch.Text)
                {
                    return;
                }
                // A null result leaves whatever the list already shows.
                if (lstSearchUser != null)
                {
                    _lstLeadSearchFollower = lstSearchUser;
                    if (_lstLeadSearchFollower.Count > 0)
                    {
                        var param = (RelativeLayout.LayoutParams)lstLeadFollowers.LayoutParameters;
                        // More than two results cap the list at 170dp so it scrolls; for example
                        // five results get 170dp, while two wrap their content.
                        if (_lstLeadSearchFollower.Count > 2)
                        {
                            param.Height = Utils.DpToPixels(170);
                        }
                        else
                            param.Height = ViewGroup.LayoutParams.WrapContent;

                        lstLeadFollowers.LayoutParameters = param;
                        lstLeadFollowers.Visibility = ViewStates.Visible;
                        BindSearchData(_lstLeadSearchFollower);
                    }
                    else
                    {
                        // Zero matches hide the list entirely.
                        lstLeadFollowers.Visibility = ViewStates.Gone;
                    }
                }
            }
            catch (Exception ex)
            {
                // Hides the loader on failure too, since the hide after the await is skipped when
                // the call throws.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Reuses the single adapter, switching it into search mode with the flag set to true and
        /// also handing it the current follower list.
        /// </summary>
        void BindSearchData(List<UserSearchModel> lstLeadSearchFollower)
        {
            try
            {
                if (leadFollowerDialogAdapter == null)
                {
                    // The adapter is given this fragment, so it can reach the public methods
                    // below.
                    leadFollowerDialogAdapter = new LeadFollowerDialogAdapter(Activity, lstLeadSearchFollower, true, this, _leadFollowerId, _lstLeadAddFollower);
                    lstLeadFollowers.Adapter = leadFollowerDialogAdapter;
                }
                else
                {
                    leadFollowerDialogAdapter.UpdateItemSearch(lstLeadSearchFollower, true, this, _leadFollowerId, _lstLeadAddFollower);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Shows the follower list in list mode, using the same height rule as the search results:
        /// more than two rows get 170dp, otherwise the list wraps its content.
        /// </summary>
        void BindData(List<LeadFollowerModel> lstLeadUpdatedFollower)
        {
            try
            {
                lstLeadFollowers.Visibility = ViewStates.Visible;
                var param = (RelativeLayout.LayoutParams)lstLeadFollowers.LayoutParameters;
                if (lstLeadUpdatedFollower.Count > 2)
                {
                    param.Height = Utils.DpToPixels(170);
                }
                else
                    param.Height = ViewGroup.LayoutParams.WrapContent;

                lstLeadFollowers.LayoutParameters = param;
                // Only the first bind creates the adapter; later binds update the same instance so
                // the ListView keeps it.
                if (leadFollowerDialogAdapter == null)
                {
                    leadFollowerDialogAdapter = new LeadFollowerDialogAdapter(Activity, lstLeadUpdatedFollower, false, this, _leadFollowerId);
                    lstLeadFollowers.Adapter = leadFollowerDialogAdapter;
                }
                else
                {
                    // Here the search flag is false, which returns the shared adapter to list
                    // mode.
                    leadFollowerDialogAdapter.UpdateItem(lstLeadUpdatedFollower, false, this, _leadFollowerId);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Adds a user picked from the search results as a selected follower, then returns the
        /// header and buttons to the follower list view.
        /// </summary>
        public void AddFollower(UserSearchModel addLeadFollower)
        {
            try
            {
                _lstLeadAddFollower.Add(new LeadFollowerModel { Name = addLeadFollower.Name, UserId = addLeadFollower.Id, IsSelected = true });
                txtAddFollowers.Text = Resources.GetString(Resource.String.Followers);
                txtSave.Visibility = ViewStates.Visible;
                txtSearchAddSave.Visibility = ViewStates.Gone;
                // Clearing the search raises EdtSearch_TextChanged with an empty value, which
                // rebinds the list before the explicit BindData below.
                edtSearch.Text = string.Empty;
                BindData(_lstLeadAddFollower);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Leaves search mode: clears the query, hides the keyboard and shows the working follower
        /// list again.
        /// </summary>
        public void RefreshData()
        {
            try
            {
                edtSearch.Text = string.Empty;
                Utils.HideKeyboard(edtSearch);
                BindData(_lstLeadAddFollower);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Only the working list changes here; nothing is rebound, so the rows on screen change on
        /// the next BindData, for example through RefreshData.
        /// </summary>
        public void DeleteFollower(UserSearchModel removeLeadFollower)
        {
            try
            {
                // Entries carry the user's Id in UserId, so they are matched on it.
                _lstLeadAddFollower.RemoveAll(f => f.UserId == removeLeadFollower.Id);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
