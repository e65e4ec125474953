/*
 * Shows a branch picker dialog over CreateQuotationActivity, loading branches through the
 * activity's own CreateQuotationViewModel and filtering them as the user types. OnCreateView binds
 * the views and starts Init, which awaits the branch load, hides the loader and calls BindData.
 * Every later change to the search text calls BindData again with the current text. Event handlers
 * are attached in OnResume and detached in OnPause. A selection reaching AddBranch closes the
 * dialog and passes the chosen BaseTitleModel to the AddBranchData callback, which the caller sets
 * after NewInstace.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Adapter;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments
{
    public class BranchDialogFragment : DialogFragment
    {
        TextView txtOrderLineCancel;
        LinearLayout lnrPopupEmpty;
        ImageView imgSearchCancel;
        EditText edtSearch;
        RelativeLayout rltLoader;

        /// <summary>
        /// Set by the caller after construction and invoked from AddBranch with the chosen branch;
        /// the null-conditional call there tolerates it being unset.
        /// </summary>
        public Action<BaseTitleModel> AddBranchData;

        ListView lstBranch;
        BranchDialogAdapter branchDialogAdapter;

        /// <summary>
        /// After OnCreateView this points at the host activity's view model, so the loaded
        /// branches, the filter results and SelectBranchId live on the activity and are shared with
        /// it.
        /// </summary>
        public CreateQuotationViewModel _createQuotationViewModel;
        /// <summary>
        /// Copied into the view model's SelectBranchId before every filter pass in BindData.
        /// </summary>
        int _branchId;

        /// <summary>
        /// branchId is held in a field rather than in arguments, so it does not survive the
        /// fragment being recreated; a recreated picker closes itself.
        /// </summary>
        public static BranchDialogFragment NewInstace(int branchId)
        {
            return new BranchDialogFragment
            { _branchId = branchId };
        }

        public override void OnStart()
        {
            base.OnStart();
            // Full screen width, with the height sized to the content.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent);
            // A transparent background inset by 20 pixels on every side leaves a clear margin
            // around the dialog content.
            ColorDrawable d = new ColorDrawable(Color.Transparent);
            InsetDrawable inset = new InsetDrawable(d, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragmentbranch, container, false);
            try
            {
                // A recreated dialog has lost its AddBranchData callback, so it closes itself.
                if (AddBranchData == null) Dismiss();
                var txtPopupAddTax = view.FindViewById<TextView>(Resource.Id.txtPopupAddTax);
                txtOrderLineCancel = view.FindViewById<TextView>(Resource.Id.txtOrderLineCancel);
                var rltTitlebar = view.FindViewById<RelativeLayout>(Resource.Id.rltTitlebar);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                var rltClose = view.FindViewById<RelativeLayout>(Resource.Id.rltClose);
                lstBranch = view.FindViewById<ListView>(Resource.Id.lstBranch);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                // The loader stays visible and the empty message hidden until Init finishes,
                // whether it succeeds or fails.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;

                var txtEmpty = view.FindViewById<TextView>(Resource.Id.txtEmpty);
                txtEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmpty.Text = Resources.GetString(Resource.String.empty_branchs);

                var prgLoading = view.FindViewById<ProgressBar>(Resource.Id.prgLoading);
                // Tints the indeterminate spinner with the top bar color using Multiply blending.
                prgLoading.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                _createQuotationViewModel = new CreateQuotationViewModel();
                // The cast requires the host to be CreateQuotationActivity; with any other host
                // the as yields null, the member access throws, and the catch below logs it,
                // skipping the remaining setup and Init.
                _createQuotationViewModel = (Activity as CreateQuotationActivity)._createQuotationViewModel;

                txtPopupAddTax.Text = LocalizationResources.Branch;
                edtSearch.Hint = Resources.GetString(Resource.String.search_taxes);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);

                // Runs only after every field that Init and BindData touch has been assigned; Init
                // is async void, so OnCreateView returns while the load is still in progress.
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
                // Attaching on resume and removing on pause keeps each handler subscribed once;
                // attaching without the matching removal would stack a duplicate on every resume.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                txtOrderLineCancel.Click += TxtOrderLineCancel_Click;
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
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
                txtOrderLineCancel.Click -= TxtOrderLineCancel_Click;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Because this is async void, no exception can reach the caller, so both paths hide the
        /// loader themselves. If the load fails, BindData is not called here and the list stays
        /// unbound until the user types.
        /// </summary>
        async void Init()
        {
            try
            {
                await _createQuotationViewModel.LoadBranchApiAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {                
                // Cancel works in two steps: with text present, the first tap clears it, which
                // raises TextChanged, shows this icon again and rebinds the full list; a second
                // tap on the now empty box hides the keyboard and the icon.
                if (string.IsNullOrEmpty(edtSearch.Text))
                {
                    Utils.HideKeyboard(edtSearch);
                    imgSearchCancel.Visibility = ViewStates.Gone;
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

        void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Any change, including one that empties the box, makes the clear icon visible
                // again.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        void BindData()
        {
            try
            {
                // The selected id is set on the view model before filtering, so it is in place
                // when the filtered list is built.
                _createQuotationViewModel.SelectBranchId = _branchId;
                // Filters by the current search text; an empty box passes an empty string.
                _createQuotationViewModel.BranchCustomerFilterData(edtSearch.Text);
                if (_createQuotationViewModel.BranchFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstBranch.Visibility = ViewStates.Visible;
                    // The adapter is created on the first non-empty result and reused afterwards
                    // through UpdateItem, with this fragment handed over alongside the items each
                    // time. If the first result is empty, no adapter exists yet, and the next
                    // non-empty result creates it.
                    if (branchDialogAdapter == null)
                    {
                        branchDialogAdapter = new BranchDialogAdapter(Activity, _createQuotationViewModel.BranchFiltertems, this);
                        lstBranch.Adapter = branchDialogAdapter; 
                    }
                    else
                    {
                        branchDialogAdapter.UpdateItem(_createQuotationViewModel.BranchFiltertems, this);
                    }
                }
                else
                {
                    // With no matches, the list is hidden and the empty-branches message is shown
                    // instead.
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstBranch.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public void AddBranch(BaseTitleModel addBranch)
        {
            try
            {
                // The dialog is closed before the callback runs, so the callback executes with the
                // picker already dismissed.
                Dialog.Dismiss();
                AddBranchData?.Invoke(addBranch);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void TxtOrderLineCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Closing from the cancel text never calls AddBranchData, so the caller gets no
                // callback.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


    }
}
