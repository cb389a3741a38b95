using Veldalin.Api.Models.Erp;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Models;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Change orders are addressed under their parent commitment by either its long id or its
    /// string origin id. The overload is chosen by the argument's static type, so passing a string
    /// always uses the origin form. Update takes no change order id, so the body must identify the
    /// record. Sync sends the list for one commitment and returns a SyncResponse of
    /// CommitmentChangeOrder.
    /// </summary>
    public interface IErpCommitmentChangeOrders
    {
        /// <summary>
        /// Show a commitment change order.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentId">The Commitment Unique Identifier.</param>
        /// <param name="commitmentChangeOrderId">The Commitment Change Order unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CommitmentChangeOrder>> ShowAsync(
            long companyId,
            long commitmentId,
            long commitmentChangeOrderId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Show a commitment change order.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentOriginId">The commitment origin unique identifier.</param>
        /// <param name="commitmentChangeOrderId">The Commitment Change Order unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CommitmentChangeOrder>> ShowAsync(
            long companyId,
            string commitmentOriginId,
            long commitmentChangeOrderId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// List commitment change orders within a commitment.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentId">The commitment unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<CommitmentChangeOrder>>> ListAsync(
            long companyId,
            long commitmentId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// List commitment change orders within a commitment.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentOriginId">The commitment origin identifier. Unique integration identifier shared between Veldalin and the integration partner.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<CommitmentChangeOrder>>> ListAsync(
            long companyId,
            string commitmentOriginId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Create a commitment change order within a commitment.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentId">The commitment unique identifier.</param>
        /// <param name="commitmentChangeOrder">The commitment change order to create.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CommitmentChangeOrder>> CreateAsync(
            long companyId,
            long commitmentId,
            CommitmentChangeOrder commitmentChangeOrder,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Create a commitment change order within a commitment.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentOriginId">The commitment origin identifier. Unique integration identifier shared between Veldalin and the integration partner.</param>
        /// <param name="commitmentChangeOrder">The commitment change order to create.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CommitmentChangeOrder>> CreateAsync(
            long companyId,
            string commitmentOriginId,
            CommitmentChangeOrder commitmentChangeOrder,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Update a commitment change order within a commitment.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentId">The commitment unique identifier.</param>
        /// <param name="commitmentChangeOrder">The commitment change order body to update.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CommitmentChangeOrder>> UpdateAsync(
            long companyId,
            long commitmentId,
            CommitmentChangeOrder commitmentChangeOrder,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Update a commitment change order within a commitment.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentOriginId">The commitment origin identifier. Unique integration identifier shared between Veldalin and the integration partner.</param>
        /// <param name="commitmentChangeOrder">The commitment change order body to update.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CommitmentChangeOrder>> UpdateAsync(
            long companyId,
            string commitmentOriginId,
            CommitmentChangeOrder commitmentChangeOrder,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Sync commitment change orders within a commitment.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentId">The commitment unique identifier.</param>
        /// <param name="commitmentChangeOrders">The commitment change orders to sync.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<SyncResponse<CommitmentChangeOrder>>> SyncAsync(
            long companyId,
            long commitmentId,
            IList<CommitmentChangeOrder> commitmentChangeOrders,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Sync commitment change orders within a commitment.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentOriginId">The commitment origin identifier. Unique integration identifier shared between Veldalin and the integration partner.</param>
        /// <param name="commitmentChangeOrders">The commitment change orders to sync.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<SyncResponse<CommitmentChangeOrder>>> SyncAsync(
            long companyId,
            string commitmentOriginId,
            IList<CommitmentChangeOrder> commitmentChangeOrders,
            CancellationToken cancellationToken = default);
    }
}
