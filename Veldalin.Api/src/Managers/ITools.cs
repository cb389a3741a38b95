using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Tools manager.
    /// </summary>
    public interface ITools
    {
        /// <summary>
        /// Returns a list of all tools you have access to for a project. You must have read permissions on the project.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<List<Tool>>> GetToolsAsync(long projectId, CancellationToken cancellationToken = default);
    }
}
