/*
 * Asks the server to create the schedules folder for a project with one PUT to
 * schedule_integration/create_schedules_folder, which returns a ScheduleFolder. No body is sent.
 * The project id travels through ProjectIdParam, which is set before Method in the fluent chain,
 * the reverse of the order in the other managers.
 */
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
	public class ScheduleIntegrations : BaseManager, IScheduleIntegrations
	{
		public ScheduleIntegrations(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
			: base(config, service, converter, auth) { }

		public Task<IVeldalinResponse<ScheduleFolder>> CreateSchedulesFoldersAsync(
			long projectId,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "schedule_integration/create_schedules_folder")
				.ProjectIdParam(projectId)
				.Method(RequestMethod.Put);

			return ToResponseAsync<ScheduleFolder>(request, cancellationToken);
		}
	}
}
