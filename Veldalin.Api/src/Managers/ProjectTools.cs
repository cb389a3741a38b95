/*
 * Lists the tools for a project, and lists, adds and removes tool favorites, through version 1.0
 * of the API. Each method builds a VeldalinRequest and hands it to the inherited ToResponseAsync.
 * The list endpoints deserialize into IList results. Favorites live under a top-level
 * tool_favorites path, so the project is given as a parameter when listing or creating. It is not
 * given at all when deleting.
 */
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Extensions;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <inheritdoc />
    public class ProjectTools : BaseManager, IProjectTools
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ProjectTools" /> manager.
        /// </summary>
        /// <param name="config">Configuration containing resource locations and Veldalin environment details.</param>
        /// <param name="service">Veldalin HTTP service.</param>
        /// <param name="converter">The converter for responses.</param>
        /// <param name="auth">Auth repository.</param>
        public ProjectTools(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <inheritdoc />
        public Task<IVeldalinResponse<IList<ProjectTool>>> ListAsync(
            long projectId,
            CancellationToken cancellationToken = default)
        {
            // The project id appears twice: in the projects/{id}/tools path and again as a
            // parameter. For project 5 the path is projects/5/tools.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/tools")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId);

            return ToResponseAsync<IList<ProjectTool>>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<IList<ToolFavorite>>> ListFavoritesAsync(
            long projectId,
            CancellationToken cancellationToken = default)
        {
            // Favorites are read from the top-level path and are scoped to the project only
            // through the parameter.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "tool_favorites")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId);

            return ToResponseAsync<IList<ToolFavorite>>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<ToolFavoriteCreateResponse>> CreateFavoriteAsync(
            long projectId,
            ToolFavoriteCreateRequest toolFavorite,
            CancellationToken cancellationToken = default)
        {
            // The request object is serialized as given, with no wrapping key, unlike the file and
            // folder bodies in the other managers.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"tool_favorites")
                .Method(RequestMethod.Post)
                .ProjectIdParam(projectId)
                .Payload(Converter.Serialize(toolFavorite));

            return ToResponseAsync<ToolFavoriteCreateResponse>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse> DeleteFavoriteAsync(
            long toolFavoriteId,
            CancellationToken cancellationToken = default)
        {
            // Only the favorite's id is sent. No project id is attached, so the id alone selects
            // the favorite.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"tool_favorites/{toolFavoriteId}")
                .Method(RequestMethod.Delete);

            return ToResponseAsync(
                request,
                cancellationToken);
        }
    }
}
