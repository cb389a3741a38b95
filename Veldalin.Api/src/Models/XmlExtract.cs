using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// An XML extract included in an extract reply.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class XmlExtract
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
