/*
 * GroupByModel is one selectable grouping option with its kind. GroupByDictionary holds one
 * group's key text together with separate lists for quotations, opportunities, leads and sale or
 * purchase invoices.
 */
using System.Collections.Generic;
using GarteVel.Helpers;
namespace GarteVel.Models
{
    public class GroupByModel
    {
        public string Name { get; set; }
        public bool IsSelected { get; set; }

        public GroupByType GroupByType { get; set; }
    }

    public class GroupByDictionary
    {
        public string keys { get; set; }
        public List<QuotationModel> lstQuotation { get; set; }
		public List<OpportunityModel> lstOpportunity { get; set; }
		public List<LeadModel> lstLead { get; set; }
		public List<InvoiceSaleModel> lstInvoiceSale { get; set; }
		public List<InvoicePurchaseModel> lstInvoicePurchase { get; set; }
    }
}
