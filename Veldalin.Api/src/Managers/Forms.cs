/*
 * Lists the forms of one project, one page at a time, through the projects/{projectId}/forms
 * endpoint.
 */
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

namespace Veldalin.Api.Managers
{
    public class Forms : BaseManager, IForms
    {
        public Forms(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        public Task<IVeldalinResponse<IList<Form>>> ListAsync(long projectId, int? pageNumber = null, int? pageSize = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The project id goes into the path. pageNumber and pageSize default to null and are
            // passed to PagingParams unchanged, so a caller can omit either one.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/forms")
                .Method(RequestMethod.Get)
                .PagingParams(pageNumber, pageSize);

            return ToResponseAsync<IList<Form>>(request, cancellationToken);
        }
    }
}
