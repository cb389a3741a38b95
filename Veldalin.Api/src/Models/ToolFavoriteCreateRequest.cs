/*
 * Builds the JSON for creating a favorite: with Tool.ToolId set to 12, it serializes as
 * {"tool_favorite": {"tool_id": 12}}.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ToolFavoriteCreateRequest
    {
        [Newtonsoft.Json.JsonProperty("tool_favorite", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.ToolFavoriteCreateRequest.ToolFavorite Tool
        {
            get;
            set;
        }

        /// <summary>
        /// This nested ToolFavorite shares its name with the top-level
        /// Veldalin.Api.Models.ToolFavorite, so inside this class the bare name means the nested
        /// one. The Tool property spells out the full nested name.
        /// </summary>
        [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
        public class ToolFavorite
        {
            [Newtonsoft.Json.JsonProperty("tool_id", Required = Newtonsoft.Json.Required.Default)]
            public long ToolId
            {
                get;
                set;
            }
        }
    }
}
