using System;

namespace GarteVel.Helpers
{
    /// <summary>
    ///     Status Type
    /// </summary>
    public enum StatusType
    {
        /// <summary>
        ///     Failed
        /// </summary>
        Failed,

        /// <summary>
        ///     Successful
        /// </summary>
        Success,
    }

    /// <summary>
    ///     APIGetType Type
    /// </summary>
    public enum APIGetType
    {
        /// <summary>
        ///     Load More
        /// </summary>
        LoadMore,

        /// <summary>
        ///     Pull To Refresh
        /// </summary>
        PullToRefresh,

        /// <summary>
        ///     First Time
        /// </summary>
        FirstTime
    }

    /// <summary>
    ///     Schedule status type
    /// </summary>
    public enum ScheduleState
    {
        /// <summary>
        ///     Overdue type
        /// </summary>
        Overdue,

        /// <summary>
        ///     Today type
        /// </summary>
        Today,

        /// <summary>
        ///     Planned type
        /// </summary>
        Planned
    }

    /// <summary>
    ///     Activty type
    /// </summary>
    public enum ActivtyType
    {
        /// <summary>
        ///     Email type
        /// </summary>
        Email,

        /// <summary>
        ///     Phone Call type
        /// </summary>
        Call,

        /// <summary>
        ///     Meeting type
        /// </summary>
        Meeting,

        /// <summary>
        ///     To-Do type
        /// </summary>
        Todo,

        /// <summary>
        ///     FollowUp type
        /// </summary>
        FollowUp,

        /// <summary>
        ///     Make Quote type
        /// </summary>
        MakeQuote,



        /// <summary>
        /// Call For Demo
        /// </summary>
        CallForDemo
    }

    /// <summary>
    ///     Module type
    /// </summary>
    public enum ModuleTypes
    {
        /// <summary>
        ///     Task type
        /// </summary>
        Task,

        /// <summary>
        ///     Lead Type
        /// </summary>
        Lead,

        /// <summary>
        ///     Contact Type
        /// </summary>
        Contact,

        /// <summary>
        ///     Employee Type
        /// </summary>
        Employee,

        /// <summary>
        ///     Quotation type
        /// </summary>
        Quotation,

        /// <summary>
        ///     Opportunity type
        /// </summary>
        Opportunity,

        /// <summary>
        ///     Invoice type
        /// </summary>
        Invoice,

        /// <summary>
        ///     Leave type
        /// </summary>
        Leave,

        /// <summary>
        /// Lowercase member. Any lookup of this enum by name must match this casing.
        /// </summary>
        calendar
    }

    /// <summary>
    ///     Lead Filter Type
    /// </summary>
    public enum LeadFilterType
    {
        MyLeads,

        UnAssigned,

        UnReadMessage,

        Archived,

        ExcludeOptOut,

        MyActivities,

        LateActivities,

        TodayActivities,

        FutureActivitiesAll,

        FutureActivities7Days
    }

    /// <summary>
    ///     Invoice Filter Type
    /// </summary>
    public enum InvoiceFilterType
    {
        Draft,

        Open,

        Paid,

        Overdue,

        MyInvoices,

        MyActivities,

        LateActivities,

        TodayActivities,

        FutureActivities
    }

    public enum InvoiceType
    {
        /// <summary>
        /// Lowercase members. Their names give the text "sale" and "purchase" when converted to
        /// strings.
        /// </summary>
        sale,

        purchase
    }

    /// <summary>
    ///     Grid Column
    /// </summary>
    public enum GridColumn
    {
        /// <summary>
        /// Numbering starts at 2, so each value equals its column count: TwoGrid is 2 and ThreeGrid
        /// is 3.
        /// </summary>
        TwoGrid = 2,

        ThreeGrid
    }

    /// <summary>
    ///     Attachment Type
    /// </summary>
    public enum AttachmentType
    {
        /// <summary>
        ///     Photo attachment
        /// </summary>
        Photo,

        /// <summary>
        ///     Video attachment
        /// </summary>
        Video,

