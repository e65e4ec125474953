/*
 * Shows a searchable dialog list of fiscal positions and returns the chosen FiscalPositionModel
 * through the AddFiscalPositionData callback. NewInstace stores the id of the position currently
 * in use. OnCreateView sets up the shared Common layout with the loader showing and starts Init.
 * Init awaits the view model's fiscal position load, hides the loader and calls BindData. BindData
 * gives the stored id and the search text to CreateContactViewModel for filtering, then shows
 * either the list or the empty panel. AddFiscalPosition closes the dialog and then invokes the
 * callback.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using GarteVel.ViewModels;
using Android.Widget;
using GarteVel.Droid.Adapter.Contacts;
using GarteVel.Models;
using Android.Text;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Graphics;
using GarteVel.Helpers;

namespace GarteVel.Droid.Fragments
{
    public class CompanyFiscalPositionDialogFragment : DialogFragment
    {
        private TextView txtProjectDialogCancel;
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstFiscalPosition;
        private ImageView imgSearchCancel;
        /// <summary>
        /// Set by the caller before the dialog is shown; it receives the chosen model after the
        /// dialog closes.
        /// </summary>
        public Action<FiscalPositionModel> AddFiscalPositionData;

        /// <summary>
        /// Built on the first BindData that finds matches and reused for every later search.
        /// </summary>
        CompanyFiscalPositionDialogAdapter companyFiscalPositionDialogAdapter;
        /// <summary>
        /// Created anew in every OnCreateView; it holds the loaded positions and the filtered list.
        /// </summary>
        public CreateContactViewModel _createContactViewModel;
        /// <summary>
        /// Id of the position in use when the dialog opened; it is copied into the view model on
        /// every bind.
        /// </summary>
        private int _fiscalPositionId;

        /// <summary>
        /// The id is kept on the instance, not in Arguments, so it lives only as long as this
        /// object. A fragment the system re-creates gets the default value of zero and closes
        /// itself.
        /// </summary>
        public static CompanyFiscalPositionDialogFragment NewInstace(int fiscalPositionId)
        {
            return new CompanyFiscalPositionDialogFragment { _fiscalPositionId = fiscalPositionId };
        }

        public override void OnStart()
        {
            base.OnStart();
            // Full-width window whose height fits the content, set after base.OnStart has set up
            // the dialog.
            this.Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable cd = new ColorDrawable(Color.Transparent);
            // The transparent background is inset 20 pixels on each side, which gives the
            // full-width window a visible margin.
            InsetDrawable insetDrawable = new InsetDrawable(cd, 20);
            this.Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Uses the same Common pick-list layout as the round-off dialog, with its generic ids.
            View rootView = inflater.Inflate(Resource.Layout.Common, container, false);

            try
            {
                // A recreated dialog has lost its AddFiscalPositionData callback, so it closes itself.
                if (AddFiscalPositionData == null) Dismiss();
                TextView textProjectHeader = rootView.FindViewById<TextView>(Resource.Id.txtCommonHeader);
                txtProjectDialogCancel = rootView.FindViewById<TextView>(Resource.Id.txtCommonDialogCancel);
                RelativeLayout rltContainer = rootView.FindViewById<RelativeLayout>(Resource.Id.rltCommonContainer);
                lnrPopupEmpty = rootView.FindViewById<LinearLayout>(Resource.Id.lnrCommonempty);
                edtSearch = rootView.FindViewById<EditText>(Resource.Id.edtCommonSearch);
                imgSearchCancel = rootView.FindViewById<ImageView>(Resource.Id.imgCommonSearchCancel);
                RelativeLayout rltEmptyLayout = rootView.FindViewById<RelativeLayout>(Resource.Id.rltCommonempty);
                lstFiscalPosition = rootView.FindViewById<ListView>(Resource.Id.lstCommon);
                rltLoader = rootView.FindViewById<RelativeLayout>(Resource.Id.RLTLoader);
                // The loader is shown from the start because Init loads data asynchronously. Init
                // hides it whether the load succeeds or fails.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;

                TextView noFound = rootView.FindViewById<TextView>(Resource.Id.txtNoFound);
                noFound.SetTypeface(FontFactory.GetRobotoRegular(this.Activity), TypefaceStyle.Normal);
                noFound.Text = Resources.GetString(Resource.String.CommonNotFound);

                ProgressBar progressBar = rootView.FindViewById<ProgressBar>(Resource.Id.prgService);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                _createContactViewModel = new CreateContactViewModel();
                textProjectHeader.Text = LocalizeStrings.LocalizationResources.FiscalPosition;
                edtSearch.Hint = Resources.GetString(Resource.String.CommonSearch);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(this.Activity), TypefaceStyle.Normal);

                // Init is async void and is not awaited, so OnCreateView returns the view while
                // the load is still running.
                Init();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return rootView;
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Each handler added here is removed in OnPause, so a resume after a pause does
                // not attach a second copy.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                txtProjectDialogCancel.Click += TxtProjectDialogCancel_Click;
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
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
                txtProjectDialogCancel.Click -= TxtProjectDialogCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Exceptions are caught here because no caller awaits an async void method. The loader is
        /// hidden on both paths. On failure BindData is not called, so neither the list nor the
        /// empty panel is updated.
        /// </summary>
        private async void Init()
        {
            try
            {
                await _createContactViewModel.LoadFiscalPositionApiAsync();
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
        /// A tap while the box holds text clears it, which fires TextChanged and filters the list
        /// again with empty text. A tap on an empty box hides the keyboard and the cancel icon.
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
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs on every edit. If it fires before Init's load has finished, BindData filters
        /// whatever the view model holds at that moment.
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

        private void TxtProjectDialogCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The stored id is written to SelectFiscalPositionId before every CustomerFilterData call,
        /// so each filter sees it. Unlike the round-off dialog, the list height here is left to the
        /// layout.
        /// </summary>
        private void BindData()
        {
            try
            {
                _createContactViewModel.SelectFiscalPositionId = _fiscalPositionId;
                _createContactViewModel.CustomerFilterData(CreateContactPopupType.FiscalPosition, edtSearch.Text);

                if (_createContactViewModel.FiscalPositionFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstFiscalPosition.Visibility = ViewStates.Visible;

                    if (companyFiscalPositionDialogAdapter == null)
                    {
                        companyFiscalPositionDialogAdapter = new CompanyFiscalPositionDialogAdapter(Activity, _createContactViewModel.FiscalPositionFiltertems, this);
                        lstFiscalPosition.Adapter = companyFiscalPositionDialogAdapter;
                    }
                    else
                    {
                        companyFiscalPositionDialogAdapter.UpdateItem(_createContactViewModel.FiscalPositionFiltertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstFiscalPosition.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Dismisses first and then invokes AddFiscalPositionData with the model; if the callback
        /// is null, the dialog only closes.
        /// </summary>
        public void AddFiscalPosition(FiscalPositionModel addFiscalPosition)
        {
            try
            {
                Dialog.Dismiss();
                AddFiscalPositionData?.Invoke(addFiscalPosition);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
