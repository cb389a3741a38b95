using System;
using System.Collections.Generic;

namespace Veldalin.Api.Wrappers
{
    /// <summary>
    /// A REST request before it is sent.
    /// </summary>
    public interface IVeldalinRequest
    {
        /// <summary>Full request URI, with the query built from <see cref="Parameters"/>.</summary>
        Uri Uri { get; }

        IDictionary<string, string> Parameters { get; }

        IDictionary<string, string> HttpHeaders { get; }

        /// <summary>Sent as an application/x-www-form-urlencoded body when there is no <see cref="Payload"/>.</summary>
        IDictionary<string, string> PayloadParameters { get; }

        RequestMethod Method { get; set; }

        string Payload { get; set; }

        TimeSpan Timeout { get; set; }

        string AccessToken { get; set; }

        string ContentType { get; set; }
    }
}
