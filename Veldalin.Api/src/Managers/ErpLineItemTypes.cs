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
    using LineItemType = Veldalin.Api.Models.Erp.LineItemType;
    using Veldalin.Api.Services;
    using Veldalin.Api.Wrappers;

    /// <summary>
    /// Erp Line Item Type operations.
    /// </summary>
    public class ErpLineItemTypes : BaseManager, IErpLineItemTypes
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErpLineItemTypes"/> class.
        /// </summary>
        /// <param name="config"><see cref="VeldalinConfig"/>.</param>
        /// <param name="service"><see cref="IVeldalinService"/>.</param>
        /// <param name="converter"><see cref="IVeldalinConverter"/>.</param>
        /// <param name="auth"><see cref="IAuthRepository"/>.</param>
        public ErpLineItemTypes(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <summary>
        /// Retrieve details about an erp line item type.
        /// https://developers.veldalin.com/reference/rest/erp-line-item-types?version=1.0#show-line-item-type-detail.
        /// </summary>
        /// <param name="companyId">The id of the company that contains the erp line item types.</param>
        /// <param name="lineItemTypeId">The id of the requested erp line item type.</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="IVeldalinResponse{LineItemType}"/>.</returns>
        public Task<IVeldalinResponse<LineItemType>> ShowAsync(long companyId, long lineItemTypeId, CancellationToken cancellationToken = default)
        {
            // Building the request happens synchronously, before any task exists. An exception
            // thrown while composing it reaches the caller directly rather than through the
            // returned task.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_line_item_types/{lineItemTypeId}")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId);

            // The task is returned without awaiting, so this method adds no async state machine.
            // Cancellation and any failure in sending or reading come from ToResponseAsync.
            return ToResponseAsync<LineItemType>(request, cancellationToken);
        }

        /// <summary>
        /// Returns a list of all the Erp line item types for the company.
        /// https://developers.veldalin.com/reference/rest/erp-line-item-types?version=1.0#list-line-item-types.
        /// </summary>
        /// <param name="companyId">The id of the company that contains the erp line item types.</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="IVeldalinResponse{List{LineItemType}}"/>.</returns>
        public Task<IVeldalinResponse<IList<LineItemType>>> ListAsync(long companyId, CancellationToken cancellationToken = default)
        {
            // For a GET there is no body, so the company scope travels as a query parameter added
            // by CompanyIdParam, unlike the create, update and sync calls below.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_line_item_types")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId);

            // The whole list is deserialized in one response; this method takes no paging
            // arguments.
            return ToResponseAsync<IList<LineItemType>>(request, cancellationToken);
        }

        /// <summary>
        /// Create a new erp line item type.
        /// https://developers.veldalin.com/reference/rest/erp-line-item-types?version=1.0#create-line-item-type.
        /// </summary>
        /// <param name="companyId">The id of the company that contains the erp line item types.</param>
        /// <param name="lineItemType">The erp line item type to be created.</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="IVeldalinResponse{LineItemType}"/>.</returns>
        public Task<IVeldalinResponse<LineItemType>> CreateAsync(long companyId, LineItemType lineItemType, CancellationToken cancellationToken = default)
        {
            // The anonymous member names are written in snake_case so they appear in the
            // serialized JSON exactly as written. Renaming them changes the keys sent to the
            // endpoint.
            var content = new
            {
                company_id = companyId,
                line_item_type = lineItemType,
            };

            // Company scope is carried in the body here, so no CompanyIdParam is added to this
            // request.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_line_item_types")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(content!));

            // The created item in the response comes from the server, including its assigned Id.
            // The instance passed in is not updated.
            return ToResponseAsync<LineItemType>(request, cancellationToken);
        }

        /// <summary>
        /// Update an erp line item type.
        /// https://developers.veldalin.com/reference/rest/erp-line-item-types?version=1.0#update-line-item-type.
        /// </summary>
        /// <param name="companyId">The id of the company that contains the erp line item types.</param>
        /// <param name="lineItemType">The erp line item type to be updated.</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="IVeldalinResponse{LineItemType}"/>.</returns>
        public Task<IVeldalinResponse<LineItemType>> UpdateAsync(long companyId, LineItemType lineItemType, CancellationToken cancellationToken = default)
        {
            // The full lineItemType object is serialized under line_item_type. Every property the
            // converter emits is sent in this PATCH, not only the changed ones.
            var content = new
            {
                company_id = companyId,
                line_item_type = lineItemType,
            };

            // The route takes its id from lineItemType.Id, not from a separate argument. A null
            // lineItemType throws here, before any request is made.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_line_item_types/{lineItemType.Id}")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(content!));

            // The response carries the server's copy of the item after the update.
            return ToResponseAsync<LineItemType>(request, cancellationToken);
        }

        /// <summary>
        /// Synchronize line item types.
        /// https://developers.veldalin.com/reference/rest/erp-line-item-types?version=1.0#sync-line-item-types.
        /// </summary>
        /// <param name="companyId">The id of the company that contains the erp line item types.</param>
        /// <param name="lineItemTypes">The list of line item types to be synced. THESE WILL OVERWRITE ALL EXISTING LINE ITEM TYPES.</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="IVeldalinResponse{LineItemType}"/>.</returns>
        public Task<IVeldalinResponse<SyncResponse<LineItemType>>> SyncAsync(long companyId, IList<LineItemType> lineItemTypes, CancellationToken cancellationToken = default)
        {
            // The list is sent as-is under "updates"; nothing here checks for an empty list, null
            // entries or duplicates. Per the parameter note, the sent set replaces all existing
            // types, so an empty list is the riskiest input.
            var content = new
            {
                company_id = companyId,
                updates = lineItemTypes,
            };

            // Line item type sync is sent as PATCH to the sync sub-route.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_line_item_types/sync")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(content!));

            // The result is a SyncResponse wrapper around LineItemType rather than a plain list,
            // so callers read per-item outcomes from it.
            return ToResponseAsync<SyncResponse<LineItemType>>(request, cancellationToken);
        }
    }
}
