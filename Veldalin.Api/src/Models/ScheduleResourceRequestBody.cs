/*
 * Pairs a project id with a resource body, whose class declares no JSON members and so is written
 * as an empty object.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Sent as {"project_id": ..., "resource": ...}.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ScheduleResourceRequestBody
    {
        [JsonProperty("project_id")]
        public long ProjectId { get; set; }

        [JsonProperty("resource")]
        public ScheduleResourceBody Resource { get; set; }
    }
}
