/*
 * Wraps the ERP cost code endpoints for one job, addressed either by numeric job id or by string
 * origin id, so each operation is a pair of overloads differing only in that key. Every method
 * builds a VeldalinRequest against Config.VeldalinApiUri at REST version 1.0 and returns the
 * inherited ToResponseAsync task, typed to the expected result. Reads send company and job as
 * request parameters. Create, update and sync instead serialize them, together with the cost code
 * data, into a body through Converter.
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
using CostCode = Veldalin.Api.Models.Erp.CostCode;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;
using Veldalin.Api.Extensions;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Keeps no state of its own; the constructor passes every dependency to BaseManager, which
    /// supplies the Config and Converter used below.
    /// </summary>
    public class ErpCostCodes : BaseManager, IErpCostCodes
    {
        public ErpCostCodes(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth) { }


        public Task<IVeldalinResponse<CostCode>> ShowAsync(long companyId, long jobId, long costCodeId, CancellationToken cancellationToken = default)
        {
            // For costCodeId 42 and jobId 7 this is a GET to erp_cost_codes/42 with the company id
            // and job_id=7 attached as parameters; the cost code id goes in the path only.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_cost_codes/{costCodeId}")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("job_id", jobId);

            return ToResponseAsync<CostCode>(request, cancellationToken);
        }

        /// <summary>
        /// Same request as the numeric overload, but the job is matched through job_origin_id
        /// instead of job_id.
        /// </summary>
        public Task<IVeldalinResponse<CostCode>> ShowAsync(long companyId, string jobOriginId, long costCodeId, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_cost_codes/{costCodeId}")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("job_origin_id", jobOriginId);

            return ToResponseAsync<CostCode>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<IList<CostCode>>> ListAsync(long companyId, long jobId, CancellationToken cancellationToken = default)
        {
            // No id segment in the path, so the result is typed as a list of all cost codes for
            // the job.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_cost_codes")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("job_id", jobId);

            return ToResponseAsync<IList<CostCode>>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<IList<CostCode>>> ListAsync(long companyId, string jobOriginId, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_cost_codes")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .Param("job_origin_id", jobOriginId);

            return ToResponseAsync<IList<CostCode>>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<CostCode>> CreateAsync(long companyId, long jobId, CostCode costCode, CancellationToken cancellationToken = default)
        {
            // Company, job and cost code travel together in one body; unlike the reads, nothing is
            // added as a parameter.
            var payload = new ErpCostCodeCreateRequestOptions<long, long, CostCode>(companyId, jobId, costCode);

            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_cost_codes")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(payload));

            return ToResponseAsync<CostCode>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<CostCode>> CreateAsync(long companyId, string jobOriginId, CostCode costCode, CancellationToken cancellationToken = default)
        {
            // The origin payload type carries the job's string origin id in place of the numeric
            // id.
            var payload = new ErpCostCodeOriginCreateRequestOptions<long, string, CostCode>(companyId, jobOriginId, costCode);

            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_cost_codes")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(payload));

            return ToResponseAsync<CostCode>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<CostCode>> UpdateAsync(long companyId, long jobId, CostCode costCode, CancellationToken cancellationToken = default)
        {
            // Reuses the create payload type, so update sends the same body shape and differs only
            // in method and path.
            var payload = new ErpCostCodeCreateRequestOptions<long, long, CostCode>(companyId, jobId, costCode);

            // The target id comes from costCode.Id, so the caller must set it. A null costCode
            // throws here, before any request exists, and because the method is not async the
            // exception reaches the caller directly rather than through the task.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_cost_codes/{costCode.Id}")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            return ToResponseAsync<CostCode>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<CostCode>> UpdateAsync(long companyId, string jobOriginId, CostCode costCode, CancellationToken cancellationToken = default)
        {
            var payload = new ErpCostCodeOriginCreateRequestOptions<long, string, CostCode>(companyId, jobOriginId, costCode);

            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"erp_cost_codes/{costCode.Id}")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            return ToResponseAsync<CostCode>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<SyncResponse<CostCode>>> SyncAsync(long companyId, long jobId, IList<CostCode> costCodes, CancellationToken cancellationToken = default)
        {
            // The whole list goes in one PATCH to the sync sub-path, and the result is a
            // SyncResponse rather than a single item. Nothing here checks for or skips an empty
            // list.
            var payload = new ErpSyncRequestOptions<long, long, IList<CostCode>>(companyId, jobId, costCodes);

            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_cost_codes/sync")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            return ToResponseAsync<SyncResponse<CostCode>>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<SyncResponse<CostCode>>> SyncAsync(long companyId, string jobOriginId, IList<CostCode> costCodes, CancellationToken cancellationToken = default)
        {
            // Origin variant of the sync payload, keyed by the job's string origin id.
            var payload = new ErpOriginSyncRequestOptions<long, string, IList<CostCode>>(companyId, jobOriginId, costCodes);

            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "erp_cost_codes/sync")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(payload));

            return ToResponseAsync<SyncResponse<CostCode>>(request, cancellationToken);
        }
    }
}
