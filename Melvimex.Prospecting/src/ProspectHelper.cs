/*
 * Wraps the prospecting database for lookups, inserts, updates and paged searches over industry
 * codes, companies and sales opportunities, and turns several enumerations into display text and
 * picker lists. Every data method gets its own context from GetDBContext, so no tracked state is
 * shared between calls. An update therefore loads, changes and submits the row through one
 * context. The three search methods share one shape: agency and manager filters run in the
 * database, the rows are pulled into memory, status and keyword filters run there, and the total
 * is counted before paging. Most list builders pair each enumeration value with the label from the
 * matching text method.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;

using Melvimex.ExtensionMethods;
using Melvimex.Prospecting;
#endregion

namespace Melvimex.Prospecting
{
    /// <summary>
    /// This class is used to interface with the database to do common prospect related operations
    /// </summary>
    public static class ProspectHelper
    {
        /// <summary>
        /// Each call makes a new context, so an entity read through one call is not tracked by the
        /// context of another; the methods below that change data keep a single context for the
        /// whole read, modify and submit sequence.
        /// </summary>
        internal static DatabaseDataContext GetDBContext()
        {
            return new DatabaseDataContext();
        }

        /// <summary>
        /// This function returns all "Top Level" ANZ SIC category codes
        /// </summary>
        /// <returns></returns>
        public static List<AnzSicCode> GetRootLevelCodes()
        {
            // A row counts as top level here only because its Category column is set; the filter
            // runs in the database when ToList executes.
            return GetDBContext().AnzSicCodes.Where(a => a.Category != null).ToList();
        }

        /// <summary>
        /// Returns all bottom level ANZ SIC codes whose description contains every specified keyword
        /// </summary>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public static List<AnzSicCode> SearchCodes(params string[] keywords)
        {
            // The bottom-level rows are fetched once and the keyword test then runs in memory,
            // where string.Contains compares case-sensitively, unlike the ContainsInsensitive used
            // by the company and opportunity searches.
            List<AnzSicCode> filterCodes = GetDBContext().AnzSicCodes.Where(c => c.IsBottomLevel == true).ToList();
            
            // A null or empty keyword array returns every bottom-level code; otherwise every
            // keyword must appear in the description, so "retail" and "food" match only
            // descriptions holding both. Results are sorted by description.
            return filterCodes.Where(
                code => keywords == null || keywords.Length == 0 || keywords.All(s => code.Description.Contains(s))
            ).OrderBy(code => code.Description).ToList();
        }

        /// <summary>
        /// Returns the ANZ SIC Code with the passed in ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static AnzSicCode GetAnzSicCode(int id)
        {
            // Returns null when no row has this ID.
            return GetDBContext().AnzSicCodes.Where(a => a.ID == id).FirstOrDefault();
        }

        /// <summary>
        /// Returns the ANZ SIC Category by a passed in category
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public static AnzSicCode GetAnzSicCategory(string category)
        {
            // Takes the first row whose Category equals the argument, or null when none does.
            return GetDBContext().AnzSicCodes.Where(a => category == a.Category).FirstOrDefault();
        }

        /// <summary>
        /// Returns the ANZ SIC Code by the code passed in
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static AnzSicCode GetAnzSicCode(string code)
        {
            // Same lookup as by category but on the Code column; null when no code matches.
            return GetDBContext().AnzSicCodes.Where(a => code == a.Code).FirstOrDefault();
        }

        /// <summary>
        /// Saves a new ANZ SIC Code to the database
        /// </summary>
        /// <param name="anzSic"></param>
        /// <returns></returns>
        public static AnzSicCode InsertAnzSicCode(AnzSicCode anzSic)
        {
            // The entity is inserted and submitted through the same context, and the instance
            // passed in is the one returned.
            var db = GetDBContext();
            db.AnzSicCodes.InsertOnSubmit(anzSic);
            db.SubmitChanges();
            return anzSic;
        }

        /// <summary>
        /// Searches the Companies table for companies 
        /// </summary>
        /// <param name="agencyID"></param>
        /// <param name="agentID"></param>
        /// <param name="status"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public static ListResponse<Company> SearchCompanies(int skip, int take, long? agencyID, long? agentID, ProspectStatus status, params string[] keywords)
        {
            var response = new ListResponse<Company>();
            // A null agency or manager ID skips that filter; these two tests run in the database
            // and the newest companies come first.
            var q = from d in GetDBContext().Companies
                    where (agencyID == null || d.OwnedBy == agencyID)
                    && (agentID == null || d.AccountManagerID == agentID)
                    orderby d.CreatedDate descending
                    select d;
            // ToList pulls every owner-matching company into memory, so the status and keyword
            // tests run as ordinary code. ProspectStatus.Unknown means any status. All keywords
            // must appear in the trading name, or all in the registered name; "acme" found only in
            // the trading name and "ltd" only in the registered name do not match.
            var q2 = q.ToList().AsQueryable().Where(d =>
                (status == ProspectStatus.Unknown || d.ProspectStatus == status)
                && (
                    (keywords == null || keywords.Length == 0)
                    ||
                    (d.TradingName != null && keywords.All(s => d.TradingName.ContainsInsensitive(s)))
                    ||
                    (d.RegisteredName != null && keywords.All(s => d.RegisteredName.ContainsInsensitive(s)))
                )
            );
            // TotalRecords counts every match before paging so a pager can work out page numbers;
            // with 45 matches, skip 20 and take 10, Items holds matches 21 to 30 while
            // TotalRecords stays 45.
            response.TotalRecords = q2.Count();
            // A skip past the last match yields an empty Items list, not an error.
            response.Items = q2.Skip(skip).Take(take).ToList();
            return response;
        }

        /// <summary>
        /// Searches the Companies table with the primary contact linked
        /// </summary>
        /// <param name="agencyID"></param>
        /// <param name="agentID"></param>
        /// <param name="type"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public static ListResponse<Company> SearchPeople(int skip, int take, long? agencyID, long? agentID, ContactType type, params string[] keywords)
        {
            // Results are companies, not contacts: each is a company whose primary contact passes
            // the type and name filters.
            var response = new ListResponse<Company>();
            // Same database-side agency and manager filters and newest-first order as
            // SearchCompanies.
            var q = from d in GetDBContext().Companies
                    where (agencyID == null || d.OwnedBy == agencyID)
                    && (agentID == null || d.AccountManagerID == agentID)
                    orderby d.CreatedDate descending
                    select d;
            // ContactType.Unknown means no type filter. All keywords must match the primary
            // contact's FirstLastName, ignoring case.
            var q2 = q.ToList().AsQueryable().Where(d =>
                    (type == ContactType.Unknown || (d.PrimaryContact != null && d.PrimaryContact.ContactType == type))
                    && (
                        (keywords == null || keywords.Length == 0)
                        ||
                        (d.PrimaryContact != null && d.PrimaryContact.FirstLastName != null && keywords.All(s => d.PrimaryContact.FirstLastName.ContainsInsensitive(s)))
                    )
                );
            // A company with no primary contact is counted only when the type is Unknown and no
            // keywords are given.
            response.TotalRecords = q2.Count();
            response.Items = q2.Skip(skip).Take(take).ToList();
            return response;
        }

        /// <summary>
        /// Searches the Sales Opportunity table
        /// </summary>
        /// <param name="agencyID"></param>
        /// <param name="agentID"></param>
        /// <param name="status"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public static ListResponse<SalesOpportunity> SearchOpportunities(int skip, int take, long? agencyID, long? agentID, SalesOpportunityStatus status, params string[] keywords)
        {
            var response = new ListResponse<SalesOpportunity>();
            // Filters on AgencyID and ConsultantID rather than the OwnedBy and AccountManagerID
            // columns the company searches use; null skips each filter.
            var q = from d in GetDBContext().SalesOpportunities
                    where (agencyID == null || d.AgencyID == agencyID)
                    && (agentID == null || d.ConsultantID == agentID)
                    orderby d.CreatedDate descending
                    select d;
            // Keywords match when all appear in the linked company's trading name or all appear in
            // the opportunity title; SalesOpportunityStatus.Unknown turns the status test off.
            // Both tests run in memory after ToList.
            var q2 = q.ToList().AsQueryable().Where(d =>
                    (
                        (keywords == null || keywords.Length == 0)
                        ||
                        (d.Company.TradingName != null && keywords.All(s => d.Company.TradingName.ContainsInsensitive(s)))
                        ||
                        keywords.All(s => d.Title.ContainsInsensitive(s))
                    )
                    && (status == SalesOpportunityStatus.Unknown || d.Status == status)
                );
            // Counted before paging, as in the other searches.
            response.TotalRecords = q2.Count();
            response.Items = q2.Skip(skip).Take(take).ToList();
            return response;
        }

        /// <summary>
        /// Returns null when the ID is not found; unlike GetOpportunity there is no agency
        /// restriction.
        /// </summary>
        public static Company GetCompany(long companyID)
        {
            return GetDBContext().Companies.Where(c => c.ID == companyID).FirstOrDefault();
        }

        /// <summary>
        /// Inserts through a fresh context and returns the same instance that was passed in.
        /// </summary>
        public static Company InsertCompany(Company company)
        {
            var db = GetDBContext();
            db.Companies.InsertOnSubmit(company);
            db.SubmitChanges();
            return company;
        }

        /// <summary>
        /// The stored company is reloaded in this context so the values copied onto it are tracked
        /// as changes; the incoming object itself is never attached.
        /// </summary>
        public static Company UpdateCompany(Company company)
        {
            var db = GetDBContext();
            var result = db.Companies.Where(c => c.ID == company.ID).FirstOrDefault();
            if (result == null)
            {
                // A missing company yields null rather than an exception, unlike
                // UpdateOpportunity.
                return null;
            }
            // Copy the updated company properties (not including ID, contacts or locations)
            result.CopyPropertiesFrom(company, "ID", "Contacts", "Locations", "SalesOpportunities", "PrimaryContact", "PrimaryLocation", "ProspectStatus", "RecordStatus", "ProspectSource");
            db.SubmitChanges();
            return result;
        }

        /// <summary>
        /// A null agencyID searches across all agencies; a set one returns null for an opportunity
        /// that belongs to another agency.
        /// </summary>
        public static SalesOpportunity GetOpportunity(Guid id, long? agencyID)
        {
            return GetDBContext().SalesOpportunities.Where(o => o.ID == id && (agencyID == null || o.AgencyID == agencyID)).FirstOrDefault();
        }

        public static bool DeleteOpportunity(Guid id, long? agencyID)
        {
            var db = GetDBContext();
            var opp = db.SalesOpportunities.Where(o => o.ID == id && (agencyID == null || o.AgencyID == agencyID)).FirstOrDefault();
            // Returns false both when the ID does not exist and when it belongs to another agency,
            // so callers cannot tell the two apart.
            if (opp == null)
            {
                return false;
            }
            // The delete is queued on the context that loaded the row and written by
            // SubmitChanges.
            db.SalesOpportunities.DeleteOnSubmit(opp);
            db.SubmitChanges();
            return true;
        }

        /// <summary>
        /// Same insert pattern as InsertCompany.
        /// </summary>
        public static SalesOpportunity InsertOpportunity(SalesOpportunity o)
        {
            var db = GetDBContext();
            db.SalesOpportunities.InsertOnSubmit(o);
            db.SubmitChanges();
            return o;
        }

        public static SalesOpportunity UpdateOpportunity(SalesOpportunity opp)
        {
            var db = GetDBContext();
            var result = db.SalesOpportunities.Where(o => o.ID == opp.ID).FirstOrDefault();
            // A missing row throws with the ID in the message instead of returning null as
            // UpdateCompany does.
            if (result == null)
            {
                throw new Exception("The opportunity " + opp.ID + " could not be updated");
            }
            // The copy targets the row loaded in this context so the changes are tracked; the
            // names passed here differ from the set UpdateCompany passes.
            result.CopyPropertiesFrom(opp, "ID", "Company", "Logs", "Messages");
            db.SubmitChanges();
            return result;
        }

        /// <summary>
        /// Returns a simple string for Record Status
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        /// 
        public static string GetRecordStatusText(RecordStatus status)
        {
            // Every text method maps one enumeration member to a display label for screens and
            // reports.
            switch(status)
            {
                case RecordStatus.Active:
                    return "Active";
                case RecordStatus.Deleted:
                    return "Deleted";
                case RecordStatus.Inaccurate:
                    // Inaccurate is shown as "Incomplete", so this label differs from the member
                    // name.
                    return "Incomplete";
                case RecordStatus.Inactive:
                    return "Inactive";
                // Unknown and any undefined numeric value both reach "Unassigned"; the other text
                // methods follow the same pattern except GetSalesOpportunityTypeText.
                case RecordStatus.Unknown:
                default:
                    return "Unassigned";
            }

        }

        /// <summary>
        /// Returns a simple string for ProspectStatus
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        /// 
        public static string GetProspectStatusText(ProspectStatus status)
        {
            // ProspectStatus.Unknown, shown as "Unassigned", is the value SearchCompanies treats
            // as any status; NoContact reads "Not Contacted".
            switch(status)
            {
                case ProspectStatus.Customer:
                    return "Customer";
                case ProspectStatus.LostCustomer:
                    return "Lost Customer";
                case ProspectStatus.NoContact:
                    return "Not Contacted";
                case ProspectStatus.Prospect:
                    return "Prospect";
                case ProspectStatus.Unknown:
                default:
                    return "Unassigned";
            }
        }

        /// <summary>
        /// Returns a simple string for ProspectSource
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        /// 
        public static string GetProspectSourceText(ProspectSource source)
        {
            switch(source)
            {
                case ProspectSource.Campaign:
                    return "Campaign";
                case ProspectSource.InboundEnquiry:
                    return "Inbound Enquiry";
                case ProspectSource.Other:
                    return "Other";
                // The Propsector member maps to the label "Prospector".
                case ProspectSource.Propsector:
                    return "Prospector";
                case ProspectSource.Referral:
                    return "Referral";
                case ProspectSource.Unknown:
                default:
                    return "Unassigned";
            }
        }

        /// <summary>
        /// Returns a list of EnumListItems for the RecordStatus enumeration
        /// </summary>
        /// <returns></returns>
        /// 
        public static List<EnumListItem<RecordStatus>> GetRecordStatusList()
        {
            var list = new List<EnumListItem<RecordStatus>>();
            // Enum.GetValues returns values sorted by their underlying numbers, so the list
            // follows that order rather than declaration order and includes Unknown with the label
            // "Unassigned".
            foreach(RecordStatus i in Enum.GetValues(typeof(RecordStatus)))
            {
                list.Add(new EnumListItem<RecordStatus>(i, GetRecordStatusText(i)));
            }
            return list;
        }

        /// <summary>
        /// Returns a list of EnumListItems for the ProspectStatus enumeration
        /// </summary>
        /// <returns></returns>
        /// 
        public static List<EnumListItem<ProspectStatus>> GetProspectStatusList()
        {
            var list = new List<EnumListItem<ProspectStatus>>();
            // Same construction as GetRecordStatusList, with labels from GetProspectStatusText.
            foreach (ProspectStatus i in Enum.GetValues(typeof(ProspectStatus)))
            {
                list.Add(new EnumListItem<ProspectStatus>(i, GetProspectStatusText(i)));
            }
            return list;
        }

        /// <summary>
        /// Returns a list of EnumListItems for the ProspectSource enumeration
        /// </summary>
        /// <returns></returns>
        /// 
        public static List<EnumListItem<ProspectSource>> GetProspectSourceList()
        {
            var list = new List<EnumListItem<ProspectSource>>();
            // Same construction again, with labels from GetProspectSourceText.
            foreach (ProspectSource i in Enum.GetValues(typeof(ProspectSource)))
            {
                list.Add(new EnumListItem<ProspectSource>(i, GetProspectSourceText(i)));
            }
            return list;
        }

        /// <summary>
        /// Returns the SalesOpportunityStatus of an SOpp as a simple string for reporting
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        /// 
        public static string GetSalesOpportunityStatusText(SalesOpportunityStatus status)
        {
            // SalesOpportunityStatus.Unknown, shown as "Unassigned", is the value
            // SearchOpportunities treats as any status.
            switch(status)
            {
                case SalesOpportunityStatus.Closed:
                    return "Closed";
                case SalesOpportunityStatus.Lost:
                    return "Lost";
                case SalesOpportunityStatus.Open:
                    return "Open";
                case SalesOpportunityStatus.Inactive:
                    return "Inactive";
                case SalesOpportunityStatus.Unknown:
                default:
                    return "Unassigned";
            }    
        }

        /// <summary>
        /// Returns the SalesOpportunityStage of the SOpp as a simple string for reporting
        /// </summary>
        /// <param name="stage"></param>
        /// <returns></returns>
        /// 
        public static string GetSalesOpportunityStageText(SalesOpportunityStage stage)
        {
            // Each of the twelve listed stages gets a spaced, readable label; Unknown and any
            // other value read "Unassigned".
            switch(stage)
            {
                case SalesOpportunityStage.ClosedLost:
                    return "Closed - Lost";
                case SalesOpportunityStage.ClosedWon:
                    return "Closed - Won";
                case SalesOpportunityStage.ClosingTime:
                    return "Closing Time";
                case SalesOpportunityStage.ContentCollection:
                    return "Content Collection";
                case SalesOpportunityStage.Delivery:
                    return "Delivery";
                case SalesOpportunityStage.FollowUp:
                    return "Follow-Up";
                case SalesOpportunityStage.InitialSalesMeeting:
                    return "Initial Sales Meeting";
                case SalesOpportunityStage.NeedsAssessment:
                    return "Needs Assessment";
                case SalesOpportunityStage.Negotiation:
                    return "Negotiation";
                case SalesOpportunityStage.PostSaleFollowUp:
                    return "Post-sale Follow-up";
                case SalesOpportunityStage.Proposal:
                    return "Proposal";
                case SalesOpportunityStage.ProspectingContact:
                    return "Prospecting Contact";
                case SalesOpportunityStage.Unknown:
                default:
                    return "Unassigned";
            }    
        }

        public static string GetSalesOpportunityTypeText(SalesOpportunityType t)
        {
            switch(t)
            {
                // The default label shares its section with NewBusiness, so an undefined value
                // reads "New Business" rather than "Unassigned"; the Services case may follow
                // default because case order does not affect matching in C#.
                case SalesOpportunityType.AddOnBusiness:
                    return "Add-on Business";
                case SalesOpportunityType.NewBusiness:
                default:
                    return "New Business";
                case SalesOpportunityType.Services:
                    return "Services";
            }
        }

        /// <summary>
        /// Built from Enum.GetValues in numeric order, with labels from
        /// GetSalesOpportunityStatusText.
        /// </summary>
        public static List<EnumListItem<SalesOpportunityStatus>> GetSalesOpportunityStatusList()
        {
            var list = new List<EnumListItem<SalesOpportunityStatus>>();
            foreach(SalesOpportunityStatus i in Enum.GetValues(typeof(SalesOpportunityStatus)))
            {
                list.Add(new EnumListItem<SalesOpportunityStatus>(i, GetSalesOpportunityStatusText(i)));
            }
            return list;
        }

        /// <summary>
        /// Built the same way, with labels from GetSalesOpportunityStageText.
        /// </summary>
        public static List<EnumListItem<SalesOpportunityStage>> GetSalesOpportunityStageList()
        {
            var list = new List<EnumListItem<SalesOpportunityStage>>();
            foreach (SalesOpportunityStage i in Enum.GetValues(typeof(SalesOpportunityStage)))
            {
                list.Add(new EnumListItem<SalesOpportunityStage>(i, GetSalesOpportunityStageText(i)));
            }
            return list;
        }

        public static List<EnumListItem<SalesOpportunityType>> GetSalesOpportunityTypeList()
        {
            // Unlike the other list methods this one does not call GetSalesOpportunityTypeText; it
            // returns an EnumList, which must be assignable to the declared list type, and the
            // labels come from that class.
            return new EnumList<SalesOpportunityType>();
        }

        /// <summary>
        /// Returns a string of the ContactType enumeration
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        /// 
        public static string GetContactTypeText(ContactType t)
        {
            // ContactType.Unknown, labelled "Unassigned" here, is the value SearchPeople treats as
            // no type filter.
            switch (t)
            {
                case ContactType.Associate:
                    return "Associate";
                case ContactType.DecisionMaker:
                    return "Decision Maker";
                case ContactType.Manager:
                    return "Manager";
                case ContactType.Worker:
                    return "Worker";
                case ContactType.Unknown:
                default:
                    return "Unassigned";
            }
        }

        /// <summary>
        /// Returns a list of EnumListItems for the ContactType enumeration 
        /// </summary>
        /// <returns></returns>
        /// 
        public static List<EnumListItem<ContactType>> GetContactTypeList()
        {
            var list = new List<EnumListItem<ContactType>>();
            // Same construction as the other list builders, with labels from GetContactTypeText.
            foreach (ContactType i in Enum.GetValues(typeof(ContactType)))
            {
                list.Add(new EnumListItem<ContactType>(i, GetContactTypeText(i)));
            }
            return list;
        }

        /// <summary>
        /// Returns a simple string for the LocationType enumeration
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static string GetLocationTypeText(LocationType t)
        {
            // Unknown and unlisted values read "Unassigned", as in the other text methods.
            switch(t)
            {
                case LocationType.BranchOffice:
                    return "Branch Office";
                case LocationType.HeadOffice:
                    return "Head Office";
                case LocationType.Manufacturing:
                    return "Manufacturing";
                case LocationType.RetailStorefront:
                    return "Retail Storefront";
                case LocationType.Warehouse:
                    return "Warehouse";
                case LocationType.Unknown:
                default:
                    return "Unassigned";
            }
        }

        public static string GetAddressTypeText(AddressType t)
        {
            // Only the billing and street members get their own labels; anything else reads
            // "Unassigned".
            switch(t)
            {
                case AddressType.BillingAddress:
                    return "Billing Address";
                case AddressType.StreetAddress:
                    return "Street Address";
                case AddressType.Unknown:
                default:
                    return "Unassigned";
            }
        }

        /// <summary>
        /// Returns a list of EnumListItems for the LocationType enumeration
        /// </summary>
        /// <returns></returns>
        public static List<EnumListItem<LocationType>> GetLocationTypeList()
        {
            var list = new List<EnumListItem<LocationType>>();
            // Built from Enum.GetValues in numeric order, with labels from GetLocationTypeText.
            foreach(LocationType i in Enum.GetValues(typeof(LocationType)))
            {
                list.Add(new EnumListItem<LocationType>(i, GetLocationTypeText(i)));
            }
            return list;
        }

        /// <summary>
        /// Returns a list of EnumListItems for the Address enumeration
        /// </summary>
        /// <returns></returns>
        public static List<EnumListItem<AddressType>> GetAddressTypeList()
        {
            var list = new List<EnumListItem<AddressType>>();
            // Built the same way, with labels from GetAddressTypeText.
            foreach (AddressType i in Enum.GetValues(typeof(AddressType)))
            {
                list.Add(new EnumListItem<AddressType>(i, GetAddressTypeText(i)));
            }
            return list;
        }
    }
}
