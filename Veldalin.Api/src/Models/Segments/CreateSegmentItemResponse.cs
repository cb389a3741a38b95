using Newtonsoft.Json;

namespace Veldalin.Api.Models.Segments
{
    /// <summary>
    /// Reply body; no member is read by the SDK itself.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CreateSegmentItemResponse
    {
        [JsonProperty("id")]
        public long Id { get; set; }
    }
}
