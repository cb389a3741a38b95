/*
 * Pairs a segment index with an ETag string, both fixed at construction.
 */
namespace Veldalin.Api.Models
{
    public sealed class SegmentETag
    {
        public SegmentETag(long index, string etag)
        {
            Index = index;
            ETag = etag;
        }

        public long Index { get; }

        public string ETag { get; }
    }
}
