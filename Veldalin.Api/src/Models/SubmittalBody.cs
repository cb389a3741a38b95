/*
 * Wraps a SubmittalBodySubmittal under a top-level "submittal" key, so the written JSON has the
 * form {"submittal": {...}}.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class SubmittalBody
    {
        [Newtonsoft.Json.JsonProperty("submittal", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.SubmittalBodySubmittal Submittal
        {
            get;
            set;
        }
    }
}
