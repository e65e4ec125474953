/*
 * Holds one selectable filter option: a display name, its selected state, and one filter-kind enum
 * per list type, all carried in the same shape.
 */
using GarteVel.Helpers;
using Newtonsoft.Json;
namespace GarteVel.Models
{
    public class FilterModel
    {
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public ContactFilterType FilterType { get; set; }
        public InvoiceFilterType InvoiceFilterType { get; set; }
        public LeadFilterType LeadFilterType { get; set; }
        public PipelineFilterType PipelineFilterType { get; set; }
        public QuotationFilterType QuotationFilterType { get; set; }
        public LeaveFilterType LeaveFilterType { get; set; }
    }
}
