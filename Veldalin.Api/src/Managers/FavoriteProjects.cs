/*
 * Lists, adds and removes a company's favorite projects through the v1.0 favorite_projects
 * endpoint. Each method builds a VeldalinRequest against the configured API root, sets the HTTP
 * verb and the company id parameter, and passes it to the inherited ToResponseAsync along with the
 * result type it expects. The methods keep no state of their own beyond what the base constructor
 * receives.
 */
using System.Threading;
using System.Collections.Generic;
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
    public class FavoriteProjects : BaseManager, IFavoriteProjects
    {
        public FavoriteProjects(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        public Task<IVeldalinResponse<IList<FavoriteProject>>> ListAsync(long companyId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "favorite_projects")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId);

            return ToResponseAsync<IList<FavoriteProject>>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<FavoriteProject>> CreateAsync(long companyId, long projectId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "favorite_projects")
                .Method(RequestMethod.Post)
                .CompanyIdParam(companyId)
                .Param("favorite_project[project_id]", (long?)projectId);

            return ToResponseAsync<FavoriteProject>(request, cancellationToken);
        }

        public Task<IVeldalinResponse> DeleteAsync(long companyId, long projectId, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Delete targets the collection path rather than favorite_projects/{id}, so the
            // favorite to remove is identified only by the company id and project_id parameters.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "favorite_projects")
                .Method(RequestMethod.Delete)
                .CompanyIdParam(companyId)
                .Param("favorite_project[project_id]", (long?)projectId);

            // The non-generic ToResponseAsync is used here, so the caller gets an
            // IVeldalinResponse that has no typed body.
            return ToResponseAsync(request, cancellationToken);
        }
    }
}
