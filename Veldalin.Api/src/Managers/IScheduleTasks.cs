using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the ScheduleTasks manager.
    /// </summary>
    public interface IScheduleTasks
    {
        /// <summary>
        /// Returns a list of project schedule tasks.
        /// </summary>
        /// <param name="projectId">Retrieves a project schedule by project identifier. (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<ScheduleTask>>> ListScheduleTasksAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// Creates a schedule task, uses a verb of "post" when calling the API.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="scheduleTask"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<ScheduleTask>> CreateScheduleTaskAsync(long projectId, ScheduleTaskBody scheduleTask, CancellationToken cancellationToken = default);

        /// <summary>
        /// Modifies a schedule task, uses a verb of "put" when calling the API.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="scheduleTaskId"> (required)</param>
        /// <param name="scheduleTask"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<ScheduleTask>> UpdateProjectScheduleTaskAsync(long projectId, long scheduleTaskId, ScheduleTaskBody scheduleTask, CancellationToken cancellationToken = default);

        /// <summary>
        /// Syncs a list of schedule tasks for a given project.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="scheduleTasks"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<ScheduleTaskSyncResponse>> SyncProjectScheduleTaskAsync(long projectId, IList<ScheduleTaskSyncBody> scheduleTasks, CancellationToken cancellationToken = default);
    }
}
