/*
 * Holds the reply to a favorite create request: the new favorite's id, the tool id and a login
 * information id.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ToolFavoriteCreateResponse
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public long Id
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("tool_id", Required = Newtonsoft.Json.Required.Default)]
        public long ToolId
        {
            get;
            set;
        }

        /// <summary>
        /// All three ids are non-nullable longs, so any missing key reads as 0 and a JSON null
        /// fails deserialization.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("login_information_id", Required = Newtonsoft.Json.Required.Default)]
        public long LoginInformationId
        {
            get;
            set;
        }
    }
}
