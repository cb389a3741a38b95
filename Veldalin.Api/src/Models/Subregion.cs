/*
 * Holds a subregion with a name, id, type and a links object read from "_links".
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class Subregion
    {
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Default)]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike most ids in these models, Id is a string, so values keep any leading zeros or
        /// letters and compare as text.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public string Id
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("type", Required = Newtonsoft.Json.Required.Default)]
        public string Type
        {
            get;
            set;
        }

        /// <summary>
        /// Maps the underscore key "_links" onto Links as a SubregionLinks object. It is null when
        /// the key is absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("_links", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.SubregionLinks Links
        {
            get;
            set;
        }
    }
}
