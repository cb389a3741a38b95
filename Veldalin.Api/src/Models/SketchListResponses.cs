using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Reply body; no member is read by the SDK itself.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SketchListResponses
    {
    }
}
