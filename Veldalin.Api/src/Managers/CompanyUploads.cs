/*
 * Creates, reads and updates company uploads through version 1.1 of the Veldalin API, in two
 * shapes: a plain Upload and a SegmentedUpload. Each pair of methods shares one path and HTTP
 * method. The pair differs only in the body it serializes and the model the response is read into,
 * so the caller picks the shape by choosing the method. Create posts to
 * companies/{companyId}/uploads; show and update address one upload by its uuid under that path.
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
    public class CompanyUploads : BaseManager, ICompanyUploads
    {
        public CompanyUploads(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth) : base(config, service, converter, auth) { }

        /// <summary>
        /// Same POST and path as CreateUploadAsync; the SegmentedUploadCreateBody payload and the
        /// SegmentedUpload result type are what set it apart.
        /// </summary>
        public Task<IVeldalinResponse<SegmentedUpload>> CreateSegmentedUploadAsync(long companyId, SegmentedUploadCreateBody body, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_1, $"companies/{companyId}/uploads")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(body));
            return ToResponseAsync<SegmentedUpload>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<Upload>> CreateUploadAsync(long companyId, UploadCreateBody body, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_1, $"companies/{companyId}/uploads")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(body));
            return ToResponseAsync<Upload>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<SegmentedUpload>> ShowSegmentedUploadAsync(long companyId, string uuid, CancellationToken cancellationToken = default)
        {
            // The uuid is inserted into the path as given, so companyId 7 and uuid abc give
            // companies/7/uploads/abc.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_1, $"companies/{companyId}/uploads/{uuid}")
                .Method(RequestMethod.Get);
            return ToResponseAsync<SegmentedUpload>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<Upload>> ShowUploadAsync(long companyId, string uuid, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_1, $"companies/{companyId}/uploads/{uuid}")
                .Method(RequestMethod.Get);
            return ToResponseAsync<Upload>(request, cancellationToken);
        }

        /// <summary>
        /// PATCH with a serialized SegmentedUploadUpdateBody; the response is read in the segmented
        /// shape, matching ShowSegmentedUploadAsync.
        /// </summary>
        public Task<IVeldalinResponse<SegmentedUpload>> UpdateSegmentedUploadAsync(long companyId, string uuid, SegmentedUploadUpdateBody body, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_1, $"companies/{companyId}/uploads/{uuid}")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(body));
            return ToResponseAsync<SegmentedUpload>(request, cancellationToken);
        }

        /// <summary>
        /// Unlike UpdateSegmentedUploadAsync, this sends a PATCH with no payload attached, only the
        /// uuid in the path.
        /// </summary>
        public Task<IVeldalinResponse<Upload>> UpdateUploadAsync(long companyId, string uuid, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_1, $"companies/{companyId}/uploads/{uuid}")
                .Method(RequestMethod.Patch);
            return ToResponseAsync<Upload>(request, cancellationToken);
        }
    }
}
