using System.Collections.Generic;
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Creates a segmented upload: one digest per segment, in file order.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class SegmentedUploadCreateBody
    {
        [JsonProperty("response_filename")]
        public string ResponseFilename { get; set; }

        [JsonProperty("segments")]
        public IList<SegmentDigest> Segments { get; set; }
    }
}
