/*
 * Shows a searchable list of saved payment tokens for the current partner in a dialog and returns
 * the chosen one through SelectedToken. OnCreateView takes the partner id from the hosting
 * RegisterPaymentActivity's view model, shows the loader and starts Init, which loads tokens and
 * performs the first BindData. While the fragment is resumed, each edit of the search box reruns
 * BindData, which filters by the box's text and shows either the list or the empty panel. AddToken
 * closes the dialog and then invokes the callback.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.Invoice;
using GarteVel.Models;
using GarteVel.ViewModels;
using System;

namespace GarteVel.Droid.Fragments.Invoice
{
    public class RegisterPaymentSavedPaymentDialogFragment : DialogFragment
    {
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstPaymentToken;
        private RegisterPaymentViewModel _registerPaymentViewModel;
        private RegisterPaymentSavedPaymentDialogAdapter registerPaymentSavedPaymentDialogAdapter;

        public static RegisterPaymentSavedPaymentDialogFragment NewInstace()
        {
            return new RegisterPaymentSavedPaymentDialogFragment();
        }

        public override void OnStart()
        {
            base.OnStart();
            // Full width, content height; a transparent background inset by 20 pixels on each side
            // replaces the default dialog frame.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);
            var d = new ColorDrawable(Color.Transparent);
            var insetDrawable = new InsetDrawable(d, 20);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Shares its layout with the account dialog, so the token list is found under the
            // lstTaxes id.
            var view = inflater.Inflate(Resource.Layout.layout_popup_invoice, container, false);
            try
            {
                var lblPopupTitle = view.FindViewById<TextView>(Resource.Id.txtPopupTitle);
                var lnrPopup = view.FindViewById<LinearLayout>(Resource.Id.lnrPopup);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                var lnrSearch = view.FindViewById<RelativeLayout>(Resource.Id.lnrpop);
                lstPaymentToken = view.FindViewById<ListView>(Resource.Id.lstTaxes);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                // The loader shows and the empty panel hides until the first BindData decides what
                // to display.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                var txtOrderLineEmpty = view.FindViewById<TextView>(Resource.Id.txtOrderLineEmpty);
                txtOrderLineEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtOrderLineEmpty.Text = Resources.GetString(Resource.String.payment_safe_saved);
                var spinkit = view.FindViewById<ProgressBar>(Resource.Id.spin_kit);
                spinkit.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                // The host must be a RegisterPaymentActivity: from any other activity the as cast
                // yields null, the dereference throws, the catch below logs it, and Init never
                // runs, so the loader stays visible.
                _registerPaymentViewModel = new RegisterPaymentViewModel { PartnerId = (Activity as GarteVel.Droid.Activity.Invoice.RegisterPaymentActivity).viewModel.PartnerId };
                lblPopupTitle.Text = Resources.GetString(Resource.String.payment_token);
                edtSearch.Hint = Resources.GetString(Resource.String.Search);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                // Init is async void, so the view is returned while tokens are still loading.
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
                // Added here and removed in OnPause, so one subscription exists while resumed.
                edtSearch.TextChanged += EdtSearch_TextChanged;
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
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void Init()
        {
            try
            {
                await _registerPaymentViewModel.LoadTokenApiAsync();
                // The loader is hidden on success and on failure alike; BindData runs only after a
                // successful load.
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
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
                // Filters the view model's loaded data by the search text into RegisterFiltertems;
                // unlike the account dialog, no SelectRegisterId is assigned first.
                _registerPaymentViewModel.CustomerFilterData(edtSearch.Text);
                // Zero matches show the empty panel with the payment_safe_saved text and hide the
                // list; one or more show the list.
                if (_registerPaymentViewModel.RegisterFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstPaymentToken.Visibility = ViewStates.Visible;
                    // The adapter is created and attached once; later binds pass the new filtered
                    // list and this fragment to UpdateItem.
                    if (registerPaymentSavedPaymentDialogAdapter == null)
                    {
                        registerPaymentSavedPaymentDialogAdapter = new RegisterPaymentSavedPaymentDialogAdapter(Activity, _registerPaymentViewModel.RegisterFiltertems, this);
                        lstPaymentToken.Adapter = registerPaymentSavedPaymentDialogAdapter;
                    }
                    else
                    {
                        registerPaymentSavedPaymentDialogAdapter.UpdateItem(_registerPaymentViewModel.RegisterFiltertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstPaymentToken.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Set by the caller; if left null, AddToken only closes the dialog.
        /// </summary>
        public Action<BaseTitleModel> SelectedToken;
        public void AddToken(BaseTitleModel addToken)
        {
            try
            {
                // Dismissal is requested before the callback runs.
                Dialog.Dismiss();
                SelectedToken?.Invoke(addToken);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
