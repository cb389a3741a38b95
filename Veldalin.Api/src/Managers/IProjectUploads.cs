using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the ProjectUploads manager.
    /// </summary>
    public interface IProjectUploads
    {
        /// <summary>
        /// Create an upload to prepare for adding files to a project.
        /// </summary>
        /// <param name="projectId">(required)</param>
        /// <param name="body"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<SegmentedUpload>> CreateSegmentedUploadAsync(long projectId, SegmentedUploadCreateBody body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Create an upload to prepare for adding files to a project.
        /// </summary>
        /// <param name="projectId">(required)</param>
        /// <param name="body"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Upload>> CreateUploadAsync(long projectId, UploadCreateBody body, CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Retrieves upload information by the upload Id.
        /// </summary>
        /// <param name="projectId">(required)</param>
        /// <param name="uuid">(required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<SegmentedUpload>> ShowSegmentedUploadAsync(long projectId, string uuid, CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Retrieves upload information by the upload Id.
        /// </summary>
        /// <param name="projectId">(required)</param>
        /// <param name="uuid">(required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Upload>> ShowUploadAsync(long projectId, string uuid, CancellationToken cancellationToken = default);
        
        /// <summary>
        /// This endpoint has been created to finalize an upload. This request should happen once all parts of the
        /// segmented upload have been uploaded.
        /// </summary>
        /// <param name="projectId">(required)</param>
        /// <param name="uuid">(required)</param>
        /// <param name="body"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<SegmentedUpload>> UpdateSegmentedUploadAsync(long projectId, string uuid, SegmentedUploadUpdateBody body, CancellationToken cancellationToken = default);

        /// <summary>
        /// This endpoint has been created to finalize an upload. This request should happen once all parts of the
        /// upload have been uploaded successfully to the S3 location that was returned in the part other information
        /// </summary>
        /// <param name="projectId">(required)</param>
        /// <param name="uuid">(required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Upload>> UpdateUploadAsync(long projectId, string uuid, CancellationToken cancellationToken = default);
    }
}