        /// <summary>
        ///     Take Photo
        /// </summary>
        TakePhoto,

        /// <summary>
        ///     Document
        /// </summary>
        Document
    }

    /// <summary>
    ///     Message type
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        ///     Comment type
        /// </summary>
        Comment,

        /// <summary>
        ///     Notification type
        /// </summary>
        Notification,

        /// <summary>
        ///     Email type
        /// </summary>
        Email
    }

    /// <summary>
    ///     Create Contact Popup Type
    /// </summary>
    public enum CreateContactPopupType
    {
        /// <summary>
        ///     Sales Person
        /// </summary>
        SalesPerson,

        /// <summary>
        ///     Sales Price
        /// </summary>
        SalesPrice,

        CustomerPaymentTerms,

        VendorPaymentTerms,
        FiscalPosition
    }

    /// <summary>
    ///     Create Quotation type
    /// </summary>
    public enum CreateQuotationType
    {
        /// <summary>
        ///     Customer
        /// </summary>
        Customer,

        InvoiceAddress,

        /// <summary>
        ///     Delivery Address
        /// </summary>
        DeliveryAddress,

        /// <summary>
        ///     Price List
        /// </summary>
        PriceList,

        /// <summary>
        ///     Payment Terms
        /// </summary>
        PaymentTerms,

        /// <summary>
        ///     Shipping Policy
        /// </summary>
        ShippingPolicy,

        /// <summary>
        ///     Sales Person
        /// </summary>
        SalesPerson,

        /// <summary>
        ///     Sales Channel
        /// </summary>
        SalesChannel,

        WareHouse,

        FiscalPosition,

        Branch
    }

    /// <summary>
    ///     Create Invoice type
    /// </summary>
    public enum CreateInvoiceType
    {
        /// <summary>
        ///     Customer
        /// </summary>
        Customer,

        DeliveryAddress,

        PaymentTerms,

        SalesPerson,

        SalesChannel
    }

    /// <summary>
    ///     Quotation type
    /// </summary>
    public enum QuotationFilterType
    {
        /// <summary>
        ///     My Quotation
        /// </summary>
        MyOrders,

        /// <summary>
        ///     All Quotation
        /// </summary>
        Quotations,

        /// <summary>
        ///     Quotation Sent
        /// </summary>
        QuotationSent,

        /// <summary>
        ///     Quotation Sales
        /// </summary>
        Sales,

        /// <summary>
        ///     Unread Messages
        /// </summary>
        UnReadMessage,

        /// <summary>
        ///     Activities for my leads
        /// </summary>
        MyActivities,

        /// <summary>
        ///     Late Activities
        /// </summary>
        LateActivities,

        /// <summary>
        ///     Today Activities
        /// </summary>
        TodayActivities,

        /// <summary>
        ///     Future Activities
        /// </summary>
        FutureActivities,

        ConfirmedOrders,

        FromWebsite,

        RecoveryEmailToSend,

        ToInvoice,
        
        Upselling
    }

    /// <summary>
    ///     Opportunity closed action
    /// </summary>
    public enum OpportunityAction
    {
        /// <summary>
        ///     Exist
        /// </summary>
        Exist,

        /// <summary>
        ///     Create
        /// </summary>
        Create,

        /// <summary>
        ///     Nothing
        /// </summary>
        Nothing
    }

    /// <summary>
    ///     Screen Like State
    /// </summary>
    public enum KanbanState
    {
        Normal,

        Blocked,

        Done,

        All
    }

    /// <summary>
    ///     Stage table filter Type
    /// </summary>
    public enum PipelineFilterType
    {
        /// <summary>
        ///     Un-Read Messages
        /// </summary>
        UnReadMessage,

        /// <summary>
        ///     My Pipeline
        /// </summary>
        MyPipeline,

        /// <summary>
        ///     Un-Assigned
        /// </summary>
        UnAssigned,

        /// <summary>
        ///     Activities For Todo
        /// </summary>
        ActivitiesTodo,

        /// <summary>
        ///     Late Activities
        /// </summary>
        LateActivities,

        /// <summary>
        ///     Today Activities
        /// </summary>
        TodayActivities,

        /// <summary>
        ///     Future Activities
        /// </summary>
        FutureActivities,

        /// <summary>
        ///     Overdue Opportunities
        /// </summary>
        OverdueOpportunities,

        /// <summary>
        ///     Lost
        /// </summary>
        Lost,

        /// <summary>
        ///     Won
        /// </summary>
        Won
    }

    /// <summary>
    ///     Group By Type
    /// </summary>
    public enum GroupByType
    {
        /// <summary>
        /// Member names are kept lowercase with underscores so their ToString() text matches field
        /// names such as "user_id" exactly. Renaming a member changes that text.
        /// </summary>
        user_id,
        team_id,
        country_id,
        stage_id,
        campaign_id,
        medium_id,
        source_id,
        /// <summary>
        /// Names are taken literally. Changing the spelling changes the string produced.
        /// </summary>
        create_date_month,
        date_deadline,
        lost_reason,
        partner_id,
        create_date,
        date_order,
        commercial_partner_id,
        state,
        date_invoice,
        date_due,
        default_type,
        branch

    }

    /// <summary>
    ///     Contact Filter Type Type
    /// </summary>
    public enum ContactFilterType
    {
        /// <summary>
        ///     My Partner
        /// </summary>
        MyPartners,

        /// <summary>
        ///     Person
        /// </summary>
        Person,

        /// <summary>
        ///     Companies
        /// </summary>
        Companies,

        /// <summary>
        ///     Customers
        /// </summary>
        Customers,

        /// <summary>
        ///     Vendors
        /// </summary>
        Vendors,

        /// <summary>
        ///     All
        /// </summary>
        All
    }

    /// <summary>
    ///     Filter Type
    /// </summary>
    public enum FilterType
    {
        Invoice,

        Lead,

        Contact,

        Pipeline,

        Quotation,
        InvoiceSale,
        InvoicePurchase,

        Leave,
        sales
    }

    public enum LeaveFilterType
    {
        ToApprove,

        ApprovedLeaves,

        ActiveTypes,

        UnreadMessages,

        MyDepartmentLeaves,

        MyTeamLeaves,

        ToReportinPayslip,

        ToDo,

        CurrentYear,

        MyRequests,

        Leaves,

        Allocations
    }

    public enum RoleInventory
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no defined role.
        /// </summary>
        Manager = 1,

        User
    }

    public enum RoleManufacturing
    {
        Manager = 1,

        User
    }

    public enum RoleProject
    {
        Manager = 1,

        User
    }

    public enum RoleEmployees
    {
        /// <summary>
        /// Numbered from 1: Employee is 1, Manager is 2 and Officer is 3.
        /// </summary>
        Employee = 1,

        Manager,

        Officer
    }

    public enum RoleLeaves
    {
        /// <summary>
        /// Numbered from 1: Manager is 1 and Officer is 2.
        /// </summary>
        Manager = 1,

        Officer
    }

    public enum RoleTimesheets
    {
        Manager = 1,

        User
    }

    public enum ScrollDirection
    {
        Unknown,

        Up,

        Down
    }

    public enum OSType
    {
        Android,
        IOS
    }

    public enum AppVersionType
    {
        /// <summary>
        /// None is 0, the default when no version type is set.
        /// </summary>
        None,
        Major,
        Minor,
        Build
    }

    public enum ApplyRoundOff
    {
        Automatic,

        Manual,

        NoRoundoff
    }

    public enum SaleOrderState
    {
        ContactInformation,

        OrderLines,

        OtherInformation,

        TermsCondition
    }

    /// <summary>
    /// Members are lowercase and spelled as shown. Their ToString() text depends on that spelling.
    /// </summary>
    public enum patnerLedgerResultSelection
    {
        customer,

        supplier,

        customer_supplier
    }

    public enum patnerLedgerTargetMoves
    {
        /// <summary>
        /// Lowercase names. Their string forms are "posted" and "all".
        /// </summary>
        posted,

        all
    }



}
