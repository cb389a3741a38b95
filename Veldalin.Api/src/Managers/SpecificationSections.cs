/*
 * Reads a project's specification sections in two shapes from the same version 1.0
 * specification_sections route. Both methods build an identical GET with the project id and
 * optional paging values. The second also adds a view parameter and asks ToResponseAsync for
 * SpecificationSectionDivision items instead of SpecificationSection, so that extra parameter is
 * what separates the two calls.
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
    using Veldalin.Api.Models;
    using Veldalin.Api.Services;
    using Veldalin.Api.Wrappers;

    public class SpecificationSections : BaseManager, ISpecificationSections
    {
        public SpecificationSections(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }
        /// <summary>
        ///     Gets a list of specification sections.
        /// </summary>
        /// <param name="projectId">Project id</param>
        /// <param name="pageNumber">Page number</param>
        /// <param name="pageSize">Page Size</param>
        public Task<IVeldalinResponse<IList<SpecificationSection>>> ListAsync(long projectId, int? pageNumber = default, int? pageSize = default, CancellationToken cancellationToken = default)
        {
            // The project is a query parameter here, not part of the path, and callers may leave
            // the paging values null.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "specification_sections")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .PagingParams(pageNumber, pageSize);

            return ToResponseAsync<IList<SpecificationSection>>(request, cancellationToken);
        }

        /// <summary>
        ///     Gets a list of specification sections with divisions.
        /// </summary>
        /// <param name="projectId">Project id</param>
        /// <param name="pageNumber">Page number</param>
        /// <param name="pageSize">Page Size</param>
        public Task<IVeldalinResponse<IList<SpecificationSectionDivision>>> ListWithDivisionsAsync(long projectId, int? pageNumber = default, int? pageSize = default, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "specification_sections")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .PagingParams(pageNumber, pageSize);

            // This is added through the Parameters collection after the fluent chain, on the same
            // request object, so it is sent alongside the project and paging values. Without it,
            // this call would build exactly the request of ListAsync while expecting a different
            // item type.
            request.Parameters.Add("view", "with_division");

            return ToResponseAsync<IList<SpecificationSectionDivision>>(request, cancellationToken);
        }
    }
}
