/*
 * Maps an upload's status string and its id, read from the "uuid" key.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class SegmentedUploadStatus
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("uuid")]
        public string UploadId { get; set; }
    }
}
