namespace Veldalin.Api.Managers
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Veldalin.Api.Auth;
    using Veldalin.Api.Config;
    using Veldalin.Api.Converters;
    using Veldalin.Api.Extensions;
    using Veldalin.Api.Models.Segments;
    using Veldalin.Api.Services;
    using Veldalin.Api.Wrappers;

    /// <summary>
    /// Wraps the work breakdown segment item endpoints at company and project scope. Every call
    /// builds one request against the configured API root and hands it to the shared base response
    /// handling.
    /// </summary>
    public class SegmentItems : BaseManager, ISegmentItems
    {
        public SegmentItems(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <summary>
        ///     Gets a list of flat and child segment items (company level)
        /// </summary>
        public Task<IVeldalinResponse<IList<SegmentItemResponse>>> ListCompanySegmentItemsAsync(long companyId, long segmentId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default)
        {
            // The segment item list route is nested under its segment, so both the company id and
            // the segment id are part of the path and neither is sent as a query parameter.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/work_breakdown_structure/segments/{segmentId}/segment_items").Method(RequestMethod.Get).PagingParams(pageNumber, pageSize);

            return ToResponseAsync<IList<SegmentItemResponse>>(request, cancellationToken);
        }

        /// <summary>
        ///     Gets a list of flat and child segment items (project level)
        /// </summary>
        public Task<IVeldalinResponse<IList<SegmentItemResponse>>> ListProjectSegmentItemsAsync(long projectId, long segmentId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default)
        {
            // This is the same route shape as the company list, rooted at the project. Both ids
            // become path segments.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/work_breakdown_structure/segments/{segmentId}/segment_items").Method(RequestMethod.Get).PagingParams(pageNumber, pageSize);

            return ToResponseAsync<IList<SegmentItemResponse>>(request, cancellationToken);
        }

        /// <summary>
        ///     [Experimental] Creates a segment item (company level)
        /// </summary>
        public Task<IVeldalinResponse<CreateSegmentItemResponse>> CreateCompanySegmentItemAsync(long companyId, long segmentId, SegmentItemBody body, CancellationToken cancellationToken = default)
        {
            // The body is serialized as given and is not wrapped in an envelope. Its shape must
            // already match what the service expects for a segment item.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/work_breakdown_structure/segments/{segmentId}/segment_items").Method(RequestMethod.Post).Payload(Converter.Serialize(body));

            return ToResponseAsync<CreateSegmentItemResponse>(request, cancellationToken);
        }

        /// <summary>
        ///     [Experimental] Updates a segment item (company level)
        /// </summary>
        public Task<IVeldalinResponse<CreateSegmentItemResponse>> UpdateCompanySegmentItemAsync(long companyId, long segmentId, long segmentItemId, SegmentItemBody body, CancellationToken cancellationToken = default)
        {
            // PATCH to the item's own path. The segment item id is appended after the segment
            // path, and the call returns the same response type as create.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/work_breakdown_structure/segments/{segmentId}/segment_items/{segmentItemId}").Method(RequestMethod.Patch).Payload(Converter.Serialize(body));

            return ToResponseAsync<CreateSegmentItemResponse>(request, cancellationToken);
        }

        /// <summary>
        ///     [Experimental] Creates a segment item (project level)
        /// </summary>
        public Task<IVeldalinResponse<CreateSegmentItemResponse>> CreateProjectSegmentItemAsync(long projectId, long segmentId, SegmentItemBody body, CancellationToken cancellationToken = default)
        {
            // This is a project-scoped POST and serializes the body the same way as the company
            // create.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/work_breakdown_structure/segments/{segmentId}/segment_items").Method(RequestMethod.Post).Payload(Converter.Serialize(body));

            return ToResponseAsync<CreateSegmentItemResponse>(request, cancellationToken);
        }

        /// <summary>
        ///     [Experimental] Updates a segment item (project level)
        /// </summary>
        public Task<IVeldalinResponse<CreateSegmentItemResponse>> UpdateProjectSegmentItemAsync(long projectId, long segmentId, long segmentItemId, SegmentItemBody body, CancellationToken cancellationToken = default)
        {
            // PATCH at project scope. The segment id and the item id together identify the target.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/work_breakdown_structure/segments/{segmentId}/segment_items/{segmentItemId}").Method(RequestMethod.Patch).Payload(Converter.Serialize(body));

            return ToResponseAsync<CreateSegmentItemResponse>(request, cancellationToken);
        }
    }
}
