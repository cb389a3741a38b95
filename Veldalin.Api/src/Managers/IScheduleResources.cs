using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the ScheduleResources manager.
    /// </summary>
    public interface IScheduleResources
    {
        /// <summary>
        /// Returns a list of project schedule resources.
        /// </summary>
        /// <param name="projectId">Retrieves a project schedule by project identifier. (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<ScheduleResource>>> ListScheduleResourcesAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Creates a schedule resource.
        /// </summary>
        /// <param name="projectId">Retrieves a project schedule by project identifier. (required)</param>
        /// <param name="scheduleResource"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<ScheduleResource>> CreateScheduleResourceAsync(long projectId, ScheduleResourceBody scheduleResource, CancellationToken cancellationToken = default);
    }
}
