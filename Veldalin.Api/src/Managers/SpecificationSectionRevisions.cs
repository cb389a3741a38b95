/*
 * Lists the revisions of specification sections for one project and one division through a version
 * 1.0 GET. It returns the inherited ToResponseAsync result typed as a list of
 * SpecificationRevision.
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

    public class SpecificationSectionRevisions : BaseManager, ISpecificationSectionRevisions
    {
        public SpecificationSectionRevisions(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }
        /// <summary>
        ///     Gets a list of specification section revisions.
        /// </summary>
        /// <param name="projectId">Project id</param>
        /// <param name="divisionId">Specification section division id</param>
        /// <param name="pageNumber">Page number</param>
        /// <param name="pageSize">Page Size</param>
        public Task<IVeldalinResponse<IList<SpecificationRevision>>> ListAsync(long projectId, long divisionId, int? pageNumber = default, int? pageSize = default, CancellationToken cancellationToken = default)
        {
            // Both filters are query parameters on a flat route: the project goes through
            // ProjectIdParam and the division is sent under the name
            // specification_section_division_id. For example, projectId 7 and divisionId 3 send
            // both values, and then the optional page number and size are appended.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "specification_section_revisions")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .Param("specification_section_division_id", divisionId)
                .PagingParams(pageNumber, pageSize);

            return ToResponseAsync<IList<SpecificationRevision>>(request, cancellationToken);
        }
    }
}
