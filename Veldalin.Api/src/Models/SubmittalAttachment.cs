/*
 * Holds one attachment record tied to a submittal by SubmittalId, with its name and two URL
 * strings. Both URLs stay plain text, so no Uri parsing happens when they are read.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class SubmittalAttachment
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

        [Newtonsoft.Json.JsonProperty("original_url", Required = Newtonsoft.Json.Required.Default)]
        public string OriginalUrl
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("polling_url", Required = Newtonsoft.Json.Required.Default)]
        public string PollingUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Non-nullable long: a missing "submittal_id" reads as 0, and nothing here tells that
        /// apart from a real id.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("submittal_id", Required = Newtonsoft.Json.Required.Default)]
        public long SubmittalId
        {
            get;
            set;
        }
    }
}
