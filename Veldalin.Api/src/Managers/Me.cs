/*
 * Asks the API for the user the current access token belongs to, through one GET request built on
 * VeldalinApiUri and handed to the inherited ToResponseAsync.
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

    /// <summary>
    /// The user the access token belongs to.
    /// </summary>
    public class Me : BaseManager, IMe
    {
        /// <summary>
        /// All four dependencies, the auth repository among them, are passed unchanged to
        /// BaseManager.
        /// </summary>
        public Me(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <inheritdoc />
        public Task<IVeldalinResponse<User>> ShowAsync(CancellationToken cancellationToken = default)
        {
            // RestVersion.V1_0 places "me" under the rest/v1.0/ prefix of VeldalinApiUri, with no
            // project or company in the path.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "me").Method(RequestMethod.Get);

            return ToResponseAsync<User>(request, cancellationToken);
        }
    }
}
