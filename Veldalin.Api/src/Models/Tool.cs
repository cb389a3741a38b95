/*
 * Holds one tool entry: its id, provider type and id, engine name, position, required flag and
 * access level text. All of these are read through OptIn JsonProperty mappings.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class Tool
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public long Id
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("provider_type", Required = Newtonsoft.Json.Required.Default)]
        public string ProviderType
        {
            get;
            set;
        }

        /// <summary>
        /// Non-nullable long, so a missing "provider_id" reads as 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("provider_id", Required = Newtonsoft.Json.Required.Default)]
        public long ProviderId
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("engine_name", Required = Newtonsoft.Json.Required.Default)]
        public string EngineName
        {
            get;
            set;
        }

        // Ordering property for Tools
        [Newtonsoft.Json.JsonProperty("position", Required = Newtonsoft.Json.Required.Default)]
        public int Position
        {
            // As a non-nullable int, a missing "position" reads as 0 and orders alongside any tool
            // whose position really is 0.
            get;
            set;
        }

        /// <summary>
        /// Inside Tool a bare Required would bind to this bool property, so the attribute spells
        /// out Newtonsoft.Json.Required.Default in full; a missing key reads as false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("required", Required = Newtonsoft.Json.Required.Default)]
        public bool Required
        {
            get;
            set;
        }

        /// <summary>
        /// Access level is plain text here, whereas ToolPermission reads the same key as a
        /// UserAccessLevel object.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("user_access_level", Required = Newtonsoft.Json.Required.Default)]
        public string UserAccessLevel
        {
            get;
            set;
        }
    }
}
