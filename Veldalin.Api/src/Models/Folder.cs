using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Only the members the SDK and its callers use; unknown keys are ignored.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Folder
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("parent_id")]
        public long? ParentId { get; set; }

        [JsonProperty("is_tracked")]
        public bool IsTracked { get; set; }

        [JsonProperty("private")]
        public bool IsPrivate { get; set; }

        [JsonProperty("folders")]
        public Folder[] Folders { get; set; }

        [JsonProperty("files")]
        public File[] Files { get; set; }
    }
}
