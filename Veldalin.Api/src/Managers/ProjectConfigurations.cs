/*
 * Fetches one project's configuration with a GET to projects/{projectId}/configuration, typed as
 * ProjectConfiguration through the inherited ToResponseAsync.
 */
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Extensions;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Managers
{
    public class ProjectConfigurations : BaseManager, IProjectConfigurations
    {
        public ProjectConfigurations(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
                : base(config, service, converter, auth)
        {
        }

        public Task<IVeldalinResponse<ProjectConfiguration>> GetAsync(long projectId, CancellationToken cancellationToken = default(CancellationToken))
        {
            // No query parameters are added, so the project is identified only by its path
            // segment.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/configuration")
                .Method(RequestMethod.Get);

            return ToResponseAsync<ProjectConfiguration>(request, cancellationToken);
        }
    }
}
