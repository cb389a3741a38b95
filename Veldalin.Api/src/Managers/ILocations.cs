using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// ListAsync gives pageNumber and pageSize no defaults, so both must be passed, null included.
    /// CreateAsync takes its details, including any parent placement, from LocationCreateBody.
    /// </summary>
    public interface ILocations
    {
        /// <summary>
        /// Returns a array of Locations in a Location Tree.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">sets the current page</param>
        /// <param name="pageSize">sets the page size</param>
       Task<IVeldalinResponse<IList<Location>>> ListAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// Creates locations in your project's location tree. Providing a parent_id allows you to set the location's place in the hierarchy.
        /// </summary>
        Task<IVeldalinResponse<Location>> CreateAsync(long projectId, LocationCreateBody body, CancellationToken cancellationToken = default);
    }
}
