using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the ProjectTools manager.
    /// </summary>
    public interface IProjectTools
    {
        /// <summary>
        /// Returns a list of tools installed on the project.
        /// </summary>
        /// <param name="projectId">(required)</param>
        /// <param name="cancellationToken"></param>
        /// <returns>A list of tools installed on the project.</returns>
        Task<IVeldalinResponse<IList<ProjectTool>>> ListAsync(long projectId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns project tool favorites.
        /// </summary>
        /// <param name="projectId">(required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<ToolFavorite>>> ListFavoritesAsync(long projectId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Creates a project tool favorite.
        /// </summary>
        /// <remarks>
        /// To discover current favorites, please use <see cref="IProjectTools.ListFavoritesAsync"/> method.
        /// First tool favorites record which is added to the project has the position 0.
        /// If added later, the previous favorites are automatically indexed, e.g. the tool added
        /// later as a favorite will get the position 0 and the previous ones will migrate to 1,
        /// </remarks>
        /// <param name="projectId">(required)</param>
        /// <param name="toolFavorite"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<ToolFavoriteCreateResponse>> CreateFavoriteAsync(long projectId, ToolFavoriteCreateRequest toolFavorite, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes a project tool favorite.
        /// </summary>
        /// <param name="toolFavoriteId">(required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse> DeleteFavoriteAsync(long toolFavoriteId,  CancellationToken cancellationToken = default);
    }
}
