using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Only the members the SDK and its callers use; unknown keys are ignored.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class VendorLink
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
