using System;
using System.Web;
using Veldalin.Api.Models;

namespace Veldalin.Plugins
{
    internal static class OAuthUtility
    {
        /// <summary>
        /// Determines if the session is still valid by comparing the
        /// creation seconds and expire seconds with 100 seconds of buffer.
        /// </summary>
        public static bool IsSessionValid(OAuthSession session)
        {
            try
            {
                // A session counts as valid only while more than 100 seconds of its lifetime
                // remain. Created at 1000 with ExpiresIn 3600, it is valid until the clock passes
                // 4500.
                var expire = session.CreatedAt + session.ExpiresIn - 100;
                var unixSeconds = (int)(DateTime.UtcNow.Subtract(_unixEpoch)).TotalSeconds;
                return expire > unixSeconds;
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Could not determine if session was valid:");
                return false;
            }
        }

        /// <summary>
        /// Parse the authorization code from an OAUth callback url.
        /// </summary>
        public static string ParseAuthorizationCode(string url)
        {
            var uri = new Uri(url);
            var queries = HttpUtility.ParseQueryString(uri.Query);
            // Returns null when the callback URL has no code parameter.
            return queries.Get("code");
        }

        private static readonly DateTime _unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }
}
