using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// The signed-in user's permissions in a project.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PermissionManifest
    {
        [JsonProperty("tools")]
        public ToolPermission[] Tools { get; set; }
    }
}
