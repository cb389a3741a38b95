/*
 * Holds the name and the optional active flag of a trade to create.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class TradeCreateBodyTrade
    {
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Default)]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// bool?, so the flag can be left null rather than forced to false, unlike Trade.Active,
        /// which is a plain bool.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("active", Required = Newtonsoft.Json.Required.Default)]
        public bool? IsActive
        {
            get;
            set;
        }
    }
}
