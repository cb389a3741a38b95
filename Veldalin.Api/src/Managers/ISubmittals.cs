using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Submittals manager.
    /// </summary>
    public interface ISubmittals
    {
        /// <summary>
        /// Returns a list of Submittals.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<Submittal>>> ListAsync(long projectId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a list of users available to be submittal managers.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<User>>> ListPotentialSubmittalManagers(long projectId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a list of companies available to be responsible contractors.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<VendorCompact>>> ListPotentialResponsibleContractors(long projectId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a list of submittal attachments in a project.
        /// </summary>
        /// <param name="projectId">Retrieves submittal attachments in the project. (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<SubmittalAttachment>>> ListAttachmentsAsync(long projectId, int? pageNumber = null, int? pageSize = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a list of installed submittal types associated to projects in a company. Only installed submittal types will appear in the search.
        /// </summary>
        /// <param name="projectId">Retrieves submittal attachments in the project. (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<KeyValuePair<string, string>>>> ListSubmittalTypes(long projectId, CancellationToken cancellationToken = default);
        /// <summary>
        /// Lists the submittal types at company level rather than for one project, returning typed
        /// records instead of the key/value pairs that the project-level ListSubmittalTypes gives
        /// back. The company must be identified by companyId; no project id is taken, so results
        /// are not narrowed to any single project.
        /// </summary>
        Task<IVeldalinResponse<IList<SubmittalType>>> ListCompanyLevelSubmittalTypes(long companyId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Create submittal.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="submittalBody"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<Submittal>> CreateAsync(long projectId, SubmittalBodySubmittal submittalBody, CancellationToken cancellationToken = default);
    }
}
