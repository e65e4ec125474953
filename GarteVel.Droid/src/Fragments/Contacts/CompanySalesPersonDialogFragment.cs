/*
 * Lets the user pick from a searchable list of users and returns the choice as the host activity's
 * result. Flags set at creation decide which user list Init loads and which preselected id
 * BindData passes to SearchDataViewModel. OnCreateView styles the shared search layout, shows the
 * loader and starts Init. Once the users are loaded, BindData filters by the search text and fills
 * the list or shows the empty panel, and each keystroke reruns it. Search handlers are attached in
 * OnResume and detached in OnPause, and AddChannel serializes the chosen user and finishes the
 * activity.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.Contacts;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.ViewModels;
using Android.Content;
using Newtonsoft.Json;

namespace GarteVel.Droid.Fragments.Contacts
{
    public class CompanySalesPersonDialogFragment : BaseFragment
    {
        #region Private Variables
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        /// <summary>
        /// Mode flags set by NewInstace. _isContact and _isQuotation only affect which list Init
        /// loads, while _isSalesPerson, _isProjectLeader and _isAssignTo also choose the
        /// preselected id and the hint.
        /// </summary>
        private bool _isSalesPerson;
        private bool _isContact;
        private bool _isQuotation;
        private bool _isProjectLeader;
        private bool _isAssignTo;
        private ListView lstSalesPerson;
        private ImageView imgSearchCancel;
        #endregion

        #region Public Variables
        public Action<UserSearchModel> AddSalesPersonData;
        CompanySalesPersonDialogAdapter companysalespersondialogadapetr;
        SearchDataViewModel _searchDataViewModel;
        /// <summary>
        /// Preselected ids; BindData uses at most one of them, chosen by the first true flag among
        /// sales person, project leader and assign to.
        /// </summary>
        private int _salesId;
        private int _assignToId;
        private int _projectLeaderId;

        #endregion
        /// <summary>
        /// Copies every flag and id into fields. Several flags may be true at once, and the ordered
        /// checks in Init and BindData decide which one wins.
        /// </summary>
        public static CompanySalesPersonDialogFragment NewInstace(bool isSalesPerson, bool isContact, bool isQuotation, bool isProjectLeader, bool isAssignTo, int salesId, int projectLeaderId,int assignToId)
        {
            return new CompanySalesPersonDialogFragment()
            {
                _isSalesPerson = isSalesPerson,
                _isContact = isContact,
                _isQuotation = isQuotation,
                _isAssignTo = isAssignTo,
                _isProjectLeader = isProjectLeader,
                _salesId = salesId,
                _projectLeaderId = projectLeaderId,
                _assignToId = assignToId,
            };
        }
        #region Overrides
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_fragment_search_data, container, false);

            try
            {
                TextView txtProjectDialog = view.FindViewById<TextView>(Resource.Id.txtProjectDialog);
                LinearLayout lnrDialogHeader = view.FindViewById<LinearLayout>(Resource.Id.lnrDialogHeader);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);

                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                RelativeLayout rltDialogSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltDialogSearch);
                RelativeLayout rltResCustomerDetails = view.FindViewById<RelativeLayout>(Resource.Id.rltResCustomerDetails);
                lstSalesPerson = view.FindViewById<ListView>(Resource.Id.lstData);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                // The loader shows and the empty panel hides until Init finishes.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                TextView txtCreateContact = view.FindViewById<TextView>(Resource.Id.txtCreateContact);
                txtCreateContact.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtCreateContact.Text = Resources.GetString(Resource.String.strSaveNext);
                ProgressBar progress_bar = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                lnrDialogHeader.SetBackgroundColor(Utils.TopNavBackgroundColor);
                rltResCustomerDetails.Background = Helper.DrawableUtils.CustomDrawable(Android.Graphics.Color.Transparent, 5, 0, (int)Android.Graphics.Color.White, false);
                // The title is the same in every mode.
                txtProjectDialog.Text = Resources.GetString(Resource.String.strSalesperson);
                // All three branches set the same hint; when none of these flags is true, the hint
                // is left as the layout sets it.
                if (_isSalesPerson)
                {
                    edtSearch.Hint = Resources.GetString(Resource.String.strSearchAllCompny);
                }
                else if (_isProjectLeader)
                {
                    edtSearch.Hint = Resources.GetString(Resource.String.strSearchAllCompny);
                }
                else if (_isAssignTo)
                {
                    edtSearch.Hint = Resources.GetString(Resource.String.strSearchAllCompny);
                }
                edtSearch.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);
                _searchDataViewModel = new SearchDataViewModel();
                // Started without await, so the view is returned before the users load.
                Init();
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
                // Each += here pairs with a -= in OnPause, so a resumed fragment keeps one
                // subscription per handler.
                this.edtSearch.TextChanged += EdtSearch_TextChanged;
                this.imgSearchCancel.Click += ImgSearchCancel_Click;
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
                this.edtSearch.TextChanged -= EdtSearch_TextChanged;
                this.imgSearchCancel.Click -= ImgSearchCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion
        #region Events
        /// <summary>
        /// Every edit shows the clear icon and reruns the filter on the whole current text.
        /// </summary>
        private void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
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
        /// <summary>
        /// The first tap clears the text, which raises TextChanged, shows the icon again and
        /// rebinds the unfiltered list. A tap on an empty box hides the icon and the keyboard.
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
        #region Methods
        /// <summary>
        /// Calls LoadUserApiAsync(true) when quotation, contact or assign-to is set, and false
        /// otherwise. Example: only _isProjectLeader true loads with false, while _isAssignTo true
        /// loads with true even if _isSalesPerson is also set. Any exception hides the loader and
        /// is logged without binding.
        /// </summary>
        private async void Init()
        {
            try
            {
                if (_isQuotation || _isContact || _isAssignTo)
                {
                    await _searchDataViewModel.LoadUserApiAsync(true);
                }
                else
                {
                    await _searchDataViewModel.LoadUserApiAsync(false);
                }
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Picks the preselected id by the first true flag: sales person, then project leader, then
        /// assign to. With only _isContact or _isQuotation set, SelectUserId is not assigned here
        /// and keeps whatever value the view model holds. The adapter is created on the first
        /// non-empty FilterItems and updated afterwards, and an empty result shows the empty panel.
        /// </summary>
        private void BindData()
        {
            try
            {
                if (_isSalesPerson)
                {
                    _searchDataViewModel.SelectUserId = _salesId;
                }
                else if (_isProjectLeader)
                {
                    _searchDataViewModel.SelectUserId = _projectLeaderId;
                }
                else if (_isAssignTo)
                {
                    _searchDataViewModel.SelectUserId = _assignToId;
                }
                _searchDataViewModel.FilterData(edtSearch.Text);
                if (_searchDataViewModel.FilterItems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstSalesPerson.Visibility = ViewStates.Visible;
                    if (companysalespersondialogadapetr == null)
                    {
                        // The fragment itself is handed to the adapter along with the filtered
                        // users.
                        companysalespersondialogadapetr = new CompanySalesPersonDialogAdapter(Activity, _searchDataViewModel.FilterItems, this);
                        lstSalesPerson.Adapter = companysalespersondialogadapetr;
                    }
                    else
                    {
                        companysalespersondialogadapetr.UpdateItem(_searchDataViewModel.FilterItems,this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstSalesPerson.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// The chosen user is serialized to JSON under the "Model" extra and set as an Ok result,
        /// then the host activity finishes so its caller receives it.
        /// </summary>
        public void AddChannel(UserSearchModel addSalesPerson)
        {
            try
            {
                var resultIntent = new Intent();
                resultIntent.AddFlags(ActivityFlags.ClearTop);
                resultIntent.PutExtra("Model", JsonConvert.SerializeObject(addSalesPerson));
                Activity.SetResult(Result.Ok, resultIntent);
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
