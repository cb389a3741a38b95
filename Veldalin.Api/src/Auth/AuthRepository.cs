/*
 * Runs the OAuth sign-in, refresh and logout calls against the auth server and keeps the resulting
 * session in a store that the derived class supplies through GetSessionAsync and SetSessionAsync.
 * AuthenticateAsync trades a code for a session. GetAccessTokenAsync hands out the stored access
 * token and refreshes it first when it is within 30 seconds of expiry. LogoutAsync revokes the
 * token and clears the store. Every token request is built by TokenRequest, successful token
 * answers pass through ReadSession, and one semaphore lets only one refresh run at a time.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Exceptions;
using Veldalin.Api.Extensions;
using Veldalin.Api.Models;
using Veldalin.Api.OAuth;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Auth
{
    /// <summary>
    /// OAuth authorization-code flow with refresh over <see cref="IVeldalinService"/>. Derived
    /// classes decide where the session is kept.
    /// </summary>
    public abstract class AuthRepository : IAuthRepository
    {
        /// <summary>
        /// A token this close to its expiry is refreshed before use.
        /// </summary>
        private static readonly TimeSpan ExpirySkew = TimeSpan.FromSeconds(30);

        /// <summary>
        /// One refresh at a time, so a rotated refresh token is not spent twice.
        /// </summary>
        private readonly SemaphoreSlim _refreshLock = new SemaphoreSlim(1, 1);

        protected AuthRepository(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, OAuthSession? session)
        {
            // The three dependencies are required; a null one throws ArgumentNullException before
            // any session is stored.
            Config = config ?? throw new ArgumentNullException(nameof(config));
            Service = service ?? throw new ArgumentNullException(nameof(service));
            Converter = converter ?? throw new ArgumentNullException(nameof(converter));

            // A derived class may ignore this while its own constructor has not run yet.
            if (session != null)
            {
                // GetAwaiter().GetResult() blocks until the store finishes and rethrows its
                // exception unwrapped; no event is raised for a session handed in here.
                SetSessionAsync(session).GetAwaiter().GetResult();
            }
        }

        public event EventHandler<SessionEventArgs> SessionAuthenticated;

        public event EventHandler SessionInvalidated;

        /// <summary>
        /// A null ClientId or RedirectUri becomes an empty query value instead of throwing, and
        /// each value is percent-encoded, so a client ID "a b" is sent as "a%20b".
        /// </summary>
        public string AuthorizationUrl =>
            VeldalinRequest.Combine(Config.VeldalinAuthUri, "oauth/authorize")
            + "?response_type=code"
            + "&client_id=" + Uri.EscapeDataString(Config.ClientId ?? string.Empty)
            + "&redirect_uri=" + Uri.EscapeDataString(Config.RedirectUri?.ToString() ?? string.Empty);

        protected IVeldalinConfig Config { get; }

        protected IVeldalinConverter Converter { get; }

        protected IVeldalinService Service { get; }

        public async Task<OAuthSession> AuthenticateAsync(string code, CancellationToken cancellationToken = default)
        {
            // Whitespace-only codes are refused here, without any request.
            if (string.IsNullOrWhiteSpace(code))
            {
                throw new InvalidAuthCodeException("The authorization code is empty.");
            }

            var response = await RequestTokenAsync("authorization_code", "code", code, cancellationToken).ConfigureAwait(false);
            // Only 400 and 401 are treated as a rejected code; any other status goes on to
            // ReadSession.
            if (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new InvalidAuthCodeException($"The authorization code was rejected ({(int)response.StatusCode}).");
            }

            // At sign-in there is no earlier refresh token, so null is passed and a missing
            // refresh_token stays null.
            var session = ReadSession(response, null);
            // The session is stored before the event is raised, so handlers that read the store
            // see the new session.
            await SetSessionAsync(session, cancellationToken).ConfigureAwait(false);
            OnSessionAuthenticated(session);
            return session;
        }

        public virtual async Task<string?> GetAccessTokenAsync(CancellationToken cancellationToken = default)
        {
            var session = await GetSessionAsync(cancellationToken).ConfigureAwait(false);
            if (session == null)
            {
                // Null only when no session is stored; a failed refresh below throws instead of
                // returning null.
                return null;
            }

            // A positive check here is not final: RefreshAsync checks again under the lock, so
            // callers that find the same expired token at the same moment cause a single token
            // request, and the rest get the session the first one stored.
            if (IsExpired(session))
            {
                session = await RefreshAsync(true, cancellationToken).ConfigureAwait(false);
            }

            return session?.AccessToken;
        }

        public Task<OAuthSession> RefreshSessionAsync(CancellationToken cancellationToken = default)
        {
            // Passing false skips the expiry check, so the token is refreshed even while it is
            // still valid.
            return RefreshAsync(false, cancellationToken);
        }

        public async Task LogoutAsync(CancellationToken cancellationToken = default)
        {
            var session = await GetSessionAsync(cancellationToken).ConfigureAwait(false);
            if (session == null)
            {
                throw new VeldalinTokenDoesNotExistException("There is no session to log out of.");
            }

            try
            {
                // The revoke call carries the access token plus the client credentials that
                // TokenRequest adds.
                var request = TokenRequest("oauth/revoke")
                    .Payload("token", session.AccessToken);
                // The response is discarded, so the server's answer does not decide whether the
                // session is cleared.
                await Service.ToResponseAsync(request, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // The local session ends even when the server could not be told.
                await SetSessionAsync(null, cancellationToken).ConfigureAwait(false);
                // Raised after the store is cleared; if the revoke threw, that exception
                // propagates once this block finishes.
                OnSessionInvalidated();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Once the semaphore is disposed, a later refresh throws ObjectDisposedException
                // when it waits on it.
                _refreshLock.Dispose();
            }
        }

        /// <summary>
        /// Reads the stored session; null when signed out.
        /// </summary>
        protected abstract Task<OAuthSession?> GetSessionAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Stores the session; null clears it.
        /// </summary>
        protected abstract Task SetSessionAsync(OAuthSession? session, CancellationToken cancellationToken = default);

        protected void OnSessionAuthenticated(OAuthSession session)
        {
            // Handlers run synchronously on the caller's thread; during a refresh the lock is
            // still held, so a handler that waits on a refresh of this repository never gets past
            // the lock.
            SessionAuthenticated?.Invoke(this, new SessionEventArgs(session));
        }

        protected void OnSessionInvalidated()
        {
            SessionInvalidated?.Invoke(this, EventArgs.Empty);
        }

        private static bool IsExpired(OAuthSession session)
        {
            // ExpiresAt minus 30 seconds is compared with now: a token that expires 100 seconds
            // from now counts as expired once 70 seconds have passed.
            return session.ExpiresAt - ExpirySkew <= DateTimeOffset.UtcNow;
        }

        /// <summary>
        /// With <paramref name="onlyIfExpired"/>, a session another caller refreshed meanwhile is
        /// returned as it is.
        /// </summary>
        private async Task<OAuthSession> RefreshAsync(bool onlyIfExpired, CancellationToken cancellationToken)
        {
            // The wait happens before the try, so a cancelled wait throws without calling Release
            // on a lock it never took.
            await _refreshLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                // The session is read again under the lock because another caller may have
                // replaced it while this one waited.
                var session = await GetSessionAsync(cancellationToken).ConfigureAwait(false);
                if (session == null)
                {
                    throw new VeldalinTokenDoesNotExistException("There is no session to refresh.");
                }

                if (onlyIfExpired && !IsExpired(session))
                {
                    return session;
                }

                var response = await RequestTokenAsync("refresh_token", "refresh_token", session.RefreshToken, cancellationToken).ConfigureAwait(false);
                // Here a 400 or 401 means the refresh token is refused; the store is cleared,
                // listeners are told, and the caller gets VeldalinSessionInvalidatedException.
                if (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // The refresh token is no longer good: the user has to sign in again.
                    await SetSessionAsync(null, cancellationToken).ConfigureAwait(false);
                    OnSessionInvalidated();
                    throw new VeldalinSessionInvalidatedException();
                }

                // The old refresh token is passed in so that it is kept when the answer carries no
                // new one.
                var refreshed = ReadSession(response, session.RefreshToken);
                // Storing before Release lets callers queued on the lock find the new session and
                // skip their own request.
                await SetSessionAsync(refreshed, cancellationToken).ConfigureAwait(false);
                OnSessionAuthenticated(refreshed);
                return refreshed;
            }
            finally
            {
                _refreshLock.Release();
            }
        }

        private Task<IVeldalinResponse<OAuthSession>> RequestTokenAsync(string grantType, string name, string value, CancellationToken cancellationToken)
        {
            // For a refresh the form holds grant_type=refresh_token and refresh_token set to the
            // stored token, plus redirect_uri and the client credentials from TokenRequest.
            var request = TokenRequest("oauth/token")
                .Payload("grant_type", grantType)
                .Payload(name, value)
                .Payload("redirect_uri", Config.RedirectUri?.ToString());
            return Service.ToResponseAsync<OAuthSession>(request, cancellationToken);
        }

        private VeldalinRequest TokenRequest(string path)
        {
            // Shared by the token and revoke endpoints: a POST under VeldalinAuthUri with a
            // User-Agent header and client_id and client_secret in the payload.
            return new VeldalinRequest(VeldalinRequest.Combine(Config.VeldalinAuthUri, path))
                .Method(RequestMethod.Post)
                .Header("User-Agent", Config.UserAgent)
                .Payload("client_id", Config.ClientId)
                .Payload("client_secret", Config.ClientSecret);
        }

        /// <summary>
        /// Parses a token answer; other failures throw the matching VeldalinException. A missing
        /// created_at is taken as now, a missing refresh_token keeps the previous one.
        /// </summary>
        private OAuthSession ReadSession(IVeldalinResponse<OAuthSession> response, string previousRefreshToken)
        {
            var session = response.ParseResults(Converter).ResponseObject;
            // A body without an access token fails even under a success status, and that status is
            // reported in the exception.
            if (session == null || string.IsNullOrEmpty(session.AccessToken))
            {
                throw new VeldalinException("The token answer holds no access token.", response.StatusCode);
            }

            if (session.CreatedAt == 0)
            {
                // CreatedAt holds Unix seconds, so the stamp uses the same unit.
                session.CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            }

            session.RefreshToken ??= previousRefreshToken;
            return session;
        }
    }
}
