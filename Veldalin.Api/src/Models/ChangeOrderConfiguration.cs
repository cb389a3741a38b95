using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Change order tool configuration of a project.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ChangeOrderConfiguration
    {
        [JsonProperty("tiering_configuration")]
        public int TieringConfiguration { get; set; }
    }
}
