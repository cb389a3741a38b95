using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the SpecificationDivisions manager.
    /// </summary>
    public interface ISpecificationDivisions
    {
        /// <summary>
        /// Returns a list of all specification divisions in a project.
        /// </summary>
        /// <param name="projectId">Retrieves a project by its identifier. (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<SpecificationDivision>>> ListAsync(long projectId, CancellationToken cancellationToken = default);
    }
}
