/*
 * Shapes a JSON error payload: an "errors" array whose entries each carry a message, code and
 * link.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    public class WebErrors
    {
        [JsonProperty("errors")]
        public Error[] Errors { get; set; }
    }

    public class Error
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }
    }
}
