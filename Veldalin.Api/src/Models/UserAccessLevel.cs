/*
 * Holds an access level, read into ToolPermission.UserAccessLevel, as an id and a name. Without a
 * JsonObject attribute, every public property is mapped.
 */
namespace Veldalin.Api.Models
{
    public class UserAccessLevel
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public long Id
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Default)]
        public string Name
        {
            get;
            set;
        }
    }
}
