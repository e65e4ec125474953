/*
 * Shows a searchable branch list in a dialog and hands the picked branch back through the
 * AddBranchData callback. OnCreateView finds the views, takes the view model from the hosting
 * CreateOpportunityActivity and starts Init, which awaits the branch load and then binds the list.
 * BindData filters the view model's branches by the search text and either creates the adapter or
 * refreshes it, showing the empty panel when nothing matches. The adapter receives this fragment
 * and calls AddBranch for a picked row, which closes the dialog before invoking the callback. The
 * search and cancel handlers are attached in OnResume and removed in OnPause.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Adapter;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments.CRM
{
    /// <summary>
    /// Branch picker for creating an opportunity. It works like the lead branch picker but is
    /// backed by CreateOpportunityViewModel from CreateOpportunityActivity.
    /// </summary>
    public class OpportunityBranchDialogFragment : DialogFragment
    {
        private TextView txtOrderLineCancel;
        private LinearLayout lnrPopupEmpty;
        private ImageView imgSearchCancel;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstBranch;

        /// <summary>
        /// Receives the branch the user picks; AddBranch invokes it after closing the dialog.
        /// </summary>
        public Action<BaseTitleModel> AddBranchData;
        /// <summary>
        /// Created on the first bind that finds matches and reused afterwards through UpdateItem,
        /// so the ListView keeps one adapter while the search text changes.
        /// </summary>
        OpportunityBranchDialogAdapter opportunityBranchDialogAdapter;
        public CreateOpportunityViewModel _createOpportunityViewModel;
        private int _branchId;

        /// <summary>
        /// The branch id lives only in this field, not in Arguments, so it does not survive the
        /// fragment being recreated; a recreated picker closes itself.
        /// </summary>
        public static OpportunityBranchDialogFragment NewInstace(int branchId)
        {
            var dialogFrag = new OpportunityBranchDialogFragment { _branchId = branchId };
            return dialogFrag;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Stretches the window to the screen width with its height following the content; the
            // transparent background, inset by 20 pixels on every side, leaves a margin around the
            // dialog's layout.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable colorDrawable = new ColorDrawable(Color.Transparent);
            InsetDrawable insetDrawable = new InsetDrawable(colorDrawable, 20);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_dropdown_popup, container, false);

            try
            {
                // A recreated dialog has lost its AddBranchData callback, so it closes itself.
                if (AddBranchData == null) Dismiss();
                var txtHeading = view.FindViewById<TextView>(Resource.Id.txtHeading);
                txtOrderLineCancel = view.FindViewById<TextView>(Resource.Id.txtPopupCancel);
                var rltHeading = view.FindViewById<RelativeLayout>(Resource.Id.rltHeading);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.img_search_cancel);
                var rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                lstBranch = view.FindViewById<ListView>(Resource.Id.lstList);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                // The loader stays visible and the empty panel hidden until Init's load finishes.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;

                var txtEmptyPopup = view.FindViewById<TextView>(Resource.Id.txtEmptyPopup);
                txtEmptyPopup.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmptyPopup.Text = Resources.GetString(Resource.String.no_records);

                ProgressBar progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                _createOpportunityViewModel = new CreateOpportunityViewModel();

                // The dialog shares the activity's view model, so the branch list it filters and
                // selects from is the one CreateOpportunityActivity holds.
                _createOpportunityViewModel = (Activity as CreateOpportunityActivity)._createOpportunityViewModel;

                txtHeading.Text = LocalizationResources.Branch;
                edtSearch.Hint = Resources.GetString(Resource.String.search);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);

                // Init is not awaited, so the view is returned while the branches are still
                // loading.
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

                // Handlers are attached here and detached in OnPause, so each resume adds them
                // once and a paused dialog reacts to no input.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                txtOrderLineCancel.Click += TxtOrderLineCancel_Click;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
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
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Awaits the branch load, then hides the loader and binds; on failure the loader is still
        /// hidden so it does not spin on, and nothing is bound until the search text changes.
        /// </summary>
        private async void Init()
        {
            try
            {
                await _createOpportunityViewModel.LoadBranchApiAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // A tap on a filled field clears the text, which raises TextChanged, rebinds the
                // full list and leaves the icon visible; a second tap on the now empty field hides
                // the keyboard and the icon.
                if (string.IsNullOrEmpty(edtSearch.Text))
                {
                    Utils.HideKeyboard(edtSearch);
                    imgSearchCancel.Visibility = ViewStates.Gone;
                }
                else
                    edtSearch.Text = string.Empty;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Every change refilters: typing "ab" binds twice, once for "a" and once for "ab".
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void BindData()
        {
            try
            {
                // Set before each filter pass, so the view model's SelectBranchId matches the id
                // this dialog was opened with whenever BranchCustomerFilterData and the adapter
                // read it.
                _createOpportunityViewModel.SelectBranchId = _branchId;
                _createOpportunityViewModel.BranchCustomerFilterData(edtSearch.Text);
                // An empty result, such as a search text that matches no branch, hides the list
                // and shows the no-records panel instead.
                if (_createOpportunityViewModel.BranchFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstBranch.Visibility = ViewStates.Visible;
                    if (opportunityBranchDialogAdapter == null)
                    {
                        opportunityBranchDialogAdapter = new OpportunityBranchDialogAdapter(Activity, _createOpportunityViewModel.BranchFiltertems, this);
                        lstBranch.Adapter = opportunityBranchDialogAdapter;
                    }
                    else
                        opportunityBranchDialogAdapter.UpdateItem(_createOpportunityViewModel.BranchFiltertems, this);
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstBranch.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        //Fragment Communications...
        public void AddBranch(BaseTitleModel addBranch)
        {
            try
            {
                // The caller receives the branch only after the dialog is closed; with no callback
                // set, a pick just closes the dialog.
                this.Dialog.Dismiss();
                AddBranchData?.Invoke(addBranch);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void TxtOrderLineCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancel closes the dialog without invoking AddBranchData, so the caller receives
                // nothing.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
