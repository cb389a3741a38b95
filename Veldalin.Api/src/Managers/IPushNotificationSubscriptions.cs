using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the PushNotificationSubscriptions manager.
    /// </summary>
    public interface IPushNotificationSubscriptions
    {
        /// <summary>
        /// Returns a list of push notification subscriptions.
        /// </summary>
        /// <param name="projectId"> (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<PushNotificationSubscription>>> ListAsync(long projectId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Updates a push notification subscription.
        /// Authenticated user must be a member of the project. Update is restricted to logged in user subscriptions.
        /// </summary>
        /// <param name="projectId">(required)</param>
        /// <param name="pushNotificationSubscription"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<PushNotificationSubscription>> UpdateAsync(long projectId, PushNotificationSubscription pushNotificationSubscription, CancellationToken cancellationToken = default);
    }
}
