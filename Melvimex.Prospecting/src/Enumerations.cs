/*
 * Declares the fixed value sets used in prospecting: address, location and contact kinds, prospect
 * and record states, sales opportunity types, stages and statuses, and task fields. Several enums
 * keep Unknown at 0 and space later members by tens or more, which leaves room to insert values
 * between them. The rest take implicit values counting up from 0 in declaration order.
 */
namespace Melvimex.Prospecting
{
    using System.ComponentModel;

    public enum AddressType
    {
        Unknown,
        StreetAddress,
        BillingAddress
    }

    /// <summary>
    /// Members take implicit values 0 to 29 in alphabetical order, so inserting a name shifts every
    /// later value and changes the meaning of any stored number.
    /// </summary>
    public enum ContactStatus
    {
        BusinessAssociate,
        ColdLead,
        Competitor,
        Consultant,
        Contractor,
        CoWorker,
        Customer,
        DecisionMaker,
        Distributor,
        Employee,
        Family,
        Friend,
        GateKeeper,
        HotLead,
        Influencer,
        Investor,
        KeyCustomer,
        Lead,
        Manufacturer,
        Personal,
        Prospect,
        QualifiedLead,
        Reseller,
        Resource,
        Retailer,
        Shareholder,
        Supplier,
        Vendor,
        WarmLead,
        Wholesaler
    }

    public enum ContactType
    { 
        Unknown,
        /// <summary>
        /// Explicit steps of 10 keep stored numbers stable, and a default or unset value reads as
        /// Unknown (0).
        /// </summary>
        DecisionMaker = 10,
        Manager = 20,
        Worker = 30,
        Associate = 40
    }

    public enum ContactLastResult
    {
        DiscussedOpportunties,
        FollowedUp,
        GotAppointment,
        JustReceivedInformation,
        LeftMessageToCallMeBack,
        QualifiedOKToPersue,
        RequestedMoreInformation,
        SentLiterature
    }

    public enum ListValueType
    {
        Unassigned,
        ProspectSource = 10
    }

    public enum LocationType
    {
        Unknown,
        HeadOffice,
        BranchOffice,
        RetailStorefront,
        Warehouse,
        Manufacturing
    }

    public enum ProspectSource
    { 
        Unknown,
        InboundEnquiry = 10,
        Propsector = 20,
        Referral = 30,
        Campaign = 40,
        /// <summary>
        /// Other sits at 200, well above the rest, so new sources can be added below it without
        /// renumbering.
        /// </summary>
        Other = 200
    }

    public enum ProspectStatus
    {
        Unknown,
        NoContact = 10,
        Prospect = 20,
        Customer = 50,
        LostCustomer = 500
    }

    public enum RecordStatus
    {
        Unknown,
        Active = 10,
        Inactive = 20,
        Deleted = 200,
        Inaccurate = 500
    }

    public enum SalesOpportunityType
    {
        /// <summary>
        /// Description gives labels that contain a space or hyphen. Services has no Description, so
        /// reading the attribute for it yields nothing.
        /// </summary>
        [Description("New Business")]
        NewBusiness = 0,
        [Description("Add-on Business")]
        AddOnBusiness = 10,
        Services = 20
    }

    public enum SalesOpportunityStage
    {
        /// <summary>
        /// Values rise by 10 through the sales cycle, so stages compare numerically. ClosedLost
        /// (80) is below ClosedWon (90), and both are below the delivery stages.
        /// </summary>
        Unknown,
        ProspectingContact = 10,
        InitialSalesMeeting = 20,
        NeedsAssessment = 30,
        Proposal = 40,
        Negotiation = 50,
        FollowUp = 60,
        ClosingTime = 70,
        ClosedLost = 80,
        ClosedWon = 90,
        ContentCollection = 100,
        Delivery = 110,
        PostSaleFollowUp = 120
    }

    public enum SalesOpportunityStatus
    {
        Unknown,
        Open = 10,
        Closed = 20,
        Lost = 30,
        Inactive = 40
    }

    public enum TaskAssociationType
    {
        Company,
        Contact,
        Location,
        Opportunity,
        UserGroup,
        User,
        Project,
        Other
    }

    public enum TaskPriority
    {
        /// <summary>
        /// Implicit values 0 to 3 rise with urgency, so priorities can be compared with &lt; and
        /// &gt;.
        /// </summary>
        Low,
        Normal,
        High,
        Critical
    }

    public enum TaskRegarding
    {
        AskForTheOrder,
        BreakfastMeeting,
        ColdCall,
        ContractNegotiations,
        Demonstration,
        DinnerMeeting,
        FirstMeeting,
        FollowUpOnDelivery,
        FollowUpOnPresentation,
        Introduction,
        LunchMeeting,
        Presentation,
        SalesCall,
        ShowNewProducts,
        StaffMeeting,
        TradeShow,
        Vacation
    }

    /// <summary>
    /// Vacation also exists in TaskRegarding with a different value (5 here versus 16), so the two
    /// enums must not be cast into each other.
    /// </summary>
    public enum TaskType
    {
        MessageNote,
        Call,
        Meeting,
        ToDo,
        PersonalActivity,
        Vacation
    }
}
