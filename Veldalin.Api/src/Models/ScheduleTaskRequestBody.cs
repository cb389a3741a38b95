/*
 * Pairs a project id with a task body; that body's class tags no members, so it serializes as {}.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Sent as {"project_id": ..., "task": ...}.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ScheduleTaskRequestBody
    {
        [JsonProperty("project_id")]
        public long ProjectId { get; set; }

        [JsonProperty("task")]
        public ScheduleTaskBody Task { get; set; }
    }
}
