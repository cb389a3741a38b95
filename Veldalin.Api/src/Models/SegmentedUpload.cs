/*
 * Maps a segmented upload from JSON: its id comes from "uuid" and its segments from "segments".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class SegmentedUpload
    {
        [JsonProperty("uuid")]
        public string UploadId { get; set; }

        [JsonProperty("segments")]
        public IReadOnlyList<Segment> Segments { get; set; }
    }
}
