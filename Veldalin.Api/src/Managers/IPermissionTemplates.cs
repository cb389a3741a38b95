using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the PermissionTemplates manager.
    /// </summary>
    public interface IPermissionTemplates
    {
        /// <summary>
        /// Returns a list of all permission templates provisioned to a project.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<PermissionTemplate>>> ListForProjectAsync(long projectId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a list of all permission templates provisioned to a company.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        Task<IVeldalinResponse<IList<PermissionTemplate>>> ListForCompanyAsync(long companyId);

        ///<summary>
        /// Returns a list of all permission templates provisioned to a company.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="parameters">Conditional params available to use for api call</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<PermissionTemplate>>> ListForCompanyAsync(long companyId, PermissionTemplates.PermissionTemplatesParameters parameters, CancellationToken cancellationToken = default);
    }
}
