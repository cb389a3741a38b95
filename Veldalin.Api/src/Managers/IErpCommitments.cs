using Veldalin.Api.Models.Erp;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Models;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Each operation comes in two overloads, a long job id or a string job origin id, and the
    /// compiler picks by argument type. An origin id passed as a string selects the origin route
    /// even if it looks numeric. Update takes no commitment id, so the commitment body itself must
    /// identify the record being changed. Sync takes a list of commitments for one job and returns
    /// a SyncResponse of Commitment.
    /// </summary>
    public interface IErpCommitments
    {
        /// <summary>
        /// Show a commitment.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobId">The job unique identifier.</param>
        /// <param name="commitmentId">The commitment unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<Commitment>> ShowAsync(
            long companyId,
            long jobId,
            long commitmentId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Show a commitment.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobOriginId">The job origin identifier. Unique integration identifier shared between Veldalin and the integration partner. This can be any number or text string or combination of both. The syntax is the same used in a URL address. [e.g.; my%20example%20string].</param>
        /// <param name="commitmentId">The commitment unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<Commitment>> ShowAsync(
            long companyId,
            string jobOriginId,
            long commitmentId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// List commitments.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobId">The job unique identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<Commitment>>> ListAsync(
            long companyId,
            long jobId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// List commitments.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobOriginId">The job origin identifier. Unique integration identifier shared between Veldalin and the integration partner. This can be any number or text string or combination of both. The syntax is the same used in a URL address. [e.g.; my%20example%20string].</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<IList<Commitment>>> ListAsync(
            long companyId,
            string jobOriginId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Create a commitment within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobId">The job unique identifier.</param>
        /// <param name="commitment">The commitment to create.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<Commitment>> CreateAsync(
            long companyId,
            long jobId,
            Commitment commitment,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Create a commitment within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobOriginId">The job origin identifier. Unique integration identifier shared between Veldalin and the integration partner. This can be any number or text string or combination of both. The syntax is the same used in a URL address. [e.g.; my%20example%20string].</param>
        /// <param name="commitment">The commitment to create.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<Commitment>> CreateAsync(
            long companyId,
            string jobOriginId,
            Commitment commitment,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Update a commitment within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobId">The job unique identifier.</param>
        /// <param name="commitment">The commitment body to update.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<Commitment>> UpdateAsync(
            long companyId,
            long jobId,
            Commitment commitment,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Update a commitment within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobOriginId">The job origin identifier. Unique integration identifier shared between Veldalin and the integration partner. This can be any number or text string or combination of both. The syntax is the same used in a URL address. [e.g.; my%20example%20string].</param>
        /// <param name="commitment">The commitment body to update.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<Commitment>> UpdateAsync(
            long companyId,
            string jobOriginId,
            Commitment commitment,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Sync commitments within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobId">The job unique identifier.</param>
        /// <param name="commitments">The commitments to sync.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<SyncResponse<Commitment>>> SyncAsync(
            long companyId,
            long jobId,
            IList<Commitment> commitments,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Sync commitments within a job.
        /// </summary>
        /// <param name="companyId">The company unique identifier.</param>
        /// <param name="jobOriginId">The job origin identifier. Unique integration identifier shared between Veldalin and the integration partner. This can be any number or text string or combination of both. The syntax is the same used in a URL address. [e.g.; my%20example%20string].</param>
        /// <param name="commitments">The commitments to sync.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<SyncResponse<Commitment>>> SyncAsync(
            long companyId,
            string jobOriginId,
            IList<Commitment> commitments,
            CancellationToken cancellationToken = default);
    }
}
