using System.Xml.Serialization;
using Newtonsoft.Json;
using Veldalin.Utilities.Constants;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Opt-in serialization, so only the id, login and name are mapped from JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class UserInfo : Model
    {
        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
