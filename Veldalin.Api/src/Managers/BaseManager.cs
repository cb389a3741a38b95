/*
 * Every request from a derived manager goes through one pipeline: ToResponseAsync adds the default
 * headers and a bearer token, marks the body as JSON, and runs the request either directly or
 * through the service queue. If the response is Unauthorized, it refreshes the session once,
 * rebuilds the headers with the new token and sends the request again. The final response is
 * parsed with the shared Converter. Generic and non-generic overloads follow the same steps; the
 * generic ones add the result type T.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Diagnostics;
using Veldalin.Api.Auth;
using Veldalin.Api.Caching;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Extensions;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Managers
{
    public abstract class BaseManager
    {
        #region Protected Constructors

        protected BaseManager(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
        {
            Config = config;
            Service = service;
            Converter = converter;
            Auth = auth;
        }

        #endregion Protected Constructors

        #region Protected Properties

        protected IAuthRepository Auth { get; }

        protected IVeldalinConfig Config { get; }

        protected IVeldalinConverter Converter { get; }

        protected IVeldalinService Service { get; }

        #endregion Protected Properties

        #region Protected Methods

        /// <summary>
        /// Gets its token from Auth only when the caller passes null; the retry path passes the
        /// refreshed session token instead. If the token is null or empty, neither AccessToken nor
        /// the Authorization header is set, and the request goes out without credentials.
        /// </summary>
        protected async Task<IVeldalinRequest> AddAuthorizationAsync(IVeldalinRequest request, string accessToken = null, CancellationToken cancellationToken = default)
        {
            Guard.IsNotNull(request, nameof(request));

            accessToken ??= await Auth.GetAccessTokenAsync(cancellationToken).ConfigureAwait(false);

            if (!string.IsNullOrEmpty(accessToken))
            {
                request.AccessToken = accessToken;
                // With a token of "abc", the header value is "Bearer abc".
                _ = request.Header("Authorization", "Bearer " + accessToken);
            }

            return request;
        }

        /// <summary>
        /// Sets the User-Agent header on every request. The company header is sent only for a
        /// positive VeldalinCompanyId: 42 sends "42", while 0 or a negative value omits it.
        /// </summary>
        protected IVeldalinRequest AddDefaultHeaders(IVeldalinRequest request)
        {
            _ = request.Header("User-Agent", Config.UserAgent);

            if (Config.VeldalinCompanyId > 0)
            {
                _ = request.Header("Veldalin-Company-Id", $"{Config.VeldalinCompanyId}");
            }

            return request;
        }

        /// <summary>
        /// Refreshes the session before anything else, so the resent request carries the new access
        /// token rather than the one that was rejected.
        /// </summary>
        protected async Task<IVeldalinResponse> RetryExpiredTokenRequest(IVeldalinRequest request, CancellationToken cancellationToken)
        {
            Guard.IsNotNull(request, nameof(request));

            var session = await Auth.RefreshSessionAsync(cancellationToken).ConfigureAwait(false);

            _ = AddDefaultHeaders(request);
            _ = await AddAuthorizationAsync(request, session.AccessToken, cancellationToken).ConfigureAwait(false);
            // The resend always calls Service.ToResponseAsync directly, even when the first
            // attempt was queued.
            var response = await Service.ToResponseAsync(request, cancellationToken).ConfigureAwait(false);
            return response;
        }

        protected async Task<IVeldalinResponse<T>> RetryExpiredTokenRequest<T>(IVeldalinRequest request, CancellationToken cancellationToken)
            where T : class
        {
            Guard.IsNotNull(request, nameof(request));

            var session = await Auth.RefreshSessionAsync(cancellationToken).ConfigureAwait(false);

            _ = AddDefaultHeaders(request);
            _ = await AddAuthorizationAsync(request, session.AccessToken, cancellationToken).ConfigureAwait(false);
            var response = await Service.ToResponseAsync<T>(request, cancellationToken).ConfigureAwait(false);
            return response;
        }

        protected async Task<IVeldalinResponse> ToResponseAsync(IVeldalinRequest request, CancellationToken cancellationToken)
        {
            var response = await ToResponseAsync(request, false, cancellationToken).ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// Headers and authorization are added before ContentType and execution, so a retry inside
        /// ExecuteRequest starts from a request that is already fully built.
        /// </summary>
        protected async Task<IVeldalinResponse> ToResponseAsync(IVeldalinRequest request, bool queueRequest, CancellationToken cancellationToken)
        {
            Guard.IsNotNull(request, nameof(request));

            _ = AddDefaultHeaders(request);
            _ = await AddAuthorizationAsync(request, null, cancellationToken).ConfigureAwait(false);

            // Set on every call, including GET and DELETE requests that carry no payload.
            request.ContentType = "application/json";

            var response = await ExecuteRequest(request, queueRequest, cancellationToken).ConfigureAwait(false);
            // Parsing happens after any retry, so the caller gets the parsed result of the final
            // response.
            return response.ParseResults(Converter);
        }

        protected async Task<IVeldalinResponse<T>> ToResponseAsync<T>(IVeldalinRequest request, CancellationToken cancellationToken)
                    where T : class
        {
            var response = await ToResponseAsync<T>(request, false, cancellationToken).ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// Mirrors the non-generic overload; T is passed through to the service call and to
        /// ParseResults.
        /// </summary>
        protected async Task<IVeldalinResponse<T>> ToResponseAsync<T>(IVeldalinRequest request, bool queueRequest, CancellationToken cancellationToken)
            where T : class
        {
            Guard.IsNotNull(request, nameof(request));

            _ = AddDefaultHeaders(request);
            _ = await AddAuthorizationAsync(request, null, cancellationToken).ConfigureAwait(false);

            request.ContentType = "application/json";

            var response = await ExecuteRequest<T>(request, queueRequest, cancellationToken).ConfigureAwait(false);
            return response.ParseResults<T>(Converter);
        }

        private async Task<IVeldalinResponse> ExecuteRequest(IVeldalinRequest request, bool queueRequest, CancellationToken cancellationToken)
        {
            // queueRequest picks between EnqueueAsync and ToResponseAsync; the public two-argument
            // overloads always pass false.
            var response = queueRequest ? await Service.EnqueueAsync(request, cancellationToken).ConfigureAwait(false) : await Service.ToResponseAsync(request, cancellationToken).ConfigureAwait(false);

            // At most one retry: the refreshed response is returned as is, even if it is still
            // Unauthorized.
            if (response.Status == ResponseStatus.Unauthorized)
            {
                response = await RetryExpiredTokenRequest(request, cancellationToken).ConfigureAwait(false);
            }

            return response;
        }

        private async Task<IVeldalinResponse<T>> ExecuteRequest<T>(IVeldalinRequest request, bool queueRequest, CancellationToken cancellationToken)
                    where T : class
        {
            // Same choice as the non-generic ExecuteRequest, with T passed through to the service.
            var response = queueRequest ? await Service.EnqueueAsync<T>(request, cancellationToken).ConfigureAwait(false) : await Service.ToResponseAsync<T>(request, cancellationToken).ConfigureAwait(false);

            if (response.Status == ResponseStatus.Unauthorized)
            {
                response = await RetryExpiredTokenRequest<T>(request, cancellationToken).ConfigureAwait(false);
            }

            return response;
        }

        #endregion Protected Methods
    }
}
