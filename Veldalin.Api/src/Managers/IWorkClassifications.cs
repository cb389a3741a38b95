using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the WorkClassifications manager.
    /// </summary>
    public interface IWorkClassifications
    {
        /// <summary>
        /// Retrieves a work classification by identifier.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="workClassificationId">(required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<WorkClassification>> GetAsync(long companyId, long workClassificationId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a list of all work classifications in a company.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<WorkClassification>>> ListAsync(long companyId, CancellationToken cancellationToken = default);
    }
}
