using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the ProjectFiles manager.
    /// </summary>
    public interface IProjectFiles
    {
        /// <summary>
        /// Creates a file for the referenced project.
        /// </summary>
        /// <param name="projectId">Retrieves the project by its project Identifier. (required)</param>
        /// <param name="file"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<File>> CreateAsync(long projectId, FileCreateBody file, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation deletes files by file identifier.
        /// </summary>
        /// <param name="projectId">The unique Identifier for the project. (required)</param>
        /// <param name="fileId">Retrieves a file by its identifier. (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse> DeleteAsync(long projectId, long fileId, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation retrieves a file by project Identifier and file identifier.
        /// </summary>
        /// <param name="projectId">Retrieves a project by its project Identifier. (required)</param>
        /// <param name="fileId">Retrieves a file by its identifier. (required)</param>
        /// <param name="showLatestVersionOnly">If this is true, only the latest version of a file will be included in a
        /// response.</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<File>> ShowAsync(long projectId, long fileId, bool showLatestVersionOnly = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation updates files for the project by using the file identifier and project Identifier.
        /// </summary>
        /// <param name="projectId">Retrieves the project by its project Identifier. (required)</param>
        /// <param name="fileId">The unique identifier of a file. (required)</param>
        /// <param name="file"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<File>> UpdateAsync(long projectId, long fileId, FileUpdateBody file, CancellationToken cancellationToken = default);
    }
}
