/*
 * Sends a project id together with a list of task sync bodies.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Sent as {"project_id": ..., "updates": [...]}.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ScheduleTaskSyncRequestBody
    {
        [JsonProperty("project_id")]
        public long ProjectId { get; set; }

        /// <summary>
        /// Written under "updates", not "tasks"; each element's class tags no members, so each
        /// element is written as {}.
        /// </summary>
        [JsonProperty("updates")]
        public System.Collections.Generic.IList<ScheduleTaskSyncBody> Tasks { get; set; }
    }
}
