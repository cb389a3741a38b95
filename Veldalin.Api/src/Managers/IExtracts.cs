using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Every extract returns the IExtractsBase abstraction rather than a concrete model, so callers
    /// must cast or inspect the result. Page number and size are nullable and optional. Locale
    /// defaults to "en-US" and is documented as necessary, so passing null overrides that default.
    /// For change order packages, requests and potential change orders, contractType becomes part
    /// of the endpoint path; the documented values are prime_contracts and commitments. Generic
    /// tools also need the tool's id. These methods lack the Async suffix used elsewhere, though
    /// they still return tasks.
    /// </summary>
    public interface IExtracts
    {
        /// <summary>
        /// Extract complete list of all bids that were ever created on the project.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetBids(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of all change events ever created on the project.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetChangeEvents(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of change order packages ever created on the project along with their corresponding data and change order requests under them.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="contractType">
        /// Forms the endpoint url as well: prime_contracts, commitments
        /// </param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetChangeOrderPackages(long projectId,
            string contractType,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of change order requests ever created on the project along with their corresponding data.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="contractType">
        /// Forms the endpoint url as well: prime_contracts, commitments
        /// </param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetChangeOrderRequests(long projectId,
            string contractType,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of daily logs that were ever created on the project along with their corresponding data as well.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetDailyLogs(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of all emails that were ever created on the project.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetEmails(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of generic tools that were ever create on the project from comboboxes to checkboxes to number fields 
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="genericToolId">The Id of the generic tool</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetGenericTools(long projectId,
            long genericToolId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of all incidents that were ever created on the project along with their corresponding data.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetIncidents(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of inspections that were ever created on the project along with their corresponding data.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetInspections(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of all meetings that were ever created on the project along with their corresponding data.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetMeetings(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of all observations that were ever created on the project along with their corresponding data.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetObservations(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of potential change orders ever created on the project along with their corresponding data.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="contractType">
        /// Forms the endpoint url as well: prime_contracts, commitments
        /// </param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetPotentialChangeOrders(long projectId,
            string contractType,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of prime contracts that were ever created on the project along with their invoices and any contract modifications
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetPrimeContracts(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of punch items that were ever created on the project along with their corresponding data And myriad binary attributes as well.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetPunchItems(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of purchase orders that were ever created on the project along with their corresponding data.
        /// </summary>
        /// <param name="projectId">the Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetPurchaseOrders(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of all RFIs that were ever created on the project along with their corresponding data.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetRfis(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of all RFQs that were ever created on the project along with their corresponding data.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetRfqs(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of all site instructions that were ever created on the project.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetSiteInstructions(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of all submittals that were ever created on the project.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetSubmittals(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of all transmittals that were ever created on the project.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetTransmittals(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Extract complete list of all work orders that were ever created on the project along with their corresponding data.
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="pageNumber">optional</param>
        /// <param name="pageSize">optional</param>
        /// <param name="locale">necessary</param>
        Task<IVeldalinResponse<IExtractsBase>> GetWorkOrders(long projectId,
            int? pageNumber = null,
            int? pageSize = null,
            string locale = "en-US",
            CancellationToken cancellationToken = default);
    }
}
