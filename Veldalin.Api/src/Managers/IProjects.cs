using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Projects manager.
    /// </summary>
    public interface IProjects
    {
        /// <summary>
        /// Returns a project by id. You must have  read permissions on the project's Project Setup tool.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="projectId"> (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Project>> GetAsync(long companyId, long projectId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a list of all projects you have access to for a company.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<Project>>> ListAsync(long companyId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// Creates a new project. You must have create permission on the Company Home -> Admin -> Projects tool.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="project"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Project>> CreateAsync(long companyId, Project project, CancellationToken cancellationToken = default);

        /// <summary>
        /// Modifies a project. You must have update permission on the Company Home -> Admin -> Projects tool.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="project"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Project>> UpdateAsync(long companyId, Project project, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes a list of projects syncs all projects in the system with the projects sent through the API. You must
        /// have ALL permissions in Manage Projects to us this endpoint. Projects not sent through will be deleted, existing
        /// projects will be updated, new ones will be created.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="projects"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse> SyncAsync(long companyId, IList<Project> projects, CancellationToken cancellationToken = default);
    }
}
