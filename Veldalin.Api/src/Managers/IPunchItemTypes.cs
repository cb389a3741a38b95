using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the PunchItemTypes manager.
    /// </summary>
    public interface IPunchItemTypes
    {
        /// <summary>
        /// Returns a list of punch item types.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<PunchItemType>>> ListAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);
    }
}
