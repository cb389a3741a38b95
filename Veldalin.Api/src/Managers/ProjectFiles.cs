/*
 * Creates, reads, updates and deletes project files through version 1.0 of the API. Each method
 * builds a VeldalinRequest on Config.VeldalinApiUri and attaches the project id as a parameter.
 * When the file already exists, its id goes in the path. The inherited ToResponseAsync then runs
 * the request with the caller's cancellation token. Create and update serialize their body through
 * the shared Converter, wrapped under a file key.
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
    public class ProjectFiles : BaseManager, IProjectFiles
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ProjectFiles" /> manager.
        /// </summary>
        /// <param name="config">Configuration containing resource locations and Veldalin environment details.</param>
        /// <param name="service">Veldalin HTTP service.</param>
        /// <param name="converter">The converter for responses.</param>
        /// <param name="auth">Auth repository.</param>
        public ProjectFiles(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <inheritdoc />
        public Task<IVeldalinResponse<File>> CreateAsync(
            long projectId,
            FileCreateBody file,
            CancellationToken cancellationToken = default)
        {
            // The anonymous object takes its property name from the parameter, so the JSON key is
            // file. Renaming the parameter also renames the key the server receives.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "files")
                .Method(RequestMethod.Post)
                .ProjectIdParam(projectId)
                .Payload(
                    Converter.Serialize(
                        new { file }));

            return ToResponseAsync<File>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse> DeleteAsync(
            long projectId,
            long fileId,
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"files/{fileId}")
                .Method(RequestMethod.Delete)
                .ProjectIdParam(projectId);

            // Uses the non-generic overload, matching the untyped IVeldalinResponse this method
            // returns.
            return ToResponseAsync(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<File>> ShowAsync(
            long projectId,
            long fileId,
            bool showLatestVersionOnly = false,
            CancellationToken cancellationToken = default)
        {
            // The flag is sent on every call, including when it is false. A call for file 42 with
            // the default goes to files/42 with show_latest_version_only carrying false.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"files/{fileId}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .Param("show_latest_version_only", showLatestVersionOnly);


            return ToResponseAsync<File>(
                request,
                cancellationToken);
        }

        /// <inheritdoc />
        public Task<IVeldalinResponse<File>> UpdateAsync(
            long projectId,
            long fileId,
            FileUpdateBody file,
            CancellationToken cancellationToken = default)
        {
            // Sends a PATCH to the same files/{id} path used by show and delete. The body has the
            // same file wrapper as CreateAsync.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"files/{fileId}")
                .Method(RequestMethod.Patch)
                .ProjectIdParam(projectId)
                .Payload(
                    Converter.Serialize(
                        new { file }));

            return ToResponseAsync<File>(
                request,
                cancellationToken);
        }
    }
}
