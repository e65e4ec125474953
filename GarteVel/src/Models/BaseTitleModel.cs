/*
 * Defines small id-and-title records used for selection lists. Most types add nothing to
 * BaseTitleModel and exist only as separate names for each kind of list. The option and company
 * types stand alone: two carry an icon, and CompanyModel adds a URL and database name.
 */
namespace GarteVel.Models
{
    public class BaseTitleModel
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public bool IsSelected { get; set; }
    }

    public class CRMOptionsModel
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Icon { get; set; }
    }

    public class InvoicesOptionsModel
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Icon { get; set; }
    }

    public class ProductModel : BaseTitleModel
    {

    }

    /// <summary>
    /// Repeats Id, Title and IsSelected instead of inheriting them, so code typed to BaseTitleModel
    /// cannot take a CompanyModel.
    /// </summary>
    public class CompanyModel
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Url { get; set; }

        public string DBName { get; set; }

        public bool IsSelected { get; set; }
    }

    public class CustomerModel : BaseTitleModel
    {

    }

    public class CountryModel : BaseTitleModel
    {

    }

    public class StateModel : BaseTitleModel
    {

    }

    public class SalePricelistModel : BaseTitleModel
    { 

    }

    public class SalePersonModel : BaseTitleModel
    {

    }

    public class PaymentTermsModel : BaseTitleModel
    {

    }

    public class FiscalPositionModel : BaseTitleModel
    {

    }

    public class ReminderModel : BaseTitleModel
    {

    }

    public class AllAttendeesModel : BaseTitleModel
    {

    }

    /// <summary>
    /// Adds a record id and its model name to the title; UserService.GetResModelIds fills and
    /// caches lists of these.
    /// </summary>
    public class ResIdModel : BaseTitleModel
    {
        public int ResId { get; set; }

        public string Model { get; set; }
    }

    public class OpportunityStageModel : BaseTitleModel
    {

    }
}
