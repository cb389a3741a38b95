/*
 * Holds one string from the "token" key. The private setter means outside code cannot assign it,
 * and Newtonsoft fills it through the JsonProperty attribute; a missing key leaves it null.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class Token
    {
        [Newtonsoft.Json.JsonProperty("token", Required = Newtonsoft.Json.Required.Default)]
        public string Value
        {
            get;
            private set;
        }
    }
}
