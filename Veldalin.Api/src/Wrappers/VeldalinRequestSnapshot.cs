using System;
using System.Collections.Generic;

namespace Veldalin.Api.Wrappers
{
    /// <summary>
    /// What was sent, kept on the response for error reports. The Authorization header is masked.
    /// </summary>
    public class VeldalinRequestSnapshot
    {
        public string Method { get; set; }

        public Uri Url { get; set; }

        public IDictionary<string, string> Headers { get; set; }

        public string Body { get; set; }
    }
}
