/*
 * Maps a project cost code to its id, name and full_code JSON keys; with opt-in serialization only
 * these attributed properties are read or written.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Project cost code.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CostCode
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("full_code")]
        public string FullCode { get; set; }
    }
}
