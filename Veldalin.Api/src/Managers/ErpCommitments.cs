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
    /// Client for the ERP commitment endpoints, scoped by job. Each operation has an overload for
    /// the numeric job ID and one for the job's origin ID string. The overloads differ only in the
    /// parameter name sent to the server.
    /// </summary>
    public class ErpCommitments : BaseManager, IErpCommitments
    {
        /// <summary>
        /// All four dependencies are passed unchanged to the base manager.
        /// </summary>
        public ErpCommitments(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth) { }

        /// <summary>
        /// Shows an ERP Commitment in the authenticated user's default company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment belongs or will belong.</param>
        /// <param name="jobId">The ID of the Job to which the Commitment belongs.</param>
        /// <param name="commitmentId">The ID of the ERP Commitment you are retrieving in the authenticated user's default company.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<Commitment>> ShowAsync(
            long companyId,
            long jobId,
            long commitmentId,
            CancellationToken cancellationToken = default)
        {
            // The commitment's numeric ID goes in the path. The company and job are query
            // parameters, and the job is sent as "job_id".
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_commitments/{commitmentId}")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("job_id", jobId);

            // The call is returned un-awaited, so failures and cancellation surface at the
            // caller's await.
            return ToResponseAsync<Commitment>(request, cancellationToken);
        }

        /// <summary>
        /// Shows an ERP Commitment in the authenticated user's default company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment belongs or will belong.</param>
        /// <param name="jobOriginId">The origin ID of the Job to which the Commitment belongs.</param>
        /// <param name="commitmentId">The ID of the ERP Commitment you are retrieving in the authenticated user's default company.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<Commitment>> ShowAsync(
            long companyId,
            string jobOriginId,
            long commitmentId,
            CancellationToken cancellationToken = default)
        {
            // Only the job may be named by origin ID, here under "job_origin_id". The commitment
            // itself is still addressed by its numeric ID.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_commitments/{commitmentId}")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("job_origin_id", jobOriginId);

            // The response is read as a single commitment.
            return ToResponseAsync<Commitment>(request, cancellationToken);
        }

        /// <summary>
        /// Retrieves a list of ERP Commitments. Use this endpoint to retrieve information like the following:
        /// 
        /// A list of ERP Commitments that are tied to the authenticated user's default company.
        /// The ERP Commitments that are tied to a particular Job within the authenticated user's default company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment belongs or will belong.</param>
        /// <param name="jobId">The ID of the Job to which the Commitment belongs.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<IList<Commitment>>> ListAsync(
            long companyId,
            long jobId,
            CancellationToken cancellationToken = default)
        {
            // The list is filtered by company and job. No paging parameters are sent.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitments")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("job_id", jobId);

            // The response is read as a list of commitments.
            return ToResponseAsync<IList<Commitment>>(request, cancellationToken);
        }

        /// <summary>
        /// Retrieves a list of ERP Commitments. Use this endpoint to retrieve information like the following:
        /// 
        /// A list of ERP Commitments that are tied to the authenticated user's default company.
        /// The ERP Commitments that are tied to a particular Job within the authenticated user's default company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment belongs or will belong.</param>
        /// <param name="jobOriginId">The origin ID of the Job to which the Commitment belongs.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<IList<Commitment>>> ListAsync(
            long companyId,
            string jobOriginId,
            CancellationToken cancellationToken = default)
        {
            // The job is named by origin ID under "job_origin_id". Otherwise this matches the
            // numeric list request.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitments")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("job_origin_id", jobOriginId);

            // The response is read as a list of commitments.
            return ToResponseAsync<IList<Commitment>>(request, cancellationToken);
        }

        /// <summary>
        /// Creates a new ERP Commitment in the specified Veldalin Company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment belongs or will belong.</param>
        /// <param name="jobId">The ID of the Job to which the Commitment belongs.</param>
        /// <param name="commitment">The commitment being created.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<Commitment>> CreateAsync(
            long companyId,
            long jobId,
            Commitment commitment,
            CancellationToken cancellationToken = default)
        {
            // The anonymous member names become the JSON keys. The commitment nests under
            // "commitment", and the scope sits beside it in the body.
            var payload = new { company_id = companyId, job_id = jobId, commitment = commitment };
            // A POST to the collection path creates a record.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitments")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(payload));

            // The response is read as the created commitment.
            return ToResponseAsync<Commitment>(request, cancellationToken);
        }

        /// <summary>
        /// Creates a new ERP Commitment in the specified Veldalin Company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment belongs or will belong.</param>
        /// <param name="jobOriginId">The origin ID of the Job to which the Commitment belongs.</param>
        /// <param name="commitment">The commitment being created.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<Commitment>> CreateAsync(
            long companyId,
            string jobOriginId,
            Commitment commitment,
            CancellationToken cancellationToken = default)
        {
            // Same as the numeric create, with "job_origin_id" in place of "job_id".
            var payload = new { company_id = companyId, job_origin_id = jobOriginId, commitment = commitment };
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitments")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(payload));

            // The response is read as the created commitment.
            return ToResponseAsync<Commitment>(request, cancellationToken);
        }

        /// <summary>
        /// Updates an ERP Commitment in the specified Veldalin Company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment belongs or will belong.</param>
        /// <param name="jobId">The ID of the Job to which the Commitment belongs.</param>
        /// <param name="commitment">The commitment being updated.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<Commitment>> UpdateAsync(
            long companyId,
            long jobId,
            Commitment commitment,
            CancellationToken cancellationToken = default)
        {
            // The whole commitment is sent, together with its company and job scope.
            var payload = new { company_id = companyId, job_id = jobId, commitment = commitment };
            // The record is chosen by commitment.Id, so the model needs its service ID. A null
            // commitment throws before the request exists.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_commitments/{commitment.Id}")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            // The response is read as the updated commitment.
            return ToResponseAsync<Commitment>(request, cancellationToken);
        }

        /// <summary>
        /// Updates an ERP Commitment in the specified Veldalin Company.
        /// </summary>
        /// <param name="companyId">The ID of the Company to which the Commitment belongs or will belong.</param>
        /// <param name="jobOriginId">The origin ID of the Job to which the ERP Commitment belongs.</param>
        /// <param name="commitment">The commitment being updated.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<Commitment>> UpdateAsync(
            long companyId,
            string jobOriginId,
            Commitment commitment,
            CancellationToken cancellationToken = default)
        {
            // The job is named by origin ID in the body, under "job_origin_id".
            var payload = new { company_id = companyId, job_origin_id = jobOriginId, commitment = commitment };
            // The path uses the numeric commitment Id regardless of how the job is named.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_commitments/{commitment.Id}")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            // The response is read as the updated commitment.
            return ToResponseAsync<Commitment>(request, cancellationToken);
        }

        /// <summary>
        /// Syncs a list of ERP Commitments in the specified Veldalin Company.
        /// </summary>
        /// <param name="companyId">The ID of the specified Veldalin Company.</param>
        /// <param name="jobId">The ID of the job in the specified Veldalin Company.</param>
        /// <param name="commitments">A list of the ERP Commitments.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<SyncResponse<Commitment>>> SyncAsync(
            long companyId,
            long jobId,
            IList<Commitment> commitments,
            CancellationToken cancellationToken = default)
        {
            // The list nests under the plural key "commitments", and the whole batch goes in one
            // request body.
            var payload = new { company_id = companyId, job_id = jobId, commitments = commitments };
            // A PATCH to the fixed sync path, not to any record's path.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitments/sync")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            // The reply is a sync wrapper around commitments carrying the batch outcome.
            return ToResponseAsync<SyncResponse<Commitment>>(request, cancellationToken);
        }

        /// <summary>
        /// Syncs a list of ERP Commitments in the specified Veldalin Company.
        /// </summary>
        /// <param name="companyId">The ID of the specified Veldalin Company.</param>
        /// <param name="jobOriginId">The origin ID of the job in the specified Veldalin Company.</param>
        /// <param name="commitments">A list of the ERP Commitments.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to control cancellation if task needs to be halted.</param>
        public Task<IVeldalinResponse<SyncResponse<Commitment>>> SyncAsync(
            long companyId,
            string jobOriginId,
            IList<Commitment> commitments,
            CancellationToken cancellationToken = default)
        {
            // Same batch body as the numeric sync, scoped by "job_origin_id".
            var payload = new { company_id = companyId, job_origin_id = jobOriginId, commitments = commitments };
            // Same PATCH to the sync path as the numeric overload.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_commitments/sync")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            // The reply is read as a sync wrapper around commitments.
            return ToResponseAsync<SyncResponse<Commitment>>(request, cancellationToken);
        }
    }
}
