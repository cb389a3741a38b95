/*
 * Exposes the ERP job cost endpoints for a single job, with each operation offered twice: once
 * keyed by numeric job id and once by string origin id. Each method assembles a VeldalinRequest on
 * Config.VeldalinApiUri at REST version 1.0 and returns the task from the inherited
 * ToResponseAsync, typed to the result it expects. Show and list put company and job into request
 * parameters. Create, update and sync serialize company, job and job cost data into a body through
 * Converter.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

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
    /// <summary>
    /// Has no fields; every call builds a fresh request from the inherited Config, so separate
    /// calls share nothing here.
    /// </summary>
    public class ErpJobCosts : BaseManager, IErpJobCosts
    {
        public ErpJobCosts(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth) { }


        public Task<IVeldalinResponse<JobCost>> ShowAsync(long companyId, long jobId, long jobCostId, CancellationToken cancellationToken = default)
        {
            // The job cost id sits in the path and the job key is a parameter. For jobCostId 9 and
            // jobId 3 the request is a GET to erp_job_costs/9 with job_id=3.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_job_costs/{jobCostId}")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("job_id", jobId);

            return ToResponseAsync<JobCost>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<JobCost>> ShowAsync(long companyId, string jobOriginId, long jobCostId, CancellationToken cancellationToken = default)
        {
            // Identical to the numeric overload except that the job key is sent as job_origin_id.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_job_costs/{jobCostId}")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("job_origin_id", jobOriginId);

            return ToResponseAsync<JobCost>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<IList<JobCost>>> ListAsync(long companyId, long jobId, CancellationToken cancellationToken = default)
        {
            // Same parameters as show, but without an id segment, so the response is read as a
            // list of job costs.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_job_costs")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("job_id", jobId);

            return ToResponseAsync<IList<JobCost>>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<IList<JobCost>>> ListAsync(long companyId, string jobOriginId, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_job_costs")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("job_origin_id", jobOriginId);

            return ToResponseAsync<IList<JobCost>>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<JobCost>> CreateAsync(long companyId, long jobId, JobCost jobCost, CancellationToken cancellationToken = default)
        {
            // The body pairs the numeric job id with the job cost; company and job are not also
            // sent as parameters.
            var payload = new ErpJobCostRequestOptions<long, long, JobCost>(companyId, jobId, jobCost);

            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_job_costs")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(payload));

            return ToResponseAsync<JobCost>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<JobCost>> CreateAsync(long companyId, string jobOriginId, JobCost jobCost, CancellationToken cancellationToken = default)
        {
            // Swaps in the origin payload type so the body names the job by its string origin id.
            var payload = new ErpJobCostOriginRequestOptions<long, string, JobCost>(companyId, jobOriginId, jobCost);

            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_job_costs")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(payload));

            return ToResponseAsync<JobCost>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<JobCost>> UpdateAsync(long companyId, long jobId, JobCost jobCost, CancellationToken cancellationToken = default)
        {
            // Update and create share one payload type. Only the PATCH method and the id in the
            // path tell them apart.
            var payload = new ErpJobCostRequestOptions<long, long, JobCost>(companyId, jobId, jobCost);

            // jobCost.Id must already be set, since it forms the path. A null jobCost throws
            // synchronously here, before ToResponseAsync is reached.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_job_costs/{jobCost.Id}")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            return ToResponseAsync<JobCost>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<JobCost>> UpdateAsync(long companyId, string jobOriginId, JobCost jobCost, CancellationToken cancellationToken = default)
        {
            var payload = new ErpJobCostOriginRequestOptions<long, string, JobCost>(companyId, jobOriginId, jobCost);

            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_job_costs/{jobCost.Id}")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            return ToResponseAsync<JobCost>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<SyncResponse<JobCost>>> SyncAsync(long companyId, long jobId, IList<JobCost> jobCosts, CancellationToken cancellationToken = default)
        {
            // All job costs are sent in a single PATCH to erp_job_costs/sync, and the reply is
            // read as a SyncResponse of job costs.
            var payload = new ErpSyncRequestOptions<long, long, IList<JobCost>>(companyId, jobId, jobCosts);

            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_job_costs/sync")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            return ToResponseAsync<SyncResponse<JobCost>>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<SyncResponse<JobCost>>> SyncAsync(long companyId, string jobOriginId, IList<JobCost> jobCosts, CancellationToken cancellationToken = default)
        {
            // The same sync call, with the job identified by its string origin id.
            var payload = new ErpOriginSyncRequestOptions<long, string, IList<JobCost>>(companyId, jobOriginId, jobCosts);

            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_job_costs/sync")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            return ToResponseAsync<SyncResponse<JobCost>>(request, cancellationToken);
        }
    }
}
