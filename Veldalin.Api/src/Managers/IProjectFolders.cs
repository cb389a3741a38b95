using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the ProjectFolders manager.
    /// </summary>
    public interface IProjectFolders
    {
        /// <summary>
        /// This operation retrieves a folder by the project identifier.
        /// </summary>
        /// <param name="projectId">Retrieves root folder by project identifier. (required)</param>
        /// <param name="excludeFolders">Allows user to exclude folders from the response.</param>
        /// <param name="excludeFiles">Allows user to exclude files from the response.</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Folder>> ShowRootFolderAsync(long projectId, bool excludeFolders = false, bool excludeFiles = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation retrieves a folder by the folder identifier and project Identifier.
        /// </summary>
        /// <param name="projectId">Retrieves a folder by specific folder (required)</param>
        /// <param name="folderId">(required)</param>
        /// <param name="excludeFolders">Allows user to exclude folders from the response.</param>
        /// <param name="excludeFiles">Allows user to exclude files from the response.</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Folder>> ShowAsync(long projectId, long folderId, bool excludeFolders = false, bool excludeFiles = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// Creates a folder for the referenced project. You must have a parent_id in the body of the request.
        /// </summary>
        /// <param name="projectId">Retrieves a project by its identifier. (required)</param>
        /// <param name="folder"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Folder>> CreateAsync(long projectId, Folder folder, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation updates a folder for the project by using the project Identifier and folder identifier.
        /// </summary>
        /// <param name="projectId">(required)</param>
        /// <param name="folder"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Folder>> UpdateAsync(long projectId, Folder folder, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation deletes folders by folder identifier.
        /// </summary>
        /// <param name="projectId">The unique identifier for the project. (required)</param>
        /// <param name="folderId">The unique identifier of a folder. (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse> DeleteAsync(long projectId, long folderId, CancellationToken cancellationToken = default);
    }
}
