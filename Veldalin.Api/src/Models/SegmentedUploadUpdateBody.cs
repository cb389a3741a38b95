using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Completes a segmented upload with the ETag each segment was stored under, in file order:
    /// {"segments": [{"etag": "..."}]}.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class SegmentedUploadUpdateBody
    {
        public SegmentedUploadUpdateBody(IEnumerable<SegmentETag> segmentETags)
        {
            SegmentETags = segmentETags.OrderBy(s => s.Index).ToList();
        }

        public IReadOnlyList<SegmentETag> SegmentETags { get; }

        [JsonProperty("segments")]
        private IEnumerable<object> Segments => SegmentETags.Select(s => new { etag = s.ETag });
    }
}
