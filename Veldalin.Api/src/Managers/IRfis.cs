using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the RFIs manager.
    /// </summary>
    public interface IRfis
    {
        /// <summary>
        /// Returns a list of RFIs.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<Rfi>>> ListAsync(long projectId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Create Rfi.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="rfi"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Rfi>> CreateAsync(long projectId, Rfi rfi, CancellationToken cancellationToken = default);
    }
}
