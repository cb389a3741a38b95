/*
 * Declares company-scoped upload calls in two forms, plain uploads and segmented ones. Each form
 * is created from a body and then shown or updated by its string uuid.
 */
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the <see cref="CompanyUploads" /> manager.
    /// </summary>
    public interface ICompanyUploads
    {
        Task<IVeldalinResponse<SegmentedUpload>> CreateSegmentedUploadAsync(long companyId, SegmentedUploadCreateBody body, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse<Upload>> CreateUploadAsync(long companyId, UploadCreateBody body, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse<SegmentedUpload>> ShowSegmentedUploadAsync(long companyId, string uuid, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse<Upload>> ShowUploadAsync(long companyId, string uuid, CancellationToken cancellationToken = default);

        /// <summary>
        /// The segmented update carries a SegmentedUploadUpdateBody for the upload named by uuid.
        /// </summary>
        Task<IVeldalinResponse<SegmentedUpload>> UpdateSegmentedUploadAsync(long companyId, string uuid, SegmentedUploadUpdateBody body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Unlike the segmented update, this one sends no body, only the company ID and the uuid.
        /// </summary>
        Task<IVeldalinResponse<Upload>> UpdateUploadAsync(long companyId, string uuid, CancellationToken cancellationToken = default);
    }
}
