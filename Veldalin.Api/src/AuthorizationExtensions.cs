/*
 * Puts a bearer token on an outgoing request only when the token has text and the request's host
 * ends with one of a fixed set of suffixes; in every other case the request's headers are left
 * untouched.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Veldalin.Api
{
    internal static class AuthorizationExtensions
    {
        private static readonly HashSet<string> _allowedAuthHosts = new HashSet<string>
        {
            "localhost",
            ".veldalin.com",
            ".veldalincon.com",
            ".veldalintech.com",
            ".veldalintech-qa.com"
        };

        public static void AddAuthorization(this HttpRequestMessage request, string accessToken)
        {
            // A null, empty or whitespace-only token skips the header, and RequestUri is read
            // directly, so it must be set and absolute.
            if (!string.IsNullOrWhiteSpace(accessToken) && IsAllowedAuthHost(request.RequestUri.Host))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            }
        }

        private static bool IsAllowedAuthHost(string host)
        {
            // Suffix test only. For example, "api.veldalin.com" passes through ".veldalin.com",
            // and so does any deeper subdomain.
            return _allowedAuthHosts.Any(host.EndsWith);
        }
    }
}
