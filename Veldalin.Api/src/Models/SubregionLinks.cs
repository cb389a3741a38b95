/*
 * Holds the "_links" object of a Subregion. Its only value is the region, kept as a raw string.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class SubregionLinks
    {
        [Newtonsoft.Json.JsonProperty("region", Required = Newtonsoft.Json.Required.Default)]
        public string Region
        {
            get;
            set;
        }
    }
}
