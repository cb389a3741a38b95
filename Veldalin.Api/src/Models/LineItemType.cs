using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Line item type of a project cost code.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class LineItemType
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }
    }
}
