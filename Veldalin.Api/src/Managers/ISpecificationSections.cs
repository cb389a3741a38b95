using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Specification Sections manager.
    /// </summary>
    public interface ISpecificationSections
    {
        /// <summary>
        /// This operation retrieves a list of sections found in all divisions based off the project ID. Users have an
        /// option to pass a page number and page size into the request to retrieve a specific amount of items in the
        /// response.
        /// </summary>
        /// <param name="projectId">Retrieves the project by the project identifier. (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<SpecificationSection>>> ListAsync(long projectId, int? pageNumber = null, int? pageSize = null, CancellationToken cancellationToken = default);
        
        /// <summary>
        /// This operation returns a list of sections with divisions based off the project identifier. It also returns
        /// divisions and all of the corresponding revisions based off the project identifier. Users have the option to
        /// pass in page number and page size parameters which allows them to limit the amount of items in the response.
        /// </summary>
        /// <param name="projectId">Retrieves the project by the project identifier. (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<SpecificationSectionDivision>>> ListWithDivisionsAsync(long projectId, int? pageNumber = null, int? pageSize = null, CancellationToken cancellationToken = default);
    }
}
