/*
 * Runs an Android dialog for managing an invoice's followers. It starts from a follower list and
 * an id passed in the fragment arguments, and both follower-list fields then point at that same
 * list. Typing in the search box queries users through InvoiceDetailViewModel, shows the matches
 * in the same list view and adapter, and restores the follower list when the box is cleared. The
 * add-new form creates a user by name and email and follows the invoice through the host
 * InvoiceDetailActivity's view model. Handlers are attached in OnResume and detached in OnPause,
 * and destroying the view invokes ReloadData so the host can refresh.
 */
using System;
using System.Collections.Generic;

using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.Invoice;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments.Invoice
{
    /// <summary>
    /// A dialog that switches one layout between three modes (follower list, search results, and
    /// the name/email add form) by toggling view visibility rather than swapping fragments.
    /// </summary>
    public class InvoicesFollowerDialogFragment : DialogFragment
    {
        #region Variables

        TextView txtSave, txtCancel, txtAddFollowers, txtDone, txtSearchAddSave;
        EditText edtSearch;
        ListView lstInvoicesFollowers;
        RelativeLayout rltAdd, rltList, rltLoader;
        /// <summary>
        /// Working follower list that additions go into and that BindData shows; OnCreateView
        /// replaces this initial empty list with the deserialized argument list, so both list
        /// fields then refer to one list.
        /// </summary>
        List<InvoiceFollowerModel> _lstInvoicesAddFollower = new List<InvoiceFollowerModel>();
        List<InvoiceFollowerModel> _lstInvoicesFollower;
        TextInputEditText edtEmail;
        TextInputEditText edtName;
        List<UserSearchModel> _lstInvoicesSearchFollower;
        LinearLayout lnrMain;
        /// <summary>
        /// Read from the "TaskId" argument; used as the view model's RefId and passed to every
        /// adapter bind.
        /// </summary>
        int _invoiceFollowerId;
        /// <summary>
        /// Set by the host before showing; invoked from OnDestroyView.
        /// </summary>
        public Action ReloadData;
        public InvoiceDetailViewModel _invoiceDetailsModel;
        InvoicesFollowerDialogAdapter invoicesFollowerDialogAdapter;
        TextInputLayout textInputEmail, textInputName;

        #endregion

        #region Methods

        /// <summary>
        /// Attaches the bundle as Arguments; OnCreateView reads the "InvoicesFollower" JSON string
        /// and the "TaskId" int from it.
        /// </summary>
        public static InvoicesFollowerDialogFragment NewInstace(Bundle bundle)
        {
            return new InvoicesFollowerDialogFragment { Arguments = bundle };
        }

        public override void OnStart()
        {
            base.OnStart();
            // Sized here rather than in OnCreateView because the dialog window only takes its
            // final layout once started: full width, height following the content.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            var inset = new ColorDrawable(Color.Transparent);
            var insetValue = 20;
            // InsetDrawable adds 20 pixels of transparent margin on every side, so the dialog body
            // does not touch the screen edges.
            InsetDrawable insetDrawable = new InsetDrawable(inset, insetValue);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_addfollowers, container, false);
            try
            {
                txtAddFollowers = view.FindViewById<TextView>(Resource.Id.txtAddFollowers);
                txtSave = view.FindViewById<TextView>(Resource.Id.txtSave);
                lstInvoicesFollowers = view.FindViewById<ListView>(Resource.Id.lstTaskFollowers);
                rltAdd = view.FindViewById<RelativeLayout>(Resource.Id.rltAdd);
                textInputEmail = view.FindViewById<TextInputLayout>(Resource.Id.textInputEmail);
                edtEmail = view.FindViewById<TextInputEditText>(Resource.Id.edtEmail);
                textInputName = view.FindViewById<TextInputLayout>(Resource.Id.textInputName);
                edtName = view.FindViewById<TextInputEditText>(Resource.Id.edtName);
                txtCancel = view.FindViewById<TextView>(Resource.Id.txtCancel);
                rltList = view.FindViewById<RelativeLayout>(Resource.Id.rltList);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                txtDone = view.FindViewById<TextView>(Resource.Id.txtDone);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrContent);
                txtSearchAddSave = view.FindViewById<TextView>(Resource.Id.txtSearchAddSave);
                var txtSearchAddNew = view.FindViewById<TextView>(Resource.Id.txtSearchAddNew);
                // Requesting NoTitle must happen before the dialog's content is set, which
                // DialogFragment does after OnCreateView returns, so this call belongs here and
                // not in OnStart.
                Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                ImageView imgViewClose = view.FindViewById<ImageView>(Resource.Id.imgViewClose);
                imgViewClose.SetColorFilter(Utils.TopNavBackgroundColor);

                txtAddFollowers.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);
                txtSave.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtEmail.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtName.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtCancel.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtDone.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtSearchAddSave.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtSave.SetTextColor(Utils.TopNavBackgroundColor);
                txtSearchAddSave.SetTextColor(Utils.TopNavBackgroundColor);
                txtSearchAddNew.SetTextColor(Utils.TopNavBackgroundColor);
                txtCancel.SetTextColor(Utils.TopNavBackgroundColor);
                edtName.SetTextColor(Utils.TopNavBackgroundColor);
                edtEmail.SetTextColor(Utils.TopNavBackgroundColor);
                txtDone.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                _invoiceDetailsModel = new InvoiceDetailViewModel();
                txtSearchAddSave.Text = Resources.GetString(Resource.String.search_add_deal_save);
                txtSave.Text = Resources.GetString(Resource.String.invoice_save);
                if (Arguments != null)
                {
                    // Deserializes the JSON list of followers; the "TaskId" int below becomes the
                    // reference id for every view-model call.
                    _lstInvoicesFollower = Arguments?.GetString("InvoicesFollower").Deserialize<List<InvoiceFollowerModel>>();
                    _invoiceFollowerId = Arguments.GetInt("TaskId");
                }
                _invoiceDetailsModel.RefId = _invoiceFollowerId;
                // Aliases rather than copies, so entries added later also land in the deserialized
                // list.
                _lstInvoicesAddFollower = _lstInvoicesFollower;
                BindData(_lstInvoicesFollower);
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
                // Handlers are attached on every resume and removed in OnPause; the two lists must
                // stay paired or a handler would fire twice after a pause and resume.
                rltAdd.Click += RltAdd_Click;
                txtCancel.Click += TxtCancel_Click;
                edtSearch.TextChanged += EdtSearch_TextChanged;
                edtName.TextChanged += EdtName_TextChanged;
                edtEmail.TextChanged += EdtEmail_TextChanged;
                txtSearchAddSave.Click += TxtSearchAddSave_Click;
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
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                edtName.TextChanged -= EdtName_TextChanged;
                edtEmail.TextChanged -= EdtEmail_TextChanged;
                txtSearchAddSave.Click -= TxtSearchAddSave_Click;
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
                // Runs whenever the view goes away, including after TxtSave_Click dismisses the
                // dialog, so the host reloads once per close.
                ReloadData?.Invoke();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void EdtEmail_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // Done takes the nav colour only when both fields have text: e.Text is this
                // field's new text, untrimmed, and the name field is trimmed, so a name of "  "
                // keeps Done in the alpha-80 colour. This colour is only a cue; TxtDone_Click
                // itself checks just the email.
                txtDone.SetTextColor(!string.IsNullOrEmpty(e.Text.ToString()) && !string.IsNullOrEmpty(edtName.Text.Trim()) ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80));

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void EdtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Mirror of the email handler: the new name text and the trimmed email must both
                // be non-empty for the nav colour.
                txtDone.SetTextColor(!string.IsNullOrEmpty(e.Text.ToString()) && !string.IsNullOrEmpty(edtEmail.Text.Trim()) ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void RltAdd_Click(object sender, EventArgs e)
        {
            try
            {
                txtAddFollowers.Text = Resources.GetString(Resource.String.fragment_addfollower_new);
                txtSave.Visibility = ViewStates.Gone;
                txtSearchAddSave.Visibility = ViewStates.Gone;
                txtCancel.Visibility = ViewStates.Visible;
                edtSearch.Visibility = ViewStates.Gone;
                rltList.Visibility = ViewStates.Gone;
                textInputEmail.Visibility = ViewStates.Visible;
                edtEmail.Visibility = ViewStates.Visible;
                // Carries the typed search text into the name field, so a search for "Ann" that
                // found nobody starts the form with "Ann".
                edtName.Text = edtSearch.Text;
                textInputName.Visibility = ViewStates.Visible;
                edtName.Visibility = ViewStates.Visible;
                txtDone.Visibility = ViewStates.Visible;
                // The cast requires lnrMain's parent to be a FrameLayout; WrapContent lets the
                // form shrink to its fields, and ShowFollowerView later restores the fixed 300 dp.
                var layoutParams = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                layoutParams.Height = ViewGroup.LayoutParams.WrapContent;
                lnrMain.LayoutParameters = layoutParams;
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
                ShowFollowerView();
                // ShowFollowerView always shows Save, so this corrects it: with "ann" still in the
                // search box, Save is hidden and the search-mode save is shown instead, matching
                // EdtSearch_TextChanged.
                txtSave.Visibility = string.IsNullOrEmpty(edtSearch.Text) ? ViewStates.Visible : ViewStates.Gone;
                txtSearchAddSave.Visibility = string.IsNullOrEmpty(edtSearch.Text) ? ViewStates.Gone : ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        async void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Each keystroke with non-empty text starts a new search request. Earlier requests
                // are not cancelled; SearchLoadApi drops a reply for text the box no longer holds.
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.fragment_addfollower_search);
                    txtSave.Visibility = ViewStates.Gone;
                    txtSearchAddSave.Visibility = ViewStates.Visible;
                    await SearchLoadApi(e.Text.ToString());
                }
                else
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.fragment_addfollower_title);
                    txtSave.Visibility = ViewStates.Visible;
                    txtSearchAddSave.Visibility = ViewStates.Gone;
                    BindData(_lstInvoicesAddFollower);
                }
                // For empty text this runs after the else branch, so the title, buttons and list
                // are set twice with the same values.
                if (string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAddFollowers.Text = Resources.GetString(Resource.String.fragment_addfollower_title);
                    txtSave.Visibility = ViewStates.Visible;
                    txtSearchAddSave.Visibility = ViewStates.Gone;
                    BindData(_lstInvoicesAddFollower);
                }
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
                // Clearing the box raises EdtSearch_TextChanged with empty text, which also
                // rebinds the follower list before the BindData call below.
                edtSearch.Text = string.Empty;
                BindData(_lstInvoicesAddFollower);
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
                // Dismissing destroys the view, and OnDestroyView then invokes ReloadData.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns to list mode and resets the add form; clearing the name and email raises their
        /// TextChanged handlers, which put Done back in the alpha-80 colour.
        /// </summary>
        void ShowFollowerView()
        {
            try
            {
                txtAddFollowers.Text = Resources.GetString(Resource.String.fragment_addfollower_title);
                txtSave.Visibility = ViewStates.Visible;
                txtCancel.Visibility = ViewStates.Gone;
                edtSearch.Visibility = ViewStates.Visible;
                rltList.Visibility = ViewStates.Visible;
                textInputEmail.Visibility = ViewStates.Gone;
                edtEmail.Visibility = ViewStates.Gone;
                textInputName.Visibility = ViewStates.Gone;
                edtName.Visibility = ViewStates.Gone;
                txtDone.Visibility = ViewStates.Gone;
                edtName.Text = string.Empty;
                edtEmail.Text = string.Empty;
                var layoutParams = (FrameLayout.LayoutParams)lnrMain.LayoutParameters;
                // Fixed 300 dp height for list mode, replacing the WrapContent set by
                // RltAdd_Click.
                layoutParams.Height = Utils.DpToPixels(300);
                lnrMain.LayoutParameters = layoutParams;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Two server steps in order: create or find a user from name and email, then follow the
        /// invoice with that user's id. A null user or a false follow result leaves the form open
        /// with nothing changed and no message.
        /// </summary>
        async void TxtDone_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(edtEmail.Text))
                {
                    UserSearchModel resultmodel = await _invoiceDetailsModel.CreateFollowerBySearchAsync(edtName.Text, edtEmail.Text);
                    if (resultmodel != null)
                    {
                        // Assumes the host activity is an InvoiceDetailActivity; any other host
                        // gives null here and the resulting exception is caught below.
                        bool result = await (Activity as InvoiceDetailActivity)._viewModel.FollowInvoiceAsync(resultmodel.Id);
                        if (result)
                        {
                            // Added with IsSelected true and with the email kept, unlike
                            // AddFollower, which copies only name and id.
                            _lstInvoicesAddFollower.Add(new InvoiceFollowerModel
                            {
                                UserId = resultmodel.Id,
                                Name = resultmodel.Name,
                                Email = resultmodel.Email,
                                IsSelected = true
                            });
                            // Clearing the search raises its handler, which rebinds the list; the
                            // BindData call below repeats that bind after the new entry is added.
                            edtSearch.Text = string.Empty;
                            txtSearchAddSave.Visibility = ViewStates.Gone;
                            BindData(_lstInvoicesAddFollower);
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
        /// Awaited per keystroke, so several calls can overlap; rltLoader is hidden after each
        /// reply, even while a later request is still pending.
        /// </summary>
        async System.Threading.Tasks.Task SearchLoadApi(string searchtext)
        {
            try
            {
                rltLoader.Visibility = ViewStates.Visible;
                List<UserSearchModel> _lstFollowerSearchModel = await _invoiceDetailsModel.GetUserSearchAsync(searchtext);
                rltLoader.Visibility = ViewStates.Gone;
                // A response for text the box no longer holds is outdated and is ignored.
                if (searchtext != edtSearch.Text)
                    return;
                // A null reply leaves the list as it was, while an empty reply hides the list view
                // entirely.
                if (_lstFollowerSearchModel != null)
                {
                    _lstInvoicesSearchFollower = _lstFollowerSearchModel;
                    if (_lstInvoicesSearchFollower.Count > 0)
                    {
                        RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)lstInvoicesFollowers.LayoutParameters;
                        // Example: 5 matches cap the list at 170 dp and it scrolls, while 2
                        // matches let it wrap to their height; BindData uses the same threshold.
                        if (_lstInvoicesSearchFollower.Count > 2)
                            layoutParams.Height = Utils.DpToPixels(170);
                        else
                            layoutParams.Height = ViewGroup.LayoutParams.WrapContent;
                        lstInvoicesFollowers.LayoutParameters = layoutParams;
                        lstInvoicesFollowers.Visibility = ViewStates.Visible;
                        BindSearchData(_lstInvoicesSearchFollower);
                    }
                    else
                        lstInvoicesFollowers.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }
        /// <summary>
        /// Keeps one adapter for the whole dialog and switches it into search mode with the true
        /// flag, passing this fragment, the id and the current follower list along with the
        /// results.
        /// </summary>
        void BindSearchData(List<UserSearchModel> lstInvoicesSearchFollower)
        {
            try
            {
                if (invoicesFollowerDialogAdapter == null)

                {
                    invoicesFollowerDialogAdapter = new InvoicesFollowerDialogAdapter(Activity, lstInvoicesSearchFollower, true, this, _invoiceFollowerId, _lstInvoicesAddFollower);
                    lstInvoicesFollowers.Adapter = invoicesFollowerDialogAdapter;
                }
                else
                {
                    invoicesFollowerDialogAdapter.UpdateItemSearch(lstInvoicesSearchFollower, true, this, _invoiceFollowerId, _lstInvoicesAddFollower);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Shows the follower list through the same adapter in non-search mode with the false flag;
        /// an adapter first created here has no follower list of its own, unlike one created by
        /// BindSearchData.
        /// </summary>
        void BindData(List<InvoiceFollowerModel> lstInvoicesUpdatedFollower)
        {
            try
            {
                lstInvoicesFollowers.Visibility = ViewStates.Visible;
                RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)lstInvoicesFollowers.LayoutParameters;
                // Lists of three or more entries get 170 dp, and shorter lists wrap their content.
                if (lstInvoicesUpdatedFollower.Count > 2)
                    layoutParams.Height = Utils.DpToPixels(170);
                else
                    layoutParams.Height = ViewGroup.LayoutParams.WrapContent;
                lstInvoicesFollowers.LayoutParameters = layoutParams;
                if (invoicesFollowerDialogAdapter == null)
                {
                    invoicesFollowerDialogAdapter = new InvoicesFollowerDialogAdapter(Activity, lstInvoicesUpdatedFollower, false, this, _invoiceFollowerId);
                    lstInvoicesFollowers.Adapter = invoicesFollowerDialogAdapter;
                }
                else
                {
                    // Reuses the existing adapter so the list view keeps a single Adapter instance
                    // across mode switches.
                    invoicesFollowerDialogAdapter.UpdateItem(lstInvoicesUpdatedFollower, false, this, _invoiceFollowerId);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Public entry for adding a found user locally; it does not call the server, and it adds
        /// an entry even if the user id is already listed.
        /// </summary>
        public void AddFollower(UserSearchModel addInvoicesFollower)
        {
            try
            {
                _lstInvoicesAddFollower.Add(new InvoiceFollowerModel
                {
                    Name = addInvoicesFollower.Name,
                    UserId = addInvoicesFollower.Id,
                    IsSelected = true
                });
                txtAddFollowers.Text = Resources.GetString(Resource.String.fragment_addfollower_title);
                txtSave.Visibility = ViewStates.Visible;
                txtSearchAddSave.Visibility = ViewStates.Gone;
                // Clearing the search raises EdtSearch_TextChanged, which rebinds once before the
                // explicit BindData below.
                edtSearch.Text = string.Empty;
                BindData(_lstInvoicesAddFollower);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Leaves search mode: clears the box (which rebinds through the text handler), hides the
        /// keyboard and binds the follower list again.
        /// </summary>
        public void RefreshData()
        {
            try
            {
                edtSearch.Text = string.Empty;
                Utils.HideKeyboard(edtSearch);
                BindData(_lstInvoicesAddFollower);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Removes the follower from the local follower list
        /// </summary>
        /// <param name="removeInvoicesFollower"></param>
        public void DeleteFollower(UserSearchModel removeInvoicesFollower)
        {
            try
            {
                // Entries are matched on UserId, the field AddFollower and TxtDone_Click set from
                // the user's Id.
                InvoiceFollowerModel invoiceFollowerModel = new InvoiceFollowerModel
                {
                    Name = removeInvoicesFollower.Name,
                    Id = removeInvoicesFollower.Id
                };
                // Example: removing a user whose Id is 7 drops every entry with UserId 7,
                // duplicates included; the list view is not rebound here.
                _lstInvoicesAddFollower.RemoveAll(f => f.UserId == invoiceFollowerModel.Id);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
