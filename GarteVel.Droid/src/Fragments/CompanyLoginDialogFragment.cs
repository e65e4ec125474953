/*
 * Shows a searchable company picker as a dialog and passes the chosen company back through the
 * AddCompanyData callback. OnCreateView finds the views, creates a fresh LoginViewModel and calls
 * Init. Init loads the company list synchronously through GetCompanyMode, hides the loader and
 * does the first bind. Every later bind comes from TextChanged on the search box: BindData pushes
 * the preselected id and the current text into the view model, refilters, and either feeds the
 * adapter or shows the empty panel. Listeners are attached in OnResume and removed in OnPause, and
 * AddCompany closes the dialog before it runs the callback.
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
    public class CompanyLoginDialogFragment : DialogFragment
    {
        private TextView txtProjectDialogCancel;
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstCompanyList;
        private ImageView imgSearchCancel;
        /// <summary>
        /// A new instance is created in every OnCreateView, so no filter state carries over from an
        /// earlier view of this fragment.
        /// </summary>
        public LoginViewModel _loginViewModel;
        /// <summary>
        /// Must be assigned by whoever creates the dialog before it is shown; AddCompany invokes it
        /// with the picked row.
        /// </summary>
        public Action<CompanyModel> AddCompanyData;
        /// <summary>
        /// Created on the first bind that has matches and reused through UpdateItem after that, so
        /// the ListView keeps one adapter for the life of the view.
        /// </summary>
        CompanyLoginDialogAdapter companyLoginDialogAdapter;
        /// <summary>
        /// Set only through NewInstace; BindData copies it into SelectCompanyId on every bind.
        /// </summary>
        int _companyId;

        /// <summary>
        /// The company id is held only in this field, so it is lost if the fragment is recreated;
        /// a recreated picker closes itself.
        /// </summary>
        public static CompanyLoginDialogFragment NewInstace(int companyId)
        {
            var dialogFrag = new CompanyLoginDialogFragment { _companyId = companyId };
            return dialogFrag;
        }

        public override void OnStart()
        {
            base.OnStart();
            // This runs in OnStart because the dialog window exists by then. The width fills the
            // screen and the height follows the content.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable colorDrawable = new ColorDrawable(Color.Transparent);
            // The transparent background is inset by 20 pixels on every side, which leaves a
            // margin around the full-width dialog.
            InsetDrawable insetDrawable = new InsetDrawable(colorDrawable, 20);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_company_popup, container, false);

            try
            {
                // A recreated dialog has lost its AddCompanyData callback, so it closes itself.
                if (AddCompanyData == null) Dismiss();
                var txtHeading = view.FindViewById<TextView>(Resource.Id.txtHeading);
                txtProjectDialogCancel = view.FindViewById<TextView>(Resource.Id.txtProjectDialogCancel);
                var rltProjectHeading = view.FindViewById<RelativeLayout>(Resource.Id.rltHeading);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.img_search_cancel);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                var rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                lstCompanyList = view.FindViewById<ListView>(Resource.Id.lstList);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                // The loader is shown and the empty panel hidden until the list is filled. Init
                // below is synchronous, so the loader is hidden again before the view is returned.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;

                var txtEmptyPopup = view.FindViewById<TextView>(Resource.Id.txtEmptyPopup);
                txtEmptyPopup.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmptyPopup.Text = Resources.GetString(Resource.String.no_company_found);
                ProgressBar progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
                // Multiply tints the spinner's indeterminate drawable with the navigation bar
                // colour.
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                // GetCompanyMode in Init fills this view model before any bind reads it.
                _loginViewModel = new LoginViewModel();

                txtHeading.Text = LocalizeStrings.LocalizationResources.Company;
                edtSearch.Hint = Resources.GetString(Resource.String.search);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                Init();
            }
            catch (Exception ex)
            {
                // A failure while building the view is only logged and the view is still returned.
                // Fields assigned after the failing line stay null, and later handlers meet that
                // inside their own try blocks.
                ex.LogException();
            }

            return view;
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Handlers are attached here and detached in OnPause, so each resume adds exactly
                // one subscription. The views they touch were assigned in OnCreateView.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                txtProjectDialogCancel.Click += TxtProjectDialogCancel_Click;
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
                // This mirrors the subscriptions in OnResume; without it, the next resume would
                // attach a second copy of each handler.
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
                txtProjectDialogCancel.Click -= TxtProjectDialogCancel_Click;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Clearing takes two steps. If there is text, a tap empties the box, which raises
                // TextChanged, rebinds the full list and shows the icon again. If the box is
                // already empty, a tap hides the keyboard and the icon, so "ab" takes two taps to
                // close.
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
                // Any edit shows the icon and refilters, including the clear done by the cancel
                // icon.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void Init()
        {
            try
            {
                // The load is synchronous, so the BindData call below already sees the full list.
                _loginViewModel.GetCompanyMode();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                // The loader is hidden on failure as well, so a failed load does not leave the
                // spinner showing.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void TxtProjectDialogCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes the picker without invoking AddCompanyData.
                Dialog.Dismiss();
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
                // The preselected id is pushed before filtering on every bind, so each refilter
                // sees it.
                _loginViewModel.SelectCompanyId = _companyId;
                _loginViewModel.FilterCompanyModeData(edtSearch.Text);
                // When there are matches, the list is shown and the adapter is created or
                // refreshed. When there are none, the empty panel replaces the list and the
                // adapter keeps its old items.
                if (_loginViewModel.CompanyFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstCompanyList.Visibility = ViewStates.Visible;
                    if (companyLoginDialogAdapter == null)
                    {
                        // The adapter is handed this fragment, which gives the rows a reference
                        // back to the dialog.
                        companyLoginDialogAdapter = new CompanyLoginDialogAdapter(Activity, _loginViewModel.CompanyFiltertems, this);
                        lstCompanyList.Adapter = companyLoginDialogAdapter;
                    }
                    else
                        companyLoginDialogAdapter.UpdateItem(_loginViewModel.CompanyFiltertems, this);
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstCompanyList.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void AddCompany(CompanyModel companyModel)
        {
            try
            {
                // The dialog is dismissed before the callback runs, and a null callback is skipped
                // by the null-conditional call.
                this.Dialog.Dismiss();
                AddCompanyData?.Invoke(companyModel);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
