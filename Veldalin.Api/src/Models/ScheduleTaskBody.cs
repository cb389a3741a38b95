using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Request body; no member is set by the SDK itself.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ScheduleTaskBody
    {
    }
}
