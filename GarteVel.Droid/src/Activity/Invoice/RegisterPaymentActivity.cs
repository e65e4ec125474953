/*
 * Registers an inbound payment against an invoice on an Android screen. It reads the invoice and
 * partner ids from the launching intent, loads register defaults, journals, write-off accounts and
 * payment methods through RegisterPaymentViewModel, and fills the form from the loaded request.
 * Choices made in dialog fragments and in image rows that act as radio buttons are stored in
 * paymentRequest and in a set of id fields. Editing the amount recomputes the difference from the
 * loaded default and reloads the journals. Validate copies the form into the request, sends it
 * with the keep-open flag, and closes the screen with Result.Ok on success; handlers are attached
 * in OnResume and detached in OnPause.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;
using GarteVel.Droid.Fragments.Invoice;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Models.Response;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Activity.Invoice
{
    /// <summary>
    /// Locked to portrait. The class also acts as the date listener, so datePickerDialog reports
    /// the picked date back to OnDateSet on this activity.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class RegisterPaymentActivity : BaseActivity, DatePickerDialog.IOnDateSetListener
    {
        //UI
        #region
        Button btnValidate, btnCancel;
        /// <summary>
        /// These image views act as radio buttons. The selected one shows check_fill tinted with
        /// Utils.TopNavBackgroundColor; the other in its pair shows checkcircle with its tint
        /// cleared.
        /// </summary>
        private ImageView radioKeepOpen, radioMarkInvoicePaid, radioManual, radioElectronic;
        private TextInputEditText edtPaymentAmount, edtMemo, edtLabel;
        /// <summary>
        /// Clickable rows that open the date picker and the selection dialogs. rltJounralValue and
        /// rltPaymentJournalValue are swapped by EdtPaymentAmount_TextChanged depending on whether
        /// the amount is zero.
        /// </summary>
        private RelativeLayout rltPaymentDate, rltPaymentJournal, rltPostDifference, rltJounralValue,
        rltJournal, rltSavedPayment, rltPaymentJournalValue;
        /// <summary>
        /// Sections whose visibility changes at run time. OnCreate starts lnrPaymentDifference,
        /// lnrPostDifference, lnrSavedPayment and lnrPaymentType hidden, and the click, amount and
        /// load handlers reveal them.
        /// </summary>
        private LinearLayout lnrPaymentDifference, lnrPostDifference, lnrKeepOpen, lnrMarkInvoicePaid, lnrManual,lnrElectronic,
        lnrSavedPayment, lnrPaymentType;
        private TextView txtPaymentDateValue, txtPaymentJournalValue, txtPostDifference,
        txtPaymentDifferenceValue, txtPostDifferenceValue, txtJournal, txtJournalValue,  txtSavedPaymentTokenValue;

        #endregion

        //Variable
        #region
        DatePickerDialog datePickerDialog;
        /// <summary>
        /// Set only by OnDateSet. The request reads the date from txtPaymentDateValue's text, not
        /// from this field.
        /// </summary>
        DateTime paymentDate;
        /// <summary>
        /// Titles of the loaded journals, rebuilt each time SetJournalData or BindData sees a
        /// non-empty journal list.
        /// </summary>
        List<string> lstPaymentJournal;
        /// <summary>
        /// True means the invoice stays open and false means it is marked paid. BindData sets it
        /// from "open" and "reconcile", and BtnValidate_Click passes it as the second argument to
        /// RegisterPayment.
        /// </summary>
        bool isKeepOpen;
        /// <summary>
        /// Starts as an empty request so that dialog callbacks have an object to write into before
        /// loading ends. BindData then replaces it with viewModel.Register.
        /// </summary>
        RegisterPaymentRequest paymentRequest = new RegisterPaymentRequest();
        /// <summary>
        /// True while the manual method is selected. UpdatePostDifferenceLayout also reads it to
        /// choose the difference section's top margin.
        /// </summary>
        bool isManual = false;
        /// <summary>
        /// When true, an account picked in the write-off account dialog fills the difference text
        /// and tokenId instead of the write-off fields.
        /// </summary>
        bool isToken = false;
        /// <summary>
        /// Ids kept from dialog picks and loaded data. paymentJounralId, journalId and
        /// postDifferenceId are handed back to their dialogs as the preselected item, and
        /// RegisterId, tokenId and partnerId are copied into the request on validate.
        /// </summary>
        int partnerId, RegisterId, tokenId, paymentJounralId, journalId, postDifferenceId;
        /// <summary>
        /// True while the entered amount is zero, so journal loads then use the zero-amount list.
        /// </summary>
        public bool isZeroAmount = false;
        /// <summary>
        /// Amount from the loaded register defaults, set in BindData. The typed amount is compared
        /// against it to derive the payment difference.
        /// </summary>
        private double DefaultAmount;
        #endregion

        //Class
        public RegisterPaymentViewModel viewModel;
        /// <summary>
        /// Stays null until the user taps manual or electronic. BtnValidate_Click falls back to the
        /// first loaded payment mode when it is still null.
        /// </summary>
        private PaymentMethodValues selectedPaymentMethod;
        /// <summary>
        /// Transaction and previous-dialog fields shared by the four dialog openers; each opener
        /// overwrites them before use.
        /// </summary>
        private Android.Support.V4.App.FragmentTransaction fragmentTransaction;
        private Android.Support.V4.App.Fragment fragmentPrev;

        /// <summary>
        /// Finds views, applies fonts, hides the optional sections, and preselects keep-open and
        /// manual. It then builds a date picker set to today and creates the view model from the
        /// intent ids. Any exception is logged and the screen stays as built so far.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.registerpayment_activity);
                var toolBar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                SetUpActionBar(toolBar, txtTitle, Resources.GetString(Resource.String.paymentInBoundTitle));
                txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);


                btnValidate = FindViewById<Button>(Resource.Id.btnValidate);
                btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
                radioKeepOpen = FindViewById<ImageView>(Resource.Id.radioKeepOpen);
                radioMarkInvoicePaid = FindViewById<ImageView>(Resource.Id.radioMarkInvoicePaid);
                radioManual = FindViewById<ImageView>(Resource.Id.radioManual);
                radioElectronic = FindViewById<ImageView>(Resource.Id.radioElectronic);
                lnrPaymentDifference = FindViewById<LinearLayout>(Resource.Id.lnrPaymentDifference);
                lnrPostDifference = FindViewById<LinearLayout>(Resource.Id.lnrPostDifference);
                rltPaymentDate = FindViewById<RelativeLayout>(Resource.Id.rltPaymentDate);
                rltPaymentJournal = FindViewById<RelativeLayout>(Resource.Id.rltPaymentJournal);
                rltPostDifference = FindViewById<RelativeLayout>(Resource.Id.rltPostDifference);
                lnrKeepOpen = FindViewById<LinearLayout>(Resource.Id.lnrKeepOpen);
                lnrMarkInvoicePaid = FindViewById<LinearLayout>(Resource.Id.lnrMarkInvoicePaid);

                rltSavedPayment = FindViewById<RelativeLayout>(Resource.Id.rltSavedPayment);
                lnrManual = FindViewById<LinearLayout>(Resource.Id.lnrManual);
                lnrElectronic = FindViewById<LinearLayout>(Resource.Id.lnrElectronic);
                lnrSavedPayment = FindViewById<LinearLayout>(Resource.Id.lnrSavedPayment);
                lnrPaymentType = FindViewById<LinearLayout>(Resource.Id.lnrPaymentType);

                var keepOpenArrow = FindViewById<ImageView>(Resource.Id.keepOpenArrow);

                rltJounralValue = FindViewById<RelativeLayout>(Resource.Id.rltJounralValue);
                rltJournal = FindViewById<RelativeLayout>(Resource.Id.rltJournal);
                var journalArrow = FindViewById<ImageView>(Resource.Id.journalArrow);
                txtJournalValue = FindViewById<TextView>(Resource.Id.txtJournalValue);

                rltPaymentJournalValue = FindViewById<RelativeLayout>(Resource.Id.rltPaymentJournalValue);


                edtPaymentAmount = FindViewById<TextInputEditText>(Resource.Id.edtPaymentAmount);
                edtMemo = FindViewById<TextInputEditText>(Resource.Id.edtMemo);
                edtLabel = FindViewById<TextInputEditText>(Resource.Id.edtLabel);
                txtPaymentDateValue = FindViewById<TextView>(Resource.Id.txtPaymentDateValue);
                txtPaymentJournalValue = FindViewById<TextView>(Resource.Id.txtPaymentJournalValue);
                txtPaymentDifferenceValue = FindViewById<TextView>(Resource.Id.txtPaymentDifferenceValue);
                txtPostDifferenceValue = FindViewById<TextView>(Resource.Id.txtPostDifferenceValue);
                txtSavedPaymentTokenValue = FindViewById<TextView>(Resource.Id.txtSavedPaymentTokenValue);

                ((TextView)edtPaymentAmount).SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                ((TextView)edtMemo).SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                ((TextView)edtLabel).SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtPaymentDateValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtPaymentJournalValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtPaymentDifferenceValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtPostDifferenceValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtJournalValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtSavedPaymentTokenValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);


                var txtLabelPaymentJournal = FindViewById<TextView>(Resource.Id.txtLabelPaymentJournal);
                txtLabelPaymentJournal.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                var txtLabelPaymentDate = FindViewById<TextView>(Resource.Id.txtLabelPaymentDate);
                txtLabelPaymentDate.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                var txtPaymentDifference = FindViewById<TextView>(Resource.Id.txtPaymentDifference);
                txtPaymentDifference.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                var txtPaymentAmount = FindViewById<TextView>(Resource.Id.txtPaymentAmount);
                txtPaymentAmount.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                var txtPaymentMethod = FindViewById<TextView>(Resource.Id.txtPaymentMethod);
                txtPaymentMethod.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                txtPostDifference = FindViewById<TextView>(Resource.Id.txtPostDifference);
                txtPostDifference.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                var label = FindViewById<TextView>(Resource.Id.label);
                label.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                label.Text = "₹";
                var txtLabelMemo = FindViewById<TextView>(Resource.Id.txtLabelMemo);
                txtLabelMemo.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                var txtLabelSavedPaymentToken = FindViewById<TextView>(Resource.Id.txtLabelSavedPaymentToken);
                txtLabelSavedPaymentToken.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                var txtLabelRegistrationDetail = FindViewById<TextView>(Resource.Id.txtLabelRegistrationDetail);
                txtLabelRegistrationDetail.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                var txtPaymentDetail = FindViewById<TextView>(Resource.Id.txtPaymentDetail);
                txtPaymentDetail.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                txtJournal = FindViewById<TextView>(Resource.Id.txtJournal);
                txtJournal.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
              

                // Difference, post-difference, saved-token and payment-type sections start hidden,
                // and the zero-amount journal row does too. Later loads and edits reveal them as
                // needed.
                lnrPaymentDifference.Visibility = ViewStates.Gone;

                lnrPostDifference.Visibility = ViewStates.Gone;
                lnrSavedPayment.Visibility = ViewStates.Gone;
                lnrPaymentType.Visibility = ViewStates.Gone;

                rltJounralValue.Visibility = ViewStates.Gone;
                // Expects the validate button's background to be a StateListDrawable. SrcAtop
                // tints its drawn pixels with the nav bar color.
                var drawableBtnValidate = btnValidate.Background as StateListDrawable;
                drawableBtnValidate.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                btnValidate.Background = drawableBtnValidate;

                // Default choices: keep the invoice open and pay manually. These match the flags
                // set just before, so the icons and state agree until BindData or a tap changes
                // them.
                isKeepOpen = true;
                radioKeepOpen.SetImageResource(Resource.Drawable.check_fill);
                radioKeepOpen.SetColorFilter(Utils.TopNavBackgroundColor);
                isManual = true;
                radioManual.SetImageResource(Resource.Drawable.check_fill);
                radioManual.SetColorFilter(Utils.TopNavBackgroundColor);
                DateTime date = DateTime.Now;
                // DatePickerDialog months are zero-based, hence Month - 1. For example, a current
                // month of 3 opens the picker at index 2, and OnDateSet adds the 1 back.
                datePickerDialog = new DatePickerDialog(this, Resource.Style.DatePickerTheme, this, date.Year, date.Month - 1, date.Day);

                // Missing intent extras give 0 for both the partner and the invoice id.
                partnerId = Intent.GetIntExtra("PartnerId", 0);
                viewModel = new RegisterPaymentViewModel() { RefId = Intent.GetIntExtra("InvoiceId", 0), PartnerId = partnerId };
                // With no Register yet, LoadApi runs with the loading indicator and OnCreate
                // awaits it. Otherwise the load starts without being awaited and BindData fills
                // the form from the existing Register straight away.
                if (viewModel.Register == null)
                {
                    await LoadApi(true);
                }
                else
                {
                    LoadApi(false);
                    BindData();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Each handler attached here is removed in OnPause, so repeated pause and resume cycles
        /// never stack duplicate subscriptions. ApiCall then makes sure a payment journal and its
        /// payment methods are loaded.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                rltPaymentDate.Click += RltPaymentDate_Click;
                rltPaymentJournal.Click += RltPaymentJournal_Click;
                lnrKeepOpen.Click += LnrKeepOpen_Click;
                lnrMarkInvoicePaid.Click += LnrMarkInvoicePaid_Click;
                rltPostDifference.Click += RltPostDifference_Click;
                rltJournal.Click += RltJournal_Click;
                edtPaymentAmount.TextChanged += EdtPaymentAmount_TextChanged;
                btnValidate.Click += BtnValidate_Click;
                btnCancel.Click += BtnCancel_Click;
                rltSavedPayment.Click += RltSavedPayment_Click;
                lnrManual.Click += LnrManual_Click;
                lnrElectronic.Click += LnrElectronic_Click;
                // Runs on every resume, but the journal list is only refetched when it is empty.
                // The "Bank" journal and the payment methods are reapplied each time.
                await ApiCall();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Detaches exactly the handlers OnResume attached, so no taps or text edits are handled
        /// while the screen is paused.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                rltPaymentDate.Click -= RltPaymentDate_Click;
                rltPaymentJournal.Click -= RltPaymentJournal_Click;
                lnrKeepOpen.Click -= LnrKeepOpen_Click;
                lnrMarkInvoicePaid.Click -= LnrMarkInvoicePaid_Click;
                rltPostDifference.Click -= RltPostDifference_Click;
                rltJournal.Click -= RltJournal_Click;
                edtPaymentAmount.TextChanged -= EdtPaymentAmount_TextChanged;
                btnValidate.Click -= BtnValidate_Click;
                btnCancel.Click -= BtnCancel_Click;
                rltSavedPayment.Click -= RltSavedPayment_Click;
                lnrManual.Click -= LnrManual_Click;
                lnrElectronic.Click -= LnrElectronic_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Cancel, the toolbar home arrow and a successful validate all end up here. The base call
        /// is followed by an explicit Finish and the exit animation.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                this.Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                int id = item.ItemId;


                // The toolbar's home arrow behaves like the back button.
                if (id == Android.Resource.Id.Home)
                {
                    OnBackPressed();
                    return true;
                }

                return base.OnOptionsItemSelected(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);

            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs on every edit of the amount. It decides between the zero, partial and full-amount
        /// layouts, then reloads the journals and the on-change data for the new amount. Any
        /// exception, including one from parsing text that is not a number, is logged and the
        /// reload does not run.
        /// </summary>
        private async void EdtPaymentAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Empty text returns before parsing, so clearing the field leaves the previous
                // layout and Register.Amount unchanged.
                if (edtPaymentAmount.Text.ToString() == string.Empty)
                {
                    return;
                }
                if (edtPaymentAmount.Text.ToString() != null)
                {
                    double enteredAmount = Convert.ToDouble(edtPaymentAmount.Text);
                    isZeroAmount = false;
                    // Zero amount: the zero-amount journal row replaces the payment journal row
                    // and the invoice is switched to marked paid. The difference shown is the full
                    // default, so a default of 500 shows "₹ 500".
                    if (enteredAmount == 0)
                    {
                        isZeroAmount = true;
                        rltJounralValue.Visibility = ViewStates.Visible;
                        rltPaymentJournalValue.Visibility = ViewStates.Gone;
                        isKeepOpen = false;
                        lnrPostDifference.Visibility = ViewStates.Visible;
                        lnrPaymentDifference.Visibility = ViewStates.Visible;
                        radioMarkInvoicePaid.SetImageResource(Resource.Drawable.check_fill);
                        radioMarkInvoicePaid.SetColorFilter(Utils.TopNavBackgroundColor);
                        radioKeepOpen.ClearColorFilter();
                        radioKeepOpen.SetImageResource(Resource.Drawable.checkcircle);
                        txtPaymentDifferenceValue.Text = $"{"₹"} {DefaultAmount}";
                    }
                    else if (enteredAmount != DefaultAmount)
                    {
                        double difference = DefaultAmount - enteredAmount;
                        isKeepOpen = true;
                        radioKeepOpen.SetImageResource(Resource.Drawable.check_fill);
                        radioKeepOpen.SetColorFilter(Utils.TopNavBackgroundColor);
                        radioMarkInvoicePaid.ClearColorFilter();
                        radioMarkInvoicePaid.SetImageResource(Resource.Drawable.checkcircle);
                        // Margin is recomputed before the sections are shown, and the
                        // post-difference row is hidden because keep-open is now selected.
                        UpdatePostDifferenceLayout();
                        lnrPostDifference.Visibility = ViewStates.Gone;
                        rltPaymentJournalValue.Visibility = ViewStates.Visible;
                        lnrPaymentDifference.Visibility = ViewStates.Visible;
                        rltJounralValue.Visibility = ViewStates.Gone;
                        txtPaymentDifferenceValue.Text = $"{"₹"} {difference.ToString()}";
                    }
                    else
                    {
                        // Amount equal to the default: no difference to show, so both the
                        // difference section and the zero-amount journal row are hidden.
                        rltJounralValue.Visibility = ViewStates.Gone;
                        lnrPaymentDifference.Visibility = ViewStates.Gone;
                    }
                }
                // Clears the selected journal before the reload. SetJournalData then shows a
                // journal only if Register.JournalId matches an item in the newly loaded list.
                viewModel.Register.JournalId = 0;
                viewModel.Register.Amount = Convert.ToDouble(edtPaymentAmount.Text);
                // Order matters: the journal list is reloaded for the current isZeroAmount, then
                // the on-change data is loaded, and only then does SetJournalData read both.
                await JournalApiAsync();
                await viewModel.LoadPaymentOnchangeApiAsync();
                SetJournalData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the picker built in OnCreate. It opens on today's date unless a date was picked
        /// earlier in the same dialog instance.
        /// </summary>
        private void RltPaymentDate_Click(object sender, EventArgs e)
        {
            try
            {
                datePickerDialog.Show();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The difference section's top margin is 15 dp only when the payment type row is visible
        /// and manual is chosen; in every other case it is 2 dp. The &amp;&amp; binds before ?:, so
        /// both conditions must hold.
        /// </summary>
        private void UpdatePostDifferenceLayout()
        {
            try
            {
                var layoutParams = lnrPaymentDifference.LayoutParameters as LinearLayout.LayoutParams;
                layoutParams.TopMargin = Utils.DpToPixels(lnrPaymentType.Visibility == ViewStates.Visible
                && isManual ? 15 : 2);
                lnrPaymentDifference.LayoutParameters = layoutParams;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Selects manual payment, hides the saved-token row and picks the loaded mode whose Code
        /// is "manual". If no such mode exists, selectedPaymentMethod becomes null and validate
        /// falls back to the first mode.
        /// </summary>
        private void LnrManual_Click(object sender, EventArgs e)
        {
            try
            {
                isManual = true;
                lnrSavedPayment.Visibility = ViewStates.Gone;
                radioManual.SetImageResource(Resource.Drawable.check_fill);
                radioManual.SetColorFilter(Utils.TopNavBackgroundColor);

                radioElectronic.ClearColorFilter();
                radioElectronic.SetImageResource(Resource.Drawable.checkcircle);
                UpdatePostDifferenceLayout();
                selectedPaymentMethod = viewModel.PaymentMode.FirstOrDefault(x => x.Code.Equals("manual"));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Selects electronic payment and shows the saved-token row so a stored token can be
        /// chosen. The mode with Code "electronic" becomes the selected method, or null if none is
        /// loaded.
        /// </summary>
        private void LnrElectronic_Click(object sender, EventArgs e)
        {
            try
            {
                isManual = false;
                lnrSavedPayment.Visibility = ViewStates.Visible;
                radioElectronic.SetImageResource(Resource.Drawable.check_fill);
                radioElectronic.SetColorFilter(Utils.TopNavBackgroundColor);
                radioManual.ClearColorFilter();
                radioManual.SetImageResource(Resource.Drawable.checkcircle);
                UpdatePostDifferenceLayout();
              
                selectedPaymentMethod = viewModel.PaymentMode.FirstOrDefault(x => x.Code.Equals("electronic"));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Keep-open needs no write-off account, so the post-difference row is hidden.
        /// </summary>
        private void LnrKeepOpen_Click(object sender, EventArgs e)
        {
            try
            {
               
                isKeepOpen = true;
                lnrPostDifference.Visibility = ViewStates.Gone;
                radioKeepOpen.SetImageResource(Resource.Drawable.check_fill);
                radioKeepOpen.SetColorFilter(Utils.TopNavBackgroundColor);
                radioMarkInvoicePaid.ClearColorFilter();
                radioMarkInvoicePaid.SetImageResource(Resource.Drawable.checkcircle);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Marking the invoice paid shows the post-difference row so the user can choose the
        /// write-off account for any remaining difference.
        /// </summary>
        private void LnrMarkInvoicePaid_Click(object sender, EventArgs e)
        {
            try
            {
                isKeepOpen = false;
                lnrPostDifference.Visibility = ViewStates.Visible;
                radioMarkInvoicePaid.SetImageResource(Resource.Drawable.check_fill);
                radioMarkInvoicePaid.SetColorFilter(Utils.TopNavBackgroundColor);
                radioKeepOpen.ClearColorFilter();
                radioKeepOpen.SetImageResource(Resource.Drawable.checkcircle);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the payment journal dialog, but only with a network connection. Any fragment
        /// already tagged "dialog" is removed in the same transaction, and the back stack entry
        /// lets back dismiss the dialog. The current paymentJounralId is passed in as the
        /// preselected item.
        /// </summary>
        private void RltPaymentJournal_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable) { return; }
                fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                fragmentPrev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null) fragmentTransaction.Remove (fragmentPrev);
                fragmentTransaction.AddToBackStack(null);

                PaymentJournalDialogFragment paymentJournalDialogFragment = PaymentJournalDialogFragment.NewInstace(paymentJounralId);
                paymentJournalDialogFragment.Show(fragmentTransaction, "dialog");

                // Subscribing after Show still works because the selection event only fires once
                // the user picks an item.
                paymentJournalDialogFragment.PaymentJournals += PaymentJournals;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Remembers the picked payment journal for the next preselection and writes it to the
        /// request. This journal picker and the zero-amount one both set paymentRequest.JournalId,
        /// so the last pick wins.
        /// </summary>
        private void PaymentJournals(BaseTitleModel obj)
        {
            try
            {
                paymentJounralId = obj.Id;
                txtPaymentJournalValue.Text = obj.Title;
                paymentRequest.JournalId = obj.Id;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same dialog pattern, for the write-off account. The previously chosen postDifferenceId
        /// is preselected.
        /// </summary>
        private void RltPostDifference_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable) { return; }
                fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                fragmentPrev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null) fragmentTransaction.Remove(fragmentPrev);
                fragmentTransaction.AddToBackStack(null);

                RegisterPaymentAccountDialogFragment registerPaymentAccountDialogFragment = RegisterPaymentAccountDialogFragment.NewInstace(postDifferenceId);
                registerPaymentAccountDialogFragment.Show(fragmentTransaction, "dialog");

                registerPaymentAccountDialogFragment.SelectAccount += DialogFragment_SelectAccount;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same dialog pattern, for the journal row shown when the amount is zero. The current
        /// journalId is preselected.
        /// </summary>
        private void RltJournal_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable) { return; }
                fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                fragmentPrev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null) fragmentTransaction.Remove(fragmentPrev);
                fragmentTransaction.AddToBackStack(null);

                JournalDialogFragment journalDialogFragment = JournalDialogFragment.NewInstace(journalId);
                journalDialogFragment.Show(fragmentTransaction, "dialog");

                journalDialogFragment.SelectJournal += DialogFragment_SelectJournal;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same dialog pattern, for saved payment tokens, with no preselected token.
        /// </summary>
        private void RltSavedPayment_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable) { return; }
                fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                fragmentPrev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null) fragmentTransaction.Remove(fragmentPrev);
                fragmentTransaction.AddToBackStack(null);

                RegisterPaymentSavedPaymentDialogFragment registerPaymentSavedPaymentDialogFragment = RegisterPaymentSavedPaymentDialogFragment.NewInstace();
                registerPaymentSavedPaymentDialogFragment.Show(fragmentTransaction, "dialog");

                registerPaymentSavedPaymentDialogFragment.SelectedToken += DialogFragment_SelectedToken;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The picker's month is zero-based, so 0 becomes January. The date is shown with
        /// Utils.DateFormat, and that formatted text is what validate sends.
        /// </summary>
        public void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth)
        {
            try
            {
                paymentDate = new DateTime(year, month + 1, dayOfMonth);
                txtPaymentDateValue.Text = paymentDate.ToString(Utils.DateFormat);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handles a pick from the write-off account dialog. Without isToken, the id goes to the
        /// request, to postDifferenceId for the next preselection and to RegisterId, which validate
        /// copies over WriteoffAccountId.
        /// </summary>
        private void DialogFragment_SelectAccount(BaseTitleModel account)
        {
            try
            {
                if (isToken)
                {
                    txtPaymentDifferenceValue.Text = account.Title;
                    tokenId = account.Id;
                }
                else
                {
                    txtPostDifferenceValue.Text = account.Title;
                    txtPostDifference.Visibility = ViewStates.Visible;
                    paymentRequest.WriteoffAccountId = account.Id;
                    postDifferenceId = account.Id;
                    RegisterId = account.Id;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Stores the zero-amount journal pick in the request and in journalId for the next
        /// preselection. It also reveals the journal caption.
        /// </summary>
        private void DialogFragment_SelectJournal(BaseTitleModel obj)
        {
            try
            {
                txtJournalValue.Text = obj.Title;
                txtJournal.Visibility = ViewStates.Visible;
                paymentRequest.JournalId = obj.Id;
                journalId = obj.Id;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Stores the chosen saved token in the request and in tokenId. Validate copies tokenId
        /// into the request again.
        /// </summary>
        private void DialogFragment_SelectedToken(BaseTitleModel paymentToken)
        {
            try
            {
                txtSavedPaymentTokenValue.Text = paymentToken.Title;
                paymentRequest.PaymentTokenId = paymentToken.Id;
                tokenId = paymentToken.Id;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Loads journals only when none are cached, using the current isZeroAmount. It then takes
        /// the first journal whose title contains "Bank", ignoring case, as the payment journal and
        /// loads that register's payment methods.
        /// </summary>
        private async Task ApiCall()
        {
            try
            {
                if (viewModel.PaymentJournalItems == null || viewModel.PaymentJournalItems.Count == 0)
                {
                    await viewModel.LoadJournalApiAsync(isZeroAmount);
                }
                if (viewModel.PaymentJournalItems?.Count > 0)
                {
                    var firstItem = viewModel.PaymentJournalItems.FirstOrDefault(x => x.Title.Contains("Bank",
                    System.StringComparison.OrdinalIgnoreCase));
                    txtPaymentJournalValue.Text = firstItem.Title;
                    paymentJounralId = firstItem.Id;
                    paymentRequest.JournalId = firstItem.Id;
                    GetPaymentMethod();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Loads in a fixed order: register defaults, on-change data, journals (applying the
        /// journal row), then write-off accounts, and finally binds the form. Without a network it
        /// returns before any call. The indicator is shown only when isShowloader is true but is
        /// dismissed on success or failure; on failure BindData is skipped.
        /// </summary>
        public async Task LoadApi(bool isShowloader = false)
        {
            try
            {
                if (!Utils.IsNetworkAvailable) { return; }

                if (isShowloader)
                {
                    LoadingIndicator.Instance.Show("Loading...");
                }

                await viewModel.LoadRegisterDefaultApiAsync();
                await viewModel.LoadPaymentOnchangeApiAsync();             
                await JournalApiAsync( true);
                await viewModel.LoadAccountApiAsync();
                LoadingIndicator.Instance.Dismiss();
                BindData();
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Reloads journals using whatever isZeroAmount holds at call time. When setData is true it
        /// also applies the journal row through SetJournalData.
        /// </summary>
        private async Task JournalApiAsync(bool setData = false)
        {
            try
            {
                await viewModel.LoadJournalApiAsync(isZeroAmount);
                if (setData)
                {
                    SetJournalData();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Rebuilds the title list and shows the journal whose id equals Register.JournalId. If no
        /// item matches, the journal row keeps its previous text and visibility.
        /// </summary>
        private void SetJournalData()
        {
            try
            {
                if (viewModel.PaymentJournalItems != null && viewModel.PaymentJournalItems.Any())
                {
                    lstPaymentJournal = new List<string>();
                    lstPaymentJournal = viewModel.PaymentJournalItems.Select(x => x.Title).ToList();

                    if (viewModel.PaymentJournalItems.FirstOrDefault(x => x.Id == viewModel.Register.JournalId) != null)
                    {
                        txtJournal.Visibility = ViewStates.Visible;
                        txtJournalValue.Text = viewModel.PaymentJournalItems.FirstOrDefault(x => x.Id == viewModel.Register.JournalId).Title;
                        journalId = viewModel.Register.JournalId;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Declared async void, so callers continue without waiting. It loads the payment methods
        /// for Register.JournalId and shows the manual/electronic choice only when more than one
        /// mode exists: two modes show the row, one hides it.
        /// </summary>
        private async void GetPaymentMethod()
        {
            try
            {
                if (viewModel.Register != null)
                {
                    LoadingIndicator.Instance.Show("Loading...");
                    await viewModel.LoadPaymentMethodsApiAsync(viewModel.Register.JournalId, true);
                    LoadingIndicator.Instance.Dismiss();
                    // The row's visibility feeds into UpdatePostDifferenceLayout, so the margin is
                    // recomputed right after.
                    lnrPaymentType.Visibility = viewModel.PaymentMode.Count > 1 ? ViewStates.Visible : ViewStates.Gone;
                    UpdatePostDifferenceLayout();
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Fills the form from viewModel.Register and makes it the request that validate sends. An
        /// exception at any step, for example a PaymentDate that does not parse, is logged and
        /// leaves the later steps unbound.
        /// </summary>
        private void BindData()
        {
            try
            {
                paymentRequest = viewModel.Register;
                if (paymentRequest != null)
                {
                    // DefaultAmount must be set before the amount text, because the amount handler
                    // compares against it if it is already attached.
                    DefaultAmount = viewModel.Register.Amount;
                    edtPaymentAmount.Text = viewModel.Register.Amount.ToString();
                    edtMemo.Text = paymentRequest.Memo;
                    edtLabel.Text = paymentRequest.WriteoffLabel;
                    // The server date is parsed with the invariant culture and reshown in
                    // Utils.DateFormat. Validate later sends that reformatted text.
                    txtPaymentDateValue.Text = DateTime.Parse(paymentRequest.PaymentDate, CultureInfo.InvariantCulture).ToString(Utils.DateFormat);

                    if (viewModel.PaymentJournalItems.FirstOrDefault(x => x.Id == viewModel.Register.JournalId) != null)
                    {
                        txtJournal.Visibility = ViewStates.Visible;
                        txtJournalValue.Text = viewModel.PaymentJournalItems.FirstOrDefault(x => x.Id == viewModel.Register.JournalId).Title;
                        journalId = viewModel.Register.JournalId;
                    }
                    string paymentDifferenceHandling = paymentRequest.PaymentDifferenceHandling;
                    // Maps the server's handling to the radio pair by calling the click handlers
                    // directly; "open" keeps the invoice open and "reconcile" marks it paid. Any
                    // other value leaves the current choice, which is keep-open from OnCreate.
                    switch(paymentDifferenceHandling)
                    {
                        case "open":
                            LnrKeepOpen_Click(null, null);
                            break;
                        case "reconcile":
                            LnrMarkInvoicePaid_Click(null, null);
                            break;               
                    }

                    if (viewModel.PaymentJournalItems != null && viewModel.PaymentJournalItems.Any())
                    {
                        lstPaymentJournal = new List<string>();
                        lstPaymentJournal = viewModel.PaymentJournalItems.Select(x => x.Title).ToList();

                        if (viewModel.PaymentJournalItems.FirstOrDefault(x => x.Id == paymentRequest.JournalId) != null)
                        {
                            txtJournal.Visibility = ViewStates.Visible;
                            txtJournalValue.Text = viewModel.PaymentJournalItems.FirstOrDefault(x => x.Id == paymentRequest.JournalId).Title;
                            journalId = viewModel.Register.JournalId;
                        }
                        // Payment methods are loaded only when the journal list is non-empty.
                        GetPaymentMethod();
                    }

                    if (viewModel.RegisterItems != null && viewModel.PaymentJournalItems.Any())
                    {
                        List<string> lstPostDifference = new List<string>();
                        lstPostDifference = viewModel.RegisterItems.Select(x => x.Title).ToList();

                        // Shows the write-off account that matches the request and stores it in
                        // RegisterId. Validate writes RegisterId back as WriteoffAccountId, so it
                        // must hold the loaded value when no new account is picked.
                        if (viewModel.RegisterItems.FirstOrDefault(x => x.Id == paymentRequest.WriteoffAccountId) != null)
                        {
                            txtPostDifference.Visibility = ViewStates.Visible;
                            txtPostDifferenceValue.Text = viewModel.RegisterItems.FirstOrDefault(x => x.Id == paymentRequest.WriteoffAccountId).Title;
                            RegisterId = paymentRequest.WriteoffAccountId;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();

            }
        }

        /// <summary>
        /// Copies the form into the request and sends it. On a true result it sets Result.Ok and
        /// closes; a false result leaves the screen open. An amount that does not parse throws,
        /// which is logged, and nothing is sent.
        /// </summary>
        private async void BtnValidate_Click (object sender, EventArgs e)
        {
            try
            {
                if (paymentRequest != null)
                {
                    paymentRequest.Amount = Convert.ToDouble(edtPaymentAmount.Text);
                    paymentRequest.Memo = edtMemo.Text;
                    paymentRequest.WriteoffLabel = edtLabel.Text;
                    // Sends the date exactly as displayed, in Utils.DateFormat, not paymentDate.
                    paymentRequest.PaymentDate = txtPaymentDateValue.Text;             
                    paymentRequest.JournalId = paymentRequest.JournalId;                 
                    // RegisterId replaces any WriteoffAccountId already on the request. It comes
                    // from BindData's match or from the last account dialog pick, and stays 0 if
                    // neither set it.
                    paymentRequest.WriteoffAccountId = RegisterId;
                    // tokenId is the token chosen in the saved-token picker (0 when none was
                    // chosen).
                    paymentRequest.PaymentTokenId = tokenId;                    
                    // Partner id from the launching intent, 0 if the extra was missing.
                    paymentRequest.PartnerId = partnerId;
                }

                // PaymentMode must already be loaded here, since Count is read directly.
                if (viewModel.PaymentMode.Count > 0)
                {
                    if (selectedPaymentMethod == null)
                    {
                        selectedPaymentMethod = viewModel.PaymentMode[0];
                    }
                   
                    // The payment method is the one chosen (manual or electronic), else the
                    // journal's first. With no modes they keep whatever the request already held.
                    paymentRequest.PaymentMethodId = selectedPaymentMethod.Id;
                    // The payment type is set to "inbound" only in this branch, together with the
                    // payment method.
                    paymentRequest.PaymentType = "inbound";
                }
               
                // isKeepOpen decides between leaving the invoice open and marking it paid, as
                // chosen by the radio pair or by the amount handler.
                bool result = await viewModel.RegisterPayment(paymentRequest, isKeepOpen);
                if (result)
                {
                    SetResult(Result.Ok);
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
