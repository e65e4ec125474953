/*
 * Collects a reason, a date and a refund choice in a dialog and passes them to the view model of
 * the hosting InvoiceDetailActivity through AddCreditNotes, then dismisses itself. OnCreateView
 * binds and styles the views, sets today as the date and "draft" as the refund choice, and
 * disables the add button. OnResume hooks the handlers each time, but loads the default reason and
 * invoice date from the view model only on the first resume of this instance; OnPause unhooks the
 * handlers. The date is held twice: as display text in Utils.DateFormat and as _expiryDate in
 * Utils.YearFormat, which is the value sent. The add button is enabled only while the reason holds
 * non-whitespace text.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Helpers;
using GarteVel.Models.Request;

namespace GarteVel.Droid.Fragments.Invoice
{
    /// <summary>
    /// Implements IOnDateSetListener so that it can pass itself as the callback of the
    /// DatePickerDialog it creates; OnDateSet receives the picked date.
    /// </summary>
    public class CreaditNotesDialogFragment : Android.Support.V4.App.DialogFragment, DatePickerDialog.IOnDateSetListener
    {

        private TextInputEditText edtReason;
        private RelativeLayout rltCreditNoteDate;
        private TextView txtCreditNoteDateValue;
        private TextView txtAddCreaditNotes;
        private TextView txtDiscard;
        /// <summary>
        /// Set to true before the default reason is awaited, so a second resume while the call is
        /// still pending does not request it again.
        /// </summary>
        private bool _defaultsLoaded;
        private DatePickerDialog _datePickerDialog;
        /// <summary>
        /// The date sent as InvoiceDate. OnCreateView sets it to today, the first OnResume may
        /// replace it with the invoice date, and OnDateSet sets it to the picked date.
        /// </summary>
        private string _expiryDate;
        /// <summary>
        /// Holds "draft", "cancel" or "modify", set by the three radio handlers and sent as
        /// RefundMethos.
        /// </summary>
        private string _selectedRefund;
        private RadioButton createDraft, cancelDraft, modifyDraft;
        public static CreaditNotesDialogFragment NewInstace()
        {
            return new CreaditNotesDialogFragment();
        }

        /// <summary>
        /// Makes the window fill the width and wrap its height. The transparent background is inset
        /// by 20 pixels on each side, so the dialog sits with a margin and shows its layout's own
        /// background.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable back = new ColorDrawable(Color.Transparent);
            InsetDrawable inset = new InsetDrawable(back, 20);
            Dialog.Window.SetBackgroundDrawable(inset);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            View rootView = inflater.Inflate(Resource.Layout.dialogCreaditNotes, container, false);
            try
            {
                TextView txtCreateCreaditNotes = rootView.FindViewById<TextView>(Resource.Id.txtCreateCreaditNotes);
                TextView lblContact = rootView.FindViewById<TextView>(Resource.Id.lblContact);
                edtReason = rootView.FindViewById<TextInputEditText>(Resource.Id.edtReason);
                TextView txtCreditNoteDate = rootView.FindViewById<TextView>(Resource.Id.txtCreditNoteDate);
                rltCreditNoteDate = rootView.FindViewById<RelativeLayout>(Resource.Id.rltCreditNoteDate);
                txtCreditNoteDateValue = rootView.FindViewById<TextView>(Resource.Id.txtCreditNoteDateValue);
                txtAddCreaditNotes = rootView.FindViewById<TextView>(Resource.Id.txtAddCreaditNotes);
                txtDiscard = rootView.FindViewById<TextView>(Resource.Id.txtDiscard);



                txtCreateCreaditNotes.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);
                lblContact.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtReason.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtCreditNoteDate.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtCreditNoteDateValue.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtAddCreaditNotes.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtDiscard.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                // Starts with the faded color, matching the disabled state set just below;
                // EdtReason_TextChanged recomputes both.
                txtAddCreaditNotes.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                txtDiscard.SetTextColor(Utils.TopNavBackgroundColor);

                txtAddCreaditNotes.Enabled = false;

                createDraft = rootView.FindViewById<RadioButton>(Resource.Id.createDraft);
                cancelDraft = rootView.FindViewById<RadioButton>(Resource.Id.cancelDraft);
                modifyDraft = rootView.FindViewById<RadioButton>(Resource.Id.modifyDraft);

                createDraft.ButtonTintList = ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
                cancelDraft.ButtonTintList = ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
                modifyDraft.ButtonTintList = ColorStateList.ValueOf(Utils.TopNavBackgroundColor);

                DateTime cTime = DateTime.Now;
                // DatePickerDialog months are zero-based, so March (Month 3) opens as 2. OnDateSet
                // adds the 1 back.
                _datePickerDialog = new DatePickerDialog(Activity, Resource.Style.MyDateTimePickerTheme, this, cTime.Year, cTime.Month - 1, cTime.Day);
                txtCreditNoteDateValue.Text = cTime.ToString(Utils.DateFormat);
                _expiryDate = cTime.ToString(Utils.YearFormat);
                // Same value that CreateDraft_Click sets.
                _selectedRefund = "draft";
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return rootView;
        }




        public override async void OnResume()
        {
            try
            {
                base.OnResume();
                // Handlers are attached here and removed in OnPause, so each resume leaves exactly
                // one of each attached.
                edtReason.TextChanged += EdtReason_TextChanged;
                rltCreditNoteDate.Click += RltCreditNoteDate_Click;
                txtAddCreaditNotes.Click += TxtAddCreaditNotes_Click;
                txtDiscard.Click += TxtDiscard_Click;
                createDraft.Click += CreateDraft_Click;
                cancelDraft.Click += CancelDraft_Click;
                modifyDraft.Click += ModifyDraft_Click;

                if (_defaultsLoaded) return;
                _defaultsLoaded = true;
                await (Activity as InvoiceDetailActivity)._viewModel.GetDefaultReason();

                if ((Activity as InvoiceDetailActivity)._viewModel.DefaultReason != null)
                {
                    // This runs only on the first resume, so later resumes keep the reason and
                    // date the user entered.
                    edtReason.Text = (Activity as InvoiceDetailActivity)._viewModel.DefaultReason.Description;
                    // Convert.ToDateTime parses using the current culture. If parsing fails, the
                    // exception is logged and the reason text stays set while the date keeps its
                    // earlier value.
                    DateTime invoiceDate = Convert.ToDateTime((Activity as InvoiceDetailActivity)._viewModel.DefaultReason.InvoiceDate);
                    txtCreditNoteDateValue.Text = invoiceDate.ToString(Utils.DateFormat);
                    _expiryDate = invoiceDate.ToString(Utils.YearFormat);
                }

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
                edtReason.TextChanged -= EdtReason_TextChanged;
                rltCreditNoteDate.Click -= RltCreditNoteDate_Click;
                txtAddCreaditNotes.Click -= TxtAddCreaditNotes_Click;
                txtDiscard.Click -= TxtDiscard_Click;
                createDraft.Click -= CreateDraft_Click;
                cancelDraft.Click -= CancelDraft_Click;
                modifyDraft.Click -= ModifyDraft_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// The radio handlers only record the choice; it is read when the add button is clicked.
        /// </summary>
        private void ModifyDraft_Click(object sender, EventArgs e)
        {
            try
            {
                _selectedRefund = "modify";
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void CancelDraft_Click(object sender, EventArgs e)
        {
            try
            {
                _selectedRefund = "cancel";
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void CreateDraft_Click(object sender, EventArgs e)
        {
            try
            {
                _selectedRefund = "draft";
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void EdtReason_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The button is active only if the text is non-empty and its trimmed form is
                // non-empty. For example, a reason of three spaces leaves it disabled and shown in
                // the alpha-80 color.
                txtAddCreaditNotes.SetTextColor(!string.IsNullOrEmpty(e.Text.ToString()) ? !string.IsNullOrEmpty(edtReason.Text.Trim()) ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80) : Utils.SetBackgroundColorAlpha(80));
                txtAddCreaditNotes.Enabled = !string.IsNullOrEmpty(e.Text.ToString()) && !string.IsNullOrEmpty(edtReason.Text.Trim());
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void RltCreditNoteDate_Click(object sender, EventArgs e)
        {
            try
            {
                // Shows the picker built in OnCreateView; the result arrives in OnDateSet.
                _datePickerDialog.Show();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        private async void TxtAddCreaditNotes_Click(object sender, EventArgs e)
        {
            try
            {
                // Guards against acting while the button is disabled, including while a submission
                // is already pending.
                if (txtAddCreaditNotes.Enabled)
                {

                    CreateCreditNotes arguments = new CreateCreditNotes
                    {
                        Reason = edtReason.Text,
                        InvoiceDate = _expiryDate,
                        RefundMethos = _selectedRefund,
                    };
                    // Disabled before the await so that repeated taps cannot send the same credit
                    // note twice; it is enabled again only if the call throws.
                    txtAddCreaditNotes.Enabled = false;
                    await (Activity as InvoiceDetailActivity)._viewModel.AddCreditNotes(arguments);
                    //Dismiss dialog
                    Dialog.Dismiss();
                }
            }
            catch (Exception ex)
            {
                // Lets the user retry after a failed submission; the dialog stays open.
                txtAddCreaditNotes.Enabled = true;
                ex.LogException();
            }
        }

        private void TxtDiscard_Click(object sender, EventArgs e)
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
        /// The month is zero-based here, so year 2020, month 0, day 15 becomes 15 January 2020
        /// before it is formatted both ways.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            try
            {
                DateTime selectedDate = new DateTime(year, month + 1, dayOfMonth);
                txtCreditNoteDateValue.Text = selectedDate.ToString(Utils.DateFormat);
                _expiryDate = selectedDate.ToString(Utils.YearFormat);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
