using System;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Models;

namespace Veldalin.Api.Auth
{
    /// <summary>
    /// Holds the OAuth session and runs the authorization-code flow, refresh and logout.
    /// </summary>
    public interface IAuthRepository : IDisposable
    {
        /// <summary>
        /// Raised after a session is stored by sign-in or refresh.
        /// </summary>
        event EventHandler<SessionEventArgs> SessionAuthenticated;

        /// <summary>
        /// Raised after the session is cleared by logout or a rejected refresh.
        /// </summary>
        event EventHandler SessionInvalidated;

        /// <summary>
        /// The authorize page URL (with a query string) where the user grants a code.
        /// </summary>
        string AuthorizationUrl { get; }

        /// <summary>
        /// Swaps an authorization code for a session and stores it.
        /// </summary>
        Task<OAuthSession> AuthenticateAsync(string code, CancellationToken cancellationToken = default);

        /// <summary>
        /// The current access token, refreshed first when expired; null when signed out.
        /// </summary>
        Task<string?> GetAccessTokenAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Refreshes the session with its refresh token and stores the new one.
        /// </summary>
        Task<OAuthSession> RefreshSessionAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Revokes the token and clears the session.
        /// </summary>
        Task LogoutAsync(CancellationToken cancellationToken = default);
    }
}
