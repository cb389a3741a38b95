/*
 * Reads company data from the Veldalin API: a paged list of companies and the submittal statuses
 * of one company. Each method builds a version 1.0 GET VeldalinRequest and returns the task from
 * the inherited ToResponseAsync, typed to the list it expects.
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
    public class Companies : BaseManager, ICompanies
    {
        public Companies(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth) : base(config, service, converter, auth) { }

        public Task<IVeldalinResponse<IList<Company>>> ListAsync(int? pageNumber, int? pageSize, CancellationToken cancellationToken = default)
        {
            // Either paging value may be null; both are passed to PagingParams as given.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "companies")
            .Method(RequestMethod.Get)
            .PagingParams(pageNumber, pageSize);
            return ToResponseAsync<IList<Company>>(request, cancellationToken);
        }

        public Task<IVeldalinResponse<IList<SubmittalStatus>>> ListSubmittalStatuses(long companyId, CancellationToken cancellationToken = default)
        {
            // The company id sits in the path here, unlike managers that pass it through
            // CompanyIdParam.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/submittal_statuses")
                .Method(RequestMethod.Get);
            return ToResponseAsync<IList<SubmittalStatus>>(request, cancellationToken);
        }
    }
}
