/*
 * Lists and syncs cost codes at company and project level, and fetches a company's ERP view.
 * Company-level calls use the standard_cost_code paths with CompanyIdParam, while project-level
 * calls use cost_codes paths with ProjectIdParam. Sync calls send a serialized body with PATCH.
 * The ERP view call is the only async method: it awaits a version 2.0 response wrapped in
 * CompanyErpResponse and copies it into a response that carries CompanyErp directly.
 */
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Extensions;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    public class CostCodes : BaseManager, ICostCodes
    {
        public CostCodes(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth) : base(config, service, converter, auth) { }

        public Task<IVeldalinResponse<IList<StandardCostCodeList>>> ListCostCodeListsAsync(long companyId, CancellationToken cancellationToken = default)
        {
            // The company id is sent through CompanyIdParam; the path itself carries no id.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "standard_cost_code_lists")
            .Method(RequestMethod.Get)
            .CompanyIdParam(companyId);
            return ToResponseAsync<IList<StandardCostCodeList>>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<IList<StandardCostCode>>> ListCompanyCostCodesAsync(long companyId, long costCodeListId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "standard_cost_codes")
            .Method(RequestMethod.Get)
            .CompanyIdParam(companyId)
            .Param("standard_cost_code_list_id", costCodeListId)
            .PagingParams(pageNumber, pageSize);
            return ToResponseAsync<IList<StandardCostCode>>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<IList<CostCode>>> ListProjectCostCodesAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "cost_codes")
            .Method(RequestMethod.Get)
            .ProjectIdParam(projectId)
            .PagingParams(pageNumber, pageSize);
            return ToResponseAsync<IList<CostCode>>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<CompanyCostCodeSyncResponse>> SyncCompanyCostCodesAsync(long companyId, CompanyCostCodeSyncBody body, CancellationToken cancellationToken = default)
        {
            // The company id is attached as a parameter and the body is serialized last; the
            // result is read as CompanyCostCodeSyncResponse, not as a list of codes.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "standard_cost_codes/sync")
            .Method(RequestMethod.Patch)
            .CompanyIdParam(companyId)
            .Payload(Converter.Serialize(body));
            return ToResponseAsync<CompanyCostCodeSyncResponse>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<ProjectCostCodeSyncResponse>> SyncProjectCostCodesAsync(long projectId, ProjectCostCodeSyncBody body, CancellationToken cancellationToken = default)
        {
            // Project counterpart of SyncCompanyCostCodesAsync, scoped with ProjectIdParam on the
            // cost_codes/sync path.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "cost_codes/sync")
            .Method(RequestMethod.Patch)
            .ProjectIdParam(projectId)
            .Payload(Converter.Serialize(body));
            return ToResponseAsync<ProjectCostCodeSyncResponse>(request, cancellationToken);
        }

        public async Task<IVeldalinResponse<CompanyErp>> GetCompanyErpViewAsync(long companyId, CancellationToken cancellationToken = default)
        {
            // Uses version 2.0 with view=erp on the company path, while the other calls here use
            // 1.0.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V2_0, $"companies/{companyId}")
                .Method(RequestMethod.Get)
                .Param("view", "erp");

            // ConfigureAwait(false) lets the continuation run off the caller's synchronization
            // context, which avoids deadlocks when callers block on the task. The envelope's Data
            // is then copied out. If ResponseObject is null, the ?. operator makes the new
            // ResponseObject null, while status, error, headers, content and the request snapshot
            // still pass through unchanged.
            var response = await ToResponseAsync<CompanyErpResponse>(request, cancellationToken).ConfigureAwait(false);
            
            // Unpack
            return new VeldalinResponse<CompanyErp>
            {
                ResponseObject = response.ResponseObject?.Data,
                ContentString = response.ContentString,
                Status = response.Status,
                StatusCode = response.StatusCode,
                Error = response.Error,
                Headers = response.Headers,
                RequestSnapshot = response.RequestSnapshot
            };
        }
    }
}
