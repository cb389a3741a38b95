/*
 * Holds the status read through Submittal.SubmittalLogStatus: an id plus two separate strings,
 * name and status.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class SubmittalStatus
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public long ServerId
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
        /// Status sits beside Name as an independent string, and neither is derived from the other.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("status", Required = Newtonsoft.Json.Required.Default)]
        public string Status
        {
            get;
            set;
        }
    }
}
