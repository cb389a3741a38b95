using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// PDF template of an extract.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PdfTemplate
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
