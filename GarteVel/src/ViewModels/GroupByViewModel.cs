/*
 * Supplies the group-by options for several list screens. Each Get method replaces the shared
 * lstGroupBy field with a new fixed list of English labels, each paired with a GroupByType value,
 * so callers read lstGroupBy after the call and the most recent call decides its contents. Unlike
 * the filter lists, these are not sorted and keep the order written. Each build sits in a
 * try/catch that logs any exception and leaves the earlier list in place.
 */
using System;
using System.Collections.Generic;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class GroupByViewModel : BaseViewModel
    {
        /// <summary>
        /// Stays null until one of the Get methods runs.
        /// </summary>
        public List<GroupByModel> lstGroupBy;
        /// <summary>
        /// Builds ten options, with Salesperson first since no sorting is applied. Here "Creation
        /// Month" maps to create_date_month.
        /// </summary>
        public void GetGroupByFilters()
        {
            try
            {
                lstGroupBy = new List<GroupByModel>()
                {
                    new GroupByModel() { Name = "Salesperson" , GroupByType = GroupByType.user_id} ,
                    new GroupByModel(){ Name = "Sales Channel" , GroupByType = GroupByType.team_id } ,
                    new GroupByModel(){ Name = "Country" , GroupByType = GroupByType.country_id} ,
                    new GroupByModel(){ Name = "Stage" , GroupByType = GroupByType.stage_id} ,
                    new GroupByModel(){ Name = "Campaign" , GroupByType = GroupByType.campaign_id} ,
                    new GroupByModel(){ Name = "Medium" , GroupByType = GroupByType.medium_id} ,
                    new GroupByModel(){ Name = "Source" , GroupByType = GroupByType.source_id} ,
                    new GroupByModel(){ Name = "Creation Month" , GroupByType = GroupByType.create_date_month} ,
                    new GroupByModel(){ Name = "Expected Closing Date" , GroupByType = GroupByType.date_deadline} ,
                    new GroupByModel(){ Name = "Lost Reason" , GroupByType = GroupByType.lost_reason}
                };
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Builds seven lead options. Here "Creation Month" maps to create_date, not
        /// create_date_month as in GetGroupByFilters, and Customer groups by partner_id.
        /// </summary>
        public void GetLeadGroupByFilters()
        {
            try
            {
                lstGroupBy = new List<GroupByModel>()
                {
                    new GroupByModel(){ Name = "Salesperson" , GroupByType = GroupByType.user_id} ,
                    new GroupByModel(){ Name = "Sales Channel" , GroupByType = GroupByType.team_id } ,
                    new GroupByModel(){ Name = "Customer" , GroupByType = GroupByType.partner_id} ,
                    new GroupByModel(){ Name = "Campaign" , GroupByType = GroupByType.campaign_id} ,
                    new GroupByModel(){ Name = "Source" , GroupByType = GroupByType.source_id} ,
                    new GroupByModel(){ Name = "Medium" , GroupByType = GroupByType.medium_id} ,
                    new GroupByModel(){ Name = "Creation Month" , GroupByType = GroupByType.create_date}
                };
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Builds three options for sales orders: salesperson, customer and order month, kept in
        /// that order.
        /// </summary>
        public void GetSalesGroupByFilters()
        {
            try
            {
                lstGroupBy = new List<GroupByModel>()
                {
                    new GroupByModel(){ Name = "Salesperson" , GroupByType = GroupByType.user_id} ,
                    new GroupByModel(){ Name = "Customer" , GroupByType = GroupByType.partner_id} ,
                    new GroupByModel(){ Name = "Order Month" , GroupByType = GroupByType.date_order}
                };
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Builds six invoice options. "Partner" groups by commercial_partner_id, not the
        /// partner_id that the lead and sales lists use for Customer.
        /// </summary>
        public void GetInvoiceGroupByFilters()
        {
            try
            {
                lstGroupBy = new List<GroupByModel>()
                {
                    new GroupByModel(){ Name = "Partner" , GroupByType = GroupByType.commercial_partner_id} ,
                    new GroupByModel(){ Name = "Salesperson" , GroupByType = GroupByType.user_id} ,
                    new GroupByModel(){ Name = "Status" , GroupByType = GroupByType.state} ,
                    new GroupByModel(){ Name = "Sales Channel" , GroupByType = GroupByType.team_id} ,
                    new GroupByModel(){ Name = "Invoice Date" , GroupByType = GroupByType.date_invoice} ,
                    new GroupByModel(){ Name = "Due Date" , GroupByType = GroupByType.date_due}
                };
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
