using Veldalin.Api.Models.Segments;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Segments manager.
    /// </summary>
    public interface ISegments
    {
        /// <summary>
        /// Returns a filtered list of Segments that are found to belong to a company.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<Segment>>> ListCompanySegmentsAsync(long companyId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a filtered list of Segments that are found to belong to a project.
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<Segment>>> ListProjectSegmentsAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

    }
}
