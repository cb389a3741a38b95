using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Photos manager.
    /// </summary>
    public interface IPhotos
    {
        /// <summary>
        /// This operation returns a list of photos in an album based on the album identifier and the project identifier.
        /// </summary>
        /// <param name="projectId">. (required)</param>
        /// <param name="albumId">The unique identifier for an album. (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <returns></returns>
        Task<IVeldalinResponse<IList<Photo>>> ListAsync(long projectId, long albumId, int? pageNumber = null, int? pageSize = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation retrieves a photo based on the photo identifier, the album identifier, and the project identifier.
        /// </summary>
        /// <param name="projectId">Retrieves the project by the project Identifier. (required)</param>
        /// <param name="albumId">The unique identifier for an album. (required)</param>
        /// <param name="photoId">The unique identifier for a photo. (required)</param>
        /// <returns></returns>
        Task<IVeldalinResponse<Photo>> ShowAsync(long projectId, long albumId, long photoId, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation deletes a photo based on the photo identifier, the album identifier and the project identifier.
        /// </summary>
        /// <param name="projectId">Retrieves the project by the project identifier. (required)</param>
        /// <param name="albumId">The unique identifier for an album. (required)</param>
        /// <param name="photoId">The unique identifier for a photo. (required)</param>
        /// <returns></returns>
        Task<IVeldalinResponse> DeleteAsync(long projectId, long albumId, long photoId, CancellationToken cancellationToken = default);
    }
}
