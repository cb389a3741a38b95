/*
 * Fetches the details of the token used for requests with one version 1.0 GET on the token route.
 */
namespace Veldalin.Api.Managers
{
    using System.Threading;
    using System.Threading.Tasks;
    using Veldalin.Api.Auth;
    using Veldalin.Api.Config;
    using Veldalin.Api.Converters;
    using Veldalin.Api.Extensions;
    using Veldalin.Api.Models;
    using Veldalin.Api.Services;
    using Veldalin.Api.Wrappers;

    public class Tokens : BaseManager, ITokens
    {
        public Tokens(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <summary>
        ///     Retrieves the details of the token associated with your requests.
        /// </summary>
        public Task<IVeldalinResponse<Token>> GetAsync(CancellationToken cancellationToken = default)
        {
            // No ids, filters or paging are added, so the route alone names the resource.
            // ToResponseAsync is typed for a single Token rather than a list.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "token").Method(RequestMethod.Get);

            return ToResponseAsync<Token>(request, cancellationToken);
        }
    }
}
