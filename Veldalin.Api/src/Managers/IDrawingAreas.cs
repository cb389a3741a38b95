using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Only listing is offered; drawing areas cannot be created or removed through this contract.
    /// </summary>
    public interface IDrawingAreas
    {
        /// <summary>
        /// List all drawing areas in a Project.
        /// </summary>
        /// <param name="projectId">The ID of the Project.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<DrawingArea>>> ListAsync(long projectId, CancellationToken cancellationToken = default);
    }
}
