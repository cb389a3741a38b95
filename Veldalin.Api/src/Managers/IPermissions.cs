using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Permissions manager.
    /// </summary>
    public interface IPermissions
    {
        /// <summary>
        /// Returns the permissions for the current user. The permission levels are readonly, standard, and admin. There
        /// is also an additional level that applies only to electronic signature tools and that is manager. If
        /// standard access is insufficient for creation related actions a Could Not Update error will be thrown.
        /// </summary>
        /// <param name="projectId">Tools will be retrieved from this project. (required)</param>
        Task<IVeldalinResponse<PermissionManifest>> GetProjectPermissionsAsync(long projectId);

        /// <summary>
        /// Returns the permissions for the current user. The permission levels are readonly, standard, and admin. There
        /// is also an additional level that applies only to electronic signature tools and that is manager. If
        /// standard access is insufficient for creation related actions a Could Not Update error will be thrown.
        /// </summary>
        /// <param name="projectId">Tools will be retrieved from this project. (required)</param>
        /// <param name="parameters">configurable parameters </param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<PermissionManifest>> GetProjectPermissionsAsync(long projectId, PermissionsParameters parameters, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns the permissions for the current user. The permission levels are readonly, standard, and admin. There
        /// is also an additional level that applies only to electronic signature tools and that is manager. If
        /// standard access is insufficient for creation related actions a Could Not Update error will be thrown.
        /// </summary>
        /// <param name="companyId">Tools will be retrieved from this company. (required)</param>
        Task<IVeldalinResponse<PermissionManifest>> GetCompanyPermissionsAsync(long companyId);

        /// <summary>
        /// Returns the permissions for the current user. The permission levels are readonly, standard, and admin. There
        /// is also an additional level that applies only to electronic signature tools and that is manager. If
        /// standard access is insufficient for creation related actions a Could Not Update error will be thrown.
        /// </summary>
        /// <param name="companyId">Tools will be retrieved from this company. (required)</param>
        /// <param name="parameters">configurable parameters </param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<PermissionManifest>> GetCompanyPermissionsAsync(long companyId, PermissionsParameters parameters, CancellationToken cancellationToken = default);
    }
}
