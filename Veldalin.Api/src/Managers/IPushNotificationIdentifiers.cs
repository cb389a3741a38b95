using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the PushNotificationIdentifiers manager.
    /// </summary>
    public interface IPushNotificationIdentifiers
    {
        /// <summary>
        /// Creates a push notification identifier.
        /// </summary>
        /// <param name="body"></param>
        /// <param name="platform"> Use this param to create, list, and check your push notifications.</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<PushNotificationIdentifier>> CreateAsync(PushNotificationIdentifierBody body, PushNotificationIdentifiers.Platform platform, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes a push notification identifier from the users identifiers
        /// </summary>
        /// <param name="body"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse> DeleteAsync(PushNotificationIdentifierBody body, CancellationToken cancellationToken = default);
    }
}
