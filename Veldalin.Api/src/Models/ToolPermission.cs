/*
 * Holds one tool permission entry: names, domain, tab group, availability flag, URL, access level
 * and permitted actions. There is no JsonObject attribute, so Newtonsoft uses its default opt-out
 * mode and maps every public property. Each property carries JsonProperty anyway, so the keys are
 * the ones named in the attributes.
 */
namespace Veldalin.Api.Models
{
    /// <summary>
    /// In the debugger each entry shows its tab group, friendly name and access-level name, the
    /// last read through UserAccessLevel.Name.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Tab = {TabGroup}, Tool = {FriendlyName}, Access Level = {UserAccessLevel.Name}")]
    public class ToolPermission
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public long Id
        {
            get;
            set;
        }

        // This is the database tool name
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Default)]
        public string Name
        {
            get;
            set;
        }

        // This is the display name of the tool
        [Newtonsoft.Json.JsonProperty("friendly_name", Required = Newtonsoft.Json.Required.Default)]
        public string FriendlyName
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("domain_id", Required = Newtonsoft.Json.Required.Default)]
        public long DomainId
        {
            get;
            set;
        }

        // This is the category that the tool is found under
        [Newtonsoft.Json.JsonProperty("tab_group", Required = Newtonsoft.Json.Required.Default)]
        public string TabGroup
        {
            get;
            set;
        }

        /// <summary>
        /// A plain bool, so a missing "available_for_user" reads as false, the same as an explicit
        /// false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("available_for_user", Required = Newtonsoft.Json.Required.Default)]
        public bool AvailableForUser
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("url", Required = Newtonsoft.Json.Required.Default)]
        public string Url
        {
            get;
            set;
        }

        /// <summary>
        /// A nested object with an id and a name, unlike Tool.UserAccessLevel, which reads the same
        /// key as a string.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("user_access_level", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.UserAccessLevel UserAccessLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Null when the key is absent; an empty JSON array gives a zero-length array.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("permitted_actions", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.PermittedAction[] PermittedActions
        {
            get;
            set;
        }
    }
}
