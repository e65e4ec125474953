/*
 * Shows a searchable branch picker as a dialog for the contact screen and passes the chosen branch
 * back through AddBranchData. The fragment does not own its data: OnCreateView takes the view
 * model from the hosting CreateContactActivity, and Init awaits the branch load on it before the
 * first bind. BindData then pushes the preselected branch id and the search text into that shared
 * view model and either fills the adapter or shows the empty panel. Search and cancel listeners
 * are attached in OnResume and removed in OnPause. AddBranch closes the dialog, then runs the
 * callback.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments
{
    public class ContactBranchDialogFragment : DialogFragment
    {
        private TextView txtOrderLineCancel;
        private LinearLayout lnrPopupEmpty;
        private ImageView imgSearchCancel;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstBranch;

        /// <summary>
        /// Must be set by the creator before the dialog is shown; AddBranch invokes it with the
        /// chosen branch.
        /// </summary>
        public Action<BaseTitleModel> AddBranchData;
        /// <summary>
        /// Created on the first bind that has matches and refreshed through UpdateItem after that.
        /// </summary>
        ContactBranchDialogAdapter contactBranchDialogAdapter;
        /// <summary>
        /// After OnCreateView this holds the host activity's instance, so filtering here changes
        /// BranchFiltertems as the activity sees it.
        /// </summary>
        public CreateContactViewModel _createContactViewModel;
        /// <summary>
        /// Set only by NewInstace and written into SelectBranchId before every filter.
        /// </summary>
        private int _branchId;

        /// <summary>
        /// The branch id is kept in a field and not in Arguments, so it is lost if Android
        /// recreates the fragment; a recreated picker closes itself. It is pushed into the view
        /// model on every bind.
        /// </summary>
        public static ContactBranchDialogFragment NewInstace(int branchId)
        {
            var dialogFrag = new ContactBranchDialogFragment { _branchId = branchId };
            return dialogFrag;
        }

        public override void OnStart()
        {
            base.OnStart();
            // The window exists by OnStart, so the full-width, content-height layout is applied
            // here.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable colorDrawable = new ColorDrawable(Color.Transparent);
            // The transparent background is inset by 20 pixels on each side, which gives the
            // full-width dialog a margin.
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
                // The loader stays visible and the empty panel hidden while Init awaits the branch
                // load.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;

                var txtEmptyPopup = view.FindViewById<TextView>(Resource.Id.txtEmptyPopup);
                txtEmptyPopup.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmptyPopup.Text = Resources.GetString(Resource.String.no_records);

                ProgressBar progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
                // Tints the indeterminate spinner with the navigation bar colour using Multiply.
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                _createContactViewModel = new CreateContactViewModel();

                // The host must be a CreateContactActivity. With any other host the cast yields
                // null, and the load in Init then throws; Init catches this, hides the loader and
                // logs it.
                _createContactViewModel = (Activity as CreateContactActivity)._createContactViewModel;

                txtHeading.Text = LocalizeStrings.LocalizationResources.Branch;
                edtSearch.Hint = Resources.GetString(Resource.String.search);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);

                // Init is async void and is not awaited, so OnCreateView returns while the
                // branches are still loading.
                Init();
            }
            catch (Exception ex)
            {
                // Errors here are only logged; the view is still returned, with any field after
                // the failing line left null.
                ex.LogException();
            }

            return view;
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();

                // These subscriptions are paired with the removals in OnPause, so repeated resumes
                // never stack handlers.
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
                // This undoes the OnResume subscriptions; without it, each resume would add
                // another copy.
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
        /// As async void, nothing can observe its failures, so every exception, including a failed
        /// load, is handled inside.
        /// </summary>
        private async void Init()
        {
            try
            {
                // The continuation after this await resumes on the UI thread's context, so
                // touching views afterwards is allowed. OnResume can attach the search listener
                // before the load finishes, so typing during the load binds against whatever the
                // view model holds at that moment.
                await _createContactViewModel.LoadBranchApiAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                // Hiding the loader on failure keeps the spinner from staying up after a failed
                // load.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // With text present, a tap only clears it; the resulting TextChanged rebinds the
                // full list and shows the icon again. A second tap on the empty box hides the
                // keyboard and the icon.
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
                // The icon reappears on any edit, including the programmatic clear from the cancel
                // icon.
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
                // The preselected id is reapplied before each filter, so every rebind sees the
                // same selection.
                _createContactViewModel.SelectBranchId = _branchId;
                _createContactViewModel.BranchCustomerFilterData(edtSearch.Text);
                // If nothing matches, the empty panel replaces the list and the adapter keeps its
                // previous items until the next non-empty result.
                if (_createContactViewModel.BranchFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstBranch.Visibility = ViewStates.Visible;
                    if (contactBranchDialogAdapter == null)
                    {
                        // Passing this fragment gives the adapter a reference back to the dialog.
                        contactBranchDialogAdapter = new ContactBranchDialogAdapter(Activity, _createContactViewModel.BranchFiltertems, this);
                        lstBranch.Adapter = contactBranchDialogAdapter;
                    }
                    else
                        contactBranchDialogAdapter.UpdateItem(_createContactViewModel.BranchFiltertems, this);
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
                // Dismissal comes first, then the callback; the null-conditional call skips it
                // when no callback is set.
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
                // Cancel closes the picker without calling AddBranchData.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
