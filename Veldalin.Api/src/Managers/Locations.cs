/*
 * Reads and creates locations under a project's projects/{projectId}/locations collection. Both
 * methods address the same path and differ only in verb and payload. Listing adds paging
 * parameters, while creating serializes the body with the injected converter.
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
    public class Locations : BaseManager, ILocations
    {
        public Locations(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <summary>
        /// Unlike Forms.ListAsync, pageNumber and pageSize have no defaults here, so callers must
        /// pass both, even if the value is null.
        /// </summary>
        public Task<IVeldalinResponse<IList<Location>>> ListAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/locations")
                .Method(RequestMethod.Get)
                .PagingParams(pageNumber, pageSize);

            return ToResponseAsync<IList<Location>>(request, cancellationToken);
        }


        public Task<IVeldalinResponse<Location>> CreateAsync(long projectId, LocationCreateBody body, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The body is serialized synchronously while the request is built, so a converter
            // exception is thrown by CreateAsync itself rather than through the returned task.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/locations")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize<LocationCreateBody>(body));

            return ToResponseAsync<Location>(request, cancellationToken);
        }
    }
}
