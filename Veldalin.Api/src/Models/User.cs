/*
 * Holds a user reference as nested in submittals, logs and packages: id, name and login.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class User
    {
        /// <summary>
        /// Non-nullable, so a missing "id" reads as 0, whereas UserSyncError.Id is long? and stays
        /// null.
        /// </summary>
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

        [Newtonsoft.Json.JsonProperty("login", Required = Newtonsoft.Json.Required.Default)]
        public string Login
        {
            get;
            set;
        }
    }
}
