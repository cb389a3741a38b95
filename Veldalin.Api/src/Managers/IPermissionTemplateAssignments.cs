using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Permission Template Assignments manager.
    /// </summary>
    public interface IPermissionTemplateAssignments
    {
        /// <summary>
        /// This updates a users permission template assignment.
        /// </summary>
        /// <param name="projectId">Tools will be retrieved from this project. (required)</param>
        /// <param name="body"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<PermissionTemplateAssignment>> UpdateAsync(long projectId, PermissionTemplateAssignmentsBody body, CancellationToken cancellationToken = default);
    }
}
