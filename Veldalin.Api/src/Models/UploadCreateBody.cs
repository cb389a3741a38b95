/*
 * Holds the content type and file name written when an upload is requested.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class UploadCreateBody
    {
        /// <summary>
        /// The JSON keys carry a "response_" prefix that the property names ContentType and
        /// Filename drop.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("response_content_type", Required = Newtonsoft.Json.Required.Default)]
        public string ContentType
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("response_filename", Required = Newtonsoft.Json.Required.Default)]
        public string Filename
        {
            get;
            set;
        }        
    }
}
