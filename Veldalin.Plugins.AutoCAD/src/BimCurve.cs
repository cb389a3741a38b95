/*
 * JSON data holder for a curve given by optional start and end coordinates.
 */
using Newtonsoft.Json;

namespace Veldalin.Plugins;

[JsonObject(MemberSerialization.OptIn)]
public class BimCurve
{
    [JsonProperty("end")]
    public BimCoordinate? End { get; set; }

    [JsonProperty("start")]
    public BimCoordinate? Start { get; set; }
}
