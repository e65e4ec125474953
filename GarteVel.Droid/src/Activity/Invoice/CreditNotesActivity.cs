/*
 * Collects a reason, a date and a refund choice for a credit note on one invoice, and submits them
 * through an InvoiceDetailViewModel whose RefId comes from the launching intent. OnCreate binds
 * the views and sets defaults: today's date, the refund value that the CreateDraft handler also
 * sets, and a disabled submit button. OnResume attaches the handlers and, until a default reason
 * has come back, asks the view model for one to prefill the reason and date. OnPause detaches the
 * same handlers. The date and radio handlers write _expiryDate and _selectedRefund, which the
 * submit handler reads when it builds the CreateCreditNotes request.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.ViewModels;
using GarteVel.Models.Request;
using GarteVel.Droid.Helper;

namespace GarteVel.Droid.Activity.Invoice
{
    [Android.App.Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CreditNotesActivity : BaseActivity, DatePickerDialog.IOnDateSetListener
    {
        #region Private Variables
        TextInputEditText edtReason;
        RelativeLayout rltCreditNoteDate;
        TextView txtCreditNoteDateValue;
        DatePickerDialog _datePickerDialog;
        /// <summary>
        /// Date sent with the request. OnCreate and OnDateSet store it in Utils.YearFormat, while
        /// the default-reason load stores Utils.DateFormat. The submit handler reparses it into
        /// Utils.YearFormat before sending, whichever format it holds.
        /// </summary>
        string _expiryDate;
        RadioButton CreateDraft;
        RadioButton CancelDraft;
        RadioButton ModifyDraft;
        /// <summary>
        /// Refund method sent as RefundMethos. It holds the resource string of the last radio
        /// option tapped, not an index.
        /// </summary>
        string _selectedRefund;
        Button btnAddCreditNotes;
        InvoiceDetailViewModel _invoiceDetailViewModel;
        /// <summary>
        /// Set only when the view model returned a default reason; while it is false, each OnResume
        /// repeats the load.
        /// </summary>
        bool _defaultReasonShown;
        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.CreditNotes);
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var toolbarTitle = FindViewById<TextView>(Resource.Id.toolbar_title);
                SetUpActionBar(toolbar, toolbarTitle, Resources.GetString(Resource.String.titleCreditNotes));
                //Set Font for Toolbar Title
                toolbarTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                TextView txtReasonTitle = FindViewById<TextView>(Resource.Id.txtReasonTitle);
                txtReasonTitle.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                edtReason = FindViewById<TextInputEditText>(Resource.Id.edtReason);
                TextView txtCreditNoteDateTitle = FindViewById<TextView>(Resource.Id.txtCreditNoteDateTitle);
                rltCreditNoteDate = FindViewById<RelativeLayout>(Resource.Id.rltCreditNoteDate);
                txtCreditNoteDateValue = FindViewById<TextView>(Resource.Id.txtCreditNoteDateValue);
                btnAddCreditNotes = FindViewById<Button>(Resource.Id.btnAddCreditNotes);
                //Set Font
                edtReason.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtCreditNoteDateTitle.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtCreditNoteDateValue.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                // The button starts disabled with the faded 80-alpha background and only gets the
                // solid colour once a reason has been typed.
                btnAddCreditNotes.Background = DrawableUtils.CustomDrawable(Utils.SetBackgroundColorAlpha(80), 80);
                btnAddCreditNotes.Enabled = false;
                btnAddCreditNotes.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                CreateDraft = FindViewById<RadioButton>(Resource.Id.CreateDraft);
                CancelDraft = FindViewById<RadioButton>(Resource.Id.CancelDraft);
                ModifyDraft = FindViewById<RadioButton>(Resource.Id.ModifyDraft);
                CreateDraft.ButtonTintList = ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
                CancelDraft.ButtonTintList = ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
                ModifyDraft.ButtonTintList = ColorStateList.ValueOf(Utils.TopNavBackgroundColor);

                // If the "InvoiceId" extra is missing, RefId is 0.
                _invoiceDetailViewModel = new InvoiceDetailViewModel { RefId = Intent.GetIntExtra("InvoiceId", 0) };
                var datePickerDate = DateTime.Now;
                // DatePickerDialog takes a zero-based month, so March (3) is passed as 2;
                // OnDateSet adds the 1 back.
                _datePickerDialog = new DatePickerDialog(this, Resource.Style.DatePickerThemeBlue, this, datePickerDate.Year, datePickerDate.Month - 1, datePickerDate.Day);
                txtCreditNoteDateValue.Text = datePickerDate.ToString(Utils.DateFormat);
                _expiryDate = datePickerDate.ToString(Utils.YearFormat);
                // Default refund choice, the same string CreateDraft_Click sets, so a submit
                // without tapping any option still sends a value.
                _selectedRefund = Resources.GetString(Resource.String.InvoiceOptionDating);
            }
            catch (System.Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }

        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                // Handlers are added here and removed in OnPause, so each resume leaves one
                // subscription per event. Adding one here without its matching removal would make
                // it fire once more after every resume.
                edtReason.TextChanged += EdtReason_TextChanged;
                rltCreditNoteDate.Click += RltCreditNoteDate_Click;
                btnAddCreditNotes.Click += BtnAddCreditNotes_Click;
                CreateDraft.Click += CreateDraft_Click;
                CancelDraft.Click += CancelDraft_Click;
                ModifyDraft.Click += ModifyDraft_Click;
                // The default reason is fetched until it has been shown once, so later resumes keep
                // the reason text and date the user entered.
                if (!_defaultReasonShown)
                    await ApiCall();
            }
            catch (System.Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                edtReason.TextChanged -= EdtReason_TextChanged;
                rltCreditNoteDate.Click -= RltCreditNoteDate_Click;
                btnAddCreditNotes.Click -= BtnAddCreditNotes_Click;
                CreateDraft.Click -= CreateDraft_Click;
                CancelDraft.Click -= CancelDraft_Click;
                ModifyDraft.Click -= ModifyDraft_Click;
            }
            catch (System.Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }

        private async Task ApiCall()
        {
            try
            {                
                await _invoiceDetailViewModel.LoadApiAsync();
                await _invoiceDetailViewModel.GetDefaultReason();
                // With no default reason the flag stays false, the fields keep their current
                // values, and the next resume tries again.
                if (_invoiceDetailViewModel.DefaultReason != null)
                {
                    _defaultReasonShown = true;
                    edtReason.Text = _invoiceDetailViewModel.DefaultReason.Description;
                    // Convert.ToDateTime throws on text it cannot parse. The catch below then
                    // leaves the reason text filled and the flag set, but the date label and
                    // _expiryDate keep their earlier values.
                    DateTime date = Convert.ToDateTime(_invoiceDetailViewModel.DefaultReason.InvoiceDate);
                    txtCreditNoteDateValue.Text = date.ToString(Utils.DateFormat);
                    _expiryDate = date.ToString(Utils.DateFormat);
                }
            }
            catch (System.Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }

        #region Options Menu
        //This event will be triggered when option menu will tap
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    // The toolbar's up arrow reports the platform Home id. It is routed through
                    // OnBackPressed so both exits share the finish and exit animation.
                    case global::Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                }
                return base.OnOptionsItemSelected(item);
            }
            catch (System.Exception ex)
            {
                ex.LogException(sourceFilePath: CurrentFilePath);
                return base.OnOptionsItemSelected(item);
            }
        }

        //This event will be triggered when back button will press on ActionBar
        public override void OnBackPressed()
        {
            try
            {
                // The submit handler also calls this after a successful save, so a save closes the
                // screen the same way the back button does.
                base.OnBackPressed();
                Finish();
                Utils.ExitAnim(this);
            }
            catch (System.Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }
        #endregion

        #region Private Methods
        #region Events
        private void EdtReason_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Both checks must pass: e.Text is the new content, and Trim rejects whitespace.
                // Typing "   " keeps the faded background and a disabled button, while "a" or " a
                // " enables it.
                btnAddCreditNotes.Background =
               (!string.IsNullOrEmpty(e.Text.ToString()) && !string.IsNullOrEmpty(edtReason.Text.Trim()))
               ? DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 80)
               : DrawableUtils.CustomDrawable(Utils.SetBackgroundColorAlpha(80), 80);
                btnAddCreditNotes.Enabled = !string.IsNullOrEmpty(e.Text.ToString()) && !string.IsNullOrEmpty(edtReason.Text.Trim()) ? true : false; ;
            }
            catch (System.Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }

        private void RltCreditNoteDate_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The dialog built in OnCreate is reused, so it reopens on today or on the last
                // date picked in it, not on a date set by the default-reason load.
                _datePickerDialog.Show();
            }
            catch (System.Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }

        /// <summary>
        /// The three radio handlers only swap the resource string stored in _selectedRefund; the
        /// request reads it at submit time.
        /// </summary>
        private void CreateDraft_Click(object sender, System.EventArgs e)
        {
            try
            {
                _selectedRefund = Resources.GetString(Resource.String.InvoiceOptionDating);
            }
            catch (System.Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }

        private void CancelDraft_Click(object sender, System.EventArgs e)
        {
            try
            {
                _selectedRefund = Resources.GetString(Resource.String.Cancel);
            }
            catch (System.Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }

        private void ModifyDraft_Click(object sender, System.EventArgs e)
        {
            try
            {
                _selectedRefund = Resources.GetString(Resource.String.Modify);
            }
            catch (System.Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }

        async void BtnAddCreditNotes_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Enabled is false while the reason is blank and while a request is pending, so
                // taps at those times do nothing.
                if (btnAddCreditNotes.Enabled)
                {
                    // Convert.ToDateTime parses with the current culture. A value it cannot read
                    // throws into the catch, so no request is sent.
                    _expiryDate = Convert.ToDateTime(_expiryDate).ToString(Utils.YearFormat);
                    CreateCreditNotes createCreditNotes = new CreateCreditNotes
                    {
                        Reason = edtReason.Text,
                        InvoiceDate = _expiryDate,
                        RefundMethos = _selectedRefund
                    };
                    // The screen closes only when the credit note was made; on a refusal the
                    // server's message is shown and the user stays on this screen.
                    btnAddCreditNotes.Enabled = false;
                    if (await _invoiceDetailViewModel.AddCreditNotes(createCreditNotes))
                        OnBackPressed();
                    // Runs after a refusal too, so the user can retry. If AddCreditNotes throws,
                    // the catch skips this line and the button stays disabled.
                    btnAddCreditNotes.Enabled = true;
                }
            }
            catch (System.Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }

        #endregion

        #region Date
        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            try
            {
                // month arrives zero-based, so a pick of index 11 becomes December, 12.
                DateTime selectedDate = new DateTime(year, month + 1, dayOfMonth);
                txtCreditNoteDateValue.Text = selectedDate.ToString(Utils.DateFormat);
                // The label shows Utils.DateFormat, while the stored value uses Utils.YearFormat
                // for the request.
                _expiryDate = selectedDate.ToString(Utils.YearFormat);
            }
            catch (System.Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }
        #endregion
        #endregion
    }
}
