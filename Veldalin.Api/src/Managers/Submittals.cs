namespace Veldalin.Api.Managers
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Veldalin.Api.Auth;
    using Veldalin.Api.Config;
    using Veldalin.Api.Converters;
    using Veldalin.Api.Extensions;
    using Veldalin.Api.Models;
    using Veldalin.Api.Services;
    using Veldalin.Api.Wrappers;

    /// <summary>
    /// Submittal endpoints for a project, plus one company-level list of submittal types.
    /// </summary>
    public class Submittals : BaseManager, ISubmittals
    {
        public Submittals(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <summary>
        ///     Gets a list of submittals.
        /// </summary>
        /// <param name="projectId">Project id</param>
        public Task<IVeldalinResponse<IList<Submittal>>> ListAsync(long projectId, CancellationToken cancellationToken = default)
        {
            // No paging parameters are added here, so the service's default page is what comes
            // back.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/submittals")
                .Method(RequestMethod.Get);

            return ToResponseAsync<IList<Submittal>>(request, cancellationToken);
        }

        /// <summary>
        ///     Gets a list of users that are potential Submittal Managers. The data returned is what should be used in the
        ///     submittal_manager_id field of a create/update request. Please note this endpoint will only return users that are
        ///     still active on the project and have a standard or limited level login.
        /// </summary>
        /// <remarks>Pagination parameters are not supported on this endpoint.</remarks> 
        /// <param name="projectId">Project id</param>
        public Task<IVeldalinResponse<IList<User>>> ListPotentialSubmittalManagers(long projectId, CancellationToken cancellationToken = default)
        {
            // This list takes no paging parameters.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/submittals/potential_submittal_managers")
                .Method(RequestMethod.Get);

            return ToResponseAsync<IList<User>>(request, cancellationToken);
        }

        /// <summary>
        ///     Gets a list of companies that are potential Responsible Contracts.
        /// </summary>
        /// <remarks>Pagination parameters are not supported on this endpoint.</remarks> 
        /// <param name="projectId">Project id</param>
        public Task<IVeldalinResponse<IList<VendorCompact>>> ListPotentialResponsibleContractors(long projectId, CancellationToken cancellationToken = default)
        {
            // This list takes no paging parameters either.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/submittals/potential_responsible_contractors")
                .Method(RequestMethod.Get);

            return ToResponseAsync<IList<VendorCompact>>(request, cancellationToken);
        }

        /// <summary>
        ///     Gets the attachments on all of the company's submittals with markup, if any exist.
        /// </summary>
        /// <param name="projectId">Project id</param>
        /// <param name="pageNumber">Page number</param>
        /// <param name="pageSize">Page Size</param>
        public Task<IVeldalinResponse<IList<SubmittalAttachment>>> ListAttachmentsAsync(long projectId, int? pageNumber = default, int? pageSize = default, CancellationToken cancellationToken = default)
        {
            // This is the only submittal list in this class that passes paging parameters.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/submittals/attachments_with_markup")
                .Method(RequestMethod.Get)
                .PagingParams(pageNumber, pageSize);

            return ToResponseAsync<IList<SubmittalAttachment>>(request, cancellationToken);
        }

        /// <summary>
        ///     Gets a list of submittal filter options.
        /// </summary>
        /// <param name="projectId">Project id</param>
        public Task<IVeldalinResponse<IList<KeyValuePair<string, string>>>> ListSubmittalTypes(long projectId, CancellationToken cancellationToken = default)
        {
            // The filter options endpoint for submittal type returns plain key and value string
            // pairs, not SubmittalType models.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/submittals/filter_options/type").Method(RequestMethod.Get);

            return ToResponseAsync<IList<KeyValuePair<string, string>>>(request, cancellationToken);
        }

        /// <summary>
        ///     Gets a list of submittal types.
        /// </summary>
        /// <param name="companyId">Company id</param>
        public Task<IVeldalinResponse<IList<SubmittalType>>> ListCompanyLevelSubmittalTypes(long companyId, CancellationToken cancellationToken = default)
        {
            // Company-scoped route. It returns full SubmittalType models rather than filter pairs.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/submittal_types")
                .Method(RequestMethod.Get);

            return ToResponseAsync<IList<SubmittalType>>(request, cancellationToken);
        }
        
        /// <summary>
        ///     Creates a submittal.
        /// </summary>
        /// <param name="projectId">Project id</param>
        /// <param name="submittalBody">The submittal model containing the fields and values required to create the submittal object in Veldalin. Please check Response Attributes below to see required/optional attributes.</param>
        /// <remarks>
        /// Version Set to 1.1 to allow for managed_by_id field should you wish to use this field.
        /// </remarks>
        public Task<IVeldalinResponse<Submittal>> CreateAsync(long projectId, SubmittalBodySubmittal submittalBody, CancellationToken cancellationToken = default)
        {
            // This request uses version 1.1, unlike the other calls here, which use 1.0. The
            // submittal is wrapped in a SubmittalBody envelope before serialization.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_1, $"projects/{projectId}/submittals").Method(RequestMethod.Post).Payload(Converter.Serialize(new SubmittalBody
            {
                Submittal = submittalBody
            }));

            return ToResponseAsync<Submittal>(request, cancellationToken);
        }
    }
}
