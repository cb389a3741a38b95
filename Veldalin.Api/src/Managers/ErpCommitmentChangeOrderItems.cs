/*
 * Reads and writes ERP commitment change order items, scoped by company rather than by project:
 * every request targets the erp_commitment_change_order_items root or one item beneath it. Each
 * operation that names a parent change order has two overloads, one taking the numeric id and one
 * the string origin id, and the argument's type alone decides which key is sent. Reads and updates
 * put the company id on the request through CompanyIdParam, while creates and syncs carry it only
 * inside a serialized anonymous body.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Models;
using Veldalin.Api.Models.Erp;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;
using Veldalin.Api.Extensions;

namespace Veldalin.Api.Managers
{
    /// <inheritdoc cref="IErpCommitmentChangeOrderItems" />
	public class ErpCommitmentChangeOrderItems : BaseManager, IErpCommitmentChangeOrderItems
    {
        public ErpCommitmentChangeOrderItems(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <inheritdoc cref="ShowAsync" />
        public Task<IVeldalinResponse<CommitmentChangeOrderItem>> ShowAsync(
            long companyId, long commitmentChangeOrderItemId, CancellationToken cancellationToken = default)
        {
            // Fetches one item by id. The company id is sent as a parameter because the path holds
            // no company segment.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_commitment_change_order_items/{commitmentChangeOrderItemId}")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId);

            return ToResponseAsync<CommitmentChangeOrderItem>(request, cancellationToken);

        }

        /// <inheritdoc cref="ListAsync(long,CancellationToken)" />
        public Task<IVeldalinResponse<IList<CommitmentChangeOrderItem>>> ListAsync(
            long companyId, CancellationToken cancellationToken = default)
        {
            // Without a parent filter, the request narrows items by company alone.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitment_change_order_items")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId);

            return ToResponseAsync<IList<CommitmentChangeOrderItem>>(request, cancellationToken);
        }

        /// <inheritdoc cref="ListAsync(long,long,CancellationToken)" />
        public Task<IVeldalinResponse<IList<CommitmentChangeOrderItem>>> ListAsync(
            long companyId, long commitmentChangeOrderId, CancellationToken cancellationToken = default)
        {
            // Overload choice is made at compile time. ListAsync(5, 12) binds here because an int
            // widens to long, sending commitment_change_order_id 12, while ListAsync(5, "CO-12")
            // binds to the string overload below.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitment_change_order_items")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("commitment_change_order_id", commitmentChangeOrderId);

            return ToResponseAsync<IList<CommitmentChangeOrderItem>>(request, cancellationToken);
        }

        /// <inheritdoc cref="ListAsync(long,string,CancellationToken)" />
        public Task<IVeldalinResponse<IList<CommitmentChangeOrderItem>>> ListAsync(
            long companyId, string commitmentChangeOrderOriginId, CancellationToken cancellationToken = default)
        {
            // Filters by the parent change order's origin id, the string key used in place of the
            // numeric one.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitment_change_order_items")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("commitment_change_order_origin_id", commitmentChangeOrderOriginId);

            return ToResponseAsync<IList<CommitmentChangeOrderItem>>(request, cancellationToken);
        }

        /// <inheritdoc cref="CreateAsync(long,long,CommitmentChangeOrderItem,CancellationToken)" />
        public Task<IVeldalinResponse<CommitmentChangeOrderItem>> CreateAsync(
            long companyId,
            long commitmentChangeOrderId,
            CommitmentChangeOrderItem commitmentChangeOrderItem,
            CancellationToken cancellationToken = default)
        {
            // Anonymous-type members take the variable's name unless named, so the body holds
            // CompanyId, commitmentChangeOrderId and commitmentChangeOrderItem, and the casing of
            // the sent keys depends on the Converter's settings. No CompanyIdParam is chained, so
            // the company travels only in this body.
            var body = new {CompanyId = companyId, commitmentChangeOrderId, commitmentChangeOrderItem};
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitment_change_order_items")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(body));

            return ToResponseAsync<CommitmentChangeOrderItem>(request, cancellationToken);
        }

        /// <inheritdoc cref="CreateAsync(long,string,CommitmentChangeOrderItem,CancellationToken)" />
        public Task<IVeldalinResponse<CommitmentChangeOrderItem>> CreateAsync(
            long companyId,
            string commitmentChangeOrderOriginId,
            CommitmentChangeOrderItem commitmentChangeOrderItem,
            CancellationToken cancellationToken = default)
        {
            // Same body shape as the numeric create, with commitmentChangeOrderOriginId in place
            // of commitmentChangeOrderId.
            var body = new {CompanyId = companyId, commitmentChangeOrderOriginId, commitmentChangeOrderItem};
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitment_change_order_items")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(body));

            return ToResponseAsync<CommitmentChangeOrderItem>(request, cancellationToken);

        }

        /// <inheritdoc cref="UpdateAsync(long,long,long,CommitmentChangeOrderItem,CancellationToken)" />
        public Task<IVeldalinResponse<CommitmentChangeOrderItem>> UpdateAsync(
            long companyId,
            long commitmentChangeOrderItemId,
            long commitmentChangeOrderId,
            CommitmentChangeOrderItem commitmentChangeOrderItem,
            CancellationToken cancellationToken = default)
        {
            // The item being updated is identified only by the path, while the body repeats the
            // company and parent id alongside the item fields.
            var body = new {CompanyId = companyId, commitmentChangeOrderId, commitmentChangeOrderItem};
            // The PUT sends the company id twice: once through CompanyIdParam and once as
            // CompanyId in the body.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_commitment_change_order_items/{commitmentChangeOrderItemId}")
                .Method(RequestMethod.Put)
                .CompanyIdParam(companyId)
                .Payload(Converter.Serialize(body));

            return ToResponseAsync<CommitmentChangeOrderItem>(request, cancellationToken);
        }

        /// <inheritdoc cref="UpdateAsync(long,long,string,CommitmentChangeOrderItem,CancellationToken)" />
        public Task<IVeldalinResponse<CommitmentChangeOrderItem>> UpdateAsync(
            long companyId,
            long commitmentChangeOrderItemId,
            string commitmentChangeOrderOriginId,
            CommitmentChangeOrderItem commitmentChangeOrderItem,
            CancellationToken cancellationToken = default)
        {
            // Mirrors the numeric update but names the parent by origin id in the body.
            var body = new {CompanyId = companyId, commitmentChangeOrderOriginId, commitmentChangeOrderItem};
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_commitment_change_order_items/{commitmentChangeOrderItemId}")
                .Method(RequestMethod.Put)
                .CompanyIdParam(companyId)
                .Payload(Converter.Serialize(body));

            return ToResponseAsync<CommitmentChangeOrderItem>(request, cancellationToken);

        }

        /// <inheritdoc cref="SyncAsync(long,long,IList{CommitmentChangeOrderItem},CancellationToken)" />
        public Task<IVeldalinResponse<SyncResponse<CommitmentChangeOrderItem>>> SyncAsync(
            long companyId,
            long commitmentChangeOrderId,
            IList<CommitmentChangeOrderItem> commitmentChangeOrderItems,
            CancellationToken cancellationToken = default)
        {
            // The whole item list goes in one body, under the plural property name
            // commitmentChangeOrderItems taken from the parameter.
            var body = new {CompanyId = companyId, commitmentChangeOrderId, commitmentChangeOrderItems};
            // Sync uses PATCH on the fixed sync sub-path rather than an item path, and the result
            // is wrapped in a SyncResponse of the item type instead of a single item.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitment_change_order_items/sync")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(body));

            return ToResponseAsync<SyncResponse<CommitmentChangeOrderItem>>(request, cancellationToken);
        }

        /// <inheritdoc cref="SyncAsync(long,string,IList{CommitmentChangeOrderItem},CancellationToken)" />
        public Task<IVeldalinResponse<SyncResponse<CommitmentChangeOrderItem>>> SyncAsync(
            long companyId,
            string commitmentChangeOrderOriginId,
            IList<CommitmentChangeOrderItem> commitmentChangeOrderItems,
            CancellationToken cancellationToken = default)
        {
            // Origin-id variant of the sync: apart from the parent key, its request matches the
            // numeric one above.
            var body = new {CompanyId = companyId, commitmentChangeOrderOriginId, commitmentChangeOrderItems};
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitment_change_order_items/sync")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(body));

            return ToResponseAsync<SyncResponse<CommitmentChangeOrderItem>>(request, cancellationToken);
        }
    }
}
