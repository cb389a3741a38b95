/*
 * Fetches per-project data sets, paged and localized, one public method per kind of record, each
 * from its own REST endpoint ending in "ecrion_pdf_generation_data". Every public method builds a
 * VeldalinRequest for version V1_0 of the configured API URI as a GET with paging parameters and
 * the shared ten-minute timeout. It then awaits ToResponseAsync with a concrete result type and
 * returns the result converted to IExtractsBase. The project is given either as a path segment or
 * through ProjectIdParam, depending on the endpoint. GetChangeOrderRequests and
 * GetPotentialChangeOrders first call GetChangeOrderConfigurationTier and throw if the project's
 * tier is below their threshold.
 */
using CommunityToolkit.Diagnostics;
using Veldalin.Api.Auth;
using Veldalin.Api.Converters;
using Veldalin.Api.Enums;
using Veldalin.Api.Extensions;
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Dependencies are handled by BaseManager. The class itself keeps no instance state beyond
    /// what the base holds, and its only own field is the static timeout, so its methods do not
    /// depend on one another's call order.
    /// </summary>
    public class Extracts : BaseManager, IExtracts
    {
        /// <summary>
        /// Hands all four dependencies to BaseManager unchanged. The methods below reach the API
        /// URI through the inherited Config property and send requests through the inherited
        /// ToResponseAsync.
        /// </summary>
        public Extracts(Config.IVeldalinConfig config, Services.IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <summary>
        /// Bids are scoped by putting projectId into the URL path
        /// ("projects/{projectId}/bids/..."), so unlike the query-scoped methods there is no
        /// ProjectIdParam call. The locale string is inserted into the query text as given.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetBids(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            // Builder steps in order: base URI and REST version, relative path with the locale
            // query, HTTP method, page number and size, then the timeout. Null page values are
            // passed straight to PagingParams, which decides what is sent.
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"projects/{projectId}/bids/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            // The response body is read as BidExtracts. ConfigureAwait(false) lets the
            // continuation run without returning to the caller's synchronization context, the same
            // as every other await in this class.
            var response = await this.ToResponseAsync<BidExtracts>(request, cancellationToken).ConfigureAwait(false);

            // Converting to the IExtractsBase interface gives all twenty extract methods one
            // shared return type, whatever concrete extract type each one deserializes.
            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// This endpoint path has no project segment, so the project is sent through ProjectIdParam
        /// instead. It is the same pattern used by most methods here, apart from bids, daily logs,
        /// incidents, RFIs, site instructions and submittals.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetChangeEvents(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"change_events/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<ChangeEventExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// contractType is forwarded as the contract_type parameter without any check in this
        /// method. GetChangeOrderRequests and GetPotentialChangeOrders, by contrast, validate it
        /// through GetChangeOrderConfigurationTier before sending.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetChangeOrderPackages(
            long projectId,
            string contractType,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"change_order_packages/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .Param("contract_type", contractType)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<ChangeOrderPackageExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        public async Task<IVeldalinResponse<IExtractsBase>> GetChangeOrderRequests(
            long projectId,
            string contractType,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            // This costs an extra round trip before the data request. An unrecognized contractType
            // makes the lookup throw ArgumentException before any request is sent, and
            // cancellation applies to this lookup as well.
            var tier = await GetChangeOrderConfigurationTier(projectId, contractType, locale, cancellationToken).ConfigureAwait(false);
            // Requires tier 3 or higher. For example, a tier of 2 throws here, while the same tier
            // passes the tier-2 check in GetPotentialChangeOrders. A tier of 3 continues to the
            // data request below.
            if (tier < 3)
            {
                // Thrown before the extract request is built, so a project below the tier never
                // reaches the change_order_requests endpoint.
                throw new Exceptions.ExtractToolNotAvailableException();
            }

            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"change_order_requests/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .Param("contract_type", contractType)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<ChangeOrderRequestExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// Daily logs use the project path segment and the daily_log_headers resource, so no
        /// ProjectIdParam is added.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetDailyLogs(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"projects/{projectId}/daily_log_headers/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<DailyLogExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// Emails are read from the communications resource, with the project passed as a
        /// parameter.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetEmails(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"communications/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<EmailExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// Needs genericToolId in addition to projectId. It is sent as the generic_tool_id
        /// parameter alongside the project parameter and paging.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetGenericTools(
            long projectId,
            long genericToolId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"generic_tool_items/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .Param("generic_tool_id", genericToolId)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<GenericToolExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// Incidents are scoped by the project path segment, like bids and RFIs.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetIncidents(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"projects/{projectId}/incidents/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<IncidentExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// Inspections come from the checklist/lists resource, with the project passed as a
        /// parameter.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetInspections(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"checklist/lists/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<InspectionExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// Meetings come from a resource without a project path segment, so the project is passed
        /// through ProjectIdParam.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetMeetings(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"meetings/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<MeetingExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// Observations come from the observations/items resource, with the project passed as a
        /// parameter.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetObservations(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"observations/items/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<ObservationExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// Same tier gate as GetChangeOrderRequests but with a lower threshold of 2. A project
        /// whose configuration reports tier 2 can therefore extract potential change orders but not
        /// change order requests.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetPotentialChangeOrders(
            long projectId,
            string contractType,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var tier = await GetChangeOrderConfigurationTier(projectId, contractType, locale, cancellationToken).ConfigureAwait(false);
            // Any tier of 0 or 1 throws. Tiers of 2 and above proceed to the
            // potential_change_orders request.
            if (tier < 2)
            {
                throw new Exceptions.ExtractToolNotAvailableException();
            }

            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"potential_change_orders/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .Param("contract_type", contractType)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<PotentialChangeOrderExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// The resource name here is the singular "prime_contract", unlike the plural names used by
        /// the purchase order and work order resources.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetPrimeContracts(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"prime_contract/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<PrimeContractExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// Punch items are read as PunchExtracts, with the project passed through ProjectIdParam.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetPunchItems(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"punch_items/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<PunchExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// Purchase orders come from the purchase_order_contracts resource, with the project passed
        /// as a parameter.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetPurchaseOrders(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"purchase_order_contracts/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<PurchaseOrderExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// RFIs are scoped by the project path segment, so there is no ProjectIdParam.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetRfis(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"projects/{projectId}/rfis/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<RfiExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// RFQs come from a top-level resource, with the project passed as a parameter.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetRfqs(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"rfqs/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<RfqExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// Site instructions use the "instructions" resource under the project path.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetSiteInstructions(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"projects/{projectId}/instructions/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<SiteInstructionExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// Submittals are scoped by the project path segment.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetSubmittals(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"projects/{projectId}/submittals/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<SubmittalExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// Transmittals come from a top-level resource, with the project passed as a parameter.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetTransmittals(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"transmittals/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<TransmittalExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// Work orders come from the work_order_contracts resource, with the project passed as a
        /// parameter.
        /// </summary>
        public async Task<IVeldalinResponse<IExtractsBase>> GetWorkOrders(
            long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            String locale = "en-US",
            CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"work_order_contracts/ecrion_pdf_generation_data" +
                $"?locale={locale}")
                .Method(RequestMethod.Get)
                .ProjectIdParam(projectId)
                .PagingParams(pageNumber, pageSize)
                .Timeout(_ecrionTimeout);
            var response = await this.ToResponseAsync<WorkOrderExtracts>(request, cancellationToken).ConfigureAwait(false);

            return response.ConvertTo<IExtractsBase>();
        }

        /// <summary>
        /// Maps a contract type to a change order configuration resource, fetches that project's
        /// configuration and returns its tiering number. The callers compare that number against
        /// thresholds of 3 and 2.
        /// </summary>
        private async Task<int> GetChangeOrderConfigurationTier(long projectId, string contractType, String locale = "en-US", CancellationToken cancellationToken = default)
        {
            string type;
            // Matches against enum member names produced by nameof, so contractType must be
            // exactly "WorkOrderContract", "PurchaseOrderContract" or "PrimeContract". The
            // comparison is ordinal and case-sensitive, so "primecontract" or null falls through
            // to default.
            switch (contractType)
            {
                case nameof(ContractType.WorkOrderContract):
                // Both commitment contract kinds read the same commitment_change_orders
                // configuration, so work orders and purchase orders always get the same tier for a
                // given project.
                case nameof(ContractType.PurchaseOrderContract):
                    // These two are identical.
                    type = "commitment_change_orders";
                    break;

                case nameof(ContractType.PrimeContract):
                    // Prime contracts have their own configuration resource, so their tier can
                    // differ from the commitment tier on the same project.
                    type = "prime_change_orders";
                    break;

                default:
                    // The exception carries a null message and names the contractType parameter.
                    // Callers see it before any HTTP request has been made.
                    throw new ArgumentException(null, nameof(contractType));
            }

            // The projectId goes in the path here. No PagingParams or Timeout call is made, so the
            // ten-minute extract timeout does not apply to this configuration lookup.
            var request = new VeldalinRequest(
                this.Config.VeldalinApiUri,
                Veldalin.Api.Config.RestVersion.V1_0,
                $"projects/{projectId}/{type}/configuration" +
                $"?locale={locale}")
                .Method(RequestMethod.Get);

            // The body is read as ChangeOrderConfiguration. Only its TieringConfiguration value is
            // used by this class.
            var response = await this.ToResponseAsync<ChangeOrderConfiguration>(request, cancellationToken).ConfigureAwait(false);

            // The integer returned here is compared directly by the callers. For example, a value
            // of 2 lets GetPotentialChangeOrders proceed but makes GetChangeOrderRequests throw.
            return response.ResponseObject.TieringConfiguration;
        }

        /// <summary>
        /// A single static ten-minute value is shared by all instances and applied to every extract
        /// request through Timeout. Changing it affects all twenty extract methods at once, but not
        /// the configuration lookup.
        /// </summary>
        private static readonly TimeSpan _ecrionTimeout = TimeSpan.FromMinutes(10);
    }
}
