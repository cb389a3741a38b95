/*
 * Creates, reads and updates uploads for a project against version 1.1 of the API; the other
 * managers here call 1.0. Plain and segmented uploads share the projects/{projectId}/uploads path,
 * and an existing upload is addressed by its uuid string. The paired methods differ only in the
 * body they serialize and the model the response is read into. Each builds a VeldalinRequest and
 * passes it to the inherited ToResponseAsync. The project id travels in the path, so no project id
 * parameter is added.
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
    public class ProjectUploads : BaseManager, IProjectUploads
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ProjectUploads" /> manager.
        /// </summary>
        /// <param name="config">Configuration containing resource locations and Veldalin environment details.</param>
        /// <param name="service">Veldalin HTTP service.</param>
        /// <param name="converter">The converter for responses.</param>
        /// <param name="auth">Auth repository.</param>
        public ProjectUploads(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<SegmentedUpload>> CreateSegmentedUploadAsync(
            long projectId,
            SegmentedUploadCreateBody body,
            CancellationToken cancellationToken = default)
        {
            // Sends a POST with the segmented body and reads the response as a SegmentedUpload.
            // Project 5 posts to projects/5/uploads, the same URL CreateUploadAsync uses.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_1, $"projects/{projectId}/uploads")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(body));

            return ToResponseAsync<SegmentedUpload>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<Upload>> CreateUploadAsync(
            long projectId,
            UploadCreateBody body,
            CancellationToken cancellationToken = default)
        {
            // Uses the same URL and method as the segmented create; only the body type and the
            // Upload response type differ.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_1, $"projects/{projectId}/uploads")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(body));

            return ToResponseAsync<Upload>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<SegmentedUpload>> ShowSegmentedUploadAsync(
            long projectId,
            string uuid,
            CancellationToken cancellationToken = default)
        {
            // The uuid string is the last path segment. This method and ShowUploadAsync issue
            // identical GETs and differ only in the model the response is deserialized into.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_1, $"projects/{projectId}/uploads/{uuid}")
                .Method(RequestMethod.Get);

            return ToResponseAsync<SegmentedUpload>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<Upload>> ShowUploadAsync(
            long projectId,
            string uuid,
            CancellationToken cancellationToken = default)
        {
            // Sends the same GET as ShowSegmentedUploadAsync and reads the result as an Upload.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_1, $"projects/{projectId}/uploads/{uuid}")
                .Method(RequestMethod.Get);

            return ToResponseAsync<Upload>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<SegmentedUpload>> UpdateSegmentedUploadAsync(
            long projectId,
            string uuid,
            SegmentedUploadUpdateBody body,
            CancellationToken cancellationToken = default)
        {
            // Sends a PATCH on the uuid path carrying the serialized update body and reads the
            // result back as a SegmentedUpload.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_1, $"projects/{projectId}/uploads/{uuid}")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(body));

            return ToResponseAsync<SegmentedUpload>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<Upload>> UpdateUploadAsync(
            long projectId,
            string uuid,
            CancellationToken cancellationToken = default)
        {
            // This PATCH carries no payload. The uuid in the path and the project id are its only
            // inputs.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_1, $"projects/{projectId}/uploads/{uuid}")
                .Method(RequestMethod.Patch);

            return ToResponseAsync<Upload>(
                request,
                cancellationToken);
        }
    }
}
