using Veldalin.Api.Models.Segments;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the SegmentItems manager.
    /// </summary>
    public interface ISegmentItems
    {
        /// <summary>
        /// Returns a filtered list of SegmentItems that are found to belong to a company.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="segmentId"></param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<SegmentItemResponse>>> ListCompanySegmentItemsAsync(long companyId, long segmentId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a filtered list of SegmentItems that are found to belong to a project.
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="segmentId"></param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<SegmentItemResponse>>> ListProjectSegmentItemsAsync(long projectId, long segmentId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation handles the POST for Segment Items. It handles the processing of the posted parameters and gracefully handles
        /// creating the matching Segment Items records in the system based upon those parameters.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="segmentId">Retrieves a Segment by identifier. (required)</param>
        /// <param name="body">The segment item. (required)</param>
        Task<IVeldalinResponse<CreateSegmentItemResponse>> CreateCompanySegmentItemAsync(long companyId, long segmentId, SegmentItemBody body, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation handles the POST for Segment Items. It handles the processing of the posted parameters and gracefully handles
        /// creating the matching Segment Items records in the system based upon those parameters.
        /// </summary>
        /// <param name="projectId">Retrieves a project by its identifier. (required)</param>
        /// <param name="segmentId">Retrieves a Segment by identifier. (required)</param>
        /// <param name="body">The segment item. (required)</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IVeldalinResponse<CreateSegmentItemResponse>> CreateProjectSegmentItemAsync(long projectId, long segmentId, SegmentItemBody body, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation accepts and processes a project `id`, `segment` `id`, `segment_item` `id`, and `label` to update a project's segment item. Required parameters: `id`, `segment_id`, `segment_item_id`, and `project_id`. When updating a segment item, if a parent ID is not supplied it will remove an existing parent relationship.
        /// </summary>
        /// <param name="projectId">The unique ID of the resource to update the segment item. (required)</param>
        /// <param name="segmentId">The unique ID of the module segment group. (required)</param>
        /// <param name="segmentItemId">The unique ID of the module segment item. (required)</param>
        /// <param name="body">The module segment item to update (required)</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IVeldalinResponse<CreateSegmentItemResponse>> UpdateProjectSegmentItemAsync(long projectId, long segmentId, long segmentItemId, SegmentItemBody body, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation accepts and processes a company `id`, `segment` `id`, `segment_item` `id`, and `label` to update a company's segment item. Required parameters: `id`, `segment_id`, `segment_item_id`. When updating a segment item, if a parent ID is not supplied it will remove an existing parent relationship.
        /// </summary>
        /// <param name="companyId">The unique ID of the resource to update the segment item. (required)</param>
        /// <param name="segmentId">The unique ID of the module segment group. (required)</param>
        /// <param name="segmentItemId">The unique ID of the module segment item. (required)</param>
        /// <param name="body">The module segment item to update (required)</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IVeldalinResponse<CreateSegmentItemResponse>> UpdateCompanySegmentItemAsync(long companyId, long segmentId, long segmentItemId, SegmentItemBody body, CancellationToken cancellationToken = default);
    }
}
