using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the ProjectConfigurations manager.
    /// </summary>
    public interface IProjectConfigurations
    {
        /// <summary>
        /// Returns project configuration
        /// **There can only be 1 project configuration per project_id
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<ProjectConfiguration>> GetAsync(long projectId, CancellationToken cancellationToken = default);
    }
}
