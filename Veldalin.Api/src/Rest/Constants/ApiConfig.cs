/*
 * Holds the scheme, host, port and path settings for the API and turns them into absolute Uri
 * objects. BaseUri and BaseRestUri both go through _BuildUri. The Uri, AuthUri, RestUri and
 * RestMemberUri helpers resolve a relative path against one of those bases, and the member
 * variants get their "endpoint/id[/action]" path from Endpoints.MemberRelativePath.
 */
using System;

namespace Veldalin.Api.Rest.Constants
{
    public class ApiConfig
    {
        /// <summary>
        /// The production API host.
        /// </summary>
        public const string DefaultHost = "api.vendor.example";

        /// <summary>
        /// The production authorization host.
        /// </summary>
        public const string DefaultAuthHost = "login.vendor.example";

        /// <summary>
        /// The number of projects fetched per web request.
        /// </summary>
        public const int projectsPageSize = 50;

        /// <summary>
        /// Null becomes -1 in _BuildUri, which selects the scheme's default port. A set value
        /// applies to both Host and AuthHost.
        /// </summary>
        public int? Port { get; set; }
        public string Protocol { get; set; } = "https";
        public string Host { get; set; } = DefaultHost;
        public string AuthHost { get; set; } = DefaultAuthHost;
        public string PathBase { get; set; } = "rest/v1.0/";

        public Uri BaseUri
        {
            get
            {
                return _BuildUri(Protocol, Host, Port, null);
            }
        }

        public Uri BaseRestUri
        {
            get
            {
                return _BuildUri(Protocol, Host, Port, PathBase);
            }
        }

        static private Uri _BuildUri(string protocol, string host, int? port, string path)
        {
            var builder = new UriBuilder
            {
                Scheme = protocol,
                Host = host,
                Port = port ?? -1, // negative to use protocol default for scheme
                Path = (path ?? string.Empty).Trim()
            };

            return builder.Uri;
        }


        public Uri Uri(string relativePath)
        {
            return new Uri(BaseUri, relativePath);
        }


        public Uri AuthUri(string relativePath)
        {
            // The auth base is rebuilt on every call from AuthHost, with the same protocol and
            // port as the API host.
            return new Uri(_BuildUri(Protocol, AuthHost, Port, null), relativePath);
        }


        public Uri RestUri(string relativePath)
        {
            return new Uri(BaseRestUri, relativePath);
        }

        public Uri RestMemberUri(string relativePath, long id)
        {
            string memberPath = Endpoints.MemberRelativePath(relativePath, id);
            return new Uri(BaseRestUri, memberPath);
        }

        public Uri RestMemberUri(string relativePath, long id, string action)
        {
            string memberPath = Endpoints.MemberRelativePath(relativePath, id, action);
            return new Uri(BaseRestUri, memberPath);
        }
    }
}
