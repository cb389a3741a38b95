/*
 * Reads, lists, creates, updates and syncs projects through version 1.0 of the API. Projects are
 * scoped by company, so most methods attach the company id as a parameter, while SyncAsync carries
 * it in the body instead. Each method builds a VeldalinRequest on the configured API root and
 * returns the task from the inherited ToResponseAsync. The result is typed as a Project, a list of
 * Project, or untyped for sync.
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
    /// <inheritdoc />
    public class Projects : BaseManager, IProjects
    {
        /// <summary>
        /// Creates a new instance of the <see cref="Projects" /> manager.
        /// </summary>
        /// <param name="config">Configuration containing resource locations and Veldalin environment details.</param>
        /// <param name="service">Veldalin HTTP service.</param>
        /// <param name="converter">The converter for responses.</param>
        /// <param name="auth">Auth repository.</param>
        public Projects(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <inheritdoc />
        public Task<IVeldalinResponse<Project>> GetAsync(
            long companyId,
            long projectId,
            CancellationToken cancellationToken = default)
        {
            // The project id selects the path, for example projects/9, and the company id goes on
            // as a parameter.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId);

            return ToResponseAsync<Project>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<IList<Project>>> ListAsync(
            long companyId,
            int? pageNumber,
            int? pageSize,
            CancellationToken cancellationToken = default)
        {
            // The nullable page number and size are handed to PagingParams as received, null
            // included.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "projects")
                .Method(RequestMethod.Get)
                .CompanyIdParam(companyId)
                .PagingParams(pageNumber, pageSize);

            return ToResponseAsync<IList<Project>>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<Project>> CreateAsync(
            long companyId,
            Project project,
            CancellationToken cancellationToken = default)
        {
            // The Project model is serialized whole, with no wrapping key.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "projects")
                .Method(RequestMethod.Post)
                .CompanyIdParam(companyId)
                .Payload(Converter.Serialize(project));

            return ToResponseAsync<Project>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse<Project>> UpdateAsync(
            long companyId,
            Project project,
            CancellationToken cancellationToken = default)
        {
            // The target comes from project.Id, so the model must carry the existing id. The whole
            // model, Id included, is serialized as the body.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{project.Id}")
                .Method(RequestMethod.Patch)
                .CompanyIdParam(companyId)
                .Payload(Converter.Serialize(project));

            return ToResponseAsync<Project>(
                request,
                cancellationToken);
        }


        /// <inheritdoc />
        public Task<IVeldalinResponse> SyncAsync(
            long companyId,
            IList<Project> projects,
            CancellationToken cancellationToken = default)
        {
            // The anonymous object gives a body with company_id and a projects key taken from the
            // parameter name. Renaming the parameter changes the JSON key.
            var body = new
            {
                company_id = companyId,
                projects
            };

            // Sync sends a PATCH to projects/sync without a company id parameter. The company id
            // reaches the server only through the body.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "projects/sync")
                .Method(RequestMethod.Patch)
                .Payload(Converter.Serialize(body));

            return ToResponseAsync(
                request,
                cancellationToken);
        }
    }
}
