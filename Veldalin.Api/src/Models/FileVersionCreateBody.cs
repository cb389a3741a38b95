/*
 * Carries a single field, the upload id, written as "upload_uuid"; nothing else goes into the
 * body.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Sent as {"file_version": ...}.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FileVersionCreateBody
    {
        [JsonProperty("upload_uuid")]
        public string UploadUuid { get; set; }
    }
}
