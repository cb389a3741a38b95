/*
 * Lists the tools of one project with a single version 1.0 GET on the tools route.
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

    public class Tools : BaseManager, ITools
    {
        public Tools(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }
        /// <summary>
        ///     Gets a list of Tools for a specific project
        /// </summary>
        /// <param name="projectId">The project id</param>
        public Task<IVeldalinResponse<List<Tool>>> GetToolsAsync(long projectId, CancellationToken cancellationToken = default)
        {
            // The project is sent as a query parameter through ProjectIdParam, and no paging is
            // added. The result is typed as the concrete List of Tool rather than the IList used
            // by the other managers here, so callers receive a List.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"tools")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId);

            return ToResponseAsync<List<Tool>>(request, cancellationToken);
        }
    }
}
