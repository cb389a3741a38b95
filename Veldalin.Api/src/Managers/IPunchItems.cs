using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the PunchItems manager.
    /// </summary>
    public interface IPunchItems
    {
        /// <summary>
        /// Returns a list of punch items.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<PunchItem>>> ListAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a list of punch user picker options.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<PunchUserPickerOptions>>> ListPickerOptionsAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// Create a punch item with the data format accepted by the import service.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="punchItem"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<PunchItem>> CreateFromImportAsync(long projectId, PunchItemCreateBody punchItem, CancellationToken cancellationToken = default);

        /// <summary>
        /// Creates a comment for a punch item.
        /// </summary>
        /// <param name="projectId">Project identifier (required)</param>
        /// <param name="punchItemId">Punch item identifier (required)</param>
        /// <param name="body">PunchItemCommentCreateBody item to process (required)</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IVeldalinResponse<PunchItemComment>> CreatePunchItemCommentAsync(long projectId, long punchItemId, PunchItemCommentCreateBody body, CancellationToken cancellationToken = default);
    }
}
