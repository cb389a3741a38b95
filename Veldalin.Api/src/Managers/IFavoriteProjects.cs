using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Create and delete are keyed by company and project ids, not by a favorite record id, so
    /// removing a favorite needs only the project id. Delete returns the untyped response.
    /// </summary>
    public interface IFavoriteProjects
    {
        /// <summary>
        /// List all favorite projects in a company.
        /// </summary>
        /// <param name="companyId">The ID of the Company where the project resides.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<FavoriteProject>>> ListAsync(long companyId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Create a favorite project in a company.
        /// </summary>
        /// <param name="companyId">The ID of the Company where the project resides.</param>
        /// <param name="projectId">The ID of the Project which you want to make a favorite.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<FavoriteProject>> CreateAsync(long companyId, long projectId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Delete a favorite project in a company.
        /// </summary>
        /// <param name="companyId">The ID of the Company where the project resides.</param>
        /// <param name="projectId">The ID of the Project which you want to remove as a favorite.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse> DeleteAsync(long companyId, long projectId, CancellationToken cancellationToken = default);
    }
}
