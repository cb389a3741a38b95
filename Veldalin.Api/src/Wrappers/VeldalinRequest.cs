using System;
using System.Collections.Generic;
using System.Linq;
using Veldalin.Api.Config;

namespace Veldalin.Api.Wrappers
{
    /// <summary>
    /// A request to base URI + "rest/v{version}/" + path.
    /// </summary>
    public class VeldalinRequest : IVeldalinRequest
    {
        private readonly string _path;

        /// <summary>
        /// Creates a request against the REST API. The path may already carry a query string.
        /// </summary>
        public VeldalinRequest(Uri baseUri, RestVersion version, string path)
            : this(Combine(baseUri, VersionPath(version) + path))
        {
        }

        /// <summary>
        /// Creates a request to an absolute URI (the OAuth endpoints, storage downloads).
        /// </summary>
        public VeldalinRequest(Uri uri)
        {
            // AbsoluteUri keeps the escaping as given, which a signed URL needs.
            _path = uri.AbsoluteUri;
        }

        public Uri Uri
        {
            get
            {
                if (Parameters.Count == 0)
                {
                    return new Uri(_path);
                }

                var query = string.Join("&", Parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
                return new Uri(_path + (_path.Contains("?") ? "&" : "?") + query);
            }
        }

        public IDictionary<string, string> Parameters { get; } = new Dictionary<string, string>();

        public IDictionary<string, string> HttpHeaders { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public IDictionary<string, string> PayloadParameters { get; } = new Dictionary<string, string>();

        public RequestMethod Method { get; set; } = RequestMethod.Get;

        public string Payload { get; set; }

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(100);

        public string AccessToken { get; set; }

        public string ContentType { get; set; }

        /// <summary>
        /// Appends a relative path to a base URI, keeping any path the base already has.
        /// </summary>
        internal static Uri Combine(Uri baseUri, string path)
        {
            var root = baseUri.ToString();
            return new Uri(new Uri(root.EndsWith("/") ? root : root + "/"), path.TrimStart('/'));
        }

        private static string VersionPath(RestVersion version)
        {
            switch (version)
            {
                case RestVersion.V1_1:
                    return "rest/v1.1/";
                case RestVersion.V2_0:
                    return "rest/v2.0/";
                default:
                    return "rest/v1.0/";
            }
        }
    }
}
