/*
 * Lists regions, and the subregions of one region, from the internal V1.0 endpoint with two
 * unpaged GET requests; neither takes a project id. Each call builds its own request from the
 * configured base URI and returns the inherited ToResponseAsync task.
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
	public class Regions : BaseManager, IRegions
	{
		public Regions(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
			: base(config, service, converter, auth) { }

		public Task<IVeldalinResponse<IList<Region>>> ListRegionsAsync(
			CancellationToken cancellationToken = default(CancellationToken))
		{
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "internal/regions")
				.Method(RequestMethod.Get);

			return ToResponseAsync<IList<Region>>(request, cancellationToken);
		}

		public Task<IVeldalinResponse<IList<Subregion>>> ListSubRegionsAsync(
			string regionId,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			// The region id is a string joined into the path by plain concatenation, with no
			// encoding or null check here. A null id yields internal/regions//subregions.
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "internal/regions/" + regionId + "/subregions")
				.Method(RequestMethod.Get);

			return ToResponseAsync<IList<Subregion>>(request, cancellationToken);
		}
	}
}
