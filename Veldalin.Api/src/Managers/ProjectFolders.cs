/*
 * Manages a project's folders through version 1.0 of the API: reading the root folder or a folder
 * by id, and creating, updating and deleting folders. Each method assembles a VeldalinRequest with
 * the project id as a parameter and passes it to the inherited ToResponseAsync. Create and update
 * share one mapping from the Folder model to a snake_case anonymous body, so only four of the
 * model's properties reach the server. Update takes the target id from the model itself.
 */
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Extensions;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;

using System.Threading;
using System.Threading.Tasks;


namespace Veldalin.Api.Managers
{
    /// <inheritdoc />
    public class ProjectFolders : BaseManager, IProjectFolders
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ProjectFolders" /> manager.
        /// </summary>
        /// <param name="config">Configuration containing resource locations and Veldalin environment details.</param>
        /// <param name="service">Veldalin HTTP service.</param>
        /// <param name="converter">The converter for responses.</param>
        /// <param name="auth">Auth repository.</param>
        public ProjectFolders(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<Folder>> ShowRootFolderAsync(
            long projectId,
            bool excludeFolders = false,
            bool excludeFiles = false,
            CancellationToken cancellationToken = default)
        {
            // The root folder is read from the bare folders path with no id. Both exclude flags
            // are always sent, even at their false defaults.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "folders")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .Param("exclude_folders", excludeFolders)
                .Param("exclude_files", excludeFiles);

            return ToResponseAsync<Folder>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<Folder>> ShowAsync(
            long projectId,
            long folderId,
            bool excludeFolders = false,
            bool excludeFiles = false,
            CancellationToken cancellationToken = default)
        {
            // Sends the same query as the root read, but the folder id selects the path, for
            // example folders/12.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"folders/{folderId}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .Param("exclude_folders", excludeFolders)
                .Param("exclude_files", excludeFiles);

            return ToResponseAsync<Folder>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<Folder>> CreateAsync(
            long projectId,
            Folder folder,
            CancellationToken cancellationToken = default)
        {
            // Only these four fields are copied into the body, each under a snake_case name.
            // Folder.Id and every other model property are left out of the create request.
            var createFolder = new
            {
                parent_id = folder.ParentId,
                name = folder.Name,
                is_tracked = folder.IsTracked,
                is_private = folder.IsPrivate
            };

            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "folders")
                .Method(RequestMethod.Post)
                .ProjectIdParam(projectId)
                .Payload(Converter.Serialize(new { folder = createFolder }));

            return ToResponseAsync<Folder>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<Folder>> UpdateAsync(
            long projectId,
            Folder folder,
            CancellationToken cancellationToken = default)
        {
            // Builds the same four-field body as CreateAsync. The folder being changed is named by
            // folder.Id in the path below, not by anything in the body.
            var createFolder = new
            {
                parent_id = folder.ParentId,
                name = folder.Name,
                is_tracked = folder.IsTracked,
                is_private = folder.IsPrivate
            };

            // folder.Id must hold the existing folder's id, because it is the only place the
            // target appears. A folder with Id 12 patches folders/12.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"folders/{folder.Id}")
                .Method(RequestMethod.Patch)
                .ProjectIdParam(projectId)
                .Payload(Converter.Serialize(new { folder = createFolder }));

            return ToResponseAsync<Folder>(
                request,
                cancellationToken);
        }

        /// <inheritdoc />
        public Task<IVeldalinResponse> DeleteAsync(
            long projectId,
            long folderId,
            CancellationToken cancellationToken = default)
        {
            // Deletion names the folder only by its id in the path and sends no body. The untyped
            // response carries no Folder.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"folders/{folderId}")
                .Method(RequestMethod.Delete)
                .ProjectIdParam(projectId);


            return ToResponseAsync(
                request,
                cancellationToken);
        }
    }
}
