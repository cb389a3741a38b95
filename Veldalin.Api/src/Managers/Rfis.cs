/*
 * Lists and creates RFIs for a project through the V1.0 projects/{projectId}/rfis path, using GET
 * for the list and POST for creation. The project id sits in the path for both calls, so neither
 * uses ProjectIdParam.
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
	public class Rfis : BaseManager, IRfis
	{
		public Rfis(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
			: base(config, service, converter, auth) { }

		public Task<IVeldalinResponse<IList<Rfi>>> ListAsync(
			long projectId,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/rfis")
				.Method(RequestMethod.Get);

			return ToResponseAsync<IList<Rfi>>(request, cancellationToken);
		}

		public Task<IVeldalinResponse<Rfi>> CreateAsync(
			long projectId,
			Rfi rfi,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			// new { rfi } produces an anonymous type whose property takes the parameter's name, so
			// the RFI is serialized nested under an rfi property.
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/rfis")
				.Method(RequestMethod.Post)
				.Payload(Converter.Serialize(new { rfi }));

			return ToResponseAsync<Rfi>(request, cancellationToken);
		}
	}
}
