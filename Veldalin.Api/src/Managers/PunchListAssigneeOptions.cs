/*
 * Fetches the users who can be assigned on a project's punch list with one unpaged GET. Unlike the
 * punch item managers, it places the project id in the path under projects/{projectId} instead of
 * adding it with ProjectIdParam. The result is typed as a list of User.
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
	public class PunchListAssigneeOptions : BaseManager, IPunchListAssigneeOptions
	{
		public PunchListAssigneeOptions(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
			: base(config, service, converter, auth) { }

		public Task<IVeldalinResponse<IList<User>>> ListAsync(
			long projectId,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/punch_list_assignee_options")
				.Method(RequestMethod.Get);

			return ToResponseAsync<IList<User>>(request, cancellationToken);
		}
	}
}
