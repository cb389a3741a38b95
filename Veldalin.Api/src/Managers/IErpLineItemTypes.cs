using Veldalin.Api.Models.Erp;
using LineItemType = Veldalin.Api.Models.Erp.LineItemType;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Models;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Line item types are scoped to the company only, so there is no job or origin overload.
    /// Update takes no type id, so the body must identify the record. Sync sends a list and returns
    /// a SyncResponse of LineItemType.
    /// </summary>
    public interface IErpLineItemTypes
    {
        /// <summary>
        /// Show a line item type.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="lineItemTypeId">The line item type unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<LineItemType>> ShowAsync(
            long companyId,
            long lineItemTypeId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// List line item types.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<LineItemType>>> ListAsync(
            long companyId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Create a line item type within a company.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="lineItemType">The line item type to create.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<LineItemType>> CreateAsync(
            long companyId,
            LineItemType lineItemType,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Update a line item type within a company.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="lineItemType">The line item type body to update.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<LineItemType>> UpdateAsync(
            long companyId,
            LineItemType lineItemType,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Sync line item types within a company.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="lineItemTypes">The line item types to sync.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<SyncResponse<LineItemType>>> SyncAsync(
            long companyId,
            IList<LineItemType> lineItemTypes,
            CancellationToken cancellationToken = default);
    }
}
