/*
 * Declares one asynchronous call that takes a project identifier and returns the response wrapper
 * around a ScheduleFolder.
 */
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the ScheduleIntegrations manager.
    /// </summary>
    public interface IScheduleIntegrations
    {
        /// <summary>
        /// The cancellation token defaults, so callers may pass only the project identifier.
        /// </summary>
        Task<IVeldalinResponse<ScheduleFolder>> CreateSchedulesFoldersAsync(long projectId, CancellationToken cancellationToken = default);
    }
}
