using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Specification Section Revisions manager.
    /// </summary>
    public interface ISpecificationSectionRevisions
    {
        /// <summary>
        /// This operation retrieves a list of specification sections and all of their corresponding revisions based
        /// off the project. Users have the option to pass page number and page size parameters.
        /// </summary>
        /// <param name="projectId">Retrieves the project by the project Identifier. (required)</param>
        /// <param name="divisionId">Retrieves the division by division identifier. (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        Task<IVeldalinResponse<IList<SpecificationRevision>>> ListAsync(long projectId, long divisionId, int? pageNumber = null, int? pageSize = null, CancellationToken cancellationToken = default);
    }
}
