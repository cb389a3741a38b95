using Veldalin.Api.Models.Erp;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Models;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Job costs follow the same pairing as cost codes: a long job id or a string job origin id,
    /// chosen by argument type. Update has no job cost id parameter, so identity comes from the
    /// body. Sync returns a SyncResponse of JobCost for the list sent.
    /// </summary>
    public interface IErpJobCosts
    {
        /// <summary>
        /// Show a job cost.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobId">The job unique identifier.</param>
        /// <param name="jobCostId">The job cost unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<JobCost>> ShowAsync(
            long companyId,
            long jobId,
            long jobCostId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Show a job cost.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobOriginId">The job origin identifier. Unique integration identifier shared between Veldalin and the integration partner. This can be any number or text string or combination of both. The syntax is the same used in a URL address. [e.g.; my%20example%20string].</param>
        /// <param name="jobCostId">The job cost unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<JobCost>> ShowAsync(
            long companyId,
            string jobOriginId,
            long jobCostId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// List job costs.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobId">The job unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<JobCost>>> ListAsync(
            long companyId,
            long jobId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// List job costs.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobOriginId">The job origin identifier. Unique integration identifier shared between Veldalin and the integration partner. This can be any number or text string or combination of both. The syntax is the same used in a URL address. [e.g.; my%20example%20string].</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<JobCost>>> ListAsync(
            long companyId,
            string jobOriginId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Create a job cost within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobId">The job unique identifier.</param>
        /// <param name="jobCost">The job cost to create.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<JobCost>> CreateAsync(
            long companyId,
            long jobId,
            JobCost jobCost,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Create a job cost within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobOriginId">The job origin identifier. Unique integration identifier shared between Veldalin and the integration partner. This can be any number or text string or combination of both. The syntax is the same used in a URL address. [e.g.; my%20example%20string].</param>
        /// <param name="jobCost">The job cost to create.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<JobCost>> CreateAsync(
            long companyId,
            string jobOriginId,
            JobCost jobCost,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Update a job cost within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobId">The job unique identifier.</param>
        /// <param name="jobCost">The job cost body to update.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<JobCost>> UpdateAsync(
            long companyId,
            long jobId,
            JobCost jobCost,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Update a job cost within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobOriginId">The job origin identifier. Unique integration identifier shared between Veldalin and the integration partner. This can be any number or text string or combination of both. The syntax is the same used in a URL address. [e.g.; my%20example%20string].</param>
        /// <param name="jobCost">The job cost body to update.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<JobCost>> UpdateAsync(
            long companyId,
            string jobOriginId,
            JobCost jobCost,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Sync job costs within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobId">The job unique identifier.</param>
        /// <param name="jobCosts">The job costs to sync.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<SyncResponse<JobCost>>> SyncAsync(
            long companyId,
            long jobId,
            IList<JobCost> jobCosts,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Sync job costs within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobOriginId">The job origin identifier. Unique integration identifier shared between Veldalin and the integration partner. This can be any number or text string or combination of both. The syntax is the same used in a URL address. [e.g.; my%20example%20string].</param>
        /// <param name="jobCosts">The job costs to sync.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<SyncResponse<JobCost>>> SyncAsync(
            long companyId,
            string jobOriginId,
            IList<JobCost> jobCosts,
            CancellationToken cancellationToken = default);
    }
}
