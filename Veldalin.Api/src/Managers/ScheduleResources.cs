/*
 * Lists and creates schedule resources on the V1.0 resources endpoint. The list call is a paged
 * GET scoped with ProjectIdParam. The create call instead places the project id inside a
 * ScheduleResourceRequestBody alongside the resource and POSTs that wrapper, so the two methods
 * carry the project id differently.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Extensions;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Managers
{
	public class ScheduleResources : BaseManager, IScheduleResources
	{
		public ScheduleResources(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
			: base(config, service, converter, auth) { }

		public Task<IVeldalinResponse<IList<ScheduleResource>>> ListScheduleResourcesAsync(
			long projectId,
			int? pageNumber,
			int? pageSize,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "resources")
				.Method(RequestMethod.Get)
				.ProjectIdParam(projectId)
				.PagingParams(pageNumber, pageSize);

			return ToResponseAsync<IList<ScheduleResource>>(request, cancellationToken);
		}

		public Task<IVeldalinResponse<ScheduleResource>> CreateScheduleResourceAsync(
			long projectId,
			ScheduleResourceBody scheduleResource,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			// The POST chain has no ProjectIdParam, so the project id reaches the request only
			// through this wrapper's serialized body.
			ScheduleResourceRequestBody body = new ScheduleResourceRequestBody
			{
				ProjectId = projectId,
				Resource = scheduleResource
			};

			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "resources")
				.Method(RequestMethod.Post)
				.Payload(Converter.Serialize(body));

			return ToResponseAsync<ScheduleResource>(request, cancellationToken);
		}
	}
}
