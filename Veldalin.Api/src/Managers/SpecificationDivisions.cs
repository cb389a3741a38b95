/*
 * Fetches the specification section divisions of one project with a single version 1.0 GET, passed
 * to the inherited ToResponseAsync as a list of SpecificationDivision.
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

    public class SpecificationDivisions : BaseManager, ISpecificationDivisions
    {
        public SpecificationDivisions(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }
        /// <summary>
        ///     Gets a list of specification divisions.
        /// </summary>
        /// <param name="projectId">Project id</param>
        public Task<IVeldalinResponse<IList<SpecificationDivision>>> ListAsync(long projectId, CancellationToken cancellationToken = default)
        {
            // The route has no id in its path, so the project is chosen only through
            // ProjectIdParam. Unlike the section and revision lists, no paging values are added,
            // so no page number or size is sent from here.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "specification_section_divisions")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId);

            return ToResponseAsync<IList<SpecificationDivision>>(request, cancellationToken);
        }
    }
}
