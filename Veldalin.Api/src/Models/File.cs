using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Only the members the SDK and its callers use; unknown keys are ignored.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class File
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("parent_id")]
        public long? ParentId { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("file_versions")]
        public FileVersion[] FileVersions { get; set; }
    }
}
