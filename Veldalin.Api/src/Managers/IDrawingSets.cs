using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Create and delete are keyed by project. Delete returns the untyped response, so no drawing
    /// set body comes back after removal.
    /// </summary>
    public interface IDrawingSets
    {
        /// <summary>
        /// List all drawing sets in a Project.
        /// </summary>
        /// <param name="projectId">The ID of the Project.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<DrawingSet>>> ListAsync(long projectId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Create a drawing set in a Project.
        /// </summary>
        /// <param name="projectId">The ID of the Project.</param>
        /// <param name="drawingSet">The drawing set.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<DrawingSet>> CreateAsync(long projectId, DrawingSet drawingSet, CancellationToken cancellationToken = default);

        /// <summary>
        /// Delete a drawing set in a Project.
        /// </summary>
        /// <param name="projectId">The ID of the Project.</param>
        /// <param name="drawingSetId">The ID of the drawing set.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse> DeleteAsync(long projectId, long drawingSetId, CancellationToken cancellationToken = default);
    }
}
