using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Auth;
using Veldalin.Api.Caching;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Extensions;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Analytics
    /// </summary>
    public class Analytics : BaseManager, IAnalytics
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Analytics" /> class.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="service">The service.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="auth">The authentication.</param>
        public Analytics(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Log Event.
        /// </summary>
        /// <param name="companyId">The ID of the Company that the event happened in</param>
        /// <param name="projectId">The ID of the Project that the event happened in</param>
        /// <param name="eventName">The Name of the event</param>
        /// <param name="properties">Additional data to save with the event</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>HTTP 200 - OK.</returns>
        public Task<IVeldalinResponse> CreateAsync(long? companyId, long? projectId, string eventName, object properties = null, CancellationToken cancellationToken = default)
        {
            // The method is not async, so this exception is thrown at the call itself rather than
            // surfacing through the returned Task. Null, empty and whitespace-only names are all
            // rejected.
            if (string.IsNullOrWhiteSpace(eventName))
            {
                throw new ArgumentException(message: $"Parameter must be specified", paramName: nameof(eventName));
            }

            // Company and project IDs are nullable and passed through unchanged, so an event may
            // carry neither. Properties defaults to null when not supplied.
            var body = new
            {
                event_name = eventName,
                company_id = companyId,
                project_id = projectId,
                properties = properties
            };

            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "analytic_events")
                            .Method(RequestMethod.Post)
                            .Payload(Converter.Serialize(body));

            return ToResponseAsync(request, cancellationToken);
        }

        /// <summary>
        /// Creates a bulk analytics.
        /// </summary>
        /// <param name="bulkAnalyticObject">The bulk analytic object.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>HTTP 202 - Accepted.</returns>
        public Task<IVeldalinResponse> CreateBulkAnalyticsAsync(BulkAnalyticObject bulkAnalyticObject, CancellationToken cancellationToken = default)
        {
            // Unlike CreateAsync, nothing is validated here. The object is serialized as the whole
            // body, and null is passed straight to the converter.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "bulk_analytic_events")
                            .Method(RequestMethod.Post)
                            .Payload(Converter.Serialize(bulkAnalyticObject));

            return ToResponseAsync(request, cancellationToken);
        }

        #endregion Public Methods
    }
}
