/*
 * Holds a trade as read from JSON: id, name and active flag. Without a JsonObject attribute, every
 * public property is mapped.
 */
namespace Veldalin.Api.Models
{
    public class Trade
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

        /// <summary>
        /// Non-nullable, so an absent "active" key reads as false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("active", Required = Newtonsoft.Json.Required.Default)]
        public bool Active
        {
            get;
            set;
        }
    }
}
