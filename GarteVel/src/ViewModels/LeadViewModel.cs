using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
	public class LeadViewModel : BaseViewModel
	{
		/// <summary>
		/// Backing list for Items. The Items getter fills it from DataManager on first read, and
		/// FilterAPIAsync writes to it directly.
		/// </summary>
		public List<LeadModel> _items { get; set; }
		public List<LeadModel> Items
		{
			get
			{
				// Loaded lazily: while the list is null, each read of Items asks DataManager
				// again. Setting Items to null makes the next read reload it.
				if (_items == null)
				{
					_items = DataManager<LeadModel>.Instance.GetAll();
				}

				return _items;
			}
			set
			{
				_items = value;
			}
		}

		/// <summary>
		/// Groups used by GetListGroupBy. Only a successful LoadLeadGroupByStagesApiAsync sets it,
		/// so that call must finish first or GetListGroupBy has no groups to read.
		/// </summary>
		public List<LeadGroupByStagesModel> _leadGroupByStagesitem { get; set; }

		/// <summary>
		/// Starts as an empty list. Each filter or load method replaces it with a new list.
		/// </summary>
		public List<LeadModel> FilterItems { get; set; }

		public LeadViewModel()
		{
			FilterItems = new List<LeadModel>();
		}

		/// <summary>
		/// Matches the search text, case-insensitively, against Name, PartnerName or ContactName.
		/// MobileNumber is checked against the lowered text without lowering the number itself. For
		/// example, "ann" matches a Name of "Joanne". An empty search keeps every lead.
		/// </summary>
		public void FilterData(string searchText = "")
		{
			if (!searchText.IsEmpty())
			{
				FilterItems = Items.Where(x => (!string.IsNullOrEmpty(x.Name) && x.Name.ToLower().Contains(searchText.ToLower())) || (!string.IsNullOrEmpty(x.PartnerName) && x.PartnerName.ToLower().Contains(searchText.ToLower())) || (!string.IsNullOrEmpty(x.ContactName) && x.ContactName.ToLower().Contains(searchText.ToLower())) || (!string.IsNullOrEmpty(x.MobileNumber) && x.MobileNumber.Contains(searchText.ToLower()))).ToList();
			}
			else
			{
				FilterItems = Items;
			}

			// ToList builds a new list, so sorting newest first never reorders the cached Items
			// list, even when FilterItems was set to Items.
			FilterItems = FilterItems.OrderByDescending(x => x.CreateDate).ToList();
		}

		/// <summary>
		/// Each groupByType picks one lead field, and only one branch runs. That field must equal
		/// stage, ignoring case. stage_id has no branch, so for it only the search text narrows the
		/// list. The search here checks Name only, and the result is sorted oldest first, unlike
		/// FilterData.
		/// </summary>
		public void FilterByStage(string stage, string searchText, GroupByType groupByType = GroupByType.stage_id)
		{
			try
			{
				FilterItems = Items;

				if (groupByType == GroupByType.user_id)
				{
					FilterItems = FilterItems.Where(x => x.SalePersonName.EqualsIgnoreCase(stage)).ToList();
				}

                if (groupByType == GroupByType.team_id)
				{
					FilterItems = FilterItems.Where(x => x.SaleChanneName.EqualsIgnoreCase(stage)).ToList();
				}


                if (groupByType == GroupByType.partner_id)
				{
					FilterItems = FilterItems.Where(x => x.CustomerName.EqualsIgnoreCase(stage)).ToList();
				}

                if (groupByType == GroupByType.campaign_id)
				{
					FilterItems = FilterItems.Where(x => x.CampaignName.EqualsIgnoreCase(stage)).ToList();
				}

                if (groupByType == GroupByType.medium_id)
				{
					FilterItems = FilterItems.Where(x => x.MediumName.EqualsIgnoreCase(stage)).ToList();
				}

                if (groupByType == GroupByType.source_id)
				{
					FilterItems = FilterItems.Where(x => x.SourceName.EqualsIgnoreCase(stage)).ToList();
				}

				if (groupByType == GroupByType.create_date)
				{
					// The create date is turned into month-and-year text before the compare, so
					// stage must be text in that same format.
					FilterItems = FilterItems.Where(x => x.CreateDate.ToString("MMMMM yyyy").EqualsIgnoreCase(stage)).ToList();
				}


				if (!searchText.IsEmpty())
				{
					FilterItems = FilterItems.Where(x => !string.IsNullOrEmpty(x.Name) && x.Name.ToLower().Contains(searchText.ToLower())).ToList();
				}

				FilterItems = FilterItems.OrderBy(x => x.CreateDate).ToList();
			}
			catch (Exception ex)
			{
				// If an exception is thrown, it is logged and FilterItems keeps whatever filtering
				// was done before the throw.
				ex.LogException();
			}
		}

		/// <summary>
		/// Builds one group per entry of _leadGroupByStagesitem, in that order. Each group's key is
		/// StateName. Its leads are those whose id for the chosen grouping matches StateId.
		/// stage_id, or any other type with no branch, returns an empty list.
		/// </summary>
		public List<GroupByDictionary> GetListGroupBy(GroupByType groupByType)
		{
			List<GroupByDictionary> keyValues = new List<GroupByDictionary>();

			var tempKey = _leadGroupByStagesitem.Select(x => x.StateName).ToList();

			// Called with no search text, this resets FilterItems to every cached lead as a side
			// effect. Any earlier search is lost.
			FilterData();

			var values = FilterItems.OrderBy(x => x.CreateDate).ToList();

            if (groupByType == GroupByType.user_id)
			{
				// Both ids are compared as strings, so ids of different numeric types still match
				// when their text is the same.
				keyValues = _leadGroupByStagesitem.Select((k, i) => new GroupByDictionary() { keys = k.StateName, lstLead = values.Where(x => x.SalePersonId.ToString().Equals(k.StateId.ToString())).ToList() }).ToList();
			}
            else if (groupByType == GroupByType.team_id)
			{
				keyValues = _leadGroupByStagesitem.Select((k, i) => new GroupByDictionary() { keys = k.StateName, lstLead = values.Where(x => x.SaleChannelId.ToString().Equals(k.StateId.ToString())).ToList() }).ToList();
			}

            else if (groupByType == GroupByType.partner_id)
			{
				keyValues = _leadGroupByStagesitem.Select((k, i) => new GroupByDictionary() { keys = k.StateName, lstLead = values.Where(x => x.CustomerId.ToString().Equals(k.StateId.ToString())).ToList() }).ToList();
			}
            else if (groupByType == GroupByType.campaign_id)
			{
				keyValues = _leadGroupByStagesitem.Select((k, i) => new GroupByDictionary() { keys = k.StateName, lstLead = values.Where(x => x.CampaignId.ToString().Equals(k.StateId.ToString())).ToList() }).ToList();
			}
            else if (groupByType == GroupByType.medium_id)
			{
				keyValues = _leadGroupByStagesitem.Select((k, i) => new GroupByDictionary() { keys = k.StateName, lstLead = values.Where(x => x.MediumId.ToString().Equals(k.StateId.ToString())).ToList() }).ToList();
			}
            else if (groupByType == GroupByType.source_id)
			{
				keyValues = _leadGroupByStagesitem.Select((k, i) => new GroupByDictionary() { keys = k.StateName, lstLead = values.Where(x => x.SourceId.ToString().Equals(k.StateId.ToString())).ToList() }).ToList();
			}
			else if (groupByType == GroupByType.create_date)
			{
				// Dates are matched against StateName with a case-sensitive Equals, unlike the
				// ignore-case compare in FilterByStage.
				keyValues = _leadGroupByStagesitem.Select((k, i) => new GroupByDictionary() { keys = k.StateName, lstLead = values.Where(x => x.CreateDate.ToString("MMMMM yyyy").Equals(k.StateName.ToString())).ToList() }).ToList();
			}

			// Groups with no leads are dropped, so a group from the server that matches no cached
			// lead does not appear.
			keyValues = keyValues.Where(x => x.lstLead.Count > 0).ToList();

			return keyValues;
		}

		#region Service Calls

		public async Task LoadLeadGroupByStagesApiAsync(GroupByType groupByType, List<Helpers.LeadFilterType> _lstSelectedFilterItems)
		{
			try
			{
				// Each flag is true only when its filter type is in the selected list. An empty
				// list gives false for both.
				bool IsArchive = _lstSelectedFilterItems.Count > 0 ? (_lstSelectedFilterItems.Contains(Helpers.LeadFilterType.Archived) ? true : false) : false;
				bool IsMeLead = _lstSelectedFilterItems.Count > 0 ? (_lstSelectedFilterItems.Contains(Helpers.LeadFilterType.MyLeads) ? true : false) : false;

				if (!ConnectivityHelper.IsNetworkAvailable())
				{
					// Without a network connection, the method returns silently and keeps the
					// current groups.
					return;
				}

				using (var objService = new LeadService())
				{
					var serviceResult = await objService.GetLeadGroupByStages(groupByType, IsArchive, IsMeLead);

					if (serviceResult == null) return;

					if ((serviceResult.Result != null) && (serviceResult.Status == StatusType.Success))
					{
						// The groups are replaced only when the call succeeds and returns a
						// result. Otherwise the service message is shown and the old groups stay.
						_leadGroupByStagesitem = serviceResult.Result;
					}
					else
					{
						NotifierHelper.ShowAlert(serviceResult.Message);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		public async Task LoadAPIAsync()
		{
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
				{
					return;
				}

				using (var objService = new LeadService())
				{
					var serviceResult = await objService.GetLeads();

					if (serviceResult == null) return;

					if (serviceResult.Status.Equals(StatusType.Success))
					{
						// On success, the leads are read back from DataManager rather than taken
						// from serviceResult.
						Items = DataManager<LeadModel>.Instance.GetAll();
						//Filter
						FilterItems = Items.ToList();
					}
					else
					{
						NotifierHelper.ShowAlert(serviceResult.Message);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		public async Task FilterAPIAsync(List<Helpers.LeadFilterType> filterTypes)
		{
			try
			{
				if (!ConnectivityHelper.IsNetworkAvailable())
				{
					return;
				}

				using (var objService = new LeadService())
				{
					var serviceResult = await objService.FilterLead(filterTypes);

					if (serviceResult == null) return;

					if (serviceResult.Status.Equals(StatusType.Success))
					{
						// Writes the server result straight to the backing field. If that result
						// is null, the Items read on the next line reloads every lead from
						// DataManager.
						_items = serviceResult.Result;
						//Filter
						FilterItems = Items.ToList();
					}
					else
					{
						NotifierHelper.ShowAlert(serviceResult.Message);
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
