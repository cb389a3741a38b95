using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the ProjectFileVersions manager.
    /// </summary>
    public interface IProjectFileVersions
    {
        /// <summary>
        /// Creates a File version for the referenced project id and file id.
        /// </summary>
        /// <param name="projectId">Retrieves a project by its Identifier. (required)</param>
        /// <param name="fileId">Retrieves a file by its identifier. (required)</param>
        /// <param name="fileVersion"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<FileVersion>> CreateAsync(long projectId, long fileId, FileVersionCreateBody fileVersion, CancellationToken cancellationToken = default);

        /// <summary>
        /// Retrieves a File version by the referenced project Id and file version Id.
        /// </summary>
        /// <param name="projectId">(required)</param>
        /// <param name="fileVersionId">(required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<FileVersion>> ShowAsync(long projectId, long fileVersionId, CancellationToken cancellationToken = default);
    }
}
