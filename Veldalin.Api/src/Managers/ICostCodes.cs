/*
 * Declares cost code calls at two levels: the standard cost code lists of a company and their
 * codes, and the cost codes of one project. Each level has a sync call that takes a body and
 * returns a sync result, and a separate call reads the company ERP view.
 */
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the <see cref="CostCodes" /> manager.
    /// </summary>
    public interface ICostCodes
    {
        Task<IVeldalinResponse<IList<StandardCostCodeList>>> ListCostCodeListsAsync(long companyId, CancellationToken cancellationToken = default);

        /// <summary>
        /// A company's codes are read one list at a time, chosen by costCodeListId, with a nullable
        /// page number and page size.
        /// </summary>
        Task<IVeldalinResponse<IList<StandardCostCode>>> ListCompanyCostCodesAsync(long companyId, long costCodeListId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse<IList<CostCode>>> ListProjectCostCodesAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse<CompanyCostCodeSyncResponse>> SyncCompanyCostCodesAsync(long companyId, CompanyCostCodeSyncBody body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Project sync is keyed by projectId alone, with no company ID.
        /// </summary>
        Task<IVeldalinResponse<ProjectCostCodeSyncResponse>> SyncProjectCostCodesAsync(long projectId, ProjectCostCodeSyncBody body, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse<CompanyErp>> GetCompanyErpViewAsync(long companyId, CancellationToken cancellationToken = default);
    }
}
