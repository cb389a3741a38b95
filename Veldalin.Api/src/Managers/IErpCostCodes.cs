using Veldalin.Api.Models.Erp;
using CostCode = Veldalin.Api.Models.Erp.CostCode;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Models;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Cost codes live under a job, reached by a long job id or a string job origin id; the string
    /// overload is used whenever a string is passed. Update carries no cost code id, so the body
    /// has to identify the cost code. Sync takes many cost codes for one job and returns a
    /// SyncResponse of CostCode.
    /// </summary>
    public interface IErpCostCodes
    {
        /// <summary>
        /// Show a cost code.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobId">The job unique identifier.</param>
        /// <param name="costCodeId">The cost code unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CostCode>> ShowAsync(
            long companyId,
            long jobId,
            long costCodeId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Show a cost code.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobOriginId">The job origin identifier. Unique integration identifier shared between Veldalin and the integration partner. This can be any number or text string or combination of both. The syntax is the same used in a URL address. [e.g.; my%20example%20string].</param>
        /// <param name="costCodeId">The cost code unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CostCode>> ShowAsync(
            long companyId,
            string jobOriginId,
            long costCodeId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// List cost codes.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobId">The job unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<CostCode>>> ListAsync(
            long companyId,
            long jobId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// List cost codes.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobOriginId">The job origin identifier. Unique integration identifier shared between Veldalin and the integration partner. This can be any number or text string or combination of both. The syntax is the same used in a URL address. [e.g.; my%20example%20string].</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<CostCode>>> ListAsync(
            long companyId,
            string jobOriginId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Create a cost code within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobId">The job unique identifier.</param>
        /// <param name="costCode">The cost code to create.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CostCode>> CreateAsync(
            long companyId,
            long jobId,
            CostCode costCode,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Create a cost code within a Job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobOriginId">The job origin identifier. Unique integration identifier shared between Veldalin and the integration partner. This can be any number or text string or combination of both. The syntax is the same used in a URL address. [e.g.; my%20example%20string].</param>
        /// <param name="costCode">The cost code to create.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CostCode>> CreateAsync(
            long companyId,
            string jobOriginId,
            CostCode costCode,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Update a cost code within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobId">The job unique identifier.</param>
        /// <param name="costCode">The cost code body to update.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CostCode>> UpdateAsync(
            long companyId,
            long jobId,
            CostCode costCode,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Update a cost code within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobOriginId">The job origin identifier. Unique integration identifier shared between Veldalin and the integration partner. This can be any number or text string or combination of both. The syntax is the same used in a URL address. [e.g.; my%20example%20string].</param>
        /// <param name="costCode">The cost code body to update.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CostCode>> UpdateAsync(
            long companyId,
            string jobOriginId,
            CostCode costCode,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Sync cost codes within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobId">The job unique identifier.</param>
        /// <param name="costCodes">The cost codes to sync.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<SyncResponse<CostCode>>> SyncAsync(
            long companyId,
            long jobId,
            IList<CostCode> costCodes,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Sync cost codes within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobOriginId">The job origin identifier. Unique integration identifier shared between Veldalin and the integration partner. This can be any number or text string or combination of both. The syntax is the same used in a URL address. [e.g.; my%20example%20string].</param>
        /// <param name="costCodes">The cost codes to sync.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<SyncResponse<CostCode>>> SyncAsync(
            long companyId,
            string jobOriginId,
            IList<CostCode> costCodes,
            CancellationToken cancellationToken = default);
    }
}
