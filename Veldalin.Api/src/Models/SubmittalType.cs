/*
 * Holds a submittal type read from the "type" key of Submittal as just an id and a name. The id is
 * stored in ServerId and is 0 when missing.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class SubmittalType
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
    }
}
