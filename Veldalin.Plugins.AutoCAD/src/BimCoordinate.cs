/*
 * JSON data holder for a 3D point; only the attributed x, y and z properties are serialized.
 */
using Newtonsoft.Json;

namespace Veldalin.Plugins;

[JsonObject(MemberSerialization.OptIn)]
public class BimCoordinate
{
    [JsonProperty("x")]
    public double X { get; set; }

    [JsonProperty("y")]
    public double Y { get; set; }

    [JsonProperty("z")]
    public double Z { get; set; }
}
