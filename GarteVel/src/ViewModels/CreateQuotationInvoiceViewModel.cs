/*
 * Backs a screen that turns a quotation into an invoice, optionally with an advance payment. It
 * loads income accounts, taxes and invoice defaults from QuotationService. It keeps
 * search-filtered copies of the income and tax lists, marking taxes already chosen in
 * SelecteTaxIds. Saving validates the advance payment, then makes two service calls in sequence:
 * the second receives the first call's result. It reports true only after the user dismisses the
 * success alert.
 */
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarteVel.ViewModels
{
	public class CreateQuotationInvoiceViewModel : BaseViewModel
	{
		#region "Properties"
		public List<BaseTitleModel> IncomeItems;
		public List<BaseTitleModel> IncomeFiltertems;
		public List<BaseTitleModel> TaxList;
		public List<BaseTitleModel> TaxFilterList;
		/// <summary>
		/// Filled by LoadInvoiceDefaultAsync; it must be loaded before an advance-payment save,
		/// because that validation reads ProductId.
		/// </summary>
		public CreateQuotationInvoiceRequestModel ProductDefault;
		/// <summary>
		/// Taxes the user has chosen; TaxFilterData marks each tax whose Id appears here.
		/// </summary>
		public List<BaseTitleModel> SelecteTaxIds;
		#endregion

		#region "Constructor"
		public CreateQuotationInvoiceViewModel()
		{
			IncomeItems = new List<BaseTitleModel>();
			IncomeFiltertems = new List<BaseTitleModel>();
			TaxList = new List<BaseTitleModel>();
			TaxFilterList = new List<BaseTitleModel>();
			SelecteTaxIds = new List<BaseTitleModel>();
		}
		#endregion

		#region "Methods"
		/// <summary>
		/// Case-insensitive substring match on Title; with an empty search the filtered list is the
		/// same instance as IncomeItems.
		/// </summary>
		public void IncomeFilterData(string searchText = "")
		{
			if (!searchText.IsEmpty())
			{
				IncomeFiltertems = IncomeItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
			}
			else
			{
				IncomeFiltertems = IncomeItems;
			}
		}

		public void TaxFilterData(string searchText = "")
		{
			try
			{
				if (!searchText.IsEmpty())
				{
					TaxFilterList = TaxList.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
				}
				else
				{
					TaxFilterList = TaxList;
				}
				// Sets each item's flag from SelecteTaxIds. For example, with chosen Id 5 and
				// taxes 4 and 5, tax 5 is marked and tax 4 is cleared. The Select also builds a
				// new list.
				TaxFilterList = TaxFilterList.Select(x =>
									  {
										  x.IsSelected = SelecteTaxIds.Any(c => c.Id == x.Id);
										  return x;
									  }).ToList();
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		/// <summary>
		/// SelecteTaxIds and ProductDefault are kept.
		/// </summary>
		public void ClearData()
		{
			IncomeItems.Clear();
			IncomeFiltertems.Clear();
			TaxFilterList.Clear();
			TaxList.Clear();
		}

		public async Task<bool> CreateOrUpdateQuotationAsync(CreateQuotationInvoiceRequestModel request)
		{
			var tcs = new TaskCompletionSource<bool>();

			try
			{

				// Only "percentage" and "fixed" trigger validation: the amount must be non-zero.
				if (request.AdvancePaymentMethod == "percentage" || request.AdvancePaymentMethod == "fixed")
				{
					if (request.Amount == 0)
					{
						NotifierHelper.ShowAlert(LocalizationResources.enterDownPayment, "", "", null);
						// Validation failures return directly without using the task source.
						return false;
					}
					// Without a default product, an income account and at least one tax are
					// required.
					if (string.IsNullOrEmpty(ProductDefault.ProductId))
					{
						if (request.IncomeId == null)
						{
							NotifierHelper.ShowAlert(LocalizationResources.enterIncomeAmount, "", "", null);
							return false;
						}
						else if (request.TaxIds.Count <= 0)
						{
							NotifierHelper.ShowAlert(LocalizationResources.enterCustomerTaxes, "", "", null);
							return false;
						}
					}
				}
				else
					if (!ConnectivityHelper.IsNetworkAvailable())
				{
					tcs.SetResult(false);
				}
				LoadingIndicator.Show("Loading...");
				using (var objService = new QuotationService())
				{
					// First call of the two-step save; its Result is passed into the second call.
					var result = await objService.CreateQuotationInvoiceReccoards(request, RefId);

					if (result != null)
					{
						if (result.Status == StatusType.Success)
						{
							var moveResult = await objService.CreateQuotationInvoice(request, RefId, result.Result);
							LoadingIndicator.Dismiss();
							if (moveResult != null)
							{
								if (moveResult.Status == StatusType.Success)
								{
									// The task completes with true only from the alert callback,
									// so the caller waits until the user dismisses the alert.
									NotifierHelper.ShowAlert(LocalizationResources.createInvoiceAlert, "", "", () =>
									{
										tcs.SetResult(true);
									});
								}
								else
								{
									NotifierHelper.ShowAlert(moveResult.Message, "", "", null);
									tcs.SetResult(false);
								}
							}
							else
							{
								// The second call returned null, so the first call's message is
								// shown.
								NotifierHelper.ShowAlert(result.Message, "", "", null);
								tcs.SetResult(false);
							}
						}
						else
						{
							LoadingIndicator.Dismiss();
							NotifierHelper.ShowAlert(result.Message, "", "", null);
							tcs.SetResult(false);
						}
					}
					else
					{
						LoadingIndicator.Dismiss();
						tcs.TrySetResult(false);
					}
				}
			}
			catch (Exception ex)
			{
				LoadingIndicator.Dismiss();
				ex.LogException();
				tcs.TrySetResult(false);
			}
			return await tcs.Task;
		}

		public async Task LoadIncomeApiAsync()
		{
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
				{
					return;
				}
				using (var objUserService = new QuotationService())
				{
					var respone = await objUserService.GetIncome();
					if (respone != null)
					{
						if (respone.Result != null && respone.Status == StatusType.Success)
						{
							// Replaces the list, then re-filters with an empty search so the
							// filtered list follows it.
							IncomeItems = respone.Result;
							IncomeFilterData("");
						}
						else
							NotifierHelper.ShowAlert(respone.Message, "", "", null);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		public async Task LoadInvoiceDefaultAsync()
		{
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
				{
					return;
				}
				using (var objUserService = new QuotationService())
				{
					var respone = await objUserService.GetInvoiceDefault();
					if (respone != null)
					{
						if (respone.Result != null && respone.Status == StatusType.Success)
						{
							ProductDefault = respone.Result;
						}
						else
							NotifierHelper.ShowAlert(respone.Message, "", "", null);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		public async Task LoadTaxApiAsync()
		{
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
				{
					return;
				}
				using (var objUserService = new QuotationService())
				{
					var respone = await objUserService.GetTax();
					if (respone != null)
					{
						if (respone.Result != null && respone.Status == StatusType.Success)
						{
							// Replaces the list, then re-filters so chosen taxes are marked again
							// in the new items.
							TaxList = respone.Result;
							TaxFilterData("");
						}
						else
							NotifierHelper.ShowAlert(respone.Message, "", "", null);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		#endregion
	}
}
