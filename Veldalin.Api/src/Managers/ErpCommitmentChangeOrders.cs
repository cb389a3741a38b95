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

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Client for the ERP commitment change order endpoints. Every call has two overloads: one
    /// takes the service's numeric commitment ID, and the other takes the accounting system's
    /// commitment origin ID as a string. The two overloads differ only in the parameter name sent
    /// to the server.
    /// </summary>
    public class ErpCommitmentChangeOrders : BaseManager, IErpCommitmentChangeOrders
    {
        /// <summary>
        /// All four dependencies go straight to the base manager, which holds the config,
        /// transport, serializer and auth used by every request built here.
        /// </summary>
        public ErpCommitmentChangeOrders(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth) { }

        /// <summary>
        /// Shows an ERP Commitment Change Order in the authenticated user's default company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment Change Order belongs or will belong.</param>
        /// <param name="commitmentId">The ID of the Commitment to which the Commitment Change Order belongs.</param>
        /// <param name="commitmentChangeOrderId">The ID of the ERP Commitment Change Order you are retrieving.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<CommitmentChangeOrder>> ShowAsync(
            long companyId,
            long commitmentId,
            long commitmentChangeOrderId,
            CancellationToken cancellationToken = default)
        {
            // Reads carry the company and parent commitment as query parameters, not in the path.
            // Only the change order's own numeric ID goes in the path. So a change order cannot be
            // shown by its origin ID here, only its parent commitment can be named that way.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_commitment_change_orders/{commitmentChangeOrderId}")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("commitment_id", commitmentId);

            // The call is returned, not awaited, so any cancellation or transport failure surfaces
            // in the caller's await. The response type must match the JSON shape the endpoint
            // returns.
            return ToResponseAsync<CommitmentChangeOrder>(request, cancellationToken);
        }

        /// <summary>
        /// Shows an ERP Commitment Change Order in the authenticated user's default company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment Change Order belongs or will belong.</param>
        /// <param name="commitmentOriginId">The origin ID of the Commitment to which the Commitment Change Order belongs.</param>
        /// <param name="commitmentChangeOrderId">The ID of the ERP Commitment Change Order you are retrieving.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<CommitmentChangeOrder>> ShowAsync(
            long companyId,
            string commitmentOriginId,
            long commitmentChangeOrderId,
            CancellationToken cancellationToken = default)
        {
            // Same request as the numeric overload, except the parent commitment is sent as
            // "commitment_origin_id". A string origin ID such as "PO-100" therefore resolves
            // against the accounting system's keys, not the service's.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_commitment_change_orders/{commitmentChangeOrderId}")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("commitment_origin_id", commitmentOriginId);

            // The result is deserialized to the same model as the numeric-ID overload.
            return ToResponseAsync<CommitmentChangeOrder>(request, cancellationToken);
        }

        /// <summary>
        /// Retrieves a list of ERP Commitment Change Orders. Use this endpoint to retrieve information like the following:
        /// 
        /// A list of ERP Commitment Change Orders that are tied to the authenticated user's default company.
        /// The ERP Commitment Change Orders that are tied to a particular Commitment within the authenticated user's default company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment Change Order belongs or will belong.</param>
        /// <param name="commitmentId">The ID of the Commitment to which the Commitment Change Order belongs.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<IList<CommitmentChangeOrder>>> ListAsync(
            long companyId,
            long commitmentId,
            CancellationToken cancellationToken = default)
        {
            // The list is scoped by company and parent commitment. No paging parameters are added,
            // so the result contains whatever a single response returns.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_commitment_change_orders")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("commitment_id", commitmentId);

            // The deserialize target is a list, so an empty commitment should yield an empty list
            // rather than a single record.
            return ToResponseAsync<IList<CommitmentChangeOrder>>(request, cancellationToken);
        }

        /// <summary>
        /// Retrieves a list of ERP Commitment Change Orders. Use this endpoint to retrieve information like the following:
        /// 
        /// A list of ERP Commitment Change Orders that are tied to the authenticated user's default company.
        /// The ERP Commitment Change Orders that are tied to a particular Commitment within the authenticated user's default company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment Change Order belongs or will belong.</param>
        /// <param name="commitmentOriginId">The origin ID of the Commitment to which the Commitment Change Order belongs.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<IList<CommitmentChangeOrder>>> ListAsync(
            long companyId,
            string commitmentOriginId,
            CancellationToken cancellationToken = default)
        {
            // The parent commitment is sent by origin ID under "commitment_origin_id". Otherwise
            // this matches the numeric list request.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_commitment_change_orders")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("commitment_origin_id", commitmentOriginId);

            // The result is deserialized into a list of change orders, as in the numeric overload.
            return ToResponseAsync<IList<CommitmentChangeOrder>>(request, cancellationToken);
        }

        /// <summary>
        /// Creates a new ERP Commitment Change Order in the specified Veldalin Company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment Change Order belongs or will belong.</param>
        /// <param name="commitmentId">The ID of the Commitment to which the Commitment Change Order belongs.</param>
        /// <param name="commitmentChangeOrder">The commitment change order being created.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<CommitmentChangeOrder>> CreateAsync(
            long companyId,
            long commitmentId,
            CommitmentChangeOrder commitmentChangeOrder,
            CancellationToken cancellationToken = default)
        {
            // Writes put the company and commitment inside the JSON body, not in query parameters
            // as reads do. The anonymous type's member names are the wire field names, so renaming
            // one changes the request the server sees.
            var payload = new { company_id = companyId, commitment_id = commitmentId, commitment_change_order = commitmentChangeOrder };
            // A POST to the collection path creates a record. No record ID appears in the path.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitment_change_orders")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(payload));

            // The response is read as the created change order.
            return ToResponseAsync<CommitmentChangeOrder>(request, cancellationToken);
        }

        /// <summary>
        /// Creates a new ERP Commitment Change Order in the specified Veldalin Company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment Change Order belongs or will belong.</param>
        /// <param name="commitmentOriginId">The origin ID of the Commitment to which the Commitment Change Order belongs.</param>
        /// <param name="commitmentChangeOrder">The commitment change order being created.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<CommitmentChangeOrder>> CreateAsync(
            long companyId,
            string commitmentOriginId,
            CommitmentChangeOrder commitmentChangeOrder,
            CancellationToken cancellationToken = default)
        {
            // Same body as the numeric create, with "commitment_origin_id" in place of
            // "commitment_id". Only one of the two keys is ever sent by a given call.
            var payload = new { company_id = companyId, commitment_origin_id = commitmentOriginId, commitment_change_order = commitmentChangeOrder };
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitment_change_orders")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(payload));

            // The response is read as the created change order.
            return ToResponseAsync<CommitmentChangeOrder>(request, cancellationToken);
        }

        /// <summary>
        /// Updates an ERP Commitment Change Order in the specified Veldalin Company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment Change Order belongs or will belong.</param>
        /// <param name="commitmentId">The ID of the Commitment to which the Commitment Change Order belongs.</param>
        /// <param name="commitmentChangeOrder">The commitment change order being updated.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<CommitmentChangeOrder>> UpdateAsync(
            long companyId,
            long commitmentId,
            CommitmentChangeOrder commitmentChangeOrder,
            CancellationToken cancellationToken = default)
        {
            // The update body repeats the company and commitment scope. The whole change order is
            // serialized, so the PATCH carries every field the converter emits.
            var payload = new { company_id = companyId, commitment_id = commitmentId, commitment_change_order = commitmentChangeOrder };
            // The target record comes from the change order's own Id, not from a separate
            // parameter, so the model must already carry its service ID. A null model throws here
            // before any request is built.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_commitment_change_orders/{commitmentChangeOrder.Id}")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            // The response is read as the updated change order.
            return ToResponseAsync<CommitmentChangeOrder>(request, cancellationToken);
        }

        /// <summary>
        /// Updates an ERP Commitment Change Order in the specified Veldalin Company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment Change Order belongs or will belong.</param>
        /// <param name="commitmentOriginId">The origin ID of the ERP Commitment to which the ERP Commitment Change Order belongs.</param>
        /// <param name="commitmentChangeOrder">The commitment change order being updated.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<CommitmentChangeOrder>> UpdateAsync(
            long companyId,
            string commitmentOriginId,
            CommitmentChangeOrder commitmentChangeOrder,
            CancellationToken cancellationToken = default)
        {
            // Same as the numeric update, but scoped by "commitment_origin_id".
            var payload = new { company_id = companyId, commitment_origin_id = commitmentOriginId, commitment_change_order = commitmentChangeOrder };
            // The path still uses the numeric Id even though the parent is named by origin ID, so
            // an origin-ID-only record cannot be updated through this call.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_commitment_change_orders/{commitmentChangeOrder.Id}")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            // The response is read as the updated change order.
            return ToResponseAsync<CommitmentChangeOrder>(request, cancellationToken);
        }

        /// <summary>
        /// Syncs a list of ERP Commitment Change Orders in the specified Veldalin Company.
        /// </summary>
        /// <param name="companyId">The ID of the specified Veldalin Company.</param>
        /// <param name="commitmentId">The ID of the ERP Commitment in the specified Veldalin Company.</param>
        /// <param name="commitmentChangeOrders">A list of the ERP Commitment Change Orders.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<SyncResponse<CommitmentChangeOrder>>> SyncAsync(
            long companyId,
            long commitmentId,
            IList<CommitmentChangeOrder> commitmentChangeOrders,
            CancellationToken cancellationToken = default)
        {
            // Bulk sync sends the whole list under the plural key "commitment_change_orders".
            // Using the singular key from create or update would not match this endpoint.
            var payload = new { company_id = companyId, commitment_id = commitmentId, commitment_change_orders = commitmentChangeOrders };
            // Sync is a PATCH to the fixed "sync" path, not to a record path, so one request
            // covers every item in the list.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitment_change_orders/sync")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            // The reply is a sync wrapper around change orders, not a single record or plain list,
            // so callers read per-item results from it.
            return ToResponseAsync<SyncResponse<CommitmentChangeOrder>>(request, cancellationToken);
        }

        /// <summary>
        /// Syncs a list of ERP Commitment Change Orders in the specified Veldalin Company.
        /// </summary>
        /// <param name="companyId">The ID of the specified Veldalin Company.</param>
        /// <param name="commitmentOriginId">The origin ID of the ERP Commitment in the specified Veldalin Company.</param>
        /// <param name="commitmentChangeOrders">A list of the ERP Commitment Change Orders.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<SyncResponse<CommitmentChangeOrder>>> SyncAsync(
            long companyId,
            string commitmentOriginId,
            IList<CommitmentChangeOrder> commitmentChangeOrders,
            CancellationToken cancellationToken = default)
        {
            // Same bulk body as the numeric sync, scoped by "commitment_origin_id".
            var payload = new { company_id = companyId, commitment_origin_id = commitmentOriginId, commitment_change_orders = commitmentChangeOrders };
            // Same PATCH to the sync path as the numeric overload.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitment_change_orders/sync")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            // The reply is read as a sync wrapper around change orders, as in the numeric
            // overload.
            return ToResponseAsync<SyncResponse<CommitmentChangeOrder>>(request, cancellationToken);
        }
    }
}
