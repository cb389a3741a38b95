/*
 * Contract for OAuth sessions: login from a stored session or an auth code, logout, current user
 * and session retrieval.
 */
using Veldalin.Api.Models;
using System.Threading.Tasks;

namespace Veldalin.Api.Rest.OAuth
{
    public interface IApiSessionService
    {
        Task<bool> LoginWithStoredSessionAsync();
        Task NewOAuthLogin(string authCode);
        Task Logout();
        Me Me { get; }
        Task<OAuthSession> GetSession(bool refresh);
    }
}
