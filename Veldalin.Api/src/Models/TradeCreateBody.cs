/*
 * Wraps TradeCreateBodyTrade under "trade", so the written JSON is {"trade": {"name": ...,
 * "active": ...}}.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class TradeCreateBody
    {
        [Newtonsoft.Json.JsonProperty("trade", Required = Newtonsoft.Json.Required.Default)]
        [System.ComponentModel.DataAnnotations.StringLength(255)]
        public Veldalin.Api.Models.TradeCreateBodyTrade Trade
        {
            get;
            set;
        }
    }
}
