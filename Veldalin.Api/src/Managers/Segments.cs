/*
 * Lists work breakdown structure segments at either company or project scope over version 1.0
 * routes. Each method builds a GET request whose path carries the owning id, adds the optional
 * paging values, and passes the request to the inherited ToResponseAsync typed as a list of
 * Segment. No state is kept between calls.
 */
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

    public class Segments : BaseManager, ISegments
    {
        public Segments(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <summary>
        ///     Gets a list of segments (company level)
        /// </summary>
        public Task<IVeldalinResponse<IList<Segment>>> ListCompanySegmentsAsync(long companyId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default)
        {
            // The company id goes into the path, so only the paging values travel as query
            // parameters. For example, companyId 42 gives
            // companies/42/work_breakdown_structure/segments.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/work_breakdown_structure/segments")
                .Method(RequestMethod.Get)
                .PagingParams(pageNumber, pageSize);

            return ToResponseAsync<IList<Segment>>(request, cancellationToken);
        }

        /// <summary>
        ///     Gets a list of segments (project level)
        /// </summary>
        public Task<IVeldalinResponse<IList<Segment>>> ListProjectSegmentsAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default)
        {
            // This has the same shape as the company route, with the project id in the path
            // instead.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/work_breakdown_structure/segments")
                .Method(RequestMethod.Get)
                .PagingParams(pageNumber, pageSize);

            return ToResponseAsync<IList<Segment>>(request, cancellationToken);
        }
    }
}
