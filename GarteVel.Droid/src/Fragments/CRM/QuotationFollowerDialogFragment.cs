/*
 * Shows a dialog that lists a quotation's followers and lets the user search for people, pick one,
 * or create a new contact by name and email and make it a follower. OnCreateView reads the
 * follower list and the quotation id from the arguments, and BindData fills one shared adapter.
 * Typing in the search box switches that adapter into search mode through SearchLoadApi and
 * BindSearchData, and clearing the box switches it back. The dialog toggles between a list layout
 * (ShowFollowerView) and an add-contact form (RltAdd_Click). Handlers are attached in OnResume and
 * detached in OnPause, and tearing down the view fires ReloadData so the host can refresh.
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
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Adapter.CRM;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments.CRM
{
    /// <summary>
    /// The fragment passes itself to its adapter and exposes AddFollower, RefreshData and
    /// DeleteFollower as public methods that change the follower list.
    /// </summary>
    public class QuotationFollowerDialogFragment : DialogFragment
    {
        TextInputLayout textInputEmail, textInputName;
        TextView txtSave, txtCancel, txtAddFollowers, txtDone, txtAdd;
        EditText edtSearch;
        ListView lstQuotationFollowers;
        RelativeLayout rltSearch, rltAdd, rltList, rltLoader;
        TextInputEditText edtEmail, edtName;
        LinearLayout lnrMain;
        ImageView imgSearchCancel;
        /// <summary>
        /// Holds the followers shown in list mode and is also passed to the adapter during search.
        /// OnCreateView replaces this empty list with the list object deserialized from the
        /// arguments, so Add and RemoveAll below change that object in place.
        /// </summary>
        List<QuotationFollowerModel> _lstQuotationAddFollower = new List<QuotationFollowerModel>();


        /// <summary>
        /// Created in OnCreateView with RefId set to the quotation id and used for user search and
        /// contact creation. Following itself goes through the host activity's view model instead.
        /// </summary>
        public QuotationDetailViewModel _quotationViewModel;
        List<QuotationFollowerModel> _lstQuotationFollower;
        int _quotationId;
        /// <summary>
        /// Invoked from OnDestroyView, so it runs whenever the dialog's view is torn down, whether
        /// through Save or any other dismissal.
        /// </summary>
        public Action ReloadData;
        QuotationFollowerDialogAdapter quotationFollowerAdapter;
        /// <summary>
        /// Holds the latest search results that passed the stale-reply check in SearchLoadApi.
        /// </summary>
        List<UserSearchModel> _lstQuotationSearchFollower;

        /// <summary>
        /// The bundle is expected to carry the followers as a serialized string under
        /// "QuotationFollower" and the quotation id as an int under "QuotationId". Both are read in
        /// OnCreateView.
        /// </summary>
        public static QuotationFollowerDialogFragment NewInstace(Bundle bundle)
        {
            QuotationFollowerDialogFragment quotationFollowerDialogFragment = new QuotationFollowerDialogFragment { Arguments = bundle };
            return quotationFollowerDialogFragment;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Set after base.OnStart so it applies to the window being shown. The dialog fills the
            // screen width and its height wraps the content.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            var drawable = new ColorDrawable(Color.Transparent);
            // Uses a transparent background inset 20 pixels on every side, which leaves a margin
            // around the dialog's own layout.
            var insetDrawable = new InsetDrawable(drawable, 20);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.quotation_follower_dialog_fragment, container, false);

            try
            {
                txtAddFollowers = view.FindViewById<TextView>(Resource.Id.txt_add_followers);
                txtSave = view.FindViewById<TextView>(Resource.Id.txt_save);
                lstQuotationFollowers = view.FindViewById<ListView>(Resource.Id.lst_quotation_follower);
                rltAdd = view.FindViewById<RelativeLayout>(Resource.Id.rlt_add);
                rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rlt_search);
                textInputEmail = view.FindViewById<TextInputLayout>(Resource.Id.textinput_email);
                edtEmail = view.FindViewById<TextInputEditText>(Resource.Id.edt_email);
                textInputName = view.FindViewById<TextInputLayout>(Resource.Id.textinput_name);
                edtName = view.FindViewById<TextInputEditText>(Resource.Id.edt_name);
                txtCancel = view.FindViewById<TextView>(Resource.Id.txt_cancel);
                rltList = view.FindViewById<RelativeLayout>(Resource.Id.rlt_list);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edt_search);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.img_searchcancel);
                txtDone = view.FindViewById<TextView>(Resource.Id.txt_done);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rlt_loader);
                lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnr_main);
                ProgressBar progress = view.FindViewById<ProgressBar>(Resource.Id.loadingindicator);
                // Tints the loader spinner in the top bar colour; the same colour is used for the
                // close icon and the texts below.
                progress.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                TextView txtFollowers = view.FindViewById<TextView>(Resource.Id.txt_followrs);
                txtAdd = view.FindViewById<TextView>(Resource.Id.txt_add);
                // Drops the title bar. Requesting a window feature must happen before the dialog's
                // content is set, which is why it is done during view creation.
                Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                ImageView imgClose = view.FindViewById<ImageView>(Resource.Id.img_close);
                imgClose.SetColorFilter(Utils.TopNavBackgroundColor);

                txtAddFollowers.SetTypeface(FontFactory.GetRobotoBold(Context), TypefaceStyle.Normal);
                txtSave.SetTypeface(FontFactory.GetRobotoRegular(Context), TypefaceStyle.Normal);
                edtEmail.SetTypeface(FontFactory.GetRobotoRegular(Context), TypefaceStyle.Normal);
                edtName.SetTypeface(FontFactory.GetRobotoRegular(Context), TypefaceStyle.Normal);
                txtCancel.SetTypeface(FontFactory.GetRobotoRegular(Context), TypefaceStyle.Normal);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Context), TypefaceStyle.Normal);
                txtDone.SetTypeface(FontFactory.GetRobotoRegular(Context), TypefaceStyle.Normal);
                txtFollowers.SetTypeface(FontFactory.GetRobotoRegular(Context), TypefaceStyle.Normal);
                txtFollowers.Text = Context.Resources.GetString(Resource.String.text_followers);
                txtSave.Text = Context.Resources.GetString(Resource.String.text_save);
                txtSave.SetTextColor(Utils.TopNavBackgroundColor);
                txtFollowers.SetTextColor(Utils.TopNavBackgroundColor);
                txtAdd.SetTextColor(Utils.TopNavBackgroundColor);
                txtCancel.SetTextColor(Utils.TopNavBackgroundColor);
                edtName.SetTextColor(Utils.TopNavBackgroundColor);
                edtEmail.SetTextColor(Utils.TopNavBackgroundColor);
                // Done starts faded at alpha 80 because the name and email fields both start
                // empty. The TextChanged handlers brighten it as the fields fill.
                txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));

                // Without arguments, the follower list stays null and the quotation id stays 0.
                if (Arguments != null)
                {
                    _lstQuotationFollower = Arguments?.GetString("QuotationFollower").Deserialize<List<QuotationFollowerModel>>();
                    _quotationId = Arguments.GetInt("QuotationId");
                }

                _quotationViewModel = new QuotationDetailViewModel { RefId = _quotationId };

                // Both fields now refer to one list object, so later additions and removals also
                // change _lstQuotationFollower.
                _lstQuotationAddFollower = _lstQuotationFollower;

                // Fills the list in follower (non-search) mode, and the adapter is created on this
                // first call.
                BindData(_lstQuotationFollower);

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
                // Each handler is subscribed here and removed in OnPause, so every resume attaches
                // exactly one copy. Without the removal, a handler would run once for each earlier
                // resume.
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

        public override void OnDestroyView()
        {
            try
            {
                base.OnDestroyView();
                // Lets the owner refresh its own data after the dialog closes. Save and any other
                // dismissal both end up here.
                ReloadData?.Invoke();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void EdtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Brightens Done to full top bar colour as soon as the email field has any text,
                // and empty text returns it to alpha 80. This handler does not look at the name
                // field.
                txtDone.SetTextColor(e.Text.ToString() != string.Empty ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80));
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
                // Done is bright only when the name and the trimmed email are both non-empty. For
                // example, name "A" with email "  " gives alpha 80.
                txtDone.SetTextColor(e.Text.ToString() != string.Empty ? edtEmail.Text.Trim() != string.Empty ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80) : Utils.SetBackgroundColorAlpha(80));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Switches the dialog into the add-contact form. It hides search, list and Save, shows
        /// name, email, Done and Cancel, and lets the container wrap its content instead of keeping
        /// the fixed 300 dp list height.
        /// </summary>
        private void RltAdd_Click(object sender, EventArgs e)
        {
            try
            {
                txtAddFollowers.Text = Context.Resources.GetString(Resource.String.text_contactname);
                txtSave.Visibility = ViewStates.Gone;
                txtCancel.Visibility = ViewStates.Visible;
                rltSearch.Visibility = ViewStates.Gone;
                rltList.Visibility = ViewStates.Gone;
                textInputEmail.Visibility = ViewStates.Visible;
                edtEmail.Visibility = ViewStates.Visible;
                // Whatever was typed in search is carried into the name field as a starting value.
                edtName.Text = edtSearch.Text;
                textInputName.Visibility = ViewStates.Visible;
                edtName.Visibility = ViewStates.Visible;
                txtDone.Visibility = ViewStates.Visible;
                FrameLayout.LayoutParams linearParams = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                linearParams.Height = ViewGroup.LayoutParams.WrapContent;
                lnrMain.LayoutParameters = linearParams;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancel works in two steps. With text present, the first tap clears it, which
                // fires EdtSearch_TextChanged and restores the follower list, and the icon is then
                // kept visible. A tap on an empty box hides the keyboard and the icon.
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
                // ShowFollowerView always shows Save, so this line hides Save again when a search
                // term is still in the box.
                txtSave.Visibility = string.IsNullOrEmpty(edtSearch.Text) ? ViewStates.Visible : ViewStates.Gone;
                rltSearch.Visibility = ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This is async void, so the click returns before the two network calls finish.
        /// </summary>
        private async void TxtDone_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty email does nothing, while the name may be empty.
                if (!string.IsNullOrEmpty(edtEmail.Text))
                {
                    // A null result leaves the form open without any message.
                    UserSearchModel resultmodel = await _quotationViewModel.CreateFollowerBySearchAsync(edtName.Text, edtEmail.Text);
                    if (resultmodel != null)
                    {
                        // Follows through the host QuotationDetailsActivity's view model. Under
                        // any other host the "as" cast yields null, the member access throws, and
                        // the catch only logs it.
                        bool isDone = await (Activity as QuotationDetailsActivity)._quotationViewModel.FollowQuotationAsync(resultmodel.Id);
                        if (isDone)
                        {
                            // The new entry is added as selected and includes the email, unlike
                            // AddFollower, which leaves Email unset. No duplicate check is made.
                            _lstQuotationAddFollower.Add(new QuotationFollowerModel { UserId = resultmodel.Id, Name = resultmodel.Name, Email = resultmodel.Email, IsSelected = true });
                            // Clearing the search fires EdtSearch_TextChanged with empty text,
                            // which already rebinds the follower list before the explicit BindData
                            // below.
                            edtSearch.Text = string.Empty;
                            imgSearchCancel.Visibility = ViewStates.Gone;
                            BindData(_lstQuotationAddFollower);
                            ShowFollowerView();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Dismisses the shared loading indicator on failure; the success path leaves it
                // untouched.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        private void TxtSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Save only closes the dialog and sends nothing itself. The dismissal reaches
                // OnDestroyView and so ReloadData.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// This is async void and fires on every keystroke. Searches are not cancelled; a reply
        /// whose text no longer matches the search box is dropped.
        /// </summary>
        private async void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Non-empty text starts a search. For example, typing "jo" then "joh" starts two
                // requests, and a reply is shown only if the box still reads its text when the
                // reply arrives.
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAddFollowers.Text = Context.Resources.GetString(Resource.String.text_search_people);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Visible;
                    await SearchLoadApi(e.Text.ToString());
                }
                else
                {
                    txtAddFollowers.Text = Context.Resources.GetString(Resource.String.text_followers);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    // Empty text returns to the follower list, resizing it and putting the adapter
                    // back in non-search mode.
                    BindData(_lstQuotationAddFollower);
                }
                if (String.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAddFollowers.Text = Context.Resources.GetString(Resource.String.text_followers);
                    txtSave.Visibility = ViewStates.Visible;
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    BindData(_lstQuotationAddFollower);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Resets the dialog to list mode. The follower header, Save, search bar and list become
        /// visible, all form fields are hidden and cleared, and the container is fixed at 300 dp.
        /// </summary>
        private void ShowFollowerView()
        {
            try
            {
                txtAddFollowers.Text = Context.Resources.GetString(Resource.String.text_followers);
                txtSave.Visibility = ViewStates.Visible;
                txtCancel.Visibility = ViewStates.Gone;
                rltSearch.Visibility = ViewStates.Visible;
                rltList.Visibility = ViewStates.Visible;
                textInputEmail.Visibility = ViewStates.Gone;
                edtEmail.Visibility = ViewStates.Gone;
                textInputName.Visibility = ViewStates.Gone;
                edtName.Visibility = ViewStates.Gone;
                txtDone.Visibility = ViewStates.Gone;
                // Clearing these fires the name and email TextChanged handlers, which fade Done
                // back to alpha 80.
                edtName.Text = string.Empty;
                edtEmail.Text = string.Empty;
                FrameLayout.LayoutParams linearParams = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                linearParams.Height = Utils.DpToPixels(300);
                lnrMain.LayoutParameters = linearParams;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async Task SearchLoadApi(string searchtext)
        {
            try
            {
                // The loader is shown for each request and hidden as soon as any reply arrives,
                // even one about to be dropped as stale.
                rltLoader.Visibility = ViewStates.Visible;
                List<UserSearchModel> lstUserSearchResult = await _quotationViewModel.GetUserSearchAsync(searchtext);
                rltLoader.Visibility = ViewStates.Gone;
                // Guards against stale replies, so a slower earlier request cannot overwrite the
                // results for newer text.
                if (searchtext != edtSearch.Text)
                {
                    return;
                }
                // A null result changes nothing, so the previous rows stay on screen.
                if (lstUserSearchResult != null)
                {
                    _lstQuotationSearchFollower = lstUserSearchResult;
                    if (_lstQuotationSearchFollower.Count > 0)
                    {
                        RelativeLayout.LayoutParams lstParams = (RelativeLayout.LayoutParams)lstQuotationFollowers.LayoutParameters;
                        // More than two rows caps the list at 170 dp and lets it scroll. For
                        // example, 5 results give 170 dp, while 2 give wrap content.
                        if (_lstQuotationSearchFollower.Count > 2)
                        {
                            lstParams.Height = Utils.DpToPixels(170);
                        }
                        else
                        {
                            lstParams.Height = ViewGroup.LayoutParams.WrapContent;
                        }

                        lstQuotationFollowers.LayoutParameters = lstParams;

                        lstQuotationFollowers.Visibility = ViewStates.Visible;
                        BindSearchData(_lstQuotationSearchFollower);
                    }
                    else
                    {
                        // No matches hide the list entirely instead of showing an empty one.
                        lstQuotationFollowers.Visibility = ViewStates.Gone;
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
        /// Uses the same adapter as list mode. The true flag marks search mode, and the
        /// added-follower list is passed along with the results.
        /// </summary>
        private void BindSearchData(List<UserSearchModel> lstQuotationSearchFollower)
        {
            try
            {
                if (quotationFollowerAdapter == null)
                {
                    // The first use creates the adapter and attaches it; later calls reuse it
                    // through UpdateItemSearch.
                    quotationFollowerAdapter = new QuotationFollowerDialogAdapter(Activity, lstQuotationSearchFollower, true, this, _quotationId, _lstQuotationAddFollower);
                    lstQuotationFollowers.Adapter = quotationFollowerAdapter;
                }
                else
                {
                    quotationFollowerAdapter.UpdateItemSearch(lstQuotationSearchFollower, true, this, _quotationId, _lstQuotationAddFollower);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Binds followers in non-search mode (false flag), makes the list visible and sizes it by
        /// the same rule as search results, so more than two entries caps it at 170 dp. A null list
        /// throws at Count and is only logged.
        /// </summary>
        private void BindData(List<QuotationFollowerModel> lstQuotationUpdatedFollower)
        {
            try
            {
                lstQuotationFollowers.Visibility = ViewStates.Visible;
                RelativeLayout.LayoutParams lstParams = (RelativeLayout.LayoutParams)lstQuotationFollowers.LayoutParameters;
                if (lstQuotationUpdatedFollower.Count > 2)
                {
                    lstParams.Height = Utils.DpToPixels(170);
                }
                else
                {
                    lstParams.Height = ViewGroup.LayoutParams.WrapContent;
                }

                lstQuotationFollowers.LayoutParameters = lstParams;

                if (quotationFollowerAdapter == null)
                {
                    quotationFollowerAdapter = new QuotationFollowerDialogAdapter(Activity, lstQuotationUpdatedFollower, false, this, _quotationId);
                    lstQuotationFollowers.Adapter = quotationFollowerAdapter;
                }
                else
                {
                    quotationFollowerAdapter.UpdateItem(lstQuotationUpdatedFollower, false, this, _quotationId);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Appends the picked user as a selected follower and then returns to the follower list. It
        /// does not check for an existing entry with the same Id and does not set Email.
        /// </summary>
        public void AddFollower(UserSearchModel addQuotationFollower)
        {
            try
            {
                _lstQuotationAddFollower.Add(new QuotationFollowerModel { Name = addQuotationFollower.Name, UserId = addQuotationFollower.Id, IsSelected = true });
                txtAddFollowers.Text = Context.Resources.GetString(Resource.String.text_followers);
                txtSave.Visibility = ViewStates.Visible;
                imgSearchCancel.Visibility = ViewStates.Gone;
                // Clearing the text triggers EdtSearch_TextChanged with empty text, which rebinds
                // once. The BindData call below then rebinds again with the same list.
                edtSearch.Text = string.Empty;
                BindData(_lstQuotationAddFollower);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Clears the search, hides the keyboard and redraws the follower list from the current
        /// in-memory entries.
        /// </summary>
        public void RefreshData()
        {
            try
            {
                edtSearch.Text = string.Empty;
                Utils.HideKeyboard(edtSearch);
                BindData(_lstQuotationAddFollower);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Removes the entries whose UserId is the given user's Id. If nothing matches, nothing is
        /// removed and no error is raised.
        /// </summary>
        public void DeleteFollower(UserSearchModel removeQuotationFollower)
        {
            // Only the in-memory list changes here. The list view is not rebound, so removed rows
            // stay visible until BindData runs again, for example through RefreshData.
            try
            {
                // The add paths store the user's Id in UserId, so entries are matched on it.
                _lstQuotationAddFollower.RemoveAll(f => f.UserId == removeQuotationFollower.Id);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
