/*
 * Holds the inner file object: the name, an optional parent id and the upload id, each written
 * under its snake_case key.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Sent as {"file": ...}.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FileCreateBody
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("parent_id")]
        public long? ParentId { get; set; }

        [JsonProperty("upload_uuid")]
        public string UploadUuid { get; set; }
    }
}
