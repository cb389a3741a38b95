/*
 * Registers and removes push notification identifiers on the internal V1.0 endpoint. CreateAsync
 * maps the Platform enum to a lowercase name, sends it as a request header, and POSTs the
 * serialized body. DeleteAsync sends the same kind of body with DELETE and no platform header, and
 * returns a response with no typed result.
 */
using System;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Extensions;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
	public class PushNotificationIdentifiers : BaseManager, IPushNotificationIdentifiers
	{
		/// <summary>
		/// CreateAsync maps only these three values. Any other value, such as a cast integer, makes
		/// it throw before a request is built.
		/// </summary>
		public enum Platform
		{
			Android,
			iOS,
			Windows
		}

		public PushNotificationIdentifiers(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
			: base(config, service, converter, auth) { }

		public Task<IVeldalinResponse<PushNotificationIdentifier>> CreateAsync(
			PushNotificationIdentifierBody body,
			Platform platform,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			string pnPlatform;

			switch (platform)
			{
				case Platform.Android:
					pnPlatform = "android";
					break;
				case Platform.iOS:
					pnPlatform = "ios";
					break;
				case Platform.Windows:
					pnPlatform = "windows";
					break;
				// Reached only by an enum value outside the three named members, for example
				// (Platform)3.
				default:
					throw new ArgumentOutOfRangeException(nameof(platform));
			}

			// The platform travels only in the Veldalin-OSName header, not in the serialized body.
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "internal/push_notification_identifiers")
				.Method(RequestMethod.Post)
				.Header("Veldalin-OSName", pnPlatform)
				.Payload(Converter.Serialize(body));

			return ToResponseAsync<PushNotificationIdentifier>(request, cancellationToken);
		}

		public Task<IVeldalinResponse> DeleteAsync(
			PushNotificationIdentifierBody body,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "internal/push_notification_identifiers")
				.Method(RequestMethod.Delete)
				.Payload(Converter.Serialize(body));

			return ToResponseAsync(request, cancellationToken);
		}
	}
}
