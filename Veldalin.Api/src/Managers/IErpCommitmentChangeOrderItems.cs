using Veldalin.Api.Models.Erp;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Models;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Every member is scoped by company. The change order overloads differ only by a long id or a
    /// string origin id, so a numeric id held in a string binds to the origin overload. Show and
    /// the first ListAsync take no change order at all; Update needs the item id as well as its
    /// parent. Sync sends a whole list and returns a SyncResponse of items rather than a single
    /// item.
    /// </summary>
    public interface IErpCommitmentChangeOrderItems
    {
        /// <summary>
        /// Show a commitment change order item.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentChangeOrderItemId">The commitment change order item unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CommitmentChangeOrderItem>> ShowAsync(
            long companyId,
            long commitmentChangeOrderItemId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// List commitment change order items.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<CommitmentChangeOrderItem>>> ListAsync(
            long companyId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// List commitment change order items within a commitment change order.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentChangeOrderId">The commitment change order unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<CommitmentChangeOrderItem>>> ListAsync(
            long companyId,
            long commitmentChangeOrderId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// List commitment change order items within a commitment change order.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentChangeOrderOriginId">The commitment change order origin identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<CommitmentChangeOrderItem>>> ListAsync(
            long companyId,
            string commitmentChangeOrderOriginId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Create a commitment change order item within a commitment change order.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentChangeOrderId">The commitment change order unique identifier.</param>
        /// <param name="commitmentChangeOrderItem">The commitment change order item to create.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CommitmentChangeOrderItem>> CreateAsync(
            long companyId,
            long commitmentChangeOrderId,
            CommitmentChangeOrderItem commitmentChangeOrderItem,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Create a commitment change order item within a commitment change order.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentChangeOrderOriginId">The commitment change order origin identifier.</param>
        /// <param name="commitmentChangeOrderItem">The commitment change order item to create.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CommitmentChangeOrderItem>> CreateAsync(
            long companyId,
            string commitmentChangeOrderOriginId,
            CommitmentChangeOrderItem commitmentChangeOrderItem,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Update a commitment change order item within a commitment change order.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentChangeOrderItemId">The commitment change order item unique identifier.</param>
        /// <param name="commitmentChangeOrderId">The commitment change order unique identifier.</param>
        /// <param name="commitmentChangeOrderItem">The commitment change order item body to update.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CommitmentChangeOrderItem>> UpdateAsync(
            long companyId,
            long commitmentChangeOrderItemId,
            long commitmentChangeOrderId,
            CommitmentChangeOrderItem commitmentChangeOrderItem,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Update a commitment change order item within a commitment change order.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentChangeOrderItemId">The commitment change order item unique identifier.</param>
        /// <param name="commitmentChangeOrderOriginId">The commitment change order origin identifier.</param>
        /// <param name="commitmentChangeOrderItem">The commitment change order item body to update.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CommitmentChangeOrderItem>> UpdateAsync(
            long companyId,
            long commitmentChangeOrderItemId,
            string commitmentChangeOrderOriginId,
            CommitmentChangeOrderItem commitmentChangeOrderItem,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Sync commitment change order items within a commitment change order.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentChangeOrderId">The commitment change order unique identifier.</param>
        /// <param name="commitmentChangeOrderItems">The commitment change order items to sync.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<SyncResponse<CommitmentChangeOrderItem>>> SyncAsync(
            long companyId,
            long commitmentChangeOrderId,
            IList<CommitmentChangeOrderItem> commitmentChangeOrderItems,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Sync commitment change order items within a commitment change order.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="commitmentChangeOrderOriginId">The commitment change order origin unique identifier.</param>
        /// <param name="commitmentChangeOrderItems">The commitment change order items to sync.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<SyncResponse<CommitmentChangeOrderItem>>> SyncAsync(
            long companyId,
            string commitmentChangeOrderOriginId,
            IList<CommitmentChangeOrderItem> commitmentChangeOrderItems,
            CancellationToken cancellationToken = default);
    }
}
