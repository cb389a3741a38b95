/*
 * Maps a segment item's JSON reply onto Id, Name and Code; with opt-in serialization only these
 * three marked keys are bound.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models.Segments
{
    /// <summary>
    /// Work breakdown structure segment item.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SegmentItemResponse
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }
    }
}
