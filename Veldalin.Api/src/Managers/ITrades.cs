using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Trades manager.
    /// </summary>
    public interface ITrades
    {
        /// <summary>
        /// Returns a list of trades.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="showAll">showAll=true returns inactive trades, empty or null returns just active ones</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<Trade>>> ListAsync(long companyId, bool showAll, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation is to be used by external integrations to create a company record on behalf of a user.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="body"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Trade>> CreateAsync(long companyId, TradeCreateBody body, CancellationToken cancellationToken = default);
    }
}
