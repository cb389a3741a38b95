using System.Collections.Generic;
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Where one upload segment goes: a signed URL and the headers to send with it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class Segment
    {
        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("headers")]
        public IDictionary<string, string> Headers { get; set; }
    }
}
