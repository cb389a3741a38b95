/*
 * Wraps the API's file version endpoints for a project. Each method builds a VeldalinRequest from
 * the configured API root, REST version 1.0 and a relative path, then chains on the HTTP method,
 * the project id and any body. It passes the request with the cancellation token to the inherited
 * ToResponseAsync, whose task yields a FileVersion response. The two methods share nothing beyond
 * the Config and Converter given to the base constructor.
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
    public class ProjectFileVersions : BaseManager, IProjectFileVersions
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ProjectFileVersions" /> manager.
        /// </summary>
        /// <param name="config">Configuration containing resource locations and Veldalin environment details.</param>
        /// <param name="service">Veldalin HTTP service.</param>
        /// <param name="converter">The converter for responses.</param>
        /// <param name="auth">Auth repository.</param>
        public ProjectFileVersions(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <inheritdoc />
        public Task<IVeldalinResponse<FileVersion>> CreateAsync(
            long projectId,
            long fileId,
            FileVersionCreateBody fileVersion,
            CancellationToken cancellationToken = default)
        {
            // The target file is named by the file_id parameter rather than in the path, and the
            // body is wrapped under a file_version key. A call with file 42 therefore sends
            // {"file_version": {...}} to file_versions with file_id set to 42.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "file_versions")
                .Method(RequestMethod.Post)
                .ProjectIdParam(projectId)
                .Param("file_id", fileId)
                .Payload(
                    Converter.Serialize(
                        new { file_version = fileVersion }));

            return ToResponseAsync<FileVersion>(
                request,
                cancellationToken);
        }

        /// <inheritdoc />
        public Task<IVeldalinResponse<FileVersion>> ShowAsync(
            long projectId,
            long fileVersionId,
            CancellationToken cancellationToken = default)
        {
            // Here the version id goes into the path, so id 7 gives file_versions/7, and only the
            // project id is added as a parameter.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"file_versions/{fileVersionId}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId);


            return ToResponseAsync<FileVersion>(
                request,
                cancellationToken);
        }
    }
}
