/*
 * Lets the user turn a quotation into an invoice by picking a billing method and, for down
 * payments, an amount, an income account and customer taxes. OnCreate reads the "QuotationId"
 * extra into a CreateQuotationInvoiceViewModel and awaits its defaults. OnResume attaches the
 * click handlers and OnPause detaches them. The radio handlers record the method in
 * _selectedInvoice and show or hide the down-payment panels, while the income-account and tax
 * dialogs report back through events into objIncomeAccount and _lstCustomerTaxes. The create
 * button checks these fields, builds a CreateQuotationInvoiceRequestModel and closes the screen
 * when the view model reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Google.Android.Flexbox;
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Droid.Helper;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.ViewModels;
using Newtonsoft.Json;

namespace GarteVel.Droid.Activity.CRM
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateInvoiceFromQuotationActivity : BaseActivity
	{
		/// <summary>
		/// Holds the customer taxes chosen in the tax dialog. Addcustomertaxes replaces the whole
		/// list, each entry is shown as a chip, and the ids are sent as TaxIds. The list must be
		/// non-empty for a down payment when the quotation has no default product.
		/// </summary>
		List<BaseTitleModel> _lstCustomerTaxes = new List<BaseTitleModel>();
		/// <summary>
		/// The billing method sent as AdvancePaymentMethod. The four radio handlers set it to
		/// "delivered", "all", "percentage" or "fixed", and it starts as "delivered".
		/// </summary>
		String _selectedInvoice = "delivered";
        RadioButton InvoiceableLine, InvoiceableLinePayment, DownPaymentPercentage, DownPaymentFixedAmount;
        LinearLayout lnrBottom, lnrIncomeBottom;
        TextInputEditText edtDownPaymentAmount;
        RelativeLayout rltIncomeAccount, rltCustomerTaxes;
		TextView txtIncomeAccountValue;
		Button btnCreateInvoice;
        /// <summary>
        /// Set only by AddIncomeamount. It stays null until the user picks an account, which the
        /// create button checks before reading it.
        /// </summary>
        BaseTitleModel objIncomeAccount;
        CreateQuotationInvoiceViewModel _createQuotationInvoiceViewModel;
		FlexboxLayout othertagFlexLayout;
		View otherflexEmptyView;
		/// <summary>
		/// Shared by both dialog handlers; each click begins a new transaction and stores it here.
		/// </summary>
		Android.Support.V4.App.FragmentTransaction fragmentTransaction;
        Android.Support.V4.App.Fragment fragmentPrev;

		protected async override void OnCreate(Bundle savedInstanceState)
        {
			try
			{
				base.OnCreate(savedInstanceState);	
                SetContentView(Resource.Layout.CreateInvoiceFromQuotationLayout);

				Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                SetUpActionBar(toolbar, txtTitle, Resources.GetString(Resource.String.Create_Invoice));
                txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                RelativeLayout toolrltLayout = FindViewById < RelativeLayout>(Resource.Id.toolrltLayout);
                SetToolRelative(toolrltLayout);

				TextView BillingMethod = FindViewById<TextView>(Resource.Id.BillingMethod);
				InvoiceableLine = FindViewById<RadioButton>(Resource.Id.InvoiceableLine);
				InvoiceableLinePayment = FindViewById<RadioButton>(Resource.Id.InvoiceableLinePayment);
				DownPaymentPercentage = FindViewById<RadioButton>(Resource.Id.DownPaymentPercentage);
				DownPaymentFixedAmount = FindViewById<RadioButton>(Resource.Id.DownPaymentFixedAmount);
				lnrBottom = FindViewById<LinearLayout>(Resource.Id.lnrBottom);
				edtDownPaymentAmount = FindViewById<TextInputEditText>(Resource.Id.edtDownPaymentAmount);
				TextView txtDowntypePayment = FindViewById<TextView>(Resource.Id.txtDowntypePayment);
				rltIncomeAccount = FindViewById<RelativeLayout>(Resource.Id.rltIncomeAccount);
				txtIncomeAccountValue = FindViewById<TextView>(Resource.Id.txtIncomeAccountValue);
				TextView txtIncomeAccounttitle = FindViewById<TextView>(Resource.Id.txtIncomeAccounttitle);
                rltCustomerTaxes = FindViewById<RelativeLayout>(Resource.Id.rltCustomerTaxes);
				btnCreateInvoice = FindViewById<Button>(Resource.Id.btnCreateInvoice);
				lnrIncomeBottom = FindViewById<LinearLayout>(Resource.Id.lnrIncomeBottom);
				othertagFlexLayout = FindViewById<FlexboxLayout>(Resource.Id.othertagFlexLayout);
				otherflexEmptyView = FindViewById<View>(Resource.Id.otherflexEmptyView);

				InvoiceableLine.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
				InvoiceableLinePayment.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
				DownPaymentPercentage.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
				DownPaymentFixedAmount.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
				BillingMethod.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Bold);
                txtDowntypePayment.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtIncomeAccountValue.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtIncomeAccounttitle.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
				btnCreateInvoice.Background = DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 40);
				btnCreateInvoice.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

				othertagFlexLayout.FlexWrap = (int)FlexWrap.Wrap;
				othertagFlexLayout.AlignItems = (int)AlignItems.FlexStart;
				othertagFlexLayout.AlignContent = (int)AlignContent.SpaceAround;
				othertagFlexLayout.SetShowDivider(FlexboxLayout.ShowDividerMiddle);

				// Defaults to 0 when the extra is missing.
				int quotationId = Intent.GetIntExtra("QuotationId",0);
                _createQuotationInvoiceViewModel = new CreateQuotationInvoiceViewModel();
                _createQuotationInvoiceViewModel.RefId = quotationId;
				// OnCreate is async void, so the activity lifecycle carries on to OnResume while
				// this load is awaited. The down-payment handlers and the create button read
				// ProductDefault from the loaded result.
				await _createQuotationInvoiceViewModel.LoadInvoiceDefaultAsync();
				// Prefills the amount, so the empty-amount check at create time passes unless the
				// user clears the field.
				edtDownPaymentAmount.Text = "0";
			}
			catch (Exception ex)
			{
              ex.LogException();
			}
        }

		protected override void OnResume()
        {
			try
			{
				base.OnResume();
				// Paired with the removals in OnPause, so resuming again does not attach each
				// handler twice.
				InvoiceableLine.Click += InvoiceableLine_Click;
				InvoiceableLinePayment.Click += InvoiceableLinePayment_Click;
				DownPaymentPercentage.Click += DownPaymentPercentage_Click;
				DownPaymentFixedAmount.Click += DownPaymentFixedAmount_Click;
				rltIncomeAccount.Click += RltIncomeAccount_Click;
				rltCustomerTaxes.Click += RltCustomerTaxes_Click;
                btnCreateInvoice.Click += BtnCreateInvoice_Click;
			}
			catch (Exception ex)
			{
              ex.LogException();
			}
        }

		protected override void OnPause()
		{
			try
			{
				base.OnPause();
				InvoiceableLine.Click -= InvoiceableLine_Click;
				InvoiceableLinePayment.Click -= InvoiceableLinePayment_Click;
				DownPaymentPercentage.Click -= DownPaymentPercentage_Click;
				DownPaymentFixedAmount.Click -= DownPaymentFixedAmount_Click;
				rltIncomeAccount.Click -= RltIncomeAccount_Click;
				rltCustomerTaxes.Click -= RltCustomerTaxes_Click;
				btnCreateInvoice.Click -= BtnCreateInvoice_Click;
			}
			catch (Exception ex)
			{
              ex.LogException();
			}
        }

        //invoice able lines Event
        void InvoiceableLine_Click(object sender, EventArgs e)
        {
			try
			{
				// The modes without a down payment hide both the amount panel and the income/taxes
				// panel.
				lnrBottom.Visibility = ViewStates.Gone;
				lnrIncomeBottom.Visibility = ViewStates.Gone;
				_selectedInvoice = "delivered";
			}
			catch (Exception ex)
			{
              ex.LogException();
			}
	    }

        //Invoice able lines and payment method Event
        void InvoiceableLinePayment_Click(object sender, EventArgs e)
        {
			try
			{
				lnrBottom.Visibility = ViewStates.Gone;
				lnrIncomeBottom.Visibility = ViewStates.Gone;
				_selectedInvoice = "all";
			}
			catch (Exception ex)
			{
              ex.LogException();
			}
        }

        //Down Payment-Percentage Event
        void DownPaymentPercentage_Click(object sender, EventArgs e)
        {
			try
			{
				lnrBottom.Visibility = ViewStates.Visible;
				// Income account and taxes are asked for only when the quotation defaults have no
				// product id. The same condition decides the checks and the request contents in
				// BtnCreateInvoice_Click.
				if (string.IsNullOrEmpty(_createQuotationInvoiceViewModel.ProductDefault.ProductId))
				{
					lnrIncomeBottom.Visibility = ViewStates.Visible;
				}
				_selectedInvoice = "percentage";
			}
			catch (Exception ex)
			{
              ex.LogException();
			}
        }

		//Down Payment-Fixed_Amount Event
		void DownPaymentFixedAmount_Click(object sender, EventArgs e)
		{
			try
			{
				lnrBottom.Visibility = ViewStates.Visible;
				if (string.IsNullOrEmpty(_createQuotationInvoiceViewModel.ProductDefault.ProductId))
				{
					lnrIncomeBottom.Visibility = ViewStates.Visible;
				}
				_selectedInvoice = "fixed";
			}
			catch (Exception ex)
			{
              ex.LogException();
			}
        }

        //Income Account Event
        void RltIncomeAccount_Click(object sender, EventArgs e)
        {
			try
			{
                if (!Utils.IsNetworkAvailable)
                    return;
				
				fragmentTransaction = SupportFragmentManager.BeginTransaction();
				// Any dialog already shown under the "dialog" tag is removed in the same
				// transaction, so only one dialog is open at a time. AddToBackStack lets the back
				// key dismiss it.
				fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
				if (fragmentPrev != null)
					fragmentTransaction.Remove(fragmentPrev);

				fragmentTransaction.AddToBackStack(null);

				IncomeAccountDialogFragment tagdialog = IncomeAccountDialogFragment.NewInstace();
				tagdialog.Show(fragmentTransaction, "dialog");
				// The handler is attached after Show; the dialog reports the chosen account
				// through this event.
				tagdialog.AddIncomeamount += AddIncomeamount;
			}
			catch (Exception ex)
			{
              ex.LogException();
			}
        }

		//Add Income Amount
		void AddIncomeamount(BaseTitleModel obj)
		{
			try
			{
				objIncomeAccount = obj;
				// The title is only for display; the request uses the Id.
				txtIncomeAccountValue.Text = obj.Title;
			}
			catch (Exception ex)
			{
              ex.LogException();
			}
		}

        //Customer Taxes Event
        void RltCustomerTaxes_Click(object sender, EventArgs e)
        {
			try
			{
                if (!Utils.IsNetworkAvailable)
                    return;
				
				fragmentTransaction = SupportFragmentManager.BeginTransaction();
				fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
				if (fragmentPrev != null)
					fragmentTransaction.Remove(fragmentPrev);

				_lstCustomerTaxes.FindAll(x=> x.IsSelected = true);
				fragmentTransaction.AddToBackStack(null);
				Bundle args = new Bundle();
				// The current selection is passed to the dialog as JSON under the "CustomerTaxes"
				// key.
				args.PutString("CustomerTaxes", JsonConvert.SerializeObject(_lstCustomerTaxes));
				CustomerTaxesDialogFragment tagdialog = CustomerTaxesDialogFragment.NewInstace(args);
				tagdialog.Show(fragmentTransaction, "dialog");
				tagdialog.Addcustomertaxes += Addcustomertaxes;
			}
			catch (Exception ex)
			{
              ex.LogException();
			}
        }

		/// <summary>
		/// Called by the tax dialog with the full new selection. It rebuilds the chip row from
		/// scratch: old chips are removed, the list is replaced and one padded chip is added per
		/// tax. An empty selection shows otherflexEmptyView instead.
		/// </summary>
		public void Addcustomertaxes(List<BaseTitleModel> lstSelectedTags)
		{
			try
			{
				_lstCustomerTaxes.Clear();
                othertagFlexLayout.RemoveAllViews();
                _lstCustomerTaxes = lstSelectedTags;
				otherflexEmptyView.Visibility = lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;

				foreach (var item in lstSelectedTags)
				{
					RelativeLayout relativeLayout = new RelativeLayout(this);
					RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
					relativeLayout.LayoutParameters = layoutParams;
					relativeLayout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

					MaterialChipView.Chip chip = new MaterialChipView.Chip(this);
					RelativeLayout.LayoutParams param = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
					chip.LayoutParameters = param;
					chip.ChipText = item.Title;
					chip.TextColor = (int)Android.Graphics.Color.White;
					chip.BackgroundColor = (int)Android.Graphics.Color.ParseColor("#7e7e7e");
					chip.StrokeSize = 1;
					chip.StrokeColor = (int)Android.Graphics.Color.ParseColor("#7e7e7e");
					// The chip carries the tax id as its tag.
					chip.Tag = item.Id;
					relativeLayout.AddView(chip);
					othertagFlexLayout.AddView(relativeLayout);
				}
			}
			catch (Exception ex)
			{
              ex.LogException();
			}
		}

        // Create Invoice Event
        async void BtnCreateInvoice_Click(object sender, EventArgs e)
        {
			try
			{
				
				// These checks run only for down-payment modes; "delivered" and "all" go straight
				// to the request. Each failed check shows a toast and returns before any server
				// call.
				if (_selectedInvoice == "percentage" || _selectedInvoice == "fixed")
				{
					if (string.IsNullOrEmpty(edtDownPaymentAmount.Text))
					{
						Utils.ToastMessage(this, Resources.GetString(Resource.String.DownPayment_Amount_cant_empty));
						return;
					}

					// For example, with no default product, a picked account and no taxes, the
					// method stops at the tax toast.
					if (string.IsNullOrEmpty(_createQuotationInvoiceViewModel.ProductDefault.ProductId))
					{
						if (objIncomeAccount == null)
						{
							Utils.ToastMessage(this, Resources.GetString(Resource.String.Please_select_Income_account));
							return;
						}
						if (_lstCustomerTaxes.Count <= 0)
						{
							Utils.ToastMessage(this, Resources.GetString(Resource.String.Please_select_atleast_one_customer_taxes));
							return;
						}
					}
				}

				CreateQuotationInvoiceRequestModel createQuotationInvoiceRequestModel = new CreateQuotationInvoiceRequestModel();
				createQuotationInvoiceRequestModel.AdvancePaymentMethod = _selectedInvoice;

				// Parsing example: "12.5" is read with invariant rules as 12.5. "12,5" uses the
				// device format, giving 12.5 where the comma is the decimal separator and 125
				// where it groups thousands.
				if (_selectedInvoice == "percentage" || _selectedInvoice == "fixed")
				{
					// A dot is read as the decimal point; text with a comma is read in the device's format.
					if(!string.IsNullOrEmpty(edtDownPaymentAmount.Text))
						createQuotationInvoiceRequestModel.Amount = Convert.ToDouble(edtDownPaymentAmount.Text, edtDownPaymentAmount.Text.Contains(",") ? System.Globalization.CultureInfo.CurrentCulture : System.Globalization.CultureInfo.InvariantCulture);
					
					if (string.IsNullOrEmpty(_createQuotationInvoiceViewModel.ProductDefault.ProductId))
					{
						// objIncomeAccount is non-null here, because the check above returned when
						// it was null under the same condition. An Id of 0 leaves IncomeId unset.
						if (objIncomeAccount.Id != 0)
							createQuotationInvoiceRequestModel.IncomeId = objIncomeAccount.Id.ToString();
						createQuotationInvoiceRequestModel.TaxIds = _lstCustomerTaxes.Select(x => x.Id).ToList();
					}
					// Set in both down-payment modes, even when the default product id is empty.
					createQuotationInvoiceRequestModel.ProductId = _createQuotationInvoiceViewModel.ProductDefault.ProductId;
				}

				// When the result is true the screen closes; when it is false the screen stays
				// open with the user's input.
				bool value = await _createQuotationInvoiceViewModel.CreateOrUpdateQuotationAsync(createQuotationInvoiceRequestModel);
				if (value)
				{
					OnBackPressed();
				}

			}
			catch (Exception ex)
			{
              ex.LogException();
			}
        }

		/// <summary>
		/// Runs the base handling, then Finish, then the exit animation. It is used by the Home
		/// button and after a successful create.
		/// </summary>
		public override void OnBackPressed()
        {
			try
			{
				base.OnBackPressed();
				Finish();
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
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        OnBackPressed();
						return true;
                }
                return base.OnOptionsItemSelected(item);
			}
			catch (Exception ex)
			{
              ex.LogException();
				// Even after an exception, the base menu handling decides the return value.
				return base.OnOptionsItemSelected(item);
			}
        }
    }
}
