/*
 * Maps a segment's "id" and "name" keys; with opt-in serialization, only these two keys are read
 * or written.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models.Segments
{
    /// <summary>
    /// Work breakdown structure segment.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Segment
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
