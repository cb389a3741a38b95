/*
 * Declares album calls scoped to one project: create, delete, list, rename and show, each
 * returning its reply in IVeldalinResponse.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the <see cref="Albums" /> manager.
    /// </summary>
    public interface IAlbums
    {
        Task<IVeldalinResponse<Album>> CreateAsync(long projectId, Album album, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse> DeleteAsync(long projectId, long albumId, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse<IList<Album>>> ListAsync(long projectId, CancellationToken cancellationToken = default);

        /// <summary>
        /// No separate album ID is taken, so the album is identified only through the Album passed
        /// in.
        /// </summary>
        Task<IVeldalinResponse<Album>> RenameAsync(long projectId, Album album, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse<Album>> ShowAsync(long projectId, long albumId, CancellationToken cancellationToken = default);
    }
}
