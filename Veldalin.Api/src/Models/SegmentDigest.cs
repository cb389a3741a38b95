/*
 * Immutable digest of one upload segment: index, position, size and SHA-256 and MD5 hashes. Opt-in
 * serialization writes only size, sha256 and md5, while Index and Position stay out of the JSON.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class SegmentDigest
    {
        public SegmentDigest(long index, long position, long size, string sha256, string md5)
        {
            Index = index;
            Position = position;
            Size = size;
            SHA256 = sha256;
            MD5 = md5;
        }

        public long Index { get; }
        public long Position { get; }

        [JsonProperty("size")]
        public long Size { get; }

        [JsonProperty("sha256")]
        public string SHA256 { get; }

        [JsonProperty("md5")]
        public string MD5 { get; }
    }
}
