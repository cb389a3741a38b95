/*
 * Lists the punch item types of one project through a single paged GET on the V1.0
 * punch_item_types endpoint. The constructor only forwards its four dependencies to BaseManager.
 * The list method builds a request from the configured base URI and hands it, with the
 * cancellation token, to the inherited ToResponseAsync. The project id and paging go through the
 * ProjectIdParam and PagingParams extensions rather than the path. Both page arguments are
 * nullable and are passed to PagingParams as given.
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
	public class PunchItemTypes : BaseManager, IPunchItemTypes
	{
		public PunchItemTypes(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
			: base(config, service, converter, auth) { }

		public Task<IVeldalinResponse<IList<PunchItemType>>> ListAsync(
			long projectId,
			int? pageNumber,
			int? pageSize,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "punch_item_types")
				.Method(RequestMethod.Get)
				.ProjectIdParam(projectId)
				.PagingParams(pageNumber, pageSize);

			return ToResponseAsync<IList<PunchItemType>>(request, cancellationToken);
		}
	}
}
