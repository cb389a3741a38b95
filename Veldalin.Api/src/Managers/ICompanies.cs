/*
 * Declares two calls: listing companies, with optional paging, and listing one company's submittal
 * statuses.
 */
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the <see cref="Companies" /> manager.
    /// </summary>
    public interface ICompanies
    {
        Task<IVeldalinResponse<IList<Company>>> ListAsync(int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a Task like the other calls, though its name lacks the Async suffix.
        /// </summary>
        Task<IVeldalinResponse<IList<SubmittalStatus>>> ListSubmittalStatuses(long companyId, CancellationToken cancellationToken = default);
    }
}
