using Veldalin.Api.Models.Erp;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Models;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Vendor types are company scoped with no origin id overloads. Update relies on the body for
    /// the vendor type's identity. Sync returns a SyncResponse of VendorType for the list given.
    /// </summary>
    public interface IErpVendorTypes
    {
        /// <summary>
        /// Show a vendor type.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="vendorTypeId">The vendor type unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<VendorType>> ShowAsync(
            long companyId,
            long vendorTypeId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// List vendor types.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<VendorType>>> ListAsync(
            long companyId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Create a vendor type within a company.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="vendorType">The vendor type to create.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<VendorType>> CreateAsync(
            long companyId,
            VendorType vendorType,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Update a vendor type within a company.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="vendorType">The vendor type body to update.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<VendorType>> UpdateAsync(
            long companyId,
            VendorType vendorType,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Sync vendor types within a company.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="vendorTypes">The vendor types to sync.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<SyncResponse<VendorType>>> SyncAsync(
            long companyId,
            IList<VendorType> vendorTypes,
            CancellationToken cancellationToken = default);
    }
}
