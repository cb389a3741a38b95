/*
 * Holds an upload target read from JSON: a uuid string, a URL and a map of extra string fields.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class Upload
    {
        [Newtonsoft.Json.JsonProperty("uuid", Required = Newtonsoft.Json.Required.Default)]
        public string Uuid
        {
            get;
            set;
        }

        /// <summary>
        /// Read as System.Uri, so the "url" value must be a string that Newtonsoft can turn into a
        /// Uri.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("url", Required = Newtonsoft.Json.Required.Default)]
        public System.Uri Url
        {
            get;
            set;
        }

        /// <summary>
        /// Every value in the "fields" object is read as a string. The dictionary is null when the
        /// key is absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("fields", Required = Newtonsoft.Json.Required.Default)]
        public System.Collections.Generic.IDictionary<string, string> Fields
        {
            get;
            set;
        }
    }
}
