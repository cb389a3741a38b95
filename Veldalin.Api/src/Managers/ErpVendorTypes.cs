#pragma warning disable CA1031 // Do not catch general exception types

namespace Veldalin.Api.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Veldalin.Api.Auth;
    using Veldalin.Api.Config;
    using Veldalin.Api.Converters;
    using Veldalin.Api.Extensions;
    using Veldalin.Api.Models;
    using Veldalin.Api.Models.Erp;
    using Veldalin.Api.Services;
    using Veldalin.Api.Wrappers;

    /// <summary>
    /// Erp Vendor Type operations.
    /// </summary>
    public class ErpVendorTypes : BaseManager, IErpVendorTypes
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErpVendorTypes"/> class.
        /// </summary>
        /// <param name="config"><see cref="VeldalinConfig"/>.</param>
        /// <param name="service"><see cref="IVeldalinService"/>.</param>
        /// <param name="converter"><see cref="IVeldalinConverter"/>.</param>
        /// <param name="auth"><see cref="IAuthRepository"/>.</param>
        public ErpVendorTypes(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <summary>
        /// Retrieve details about an erp vendor type.
        /// https://developers.veldalin.com/reference/rest/erp-vendor-types?version=1.0#show-vendor-type-detail.
        /// </summary>
        /// <param name="companyId">The id of the company that contains the erp vendor types.</param>
        /// <param name="vendorTypeId">The id of the requested erp vendor type.</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="IVeldalinResponse{VendorType}"/>.</returns>
        public Task<IVeldalinResponse<VendorType>> ShowAsync(long companyId, long vendorTypeId, CancellationToken cancellationToken = default)
        {
            // A GET has no body, so the company scope is passed as a query parameter by
            // CompanyIdParam.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_vendor_types/{vendorTypeId}")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId);

            // The task is returned directly without awaiting. Errors raised while composing the
            // request surface synchronously to the caller.
            return ToResponseAsync<VendorType>(request, cancellationToken);
        }

        /// <summary>
        /// Returns a list of all the Erp vendor types for the company.
        /// https://developers.veldalin.com/reference/rest/erp-vendor-types?version=1.0#list-vendor-types.
        /// </summary>
        /// <param name="companyId">The id of the company that contains the erp vendor types.</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="IVeldalinResponse{List{VendorType}}"/>.</returns>
        public Task<IVeldalinResponse<IList<VendorType>>> ListAsync(long companyId, CancellationToken cancellationToken = default)
        {
            // One call returns the full list; no paging arguments are taken here.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_vendor_types")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId);

            // The response deserializes into IList<VendorType> in a single read.
            return ToResponseAsync<IList<VendorType>>(request, cancellationToken);
        }

        /// <summary>
        /// Create a new erp vendor type.
        /// https://developers.veldalin.com/reference/rest/erp-vendor-types?version=1.0#create-vendor-type.
        /// </summary>
        /// <param name="companyId">The id of the company that contains the erp vendor types.</param>
        /// <param name="vendorType">The erp vendor type to be created.</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="IVeldalinResponse{VendorType}"/>.</returns>
        public Task<IVeldalinResponse<VendorType>> CreateAsync(long companyId, VendorType vendorType, CancellationToken cancellationToken = default)
        {
            // The anonymous member names are snake_case so they serialize as the keys company_id
            // and vendor_type. Changing them alters the request body.
            var content = new
            {
                company_id = companyId,
                vendor_type = vendorType,
            };

            // The company id is in the body for this POST, so it is not added as a query
            // parameter.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_vendor_types")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(content!));

            // The returned VendorType is the server's record, including its new Id. The argument
            // instance is left unchanged.
            return ToResponseAsync<VendorType>(request, cancellationToken);
        }

        /// <summary>
        /// Update an existing erp vendor type.
        /// https://developers.veldalin.com/reference/rest/erp-vendor-types?version=1.0#update-vendor-type.
        /// </summary>
        /// <param name="companyId">The id of the company that contains the erp vendor types.</param>
        /// <param name="vendorType">The erp vendor type to be updated.</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="IVeldalinResponse{VendorType}"/>.</returns>
        public Task<IVeldalinResponse<VendorType>> UpdateAsync(long companyId, VendorType vendorType, CancellationToken cancellationToken = default)
        {
            // Every serialized property of vendorType goes into this PATCH body, not just changed
            // fields.
            var content = new
            {
                company_id = companyId,
                vendor_type = vendorType,
            };

            // The path uses vendorType.Id. A null vendorType fails here before anything is sent.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_vendor_types/{vendorType.Id}")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(content!));

            // The response holds the server's view of the vendor type after the update.
            return ToResponseAsync<VendorType>(request, cancellationToken);
        }

        /// <summary>
        /// Synchronize vendor types.
        /// https://developers.veldalin.com/reference/rest/erp-vendor-types?version=1.0#sync-vendor-types.
        /// </summary>
        /// <param name="companyId">The id of the company that contains the erp vendor types.</param>
        /// <param name="vendorTypes">The list of vendor types to be synced. THESE WILL OVERWRITE ALL EXISTING VENDOR TYPES.</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="IVeldalinResponse{VendorType}"/>.</returns>
        public Task<IVeldalinResponse<SyncResponse<VendorType>>> SyncAsync(long companyId, IList<VendorType> vendorTypes, CancellationToken cancellationToken = default)
        {
            // The list goes under "updates" without local checks for empty, null or duplicate
            // entries. Because sync replaces all existing vendor types, an empty list is the input
            // to watch.
            var content = new
            {
                company_id = companyId,
                updates = vendorTypes,
            };

            // Vendor type sync is sent as POST, while line item type sync uses PATCH. The verb
            // must be kept per endpoint when editing either one.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_vendor_types/sync")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(content!));

            // The result is a SyncResponse wrapper over VendorType, not a plain list.
            return ToResponseAsync<SyncResponse<VendorType>>(request, cancellationToken);
        }
    }
}
