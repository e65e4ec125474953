/*
 * Shows a searchable list of accounts in a dialog and hands the chosen one back through the
 * SelectAccount callback. The id given to NewInstace is kept in a field and copied into the view
 * model's SelectRegisterId on every BindData, just before the filter runs. OnCreateView binds the
 * views and starts Init, which loads accounts and performs the first BindData. While the fragment
 * is resumed, edits to the search box rebind, the clear icon empties or closes the search, and the
 * cancel text closes the dialog without a selection. AddAccount dismisses the dialog and then
 * invokes SelectAccount.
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
    public class RegisterPaymentAccountDialogFragment : DialogFragment
    {
        private TextView txtOrderLineCancel;
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstRegisterPayment;
        private ImageView imgSearchCancel;
        private RegisterPaymentViewModel _registerPaymentViewModel;
        private RegisterPaymentAccountDialogAdapter registerPaymentAccountDialogAdapter;
        /// <summary>
        /// Set only through NewInstace's initializer and never written to the fragment's arguments,
        /// so a fragment rebuilt by the system through its default constructor holds 0 here.
        /// </summary>
        private int _postDifferenceId;

        public static RegisterPaymentAccountDialogFragment NewInstace(int postDifferenceId)
        {
            return new RegisterPaymentAccountDialogFragment() { _postDifferenceId = postDifferenceId };
        }

        public override void OnStart()
        {
            base.OnStart();
            // Full width, content height; the transparent background inset by 20 pixels on each
            // side replaces the default dialog frame.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);
            var d = new ColorDrawable(Color.Transparent);
            var insetDrawable = new InsetDrawable(d, 20);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.layout_popup_invoice, container, false);
            try
            {
                // A recreated dialog has lost its SelectAccount callback, so it closes itself.
                if (SelectAccount == null) Dismiss();
                var lblPopupTitle = view.FindViewById<TextView>(Resource.Id.txtPopupTitle);
                var lnrPopup = view.FindViewById<LinearLayout>(Resource.Id.lnrPopup);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                var lnrSearch = view.FindViewById<RelativeLayout>(Resource.Id.lnrpop);
                lstRegisterPayment = view.FindViewById<ListView>(Resource.Id.lstTaxes);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                txtOrderLineCancel = view.FindViewById<TextView>(Resource.Id.txtOrderLineCancel);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                // The loader shows and the empty panel hides until Init's first BindData chooses
                // between the list and the empty panel.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                var txtOrderLineEmpty = view.FindViewById<TextView>(Resource.Id.txtOrderLineEmpty);
                txtOrderLineEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtOrderLineEmpty.Text = Resources.GetString(Resource.String.register_not_found);
                var spinkit = view.FindViewById<ProgressBar>(Resource.Id.spin_kit);
                spinkit.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                _registerPaymentViewModel = new RegisterPaymentViewModel();
                lblPopupTitle.Text = Resources.GetString(Resource.String.account);
                edtSearch.Hint = Resources.GetString(Resource.String.Search);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                // Init is async void, so OnCreateView returns the view while accounts are still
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
                edtSearch.TextChanged += EdtSearch_TextChanged;
                // The three handlers are added here and removed in OnPause, keeping one
                // subscription each while resumed.
                txtOrderLineCancel.Click += TxtOrderLineCancel_Click;
                imgSearchCancel.Click += ImgSearchCancel_Click;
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
                txtOrderLineCancel.Click -= TxtOrderLineCancel_Click;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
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
                await _registerPaymentViewModel.LoadAccountApiAsync();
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
                // Any text change, including clearing the box, shows the clear icon again.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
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
                // Clearing takes two taps: with the text "cash", the first tap empties the box,
                // which fires TextChanged, rebinds with empty search text and keeps the icon
                // visible; the second tap finds the box empty, hides the keyboard and hides the
                // icon.
                if (string.IsNullOrEmpty((edtSearch.Text)))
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


        private void BindData()
        {
            try
            {
                // Assigned before CustomerFilterData so the filter sees the id passed to
                // NewInstace on every rebind, not only the first.
                _registerPaymentViewModel.SelectRegisterId = _postDifferenceId;
                _registerPaymentViewModel.CustomerFilterData(edtSearch.Text);
                // Zero matches show the empty panel with the register_not_found text and hide the
                // list; one or more show the list.
                if (_registerPaymentViewModel.RegisterFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstRegisterPayment.Visibility = ViewStates.Visible;
                    // The adapter is created and attached once; later binds hand the new filtered
                    // list and this fragment to UpdateItem.
                    if (registerPaymentAccountDialogAdapter == null)
                    {
                        registerPaymentAccountDialogAdapter = new RegisterPaymentAccountDialogAdapter(Activity, _registerPaymentViewModel.RegisterFiltertems, this);
                        lstRegisterPayment.Adapter = registerPaymentAccountDialogAdapter;
                    }
                    else
                    {
                        registerPaymentAccountDialogAdapter.UpdateItem(_registerPaymentViewModel.RegisterFiltertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstRegisterPayment.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Set by the caller after NewInstace; when it is null at view creation the dialog
        /// dismisses itself, and AddAccount would only close the dialog.
        /// </summary>
        public Action<BaseTitleModel> SelectAccount;
        public void AddAccount(BaseTitleModel addAccount)
        {
            try
            {
                // Dismissal is requested before the callback runs.
                Dialog.Dismiss();
                SelectAccount?.Invoke(addAccount);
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
                // Closes the dialog without invoking SelectAccount, so the caller receives no
                // selection.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
