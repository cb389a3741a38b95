using System;
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// A version of a project file: <see cref="Version"/> with the file it belongs to.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FileVersion : Version
    {
        [JsonProperty("file_id")]
        public long FileId { get; set; }

        /// <summary>
        /// The JSON "created_at", read into <see cref="Version.UploadedAt"/>.
        /// </summary>
        public DateTime CreatedAt => UploadedAt;
    }
}
