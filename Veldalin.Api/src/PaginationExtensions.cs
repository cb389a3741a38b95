using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Managers;
using Veldalin.Api.Models;
using Veldalin.Api.Models.Segments;
using Segment = Veldalin.Api.Models.Segments.Segment;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api
{
    /// <summary>
    /// Class containing shortcut methods for pagination.
    /// </summary>
    public static class PaginationExtensions
    {
        // ******** Companies ********

        /// <summary>
        /// Get company list asynchronously, works the same as ListAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/v1/companies"/></para>
        /// </summary>
        /// <param name="companies">This instance.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListAsync responses.</returns>
        public static Task<IList<Company>> ListAllAsync(this ICompanies companies, CancellationToken cancellationToken = default)
        {
            // Every wrapper in this class passes a page size of 1000 and lets
            // PaginationHelper.GetAllItems pick each page number. The lambda captures the instance
            // and the token, so every page request uses the same cancellation token. Cancelling
            // mid-way stops the collection rather than returning the pages fetched so far.
            return PaginationHelper.GetAllItems(pageNumber => companies.ListAsync(pageNumber, 1000, cancellationToken));
        }

        // ******** Project.Photos ********

        /// <summary>
        /// Get photo list asynchronously, works the same as ListAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/project-photos"/></para>
        /// </summary>
        /// <param name="photos">This instance.</param>
        /// <param name="projectId">The unique project ID.</param>
        /// <param name="albumId">The unique album ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListAsync responses.</returns>
        public static Task<IList<Photo>> ListAllAsync(this IPhotos photos, long projectId, long albumId, CancellationToken cancellationToken = default)
        {
            // Both projectId and albumId are captured once and sent unchanged with every page
            // request. Only the page number varies between calls.
            return PaginationHelper.GetAllItems(pageNumber => photos.ListAsync(projectId, albumId, pageNumber, 1000, cancellationToken));
        }

        // ******** Project.SpecificationSectionRevisions ********

        /// <summary>
        /// Get model list asynchronously, works the same as ListAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/specification-section-revisions"/></para>
        /// </summary>
        /// <param name="specificationSectionRevisions">This instance.</param>
        /// <param name="projectId">The unique project ID.</param>
        /// <param name="divisionId">The unique division ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListAsync responses.</returns>
        public static Task<IList<SpecificationRevision>> ListAllAsync(this ISpecificationSectionRevisions specificationSectionRevisions, long projectId, long divisionId, CancellationToken cancellationToken = default)
        {
            // Both projectId and divisionId are fixed for the whole listing. Each page is
            // requested with 1000 as the page size.
            return PaginationHelper.GetAllItems(pageNumber => specificationSectionRevisions.ListAsync(projectId, divisionId, pageNumber, 1000, cancellationToken));
        }

        // ******** Project.SpecificationSections ********

        /// <summary>
        /// Get model list asynchronously, works the same as ListAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/specification-sections"/></para>
        /// </summary>
        /// <param name="specificationSections">This instance.</param>
        /// <param name="projectId">The unique project ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListAsync responses.</returns>
        public static Task<IList<SpecificationSection>> ListAllAsync(this ISpecificationSections specificationSections, long projectId, CancellationToken cancellationToken = default)
        {
            // Each page asks for up to 1000 sections of the one project. The pages are joined into
            // a single list by GetAllItems.
            return PaginationHelper.GetAllItems(pageNumber => specificationSections.ListAsync(projectId, pageNumber, 1000, cancellationToken));
        }

        // ******** ConstructionCostCodes.CostCodes ********

        /// <summary>
        /// Get cost codes list asynchronously, works the same as ListCompanyCostCodesAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/v1/cost_codes"/></para>
        /// </summary>
        /// <param name="costCodes">This instance.</param>
        /// <param name="companyId">The unique company id.</param>
        /// <param name="costCodeListId">The unique cost code list id.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListCompanyCostCodesAsync responses.</returns>
        public static Task<IList<StandardCostCode>> ListAllCompanyCostCodesAsync(this ICostCodes costCodes, long companyId, long costCodeListId, CancellationToken cancellationToken = default)
        {
            // This wraps the company overload. The result type is StandardCostCode, unlike the
            // project overload below, which returns CostCode.
            return PaginationHelper.GetAllItems(pageNumber => costCodes.ListCompanyCostCodesAsync(companyId, costCodeListId, pageNumber, 1000, cancellationToken));
        }

        /// <summary>
        /// Get cost codes list asynchronously, works the same as ListProjectCostCodesAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/v1/cost_codes"/></para>
        /// </summary>
        /// <param name="costCodes">This instance.</param>
        /// <param name="projectId">The unique project ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListProjectCostCodesAsync responses.</returns>
        public static Task<IList<CostCode>> ListAllProjectCostCodesAsync(this ICostCodes costCodes, long projectId, CancellationToken cancellationToken = default)
        {
            // This is the project-scoped variant of the cost code listing, using the same page
            // size of 1000.
            return PaginationHelper.GetAllItems(pageNumber => costCodes.ListProjectCostCodesAsync(projectId, pageNumber, 1000, cancellationToken));
        }

        // ******** RealTimeLocations.Locations ********

        /// <summary>
        /// Get locations list asynchronously, works the same as ListAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/locations"/></para>
        /// </summary>
        /// <param name="locations">This instance.</param>
        /// <param name="projectId">The unique project ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListAsync responses.</returns>
        public static Task<IList<Location>> ListAllAsync(this ILocations locations, long projectId, CancellationToken cancellationToken = default)
        {
            // Every page request is bound to projectId, with the page number supplied by
            // GetAllItems.
            return PaginationHelper.GetAllItems(pageNumber => locations.ListAsync(projectId, pageNumber, 1000, cancellationToken));
        }

        // ******** Projects ********

        /// <summary>
        /// Get project list asynchronously, works the same as ListAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/v1/projects"/></para>
        /// </summary>
        /// <param name="projects">This instance.</param>
        /// <param name="companyId">The unique company ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListAsync responses.</returns>
        public static Task<IList<Project>> ListAllAsync(this IProjects projects, long companyId, CancellationToken cancellationToken = default)
        {
            // Every page request is bound to companyId. The page size stays at 1000 for each
            // request.
            return PaginationHelper.GetAllItems(pageNumber => projects.ListAsync(companyId, pageNumber, 1000, cancellationToken));
        }

        // ******** Trades ********

        /// <summary>
        /// Get trade list asynchronously, works the same as ListAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/v1/trades"/></para>
        /// </summary>
        /// <param name="trades">This instance.</param>
        /// <param name="companyId">The unique company ID.</param>
        /// <param name="showAll">Filter for only active callers on the project (default is false).</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListAsync responses.</returns>
        public static Task<IList<Trade>> ListAllAsync(this ITrades trades, long companyId, bool showAll = false, CancellationToken cancellationToken = default)
        {
            // showAll is captured once, so the same filter applies to every page. Changing it
            // between pages is not possible through this method.
            return PaginationHelper.GetAllItems(pageNumber => trades.ListAsync(companyId, showAll, pageNumber, 1000, cancellationToken));
        }

        // ******** System.People ********

        /// <summary>
        /// Get people list asynchronously, works the same as ListCompanyPeopleAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/v1/people"/></para>
        /// </summary>
        /// <param name="people">This instance.</param>
        /// <param name="companyId">The unique company ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListCompanyPeopleAsync responses.</returns>
        public static Task<IList<Person>> ListAllCompanyPeopleAsync(this IPeople people, long companyId, CancellationToken cancellationToken = default)
        {
            // This lists people at company scope and collects every page into a single list.
            return PaginationHelper.GetAllItems(pageNumber => people.ListCompanyPeopleAsync(companyId, pageNumber, 1000, cancellationToken));
        }

        /// <summary>
        /// Get people list asynchronously, works the same as ListProjectPeopleAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/v1/people"/></para>
        /// </summary>
        /// <param name="people">This instance.</param>
        /// <param name="projectId">The unique project ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListProjectPeopleAsync responses.</returns>
        public static Task<IList<Person>> ListAllProjectPeopleAsync(this IPeople people, long projectId, CancellationToken cancellationToken = default)
        {
            // This is the project-scope counterpart of the method above. It has the same page size
            // and the same token handling.
            return PaginationHelper.GetAllItems(pageNumber => people.ListProjectPeopleAsync(projectId, pageNumber, 1000, cancellationToken));
        }

        // ******** Punchlist.PunchItems ********

        /// <summary>
        /// Get punch items list asynchronously, works the same as ListAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/punch-items"/></para>
        /// </summary>
        /// <param name="punchItems">This instance.</param>
        /// <param name="projectId">The unique project ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListAsync responses.</returns>
        public static Task<IList<PunchItem>> ListAllAsync(this IPunchItems punchItems, long projectId, CancellationToken cancellationToken = default)
        {
            // Every page request is bound to projectId, and the resulting pages are merged into
            // one list.
            return PaginationHelper.GetAllItems(pageNumber => punchItems.ListAsync(projectId, pageNumber, 1000, cancellationToken));
        }

        /// <summary>
        /// Get punch user picker options asynchronously, works the same as ListPickerOptionsAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/punch-items#list-assignees-for-creating-punch-items"/></para>
        /// </summary>
        /// <param name="punchItems">This instance.</param>
        /// <param name="projectId">The unique project ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListPickerOptionsAsync responses.</returns>
        public static Task<IList<PunchUserPickerOptions>> ListAllPickerOptionsAsync(this IPunchItems punchItems, long projectId, CancellationToken cancellationToken = default)
        {
            // This pages through picker options rather than punch items themselves. The element
            // type is PunchUserPickerOptions.
            return PaginationHelper.GetAllItems(pageNumber => punchItems.ListPickerOptionsAsync(projectId, pageNumber, 1000, cancellationToken));
        }

        // ******** Punchlist.PunchItemTypes ********

        /// <summary>
        /// Get punch types list asynchronously, works the same as ListAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/punch-item-types"/></para>
        /// </summary>
        /// <param name="punchItemTypes">This instance.</param>
        /// <param name="projectId">The unique project ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListAsync responses.</returns>
        public static Task<IList<PunchItemType>> ListAllAsync(this IPunchItemTypes punchItemTypes, long projectId, CancellationToken cancellationToken = default)
        {
            // Each page request lists punch item types for the given project.
            return PaginationHelper.GetAllItems(pageNumber => punchItemTypes.ListAsync(projectId, pageNumber, 1000, cancellationToken));
        }

        // ******** Users ********

        /// <summary>
        /// Get user list asynchronously, works the same as ListCompanyUsersAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/v1/company-users"/></para>
        /// </summary>
        /// <param name="users">This instance.</param>
        /// <param name="companyId">The unique company ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListCompanyUsersAsync responses.</returns>
        public static Task<IList<CompanyUser>> ListAllCompanyUsersAsync(this IUsers users, long companyId, CancellationToken cancellationToken = default)
        {
            // This lists users at company scope. The result element type is CompanyUser.
            return PaginationHelper.GetAllItems(pageNumber => users.ListCompanyUsersAsync(companyId, pageNumber, 1000, cancellationToken));
        }

        /// <summary>
        /// Get user list asynchronously, works the same as ListProjectUsersAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/v1/project-users"/></para>
        /// </summary>
        /// <param name="users">This instance.</param>
        /// <param name="projectId">The unique project ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListProjectUsersAsync responses.</returns>
        public static Task<IList<ProjectUser>> ListAllProjectUsersAsync(this IUsers users, long projectId, CancellationToken cancellationToken = default)
        {
            // This lists users at project scope. The result element type is ProjectUser.
            return PaginationHelper.GetAllItems(pageNumber => users.ListProjectUsersAsync(projectId, pageNumber, 1000, cancellationToken));
        }

        // ******** Vendors ********

        /// <summary>
        /// Get vendor list asynchronously, works the same as ListAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/v1/vendors"/></para>
        /// </summary>
        /// <param name="vendors">This instance.</param>
        /// <param name="companyId">The unique company ID.</param>
        /// <param name="view">Amount of detail included in each vendor: compact, normal, or extended</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListAsync responses.</returns>
        public static Task<IList<VendorExtendedCompany>> ListAllAsync(this IVendors vendors, long companyId, View view = View.Compact, CancellationToken cancellationToken = default)
        {
            // view is fixed for all pages and defaults to Compact. The result element type is
            // VendorExtendedCompany whichever view is passed.
            return PaginationHelper.GetAllItems(pageNumber => vendors.ListAsync(companyId, view, pageNumber, 1000, cancellationToken));
        }

        /// <summary>
        /// Get vendor list asynchronously, works the same as ListProjectVendorsAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/v1/vendors"/></para>
        /// </summary>
        /// <param name="vendors">This instance.</param>
        /// <param name="projectId">The unique project ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListProjectVendorsAsync responses.</returns>
        public static Task<IList<VendorNormal>> ListAllProjectVendorsAsync(this IVendors vendors, long projectId, CancellationToken cancellationToken = default)
        {
            // This is the project-scoped vendor listing. It returns VendorNormal and takes no view
            // argument.
            return PaginationHelper.GetAllItems(pageNumber => vendors.ListProjectVendorsAsync(projectId, pageNumber, 1000, cancellationToken));
        }

        // ******** Schedule.ScheduleTasks ********

        /// <summary>
        /// Get schedule tasks list asynchronously, works the same as ListScheduleTasksAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/schedule-tasks"/></para>
        /// </summary>
        /// <param name="tasks">This instance.</param>
        /// <param name="projectId">The unique project ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListScheduleTasksAsync responses.</returns>
        public static Task<IList<ScheduleTask>> ListAllProjectScheduleTasksAsync(this IScheduleTasks tasks, long projectId, CancellationToken cancellationToken = default)
        {
            // Every page request is bound to projectId, and the schedule task pages are merged
            // into one list.
            return PaginationHelper.GetAllItems(pageNumber => tasks.ListScheduleTasksAsync(projectId, pageNumber, 1000, cancellationToken));
        }

        // ******** Schedule.ScheduleResources ********

        /// <summary>
        /// Get schedule resources list asynchronously, works the same as ListScheduleResourcesAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/schedule-resources"/></para>
        /// </summary>
        /// <param name="resources">This instance.</param>
        /// <param name="projectId">The unique project ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListScheduleResourcesAsync responses.</returns>
        public static Task<IList<ScheduleResource>> ListAllProjectScheduleResourcesAsync(this IScheduleResources resources, long projectId, CancellationToken cancellationToken = default)
        {
            // Every page request is bound to projectId, and the schedule resource pages are merged
            // into one list.
            return PaginationHelper.GetAllItems(pageNumber => resources.ListScheduleResourcesAsync(projectId, pageNumber, 1000, cancellationToken));
        }
        
        // ******** Segments.Segment ********

        /// <summary>
        /// Retrieve the list of company lookup code segments asynchronously, works the same as ListCompanySegmentsAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/segments#list-company-segments"/></para>
        /// </summary>
        /// <param name="segments">This instance.</param>
        /// <param name="companyId">The unique company ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListCompanySegmentsAsync responses.</returns>
        public static Task<IList<Segment>> ListAllCompanySegments(this ISegments segments, long companyId, CancellationToken cancellationToken = default)
        {
            // This method name has no Async suffix, unlike the call it wraps. It still returns a
            // Task and must be awaited.
            return PaginationHelper.GetAllItems(pageNumber => segments.ListCompanySegmentsAsync(companyId,pageNumber, 1000, cancellationToken));
        }

        // ******** Segments.Segment ********

        /// <summary>
        /// Retrieve the list of project lookup code segments asynchronously, works the same as ListProjectSegmentsAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/segments#list-project-segments"/></para>
        /// </summary>
        /// <param name="segments">This instance.</param>
        /// <param name="projectId">The unique project ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListProjectSegmentsAsync responses.</returns>
        public static Task<IList<Segment>> ListAllProjectSegments(this ISegments segments, long projectId, CancellationToken cancellationToken = default)
        {
            // This is the project-scoped segment listing, again without the Async suffix in its
            // name.
            return PaginationHelper.GetAllItems(pageNumber => segments.ListProjectSegmentsAsync(projectId, pageNumber, 1000, cancellationToken));
        }
        
        // ******** Segments.SegmentItem ********

        /// <summary>
        /// Retrieve the list of project lookup items, works the same as ListProjectSegmentItemsAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/segment-items#list-project-items"/></para>
        /// </summary>
        /// <param name="segmentItems">This instance.</param>
        /// <param name="projectId">The unique project ID.</param>
        /// <param name="segmentId">The unique segment ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListProjectSegmentItemsAsync responses.</returns>
        public static Task<IList<SegmentItemResponse>> ListAllProjectSegmentsItemsAsync(this ISegmentItems segmentItems, long projectId, long segmentId, CancellationToken cancellationToken = default)
        {
            // Both projectId and segmentId are captured once and sent unchanged with every page
            // request.
            return PaginationHelper.GetAllItems(pageNumber => segmentItems.ListProjectSegmentItemsAsync(projectId, segmentId, pageNumber, 1000, cancellationToken));
        }
        
        // ******** Segments.SegmentItem ********

        /// <summary>
        /// Retrieve the list of company lookup items, works the same as ListCompanySegmentItemsAsync overload but will iterate over every page and return all of them in a single collection.
        /// <para>Docs: <a href="https://developers.veldalin.com/reference/rest/segments#rate-segments"/></para>
        /// </summary>
        /// <param name="segmentItems">This instance.</param>
        /// <param name="companyId">The unique company ID.</param>
        /// <param name="segmentId">The unique segment ID.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>A collection of ListCompanySegmentItemsAsync responses.</returns>
        public static Task<IList<SegmentItemResponse>> ListAllCompanySegmentsItemsAsync(this ISegmentItems segmentItems, long companyId, long segmentId, CancellationToken cancellationToken = default)
        {
            // Both companyId and segmentId are captured once and sent with every page request.
            return PaginationHelper.GetAllItems(pageNumber => segmentItems.ListCompanySegmentItemsAsync(companyId, segmentId, pageNumber, 1000, cancellationToken));
        }
    }
}
