/*
 * Holds a saved favorite for a tool, linked to it by ToolId, with a title, domain name, URL and
 * host. All text values stay raw strings, and none is parsed as a Uri.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ToolFavorite
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public long Id
        {
            get;
            set;
        }

        /// <summary>
        /// Refers to a tool id by number. Nothing here checks that the tool exists, and a missing
        /// key reads as 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("tool_id", Required = Newtonsoft.Json.Required.Default)]
        public long ToolId
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("domain_name", Required = Newtonsoft.Json.Required.Default)]
        public string DomainName
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("title", Required = Newtonsoft.Json.Required.Default)]
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// ToolUrl and Host are separate strings, and nothing in this class joins them into one
        /// address.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("tool_url", Required = Newtonsoft.Json.Required.Default)]
        public string ToolUrl
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("host", Required = Newtonsoft.Json.Required.Default)]
        public string Host
        {
            get;
            set;
        }
    }
}
