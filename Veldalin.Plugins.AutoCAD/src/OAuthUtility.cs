using System.Web;
using Newtonsoft.Json.Linq;
using Veldalin.Api.Models;

namespace Veldalin.Plugins;

/// <summary>Contains methods for supporting OAuth authentication.</summary>
internal static class OAuthUtility
{
    /// <summary>Determines whether the specified session object is valid.</summary>
    /// <param name="session">The session to validate.</param>
    /// <returns><see langword="true"/> if the session is valid; otherwise, <see langword="false"/>.</returns>
    public static bool IsSessionValid(OAuthSession session)
    {
        try
        {
            // The 100-second margin counts a session as expired shortly before its real expiry.
            // For CreatedAt 1000 and ExpiresIn 3600 it is valid only while the current time is
            // before 4500.
            long expiresAt = session.CreatedAt + session.ExpiresIn - 100;
            // Seconds since the epoch are cast to int, which overflows in 2038; the catch then
            // reports the session as invalid.
            int unixTimestamp = (int)(DateTime.UtcNow.Subtract(_unixEpoch)).TotalSeconds;
            return expiresAt > unixTimestamp;
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex, "Could not determine if session was valid:");
        }

        return false;
    }

    /// <summary>Parses an authorization code from the specified URL string.</summary>
    /// <param name="url">The URL string.</param>
    /// <returns>The authorization code is returned as a string; otherwise, <see langword="null"/> when the code is absent.</returns>
    public static string? ParseAuthorizationCode(string url)
    {
        // Throws UriFormatException for a malformed or relative URL; only a missing code parameter
        // returns null.
        var authUri = new Uri(url);
        return HttpUtility.ParseQueryString(authUri.Query).Get("code");
    }

    #region Private Fields

    private static readonly DateTime _unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    #endregion
}
