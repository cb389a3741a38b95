/*
 * Reads and updates a project's push notification subscriptions through the V1.0
 * push_notification_subscriptions endpoint. ListAsync issues an unpaged GET scoped with
 * ProjectIdParam. UpdateAsync PATCHes one subscription and takes its id from the object itself, so
 * a model read from the list can be edited and sent back.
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
	public class PushNotificationSubscriptions : BaseManager, IPushNotificationSubscriptions
	{
		public PushNotificationSubscriptions(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
			: base(config, service, converter, auth) { }

		public Task<IVeldalinResponse<IList<PushNotificationSubscription>>> ListAsync(
			long projectId,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "push_notification_subscriptions")
				.Method(RequestMethod.Get)
				.ProjectIdParam(projectId);

			return ToResponseAsync<IList<PushNotificationSubscription>>(request, cancellationToken);
		}

		public Task<IVeldalinResponse<PushNotificationSubscription>> UpdateAsync(
			long projectId,
			PushNotificationSubscription pushNotificationSubscription,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			// The subscription argument must not be null, because its Id is read for the path
			// before anything else. The whole object, id included, is then serialized unwrapped as
			// the payload.
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"push_notification_subscriptions/{pushNotificationSubscription.Id}")
				.Method(RequestMethod.Patch)
				.ProjectIdParam(projectId)
				.Payload(Converter.Serialize(pushNotificationSubscription));

			return ToResponseAsync<PushNotificationSubscription>(request, cancellationToken);
		}
	}
}
