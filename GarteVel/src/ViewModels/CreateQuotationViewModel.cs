/*
 * Holds the state and service calls behind a screen that creates or edits a quotation. Lookup data
 * such as customers, price lists, payment terms, warehouses, fiscal positions, sales channels,
 * sales people, branches, round-off modes and picking policies each sit in a full list plus a
 * filtered list. Each filter method rebuilds the filtered list from the full one by a
 * case-insensitive text search, and most of them then mark the remembered selection. The API
 * methods check connectivity and call QuotationService or LeadService; on success they replace a
 * list or model and refresh its filter, on failure they usually show the service message, and
 * exceptions are logged rather than rethrown. Several calls depend on earlier ones: default values
 * before default terms, the branch id list before branches, the branch onchange before warehouses,
 * and amount counting before round-off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;


namespace GarteVel.ViewModels
{
    /// <summary>
    /// Most lookups come in pairs of fields: a full list written by a load method and a filtered
    /// list written by the matching filter method. With an empty search the filtered field holds
    /// the very same list instance, so a change made through one name is seen through the other.
    /// </summary>
    public class CreateQuotationViewModel : BaseViewModel
    {
        
        #region Propertie
        /// <summary>
        /// Item reads and writes this public backing property directly, so both names always hold
        /// the same quotation. It is replaced by CustomerOnChangeApiAsync and read by
        /// LoadOrderlineApiAsync, DeleteQuotationAsync and GetDefaultTermsAndConductionAsync.
        /// </summary>
        public QuotationModel _item { get; set; }
        public QuotationModel Item
        {
            get { return _item; }
            set
            {
                _item = value;
            }
        }

        /// <summary>
        /// Because the getter below only loads when this is null, assigning null here makes the
        /// next read of QuotationCustomertems load from the local store again.
        /// </summary>
        public List<CustomerModel> _QuotationCustomertems { get; set; }
        public List<CustomerModel> QuotationCustomertems
        {
            get
            {
                if (_QuotationCustomertems == null)
                {
                    // This runs only once; after that, the list is refreshed through
                    // LoadCustomerApiAsync or by assigning it directly.
                    _QuotationCustomertems = DataManager<CustomerModel>.Instance.GetAll().OrderBy(x => x.Title).ToList();
                }
                return _QuotationCustomertems;
            }
            set
            {
                _QuotationCustomertems = value;
            }
        }

        /// <summary>
        /// This is set in the constructor and again after a successful LoadCustomerApiAsync; no
        /// selection flag is applied to it.
        /// </summary>
        public List<CustomerModel> QuotationCustomerFiltertems;

        /// <summary>
        /// The constructor builds the two fixed picking policies here. FilterPickingPolicyItems
        /// stays null until CustomerPickingPolicyFilterData has run at least once.
        /// </summary>
        public List<PickingPolicyModel> PickingPolicyItems;
        public List<PickingPolicyModel> FilterPickingPolicyItems;

		/// <summary>
		/// Only WarehouseVisibilityService writes this flag, and only when the service reports
		/// success.
		/// </summary>
		public bool ShowWareHouse { get; set; }
        /// <summary>
        /// The constructor creates this once, and the totals methods only write its properties, so
        /// any reference taken earlier keeps seeing the latest totals. The round-off call also
        /// sends this object, including its applyRoundOff mode, to the service.
        /// </summary>
        public OrderlineCountingModelsub OrderlineCounting { get; set; }

        public QuotationDefaultModel _defaultItem { get; set; }

        /// <summary>
        /// GetDefaultApiAsync fills DefaultItem, and GetDefaultTermsAndConductionAsync reads its
        /// TermsAndConductionID when Item is null. _defaultItem is a separate auto-property, so
        /// writing DefaultItem does not change it.
        /// </summary>
        public QuotationDefaultModel DefaultItem { get; set; }

        public List<TermsAndConductionModel> _tearmsandConductionItem
        {
            get; set;
        }

        /// <summary>
        /// The full list of terms and conditions offered for choice; GetListTermsAndConductionAsync
        /// replaces it.
        /// </summary>
        public List<TermsAndConductionModel> tearmsandConductionItem
        {
            get
            {
                return _tearmsandConductionItem;
            }
            set
            {
                _tearmsandConductionItem = value;
            }
        }

        public List<TermsAndConductionModel> _SelectedtearmsandConductionItem
        {
            get;
            set;
        }

        /// <summary>
        /// This is the selection that is saved. CreateOrUpdateQuotationAsync sends only its id
        /// values, and GetListTermsAndConductionAsync sends the same ids through the backing
        /// property.
        /// </summary>
        public List<TermsAndConductionModel> SelectedtearmsandConductionItem
        {
            get
            {
                return _SelectedtearmsandConductionItem;
            }
            set
            {
                _SelectedtearmsandConductionItem = value;
            }
        }

        /// <summary>
        /// An unknown id makes FindIndex return -1, and the RemoveAt exception that follows is
        /// caught and logged, so nothing is removed.
        /// </summary>
        public void DeletTermsandConduction(int id)
        {
            try
            {
                // FindIndex stops at the first entry with a matching id, so when the list holds
                // two entries with the same id only the first one is removed.
                var results = SelectedtearmsandConductionItem.FindIndex(x => x.id == id);
                SelectedtearmsandConductionItem.RemoveAt(results);
            }
            catch (Exception ex)
			{
				ex.LogException();
            }
        }

        /// <summary>
        /// OderlineItems stays null until LoadOrderlineApiAsync succeeds, unlike
        /// UpdatedOderlineItems, which the constructor creates as an empty list.
        /// </summary>
        public List<OrderLineModel> _items { get; set; }
        public List<OrderLineModel> OderlineItems
        {
            get { return _items; }
            set { _items = value; }
        }

        /// <summary>
        /// These are the three enum names in the order Automatic, Manual and NoRoundoff, added once
        /// by GetApplyRoundOff from the constructor.
        /// </summary>
        public List<string> ApplyRoundOffItems { get; set; }
        public List<string> ApplyRoundOffFilterItems { get; set; }
        /// <summary>
        /// This is the line list sent to both totals services and to create or update. It starts
        /// empty, so the Count checks in the counting methods are valid before any load.
        /// </summary>
        public List<OrderLineModel> UpdatedOderlineItems { get; set; }

        /// <summary>
        /// The constructor creates this as an empty list, and only the update path of
        /// CreateOrUpdateQuotationAsync sends it.
        /// </summary>
        public List<OrderLineModel> DeleteOderlineItems { get; set; }

        /// <summary>
        /// Price lists, payment terms, warehouses and fiscal positions all load into this one list,
        /// and CustomerFilterData filters it.
        /// </summary>
        public List<BaseTitleModel> QuotationItems;
        public List<BaseTitleModel> QuotationFiltertems;
        public List<UserSearchModel> SaleChannelItems;
        public List<UserSearchModel> SaleChannelFiltertems;
        public List<SalePersonModel> SalePersonFiltertems;
        public List<BaseTitleModel> BranchItems;
        public List<BaseTitleModel> BranchFiltertems;

        /// <summary>
        /// The picking policy is remembered by its display text, so it has to hold the same
        /// localized string that is shown in Value.
        /// </summary>
        public string SelectFilterPickingPolicy { get; set; }
        /// <summary>
        /// A single id, where zero means none, is used to mark an entry in whichever lookup
        /// QuotationItems currently holds.
        /// </summary>
        public int SelectQuotationId { get; set; }

        /// <summary>
        /// LoadOnChangeBranchApiAsync sends this id, and BranchCustomerFilterData uses it to mark
        /// the chosen branch; zero means none.
        /// </summary>
        public int SelectBranchId
        {
            get; set;
        }

        /// <summary>
        /// Only LoadOnChangeBranchApiAsync writes this list, replacing it with a new one each time.
        /// selectBranchIdList below is written only by LoadOnChangeBranchIDsListApiAsync and is
        /// sent by LoadBranchApiAsync.
        /// </summary>
        List<int> selectedBranchIDWarehouse { get; set; }
        List<int> selectBranchIdList { get; set; }
        /// <summary>
        /// SaleChannelFilterData uses this id to mark the chosen channel; zero means none.
        /// </summary>
        public int SelectSaleChannelId { get; set; }

        public List<SalePersonModel> _salePersonitems { get; set; }
        public List<SalePersonModel> SalePersonItems
        {
            get
            {
                if (_salePersonitems == null)
                {
                    // Sales people are loaded once from the local store and kept without sorting.
                    _salePersonitems = DataManager<SalePersonModel>.Instance.GetAll();
                }
                return _salePersonitems;
            }
            set
            {
                _salePersonitems = value;
            }
        }
        #endregion

        #region CustomerBranchFilterData

        /// <summary>
        /// An empty search shows the full branch list, and a non-empty one matches titles without
        /// regard to case. The selected branch is marked again when it appears in the results.
        /// </summary>
        public void BranchCustomerFilterData(String searchText = "")
        {
            if (!searchText.IsEmpty())
            {
                // Entries whose title is null or empty are dropped from search results, but they
                // stay in the list shown for an empty search, because that case reuses the whole
                // list.
                BranchFiltertems = BranchItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                BranchFiltertems = BranchItems;
            }

            // Zero means no branch is selected.
            if (SelectBranchId != 0)
            {
                int inex = BranchFiltertems.FindIndex(x => x.Id == SelectBranchId);
                if (inex != -1)
                {
                    //Remore selected item while search no.
                    var _itemSelect = BranchFiltertems.FindAll(x => x.IsSelected = false);
                    // The FindAll just above runs its predicate on every entry, and that predicate
                    // sets IsSelected to false, so every flag in the filtered list is cleared
                    // before the match is marked here. The entries are the same objects as in
                    // BranchItems, so their flags change there too. When the selected branch is
                    // missing from the results, no flag is cleared or set.
                    BranchFiltertems[inex].IsSelected = true;
                }
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The lists are created before any filter runs, because the filter methods read the full
        /// lists and the round-off filter writes into ApplyRoundOffFilterItems.
        /// </summary>
        public CreateQuotationViewModel()
        {
            OrderlineCounting = new OrderlineCountingModelsub();
            QuotationItems = new List<BaseTitleModel>();
            QuotationFiltertems = new List<BaseTitleModel>();
            UpdatedOderlineItems = new List<OrderLineModel>();
            DeleteOderlineItems = new List<OrderLineModel>();
            SaleChannelItems = new List<UserSearchModel>();
			SaleChannelFiltertems = new List<UserSearchModel>();
            ApplyRoundOffItems = new List<string>();
            ApplyRoundOffFilterItems = new List<string>();
            // SelectedtearmsandConductionItem and its backing property share one storage, so the
            // next assignment replaces this list; the same is true of the two assignments after
            // it.
            SelectedtearmsandConductionItem = new List<TermsAndConductionModel>();
			_SelectedtearmsandConductionItem = new List<TermsAndConductionModel>();
			tearmsandConductionItem = new List<TermsAndConductionModel>();
			_tearmsandConductionItem = new List<TermsAndConductionModel>();
            // The round-off options are filled before any filtering; filtering with an empty
            // search shares the same list instance.
            GetApplyRoundOff();
			// PickingPolicyFilterData matches on Value, the localized text, while Key holds a
			// fixed code. Both entries start unselected and are marked only when
			// CustomerPickingPolicyFilterData finds SelectFilterPickingPolicy.
			PickingPolicyItems = new List<PickingPolicyModel>();
			PickingPolicyItems.Add(new PickingPolicyModel
			{
				Key = "one",
				Value = LocalizationResources.DeliverEachproduct,
				isSelected= false,
				id = 1
			});
			PickingPolicyItems.Add(new PickingPolicyModel
			{
				Key = "direct",
				Value = LocalizationResources.DeliverAllproduct,
				isSelected=false,
				id = 2
			});
			// The first access to QuotationCustomertems loads the customers from the local store
			// sorted by title.
			QuotationCustomerFilterData();
        }
		#endregion

		#region Custom

		/// <summary>
		/// When the last CustomerFilterData call had an empty search, both fields refer to one
		/// list, so the second Clear finds it already empty. After a search they are separate lists
		/// and each is emptied.
		/// </summary>
		public void ClearData()
        {
            QuotationItems.Clear();
            QuotationFiltertems.Clear();
        }

        /// <summary>
        /// This appends to ApplyRoundOffItems and does not reset it, so a second call would add the
        /// three names again.
        /// </summary>
        void GetApplyRoundOff()
        {
            try
            {
                ApplyRoundOffItems.Add(ApplyRoundOff.Automatic.ToString());
                ApplyRoundOffItems.Add(ApplyRoundOff.Manual.ToString());
                ApplyRoundOffItems.Add(ApplyRoundOff.NoRoundoff.ToString());
                ApplyRoundOffFilterData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// For example, a search of "round" keeps only "NoRoundoff", and "AUTO" keeps "Automatic",
        /// because both sides are lowercased before Contains.
        /// </summary>
        public void ApplyRoundOffFilterData(string searchText = "")
        {
            if (!searchText.IsEmpty())
            {
                ApplyRoundOffFilterItems = ApplyRoundOffItems.Where(x => !string.IsNullOrEmpty(x) && x.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                ApplyRoundOffFilterItems = ApplyRoundOffItems;
            }
        }
		#endregion

		#region CustomerFilterData

		/// <summary>
		/// This runs after each load into QuotationItems, with an empty search, so at that moment
		/// QuotationFiltertems is the very same list as QuotationItems.
		/// </summary>
		public void CustomerFilterData(String searchText = "")
		{
			if (!searchText.IsEmpty())
			{
				// For example, a search of "net" keeps a title "Net 30 Days" and drops any entry
				// whose Title is null or empty.
				QuotationFiltertems = QuotationItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
			}
			else
			{
				QuotationFiltertems = QuotationItems;
			}

			if (SelectQuotationId != 0)
			{
				int inex = QuotationFiltertems.FindIndex(x => x.Id == SelectQuotationId);
				if (inex != -1)
				{
					//Remore selected item while search no.
					var _itemSelect = QuotationFiltertems.FindAll(x => x.IsSelected = false);
					QuotationFiltertems[inex].IsSelected = true;
				}
         }
      }
      #endregion

      #region  QuotationCustomerFilterData
      /// <summary>
      /// Unlike the other filters, this one marks no selection; it only narrows the list by Title.
      /// </summary>
      public void QuotationCustomerFilterData(String searchText  = "")
      {
         if (!searchText.IsEmpty())
         {
            // Reading QuotationCustomertems here triggers its lazy load from the local store when
            // the list is still null, which is how the constructor's call fills it.
            QuotationCustomerFiltertems = QuotationCustomertems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
         }
         else
         {
            QuotationCustomerFiltertems = QuotationCustomertems;
         }
      }
      #endregion

      #region CustomerPickingPolicyFilterData

      /// <summary>
      /// FilterPickingPolicyItems is created only by this method, so it must run before that list
      /// is read.
      /// </summary>
      public void CustomerPickingPolicyFilterData(String searchText = "")
		{
			if (!searchText.IsEmpty())
			{
				// The search matches the localized Value text, so the same search term can match
				// different entries in different languages.
				FilterPickingPolicyItems = PickingPolicyItems.Where(x => !string.IsNullOrEmpty(x.Value) && x.Value.ToLower().Contains(searchText.ToLower())).ToList();
			}
			else
			{
				FilterPickingPolicyItems = PickingPolicyItems;
			}

			// The picking policy is matched by its localized display value, not by its key.
			if (!string.IsNullOrEmpty(SelectFilterPickingPolicy))
			{
				int inex = FilterPickingPolicyItems.FindIndex(x => x.Value == SelectFilterPickingPolicy);

				if (inex != -1)
				{
					//Remore selected item while search no.
					var _itemSelect = FilterPickingPolicyItems.FindAll(x => x.isSelected = false);
					// FindAll's predicate sets isSelected to false on every entry, so the previous
					// choice is cleared before the match is marked. Both entries are the objects
					// built in the constructor, so the flags persist across searches.
					FilterPickingPolicyItems[inex].isSelected = true;
				}

			}

		}
        #endregion

        #region SaleChannelFilterData
        /// <summary>
        /// This matches on Name rather than Title. Because of the final OrderBy,
        /// SaleChannelFiltertems never ends up as the same instance as SaleChannelItems, even with
        /// an empty search.
        /// </summary>
        public void SaleChannelFilterData(String searchText = "")
        {
            if (!searchText.IsEmpty())
            {
                SaleChannelFiltertems = SaleChannelItems.Where(x => !string.IsNullOrEmpty(x.Name) && x.Name.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                SaleChannelFiltertems = SaleChannelItems;
            }
			if (SelectSaleChannelId != 0)
			{
				int inex = SaleChannelFiltertems.FindIndex(x => x.Id == SelectSaleChannelId);
				if (inex != -1)
				{
					//Remore selected item while search no.
					var _itemSelect = SaleChannelFiltertems.FindAll(x => x.IsSelected = false);
					// The predicate passed to FindAll clears IsSelected on every filtered channel,
					// and those objects are shared with SaleChannelItems, before the matching
					// channel is marked.
					SaleChannelFiltertems[inex].IsSelected = true;
				}
			}
			// Sorting by id creates a new list, so the displayed order stays stable whatever the
			// search returned.
			SaleChannelFiltertems = SaleChannelFiltertems.OrderBy(x => x.Id).ToList();
        }
        #endregion

        #region SalepersonFilterData

        /// <summary>
        /// Reading SalePersonItems loads the sales people from the local store on first use.
        /// SalePersonFiltertems stays null until this method runs, and no selection is marked.
        /// </summary>
        public void SalepersonFilterData(String searchText = "")
		{
			if (!searchText.IsEmpty())
			{
				SalePersonFiltertems = SalePersonItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
			}
			else
			{
				SalePersonFiltertems = SalePersonItems;
			}
		}

		#endregion

		#region Api Call

		/// <summary>
		/// Checks run in order and stop at the first missing id, so one alert is shown at a time;
		/// an exception inside the checks still returns true.
		/// </summary>
		public bool CheckValidation(CreateQuotationRequest request)
        {
            try
            {
                // For example, a request with PartnerID 5 and PartnerInvoiceID 0 shows only the
                // SelectInvoice alert and returns false, without checking shipping or price list.
                // Other fields, such as the sales person or warehouse, are not checked.
                if (request.PartnerID == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectCustomer);
                    return false;
                }
                if (request.PartnerInvoiceID == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectInvoice);
                    return false;
                }
                if (request.PartnerShippingID == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectShipping);
                    return false;
                }
                if (request.PricelistID == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectPricelist);
                    return false;
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return true;
        }

        /// <summary>
        /// Returns true only when the service reports a successful result; no network, a null
        /// result or an exception all yield false.
        /// </summary>
        public async Task<bool> CreateOrUpdateQuotationAsync(CreateQuotationRequest request, bool IsUpdateLead)
        {

            // The task source is completed on every path that reaches the final await; a path
            // that left it unset is completed with false there.
            TaskCompletionSource<Boolean> tcs = new TaskCompletionSource<bool>();

            try
            {
                // Without a network the method returns false without showing any alert, so the
                // caller cannot tell this case apart from a refused save.
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                LoadingIndicator.Show("Loading...");
                // The using block disposes the service after either the create or the update call,
                // including when an exception leaves the block.
                using (QuotationService objService = new QuotationService())
                {

                    ServiceResult<Boolean> result;
                    // This request without branch fields is filled only when branches are hidden;
                    // otherwise an empty instance is passed to CreateQuotation.
                    CreateQuotationNoBranchRequest testdata = new CreateQuotationNoBranchRequest();

                    // When branches are shown, testdata keeps its default values and the branch
                    // fields travel only in request.
                    if (!Configuration.IsBranchShow)
                    {
                        testdata.ApplyRoundOff = request.ApplyRoundOff;
                        testdata.CustomerReference = request.CustomerReference;
                        testdata.PartnerID = request.PartnerID;
                        testdata.PartnerInvoiceID = request.PartnerInvoiceID;
                        testdata.PartnerShippingID = request.PartnerShippingID;
                        testdata.ValidityDate = request.ValidityDate;
                        testdata.PricelistID = request.PricelistID;
                        testdata.PaymentTermId = request.PaymentTermId;
                        testdata.TagIds = request.TagIds;
                        testdata.PickingPolicy = request.PickingPolicy;
                        testdata.SalePersonId = request.SalePersonId;
                        testdata.SaleChannelId = request.SaleChannelId;
                        testdata.CustomerReference = request.CustomerReference;
                        testdata.OrderDate = request.OrderDate;
                        testdata.Note = request.Note;
                        testdata.WareHouseId = request.WareHouseId;
                        testdata.FiscalPositionId = request.FiscalPositionId;
                        testdata.ApplyRoundOff = request.ApplyRoundOff;
                        testdata.RoundOffAmount = request.RoundOffAmount;
                        testdata.opportunity_id = request.opportunity_id;
                    }

                    // The update path passes RefId, taken from the base class, and does not use
                    // testdata.
                    if (IsUpdateLead)
                    {
                        // An update sends the lines held in UpdatedOderlineItems plus the lines
                        // marked for deletion, and uses the terms-and-conditions ids taken from
                        // the current selection.
                        result = await objService.UpdateQuotation(RefId, request, UpdatedOderlineItems, DeleteOderlineItems,SelectedtearmsandConductionItem.Select(x => x.id).ToList());
                    }
                    else
                    {
                        // The create path sends the same UpdatedOderlineItems list, but not
                        // DeleteOderlineItems.
                        result = await objService.CreateQuotation(request, UpdatedOderlineItems, testdata, SelectedtearmsandConductionItem.Select(x => x.id).ToList());
                    }
                    // The loader is dismissed before the result is checked, so it closes on both
                    // success and failure; an exception closes it in the catch block.
                    LoadingIndicator.Dismiss();
                    if (result != null)
                    {
                        // Both conditions are needed: a success status with a false Result is
                        // still treated as a failure and its message is shown.
                        if (result.Result && result.Status == StatusType.Success)
                        {
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
                            tcs.SetResult(false);
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
            // TrySetResult is used because the failure path above has already set the result, and
            // a second SetResult would throw InvalidOperationException. When the result is already
            // set, this call does nothing and the task keeps its earlier value.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// The method expects Item to be set. A null Item makes the request line throw, and the
        /// catch dismisses the loader shown just before.
        /// </summary>
        public async Task LoadOrderlineApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                LoadingIndicator.Show("Loading...");
                using (QuotationService objService = new QuotationService())
                {
                    // Only the ids stored on the current quotation are requested, so order lines
                    // added on this screen but not saved are not part of this list.
                    var result = await objService.GetQuotationOrderline(Item.OrderLineIds);
                    LoadingIndicator.Dismiss();
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            OderlineItems = result.Result;
                            // Both lists refer to the same list instance, so changing one changes
                            // the other.
                            UpdatedOderlineItems = result.Result;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// No loading indicator is shown here, so the method can run in the background, as
        /// GetDefaultApiAsync does when it starts this call without awaiting it.
        /// </summary>
        public async Task LoadCustomerApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (QuotationService objUserService = new QuotationService())
                {
                    var result = await objUserService.GetCustomers();
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            // The customer list is read again from the local store rather than
                            // from the returned result, and is sorted by title.
                            _QuotationCustomertems = DataManager<CustomerModel>.Instance.GetAll().OrderBy(x => x.Title).ToList();
                            // With no search text, the filtered customer list becomes the same
                            // instance as the full list that was just rebuilt.
                            QuotationCustomerFilterData();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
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
        /// There is no loader on this call, and a failure leaves QuotationItems holding whichever
        /// lookup was loaded last.
        /// </summary>
        public async Task LoadPriceListApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (QuotationService objUserService = new QuotationService())
                {
                    var result = await objUserService.GetPriceList();
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            // Only Title and Id are copied into new BaseTitleModel objects, so any
                            // selection mark from an earlier load does not carry over and
                            // CustomerFilterData sets it again from SelectQuotationId.
                            var _items = result.Result.Select(x => new BaseTitleModel { Title = x.Title, Id = x.Id }).ToList();
                            QuotationItems = _items;
                            CustomerFilterData();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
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
        /// This follows the same steps as the price-list load, but with the payment-terms service
        /// call.
        /// </summary>
        public async Task LoadPaymentTermsApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (QuotationService objUserService = new QuotationService())
                {
                    var result = await objUserService.GetPaymentsTerms();
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            var _items = result.Result.Select(x => new BaseTitleModel { Title = x.Title, Id = x.Id }).ToList();
                            // Payment terms, price lists, warehouses and fiscal positions all
                            // share QuotationItems, so each load replaces whatever list was shown
                            // before.
                            QuotationItems = _items;
                            CustomerFilterData();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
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
        /// This uses LeadService rather than QuotationService. Channels are sorted by Id here, and
        /// again after filtering.
        /// </summary>
        public async Task LoadSalesChannelApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (LeadService objUserService = new LeadService())
                {
                    var result = await objUserService.GetSalesChannel();
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            SaleChannelItems = result.Result.OrderBy(x => x.Id).ToList();
                            SaleChannelFilterData();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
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
        /// Warehouses are requested for the branch-derived ids, and the result is taken as it is,
        /// without the Title and Id copy used for price lists.
        /// </summary>
        public async Task LoadWarehouseApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (QuotationService objUserService = new QuotationService())
                {
                    var result = await objUserService.GetWareHouse(selectedBranchIDWarehouse);
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            // The warehouse request uses the ids collected by
                            // LoadOnChangeBranchApiAsync, which stay null until that call has
                            // succeeded.
                            QuotationItems = result.Result;
                            CustomerFilterData();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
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
        /// The result replaces QuotationItems directly, so this lookup shares the selection id and
        /// the filter with the other three.
        /// </summary>
        public async Task LoadFiscalPositionApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (QuotationService objUserService = new QuotationService())
                {
                    var result = await objUserService.GetFiscalPositionList();
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            QuotationItems = result.Result;
                            CustomerFilterData();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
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
        /// The returned task completes only after the user has answered the confirmation dialog.
        /// Choosing No, a null service result or an exception completes it with false.
        /// </summary>
        public async Task<Boolean> DeleteQuotationAsync()
        {
            // This task source links the dialog callback to the awaited result, because
            // ShowAlertWithTwoButton returns before the user answers.
            TaskCompletionSource<Boolean> tcs = new TaskCompletionSource<bool>();
            try
            {
                NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.DeleteQuotationAlert, LocalizationResources.Yes, LocalizationResources.No, async (obj) =>
                {
                    try
                    {
                    // The request is made only when the callback receives true; any other answer
                    // goes straight to the finally block, which completes the task with false.
                    if (obj)
                    {
                        if (!ConnectivityHelper.IsNetworkAvailable())
                        {
                            tcs.SetResult(false);
                            return;
                        }
                        LoadingIndicator.Show("Loading...");
                        using (QuotationService objService = new QuotationService())
                        {
                            // The quotation removed is the one identified by Item.Id, so Item must
                            // be set before this method is called.
                            var result = await objService.DeleteQuotation(Item.Id);
                            LoadingIndicator.Dismiss();
                            if (result != null)
                            {
                                if (result.Status == StatusType.Success && result.Result)
                                {
                                    tcs.SetResult(true);
                                    return;
                                }
                                else
                                {
                                    tcs.SetResult(false);
                                    // The alert appears only when the service supplies a message;
                                    // the task result is already false either way.
                                    if (!result.Message.IsEmpty())
                                    {
                                        NotifierHelper.ShowAlert(result.Message);
                                    }
                                }
                            }
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        LoadingIndicator.Dismiss();
                        ex.LogException();
                    }
                    finally
                    {
                        // The finally block runs on every exit from the callback, including the
                        // early returns. TrySetResult completes the task with false only when
                        // nothing has set it yet, for example when the service result is null or
                        // No was chosen.
                        tcs.TrySetResult(false);
                    }
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // The await does not complete until the callback has set the result, so the caller
            // stays suspended while the dialog is open.
            return await tcs.Task;
        }

        public PricelistAndPaymentModel _PricelistPaymentTerms { get; set; }
        /// <summary>
        /// The method returns nothing; on success the caller reads _PricelistPaymentTerms. On
        /// failure or without a network, the earlier value stays in place.
        /// </summary>
        public async Task GetPriceListAndPaymentAsync(int CustomerId)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (QuotationService objService = new QuotationService())
                {
                    // The loader is shown after the service object is created, so it is dismissed
                    // on success, on a failed status, and in the catch when the call throws.
                    LoadingIndicator.Show("Loading...");
                    ServiceResult<PriceListAndPaymentResult> result = await objService.PriceListAndPaymentTremsQuotation(CustomerId);
                    LoadingIndicator.Dismiss();
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            // Only the value part of the response is kept; callers read
                            // _PricelistPaymentTerms after awaiting this method.
                            _PricelistPaymentTerms = result.Result.value;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The loader is dismissed here because an exception thrown after Show would
                // otherwise leave it open.
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }


        /// <summary>
        /// A customerID of 0 is passed to the service as it is, when no customer has been chosen
        /// yet.
        /// </summary>
        public async Task GetDefaultApiAsync(int customerID = 0)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (QuotationService objService = new QuotationService())
                {
                    var result = await objService.GetQuotationDefaultService(customerID);
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            // DefaultItem is replaced only on success, so
                            // GetDefaultTermsAndConductionAsync, when run for a new quotation,
                            // relies on this call having succeeded first.
                            DefaultItem = result.Result;
                            // This call is not awaited, so the customer reload runs on its own and
                            // any exception it raises is caught and logged inside
                            // LoadCustomerApiAsync.
                            LoadCustomerApiAsync();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #region Default terms and conditions
        /// <summary>
        /// When Item is null and DefaultItem has not been loaded, reading TermsAndConductionID
        /// throws and the error is only logged, leaving the selection unchanged.
        /// </summary>
        public async Task GetDefaultTermsAndConductionAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (QuotationService objService = new QuotationService())
                {
                    // For a new quotation the default terms id from DefaultItem is used, so
                    // GetDefaultApiAsync has to run first; for an existing quotation the ids
                    // stored on Item are used.
                    var result = await objService.GetTermsAndConductionDefaultService(Item == null ? DefaultItem.TermsAndConductionID : Item.TermsAndConditionsIds);
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            // The service result replaces the whole selection, so any terms the
                            // user removed or added before this call are lost.
                            SelectedtearmsandConductionItem = result.Result;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Terms and conditions list
        /// <summary>
        /// This should run after the selection has been loaded, because the request carries the ids
        /// currently selected.
        /// </summary>
        public async Task GetListTermsAndConductionAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (QuotationService objService = new QuotationService())
                {
                    // The ids already selected are sent with the request for the full list.
                    var result = await objService.GetTermsAndConductionListService(_SelectedtearmsandConductionItem.Select(x=>x.id).ToList());
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            // The full list is replaced only on success; the selection is left
                            // untouched.
                            tearmsandConductionItem = result.Result;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
        /// <summary>
        /// The onchange request takes no arguments, and its result replaces Item wholesale, which
        /// also changes which terms ids GetDefaultTermsAndConductionAsync will use.
        /// </summary>
        public async Task CustomerOnChangeApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (QuotationService objService = new QuotationService())
                {
                    var result = await objService.CustomerOnchangeService();
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            Item = result.Result;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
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
        /// Only the Status is checked here, not Result, because the result is a plain flag that is
        /// assigned as it is.
        /// </summary>
        public async Task WarehouseVisibilityService()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (QuotationService objService = new QuotationService())
                {
                    var result = await objService.WarehouseVisibilityService();
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success)
                        {
                            // The flag changes only on success, so a failed call keeps the
                            // previous visibility.
                            ShowWareHouse = result.Result; 
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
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
        /// PriceListId is sent together with UpdatedOderlineItems. With showloader false, the
        /// caller is responsible for any indicator, and this method neither shows nor dismisses
        /// one.
        /// </summary>
        public async Task OrderlineAmountCounting(int PriceListId, bool showloader = true)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                // With no order lines the service is not called and the previous totals in
                // OrderlineCounting stay as they were.
                if (UpdatedOderlineItems.Count > 0)
                {
                    if (showloader)
                    {
                        LoadingIndicator.Show("Loading...");
                    }
                    using (QuotationService objService = new QuotationService())
                    {

                        // The loader is dismissed right after the service returns, before the
                        // status is checked, so it closes on both success and failure.
                        var result = await objService.OrderlineAmountCountingService(UpdatedOderlineItems, PriceListId);
                        if (showloader)
                        {
                            LoadingIndicator.Dismiss();
                        }
                        if (result != null)
                        {
                            if (result.Status == StatusType.Success)
                            {
                                // Tax is rounded to two places with midpoints away from zero, for
                                // example 12.345 becomes 12.35; the other totals are stored as the
                                // service returns them.
                                var amount_tax = Math.Round((decimal)result.Result.value.amount_tax, 2, MidpointRounding.AwayFromZero);
                                OrderlineCounting.amount_tax = (double)amount_tax;
                                // The untaxed, discounted, total and rounded totals are copied as
                                // the service returns them, with no rounding applied on this side.
                                OrderlineCounting.amount_total = result.Result.value.amount_total;
                                OrderlineCounting.amount_untaxed = result.Result.value.amount_untaxed;
                                OrderlineCounting.amount_after_discount = result.Result.value.amount_after_discount;
                                OrderlineCounting.rounded_total = result.Result.value.rounded_total;
                            }
                            else
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The loader is dismissed here too, so a failed call does not leave the indicator
                // on screen when this method opened it.
                if (showloader)
                {
                    LoadingIndicator.Dismiss();
                }
                ex.LogException();
            }
        }


        /// <summary>
        /// No price list is sent here; the service receives the lines and the current
        /// OrderlineCounting, including the totals and mode set earlier.
        /// </summary>
        public async Task OrderlineRoundOffAmountCounting(bool showloader = true)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                // This depends on OrderlineCounting already holding totals and an applyRoundOff
                // mode, so it is expected to run after OrderlineAmountCounting.
                if (UpdatedOderlineItems.Count > 0)
                {
                    if (showloader)
                    {
                        LoadingIndicator.Show("Loading...");
                    }
                    using (QuotationService objService = new QuotationService())
                    {

                        // The whole OrderlineCounting object is sent, so its totals and its
                        // applyRoundOff mode both shape the service's answer.
                        var result = await objService.OrderlineRoundOffAmountCountingService(UpdatedOderlineItems, OrderlineCounting);
                        if (showloader)
                        {
                            LoadingIndicator.Dismiss();
                        }
                        if (result != null)
                        {
                            if (result.Status == StatusType.Success)
                            {
                                // Under automatic round-off a zero round-off amount keeps the
                                // total from OrderlineAmountCounting; in manual or no-round-off
                                // mode the service total is always taken.
                                if (result.Result.value.amountRoundOff != 0 || OrderlineCounting.applyRoundOff.ToLower() != ApplyRoundOff.Automatic.ToString().ToLower())
                                {
                                    // For example, in automatic mode an amountRoundOff of 0.04
                                    // takes the service total, while 0 keeps the total from the
                                    // earlier count. In manual mode the service total is taken
                                    // even when amountRoundOff is 0.
                                    OrderlineCounting.amount_total = result.Result.value.amount_total;
                                }

                                // The mode is compared without regard to case, so "automatic" and
                                // "Automatic" both count as the automatic mode.
                                if (OrderlineCounting.applyRoundOff.ToLower() == ApplyRoundOff.Automatic.ToString().ToLower())
                                {
                                    // Converting to decimal before rounding lets the midpoint be
                                    // handled as written, away from zero, for example 0.125
                                    // becomes 0.13 and -0.125 becomes -0.13.
                                    var amountRoundOff = Math.Round((decimal)result.Result.value.amountRoundOff, 2, MidpointRounding.AwayFromZero);
                                    // Outside automatic mode, OrderlineCounting.amountRoundOff is
                                    // left as it was and is not taken from the service.
                                    OrderlineCounting.amountRoundOff = (double)amountRoundOff;
                                }

                            }
                            else
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (showloader)
                {
                    LoadingIndicator.Dismiss();
                }
                ex.LogException();
            }
        }
        #region Branch
        /// <summary>
        /// The branch request sends selectBranchIdList as it stands, which is null until
        /// LoadOnChangeBranchIDsListApiAsync has succeeded with at least one id.
        /// </summary>
        public async Task LoadBranchApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (QuotationService objUserService = new QuotationService())
                {
                    var result = await objUserService.GetBranch(selectBranchIdList);
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            BranchItems = result.Result;
                            // Refiltering with no search text makes BranchFiltertems the same list
                            // as BranchItems and marks SelectBranchId when it is present.
                            BranchCustomerFilterData();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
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
        /// Only the warehouse id filter changes here; nothing else in the response is read, and no
        /// list is reloaded, so LoadWarehouseApiAsync has to be called afterwards.
        /// </summary>
        public async Task LoadOnChangeBranchApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (QuotationService objUserService = new QuotationService())
                {
                    // The current SelectBranchId is sent, so it should be set before this call;
                    // zero is sent as it is.
                    var result = await objUserService.GetBranchOnchange(SelectBranchId);
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            // Each step of the nested domain is checked before it is read, so a
                            // missing domain, an empty warehouse_id list or a short first entry
                            // leaves selectedBranchIDWarehouse unchanged without an error.
                            if (result.Result.domain != null && result.Result.domain.warehouse_id != null && result.Result.domain.warehouse_id.Count > 0)
                            {
                                // The branch onchange domain is read as a list of triples, and
                                // only the first entry is used; its third element must be a JSON
                                // array of warehouse ids, otherwise selectedBranchIDWarehouse
                                // keeps its previous value.
                                var nestedList = result.Result.domain.warehouse_id[0];
                                if (nestedList != null && nestedList.Count >= 3)
                                {
                                    // The as cast yields null when the third element is a single
                                    // value or any type other than a JSON array, so such a
                                    // response is ignored.
                                    var jsonArray = nestedList[2] as Newtonsoft.Json.Linq.JArray;
                                    if (jsonArray != null && jsonArray.Count > 0)
                                    {
                                        // The list is replaced only when the array has at least
                                        // one id, so an empty or missing domain leaves the earlier
                                        // branch's warehouse filter in place for
                                        // LoadWarehouseApiAsync.
                                        selectedBranchIDWarehouse = new List<int>();
                                        foreach (var item in jsonArray)
                                        {
                                            // Each array element is cast to int, so a non-integer
                                            // element throws and is caught and logged below,
                                            // leaving the list partly filled.
                                            selectedBranchIDWarehouse.Add((int)item);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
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
        /// This fills selectBranchIdList, which LoadBranchApiAsync sends, so this call has to
        /// finish first for the branch list to be limited to the permitted ids.
        /// </summary>
        public async Task LoadOnChangeBranchIDsListApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (QuotationService objUserService = new QuotationService())
                {
                    // Unlike the warehouse onchange, this request takes no branch id.
                    var result = await objUserService.GetBranchIDsListOnchange();
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            if (result.Result.domain != null && result.Result.domain.branch_id != null && result.Result.domain.branch_id.Count > 0)
                            {
                                // This follows the same triple layout as the warehouse domain: the
                                // third element of the first entry holds the permitted branch ids.
                                var nestedList = result.Result.domain.branch_id[0];
                                if (nestedList != null && nestedList.Count >= 3)
                                {
                                    var jsonArray = nestedList[2] as Newtonsoft.Json.Linq.JArray;
                                    if (jsonArray != null && jsonArray.Count > 0)
                                    {
                                        // selectBranchIdList stays null until this call succeeds
                                        // with a non-empty array, and LoadBranchApiAsync passes
                                        // whatever it currently holds.
                                        selectBranchIdList = new List<int>();
                                        foreach (var item in jsonArray)
                                        {
                                            // As with the warehouse ids, an element that cannot be
                                            // cast to int throws mid-loop, and the list is left
                                            // holding only the ids added before it.
                                            selectBranchIdList.Add((int)item);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

        #endregion
    }
}
