using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the PunchListAssigneeOptions manager.
    /// </summary>
    public interface IPunchListAssigneeOptions
    {
        /// <summary>
        /// Returns a list of punch list assignee options.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<User>>> ListAsync(long projectId, CancellationToken cancellationToken = default);
    }
}
