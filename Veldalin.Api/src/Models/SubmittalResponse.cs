/*
 * Holds one approver response, read through SubmittalApprover.Response, with a name, considered
 * text and id.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class SubmittalResponse
    {
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Default)]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Considered is kept as a string, so its value is read as text and never interpreted as a
        /// flag here.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("considered", Required = Newtonsoft.Json.Required.Default)]
        public string Considered
        {
            get;
            set;
        }

        /// <summary>
        /// The JSON "id" goes to ServerId and is 0 when missing.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public long ServerId
        {
            get;
            set;
        }
    }
}
