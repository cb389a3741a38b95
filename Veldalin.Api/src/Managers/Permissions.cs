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

namespace Veldalin.Api.Managers
{
    public class Permissions : BaseManager, IPermissions
    {
        public Permissions(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <summary>
        /// List the permissions in a specified project for the authenticated user.
        /// </summary>
        /// <param name="projectId"></param>
        public Task<IVeldalinResponse<PermissionManifest>> GetProjectPermissionsAsync(long projectId)
        {
            return GetProjectPermissionsAsync(projectId, new PermissionsParameters());
        }

        /// <summary>
        /// List the permissions in a specified project for the authenticated user.
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="parameters"></param>
        /// <param name="cancellationToken"></param>
        public Task<IVeldalinResponse<PermissionManifest>> GetProjectPermissionsAsync(long projectId, PermissionsParameters parameters, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"settings/permissions")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId);

            // Null parameters or a null filter means the parameter is omitted entirely; false is
            // still sent explicitly.
            if (parameters?.FilterCorrespondenceTypes != null)
            {
                request = request.Param("filter_correspondence_types", parameters.FilterCorrespondenceTypes.Value);
            }

            return ToResponseAsync<PermissionManifest>(request, cancellationToken);
        }

        /// <summary>
        /// List the permissions a specified company for the authenticated user.
        /// </summary>
        /// <param name="companyId"></param>
        public Task<IVeldalinResponse<PermissionManifest>> GetCompanyPermissionsAsync(long companyId)
        {
            return GetCompanyPermissionsAsync(companyId, new PermissionsParameters());
        }

        /// <summary>
        /// List the permissions a specified company for the authenticated user.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="parameters"></param>
        /// <param name="cancellationToken"></param>
        public Task<IVeldalinResponse<PermissionManifest>> GetCompanyPermissionsAsync(long companyId, PermissionsParameters parameters, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"settings/permissions")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId);

            // Same rule as the project variant: the filter is sent only when it has a value,
            // including false.
            if (parameters?.FilterCorrespondenceTypes != null)
            {
                request = request.Param("filter_correspondence_types", parameters.FilterCorrespondenceTypes.Value);
            }

            return ToResponseAsync<PermissionManifest>(request, cancellationToken);
        }
    }

    /// <summary>
    /// Optional settings for permission requests; leaving FilterCorrespondenceTypes null omits the
    /// filter.
    /// </summary>
    public class PermissionsParameters
    {
        public bool? FilterCorrespondenceTypes { get; set; }
    }
}
